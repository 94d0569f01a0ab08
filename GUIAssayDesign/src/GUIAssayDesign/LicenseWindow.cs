/*
 * Shows a license dialog that loads an encrypted XML product configuration, lists the installed
 * products and accepts a sixteen-character code typed or pasted across four four-character boxes.
 * The constructor loads the shared XmlDocument through LoadLicenses and then fills the list from
 * it. Adding a code that matches one of a product's colon-separated license codes marks that
 * product installed, re-encrypts the whole document to the per-user application data folder and
 * rebuilds the list. Key handlers move focus between the boxes so a code can be typed straight
 * through. OK and Cancel report Abort whenever the list is empty.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace GUIAssayDesign
{
	public class LicenseWindow : Form
	{
		private Button btOK;
		private Button btCancel;
		private ImageList PyroBitmap;
		private Label lblLogga;
		private Label lblEnterLicenseCode;
		private TextBox tbLicense1;
		private Button btAdd;
		private ListView lvLicenses;
		private TextBox tbLicense2;
		private TextBox tbLicense3;
		private TextBox tbLicense4;
		private System.ComponentModel.IContainer components;
		private ColumnHeader columnHeader1;
		/// <summary>
		/// Decrypted configuration shared by loading, the list refresh and saving; each change is
		/// made to this DOM and then written back whole.
		/// </summary>
		private XmlDocument xmlLicenses;
		private Panel panel1;
		private HelpProvider helpProvider1;

		/// <summary>
		/// Looked up first in the per-user application data folder and then beside the executable;
		/// saving always targets the per-user folder.
		/// </summary>
		private static string strPCFFile = "assay.pcf";
		public LicenseWindow()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			btOK.Click += new EventHandler(btOK_Click);
			btCancel.Click += new EventHandler(btCancel_Click);
			tbLicense1.KeyPress += new KeyPressEventHandler(tbLicense1_KeyPress);
			tbLicense1.KeyUp += new KeyEventHandler(tbLicense1_KeyUp);
			tbLicense2.KeyDown += new KeyEventHandler(tbLicense2_KeyDown);
			tbLicense2.KeyPress += new KeyPressEventHandler(tbLicense2_KeyPress);
			tbLicense2.KeyUp += new KeyEventHandler(tbLicense2_KeyUp);
			tbLicense3.KeyDown += new KeyEventHandler(tbLicense3_KeyDown);
			tbLicense3.KeyPress += new KeyPressEventHandler(tbLicense3_KeyPress);
			tbLicense3.KeyUp += new KeyEventHandler(tbLicense3_KeyUp);
			tbLicense4.KeyDown += new KeyEventHandler(tbLicense4_KeyDown);
			tbLicense4.KeyPress += new KeyPressEventHandler(tbLicense4_KeyPress);
			tbLicense4.KeyUp += new KeyEventHandler(tbLicense4_KeyUp);
			btAdd.Click += new EventHandler(btAdd_Click);
			// Order matters: updateGUIFromDOM reads xmlLicenses, so the document must be loaded
			// first; a missing or unparsable file throws out of the constructor here.
			readAndDecrypt();
			updateGUIFromDOM();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LicenseWindow));
			this.btOK = new System.Windows.Forms.Button();
			this.btCancel = new System.Windows.Forms.Button();
			this.PyroBitmap = new System.Windows.Forms.ImageList(this.components);
			this.lblLogga = new System.Windows.Forms.Label();
			this.lblEnterLicenseCode = new System.Windows.Forms.Label();
			this.tbLicense1 = new System.Windows.Forms.TextBox();
			this.tbLicense2 = new System.Windows.Forms.TextBox();
			this.tbLicense3 = new System.Windows.Forms.TextBox();
			this.tbLicense4 = new System.Windows.Forms.TextBox();
			this.btAdd = new System.Windows.Forms.Button();
			this.lvLicenses = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.panel1 = new System.Windows.Forms.Panel();
			this.helpProvider1 = new System.Windows.Forms.HelpProvider();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// btOK
			// 
			this.btOK.Enabled = false;
			this.btOK.Location = new System.Drawing.Point(392, 176);
			this.btOK.Name = "btOK";
			this.btOK.Size = new System.Drawing.Size(64, 24);
			this.btOK.TabIndex = 6;
			this.btOK.Text = "&OK";
			// 
			// btCancel
			// 
			this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btCancel.Location = new System.Drawing.Point(464, 176);
			this.btCancel.Name = "btCancel";
			this.btCancel.Size = new System.Drawing.Size(64, 24);
			this.btCancel.TabIndex = 7;
			this.btCancel.Text = "&Cancel";
			// 
			// PyroBitmap
			// 
			this.PyroBitmap.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("PyroBitmap.ImageStream")));
			this.PyroBitmap.TransparentColor = System.Drawing.Color.Transparent;
			this.PyroBitmap.Images.SetKeyName(0, "");
			// 
			// lblLogga
			// 
			this.lblLogga.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lblLogga.Image = global::GUIAssayDesign.Properties.Resources.Ralsatra_190_148;
			this.lblLogga.Location = new System.Drawing.Point(0, 0);
			this.lblLogga.Name = "lblLogga";
			this.lblLogga.Size = new System.Drawing.Size(214, 150);
			this.lblLogga.TabIndex = 2;
			// 
			// lblEnterLicenseCode
			// 
			this.lblEnterLicenseCode.Location = new System.Drawing.Point(256, 8);
			this.lblEnterLicenseCode.Name = "lblEnterLicenseCode";
			this.lblEnterLicenseCode.Size = new System.Drawing.Size(104, 16);
			this.lblEnterLicenseCode.TabIndex = 3;
			this.lblEnterLicenseCode.Text = "Enter license code:";
			// 
			// tbLicense1
			// 
			this.tbLicense1.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
			this.tbLicense1.Location = new System.Drawing.Point(256, 24);
			this.tbLicense1.MaxLength = 4;
			this.tbLicense1.Name = "tbLicense1";
			this.tbLicense1.Size = new System.Drawing.Size(48, 20);
			this.tbLicense1.TabIndex = 0;
			// 
			// tbLicense2
			// 
			this.tbLicense2.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
			this.tbLicense2.Location = new System.Drawing.Point(312, 24);
			this.tbLicense2.MaxLength = 4;
			this.tbLicense2.Name = "tbLicense2";
			this.tbLicense2.Size = new System.Drawing.Size(48, 20);
			this.tbLicense2.TabIndex = 1;
			// 
			// tbLicense3
			// 
			this.tbLicense3.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
			this.tbLicense3.Location = new System.Drawing.Point(368, 24);
			this.tbLicense3.MaxLength = 4;
			this.tbLicense3.Name = "tbLicense3";
			this.tbLicense3.Size = new System.Drawing.Size(48, 20);
			this.tbLicense3.TabIndex = 2;
			// 
			// tbLicense4
			// 
			this.tbLicense4.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
			this.tbLicense4.Location = new System.Drawing.Point(424, 24);
			this.tbLicense4.MaxLength = 4;
			this.tbLicense4.Name = "tbLicense4";
			this.tbLicense4.Size = new System.Drawing.Size(48, 20);
			this.tbLicense4.TabIndex = 3;
			// 
			// btAdd
			// 
			this.btAdd.Location = new System.Drawing.Point(480, 24);
			this.btAdd.Name = "btAdd";
			this.btAdd.Size = new System.Drawing.Size(48, 20);
			this.btAdd.TabIndex = 4;
			this.btAdd.Text = "&Add";
			// 
			// lvLicenses
			// 
			this.lvLicenses.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
			this.lvLicenses.FullRowSelect = true;
			this.lvLicenses.Location = new System.Drawing.Point(256, 56);
			this.lvLicenses.MultiSelect = false;
			this.lvLicenses.Name = "lvLicenses";
			this.lvLicenses.Size = new System.Drawing.Size(272, 112);
			this.lvLicenses.TabIndex = 5;
			this.lvLicenses.UseCompatibleStateImageBehavior = false;
			this.lvLicenses.View = System.Windows.Forms.View.Details;
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "Installed products";
			this.columnHeader1.Width = 268;
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.Color.White;
			this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panel1.Controls.Add(this.lblLogga);
			this.panel1.Location = new System.Drawing.Point(16, 16);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(216, 152);
			this.panel1.TabIndex = 8;
			// 
			// helpProvider1
			// 
			this.helpProvider1.HelpNamespace = "Assay_Design_SW_online_help.chm";
			// 
			// LicenseWindow
			// 
			this.AcceptButton = this.btOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btCancel;
			this.ClientSize = new System.Drawing.Size(544, 206);
			this.ControlBox = false;
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.lvLicenses);
			this.Controls.Add(this.btAdd);
			this.Controls.Add(this.tbLicense4);
			this.Controls.Add(this.tbLicense3);
			this.Controls.Add(this.tbLicense2);
			this.Controls.Add(this.tbLicense1);
			this.Controls.Add(this.lblEnterLicenseCode);
			this.Controls.Add(this.btCancel);
			this.Controls.Add(this.btOK);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "LicenseWindow";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "License";
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
		#region GUI Event handlers
		private void btAdd_Click(object sender, EventArgs e)
		{
			try
			{
				int i, j;
				// The four boxes are joined without separators, so ABCD, EFGH, IJKL and MNOP are
				// compared as ABCDEFGHIJKLMNOP; the boxes upper-case input and cap each at four
				// characters.
				string strLicense = tbLicense1.Text + tbLicense2.Text + tbLicense3.Text + tbLicense4.Text;
				string strInnerLicense;
				string[] strInnerLicenses;
				bool blFound = false;
				XmlNode productNode;
				XmlNodeList productNodeList = xmlLicenses.SelectNodes("pyroconfig/installed-products/product");
				// Check all product licenses, which license to add
				for(i = 0;i < productNodeList.Count;i++)
				{
					productNode = productNodeList.Item(i);
					strInnerLicense =productNode.SelectSingleNode("@license").InnerText;
					// Dispite that one product can have more than one license code
					strInnerLicenses = strInnerLicense.Split(':');
					// Lopp threw the different license codes to find if a match
					for (j=strInnerLicenses.GetLowerBound(0);j<=strInnerLicenses.GetUpperBound(0);j++)
					{
						// The loops do not stop at the first match, so a code listed under several
						// products marks every one of them installed.
						if (String.Compare(strInnerLicenses[j],strLicense) == 0)
						{
							productNode.SelectSingleNode("@installed").InnerText = "yes";
							blFound = true;
						}
					}
				}
				// If success save the installation properties to XML file
				if (blFound == true)
				{
					// The updated DOM is saved before the list is rebuilt; after a successful add,
					// Cancel is disabled and OK enabled, so the dialog is left through OK.
					encryptAndWrite();
					tbLicense1.Text = String.Empty;
					tbLicense2.Text = String.Empty;
					tbLicense3.Text = String.Empty;
					tbLicense4.Text = String.Empty;
					updateGUIFromDOM();
					btCancel.Enabled = false;
					btOK.Enabled = true;
				}
				else
				{
					// The boxes keep their contents on failure so the user can correct the code.
					MessageBox.Show("The license code you entered is not valid","Setup",
									MessageBoxButtons.OK,
									MessageBoxIcon.Information);
				}
			}
			catch
			{
			}
		}

		private void btOK_Click(object sender, EventArgs e)
		{
			try
			{
				// Save encrypted
				encryptAndWrite();
				// An empty list means no product is installed, which is reported to the caller as
				// Abort rather than OK; btCancel_Click applies the same rule.
				if (lvLicenses.Items.Count == 0)
				{
					DialogResult = DialogResult.Abort;
				}
				else
				{
					DialogResult = DialogResult.OK;
				}
				Close();
			}
			catch
			{
			}
		}
		private void tbLicense1_KeyDown(object sender, KeyEventArgs e)
		{
			try
			{
				if (e.KeyData == Keys.Right | e.KeyData == Keys.Down)
				{
					if (tbLicense1.SelectionStart == 4)
					{
						tbLicense2.Focus();
						tbLicense2.SelectionStart = 0;
					}
				}
			}
			catch
			{
			}
		}

		private void tbLicense2_KeyDown(object sender, KeyEventArgs e)
		{
			try
			{
				// Arrow keys cross to a neighbouring box only at its edge: Left or Up at position
				// 0 moves to the end of the previous box, and Right or Down at position 4, after
				// the last character, moves to the start of the next.
				if (e.KeyData == Keys.Left | e.KeyData == Keys.Up)
				{
					// Go to prev box if selection start = 0
					if (tbLicense2.SelectionStart == 0)
					{
						tbLicense1.Focus();
						tbLicense1.SelectionStart = tbLicense1.Text.Length;
					}
				}
				if (e.KeyData == Keys.Right | e.KeyData == Keys.Down)
				{
					if (tbLicense2.SelectionStart == 4)
					{
						tbLicense3.Focus();
						tbLicense3.SelectionStart = 0;
					}
				}
			}
			catch
			{
			}
		}

		private void tbLicense3_KeyDown(object sender, KeyEventArgs e)
		{
			try
			{
				if (e.KeyData == Keys.Left | e.KeyData == Keys.Up)
				{
					// Go to prev box if selection start = 0
					if (tbLicense3.SelectionStart == 0)
					{
						tbLicense2.Focus();
						tbLicense2.SelectionStart = tbLicense2.Text.Length;
					}
				}
				if (e.KeyData == Keys.Right | e.KeyData == Keys.Down)
				{
					if (tbLicense3.SelectionStart == 4)
					{
						tbLicense4.Focus();
						tbLicense4.SelectionStart = 0;
					}
				}
			}
			catch
			{
			}
		}

		private void tbLicense4_KeyDown(object sender, KeyEventArgs e)
		{
			try
			{
				// The last box has only a backward move; there is no box after it.
				if (e.KeyData == Keys.Left | e.KeyData == Keys.Up)
				{
					// Go to prev box if selection start = 0
					if (tbLicense4.SelectionStart == 0)
					{
						tbLicense3.Focus();
						tbLicense3.SelectionStart = tbLicense3.Text.Length;
					}
				}
			}
			catch
			{
			}
		}

		private void tbLicense1_KeyPress(object sender, KeyPressEventArgs e)
		{
			try
			{
				// Character 22 is what Ctrl+V produces. The clipboard text refills all four boxes
				// through pasteLicense instead of going into this box alone. If the clipboard
				// holds no text, pasteLicense fails on the null string, the catch swallows the
				// error, and this box is left empty.
				if (e.KeyChar == 22)
				{
					// Paste
					string l_stringClipboard = (string) Clipboard.GetDataObject().GetData(DataFormats.Text);
					tbLicense1.Text = String.Empty;
					pasteLicense(l_stringClipboard);
				}
			}
			catch
			{
			}
		}

		private void tbLicense2_KeyPress(object sender, KeyPressEventArgs e)
		{
			try
			{
				if (e.KeyChar == 22)
				{
					// Paste
					string l_stringClipboard = (string) Clipboard.GetDataObject().GetData(DataFormats.Text);
					tbLicense2.Text = String.Empty;
					pasteLicense(l_stringClipboard);
				}
				// Backspace, character 8, in an already empty box moves focus back to the previous
				// box.
				if (e.KeyChar == 8 && tbLicense2.Text.Length == 0)
				{
					//Back
					tbLicense1.Focus();
				}
			}
			catch
			{
			}
		}

		private void tbLicense3_KeyPress(object sender, KeyPressEventArgs e)
		{
			try
			{
				if (e.KeyChar == 22)
				{
					// Paste
					string l_stringClipboard = (string) Clipboard.GetDataObject().GetData(DataFormats.Text);	
					tbLicense3.Text = String.Empty;
					pasteLicense(l_stringClipboard);
				}
				if (e.KeyChar == 8 && tbLicense3.Text.Length == 0)
				{
					//Back
					tbLicense2.Focus();
				}
			}
			catch
			{
			}
		}

		private void tbLicense4_KeyPress(object sender, KeyPressEventArgs e)
		{
			try
			{
				if (e.KeyChar == 22)
				{
					// Paste
					string l_stringClipboard = (string) Clipboard.GetDataObject().GetData(DataFormats.Text);
					tbLicense4.Text = String.Empty;
					pasteLicense(l_stringClipboard);
				}
				if (e.KeyChar == 8 && tbLicense4.Text.Length == 0)
				{
					//Back
					tbLicense3.Focus();
				}
			}
			catch
			{
			}
		}

		private void btCancel_Click(object sender, EventArgs e)
		{
			try
			{
				if (lvLicenses.Items.Count == 0)
				{
					DialogResult = DialogResult.Abort;
				}
				else
				{
					DialogResult = DialogResult.Cancel;
				}
				Close();
			}
			catch
			{
			}
		}

		private void tbLicense1_KeyUp(object sender, KeyEventArgs e)
		{
			try
			{
				// After any key other than arrows, Tab, Shift or Backspace, a box that now holds
				// four characters passes focus on. Excluding those keys lets the user move back
				// into a full box without being pushed forward again.
				if (e.KeyData != Keys.Left && 
						e.KeyData != Keys.Up &&
						e.KeyData != Keys.Right && 
						e.KeyData != Keys.Down &&
						e.KeyCode != Keys.Tab &&
						e.KeyCode != Keys.ShiftKey &&
						e.KeyCode != Keys.Back)
				{
					if (tbLicense1.Text.Length == 4)
					{
						tbLicense2.Focus();
					}
				}
			}
			catch
			{
			}
		}

		private void tbLicense2_KeyUp(object sender, KeyEventArgs e)
		{
			try
			{
				if (e.KeyData != Keys.Left && 
					e.KeyData != Keys.Up &&
					e.KeyData != Keys.Right && 
					e.KeyData != Keys.Down &&
					e.KeyCode != Keys.Tab &&
					e.KeyCode != Keys.ShiftKey && 
					e.KeyCode != Keys.Back)
				{
					if (tbLicense2.Text.Length == 4)
					{
						tbLicense3.Focus();
					}
				}
			}
			catch
			{
			}

		}

		private void tbLicense3_KeyUp(object sender, KeyEventArgs e)
		{
			try
			{
				if (e.KeyData != Keys.Left && 
					e.KeyData != Keys.Up &&
					e.KeyData != Keys.Right && 
					e.KeyData != Keys.Down &&
					e.KeyCode != Keys.Tab &&
					e.KeyCode != Keys.ShiftKey &&
					e.KeyCode != Keys.Back)
				{
					if (tbLicense3.Text.Length == 4)
					{
						tbLicense4.Focus();
					}
				}
			}
			catch
			{
			}
		}

		private void tbLicense4_KeyUp(object sender, KeyEventArgs e)
		{
			try
			{
				if (e.KeyData != Keys.Left && 
					e.KeyData != Keys.Up &&
					e.KeyData != Keys.Right && 
					e.KeyData != Keys.Down &&
					e.KeyCode != Keys.Tab &&
					e.KeyCode != Keys.ShiftKey &&
					e.KeyCode != Keys.Back)
				{
					if (tbLicense4.Text.Length == 4)
					{
						// The last full box hands focus to Add, so Enter or Space can submit the
						// code next.
						btAdd.Focus();
					}
				}
			}
			catch
			{
			}
		}
		#endregion
		#region PCF file routines
		/// <summary>
		/// Static so callers can read the license document without opening the dialog. It decrypts
		/// with the same key, IV and algorithm choice as encryptAndWrite and parses the bytes as
		/// ASCII XML; a missing file in both locations throws from the FileStream constructor.
		/// </summary>
		public static XmlDocument LoadLicenses()
		{
			ASCIIEncoding ascEnc = new ASCIIEncoding();
			byte[] inputBytes;
			// Placeholder key material
			byte[] rgbKey = new Byte[16] {0x00, 0x00, 0x00, 0x00, 0x00,
										  0x00, 0x00, 0x00, 0x00, 0x00, 
										  0x00, 0x00, 0x00, 0x00, 0x00,
										  0x00};
			byte[] rgbIV = new Byte[16] {0x00, 0x00, 0x00, 0x00, 0x00,
										  0x00, 0x00, 0x00, 0x00, 0x00, 
										  0x00, 0x00, 0x00, 0x00, 0x00,
										  0x00};
			// Often when launced from VS.NET the file is located in bin dir.
			// But we also have a copy in Applications Data where the user
			// can update licence information.

			string l_licenseFile;
			l_licenseFile = strPCFFile;

			string l_FullName = Application.UserAppDataPath + "/" + l_licenseFile;
			if(!File.Exists(l_FullName))
			{
				l_FullName = Application.StartupPath + "/" + l_licenseFile;
			}
			String resultString = String.Empty;

			using (FileStream fs = new FileStream(l_FullName, FileMode.Open, FileAccess.Read))
			{
				// Sized to the encrypted file length, which is an upper bound on the decrypted
				// length because block padding only adds bytes.
				inputBytes = new byte[fs.Length];
				// SymmetricAlgorithm.Create returns the platform's default symmetric algorithm;
				// loading and saving must resolve to the same one for the file to round-trip.
				SymmetricAlgorithm des = SymmetricAlgorithm.Create();
				using (CryptoStream cs = new CryptoStream(fs, des.CreateDecryptor(rgbKey,rgbIV),CryptoStreamMode.Read))
				{
					cs.Read(inputBytes,0,inputBytes.Length);
					resultString = ascEnc.GetString(inputBytes,0,inputBytes.Length);
					XmlDocument objXML = new XmlDocument();
					objXML.LoadXml(resultString);
					return objXML;
				}
			}
		}
		/// <summary>
		/// Serialises the whole DOM, encrypts it and writes it to the per-user folder, so later
		/// LoadLicenses calls prefer this copy over the one beside the executable.
		/// </summary>
		private void encryptAndWrite()
		{
			byte[] inputBytes;
			// Placeholder key material
			byte[] rgbKey = new Byte[16] {0x00, 0x00, 0x00, 0x00, 0x00,
											 0x00, 0x00, 0x00, 0x00, 0x00, 
											 0x00, 0x00, 0x00, 0x00, 0x00,
											 0x00};
			byte[] rgbIV = new Byte[16] {0x00, 0x00, 0x00, 0x00, 0x00,
											0x00, 0x00, 0x00, 0x00, 0x00, 
											0x00, 0x00, 0x00, 0x00, 0x00,
											0x00};
			// Always save to Application Data on user based request
			string l_licenseFile;
			l_licenseFile = strPCFFile;
			string l_FullName = Application.UserAppDataPath + "/" + l_licenseFile;

			using (FileStream fs = new FileStream(l_FullName, FileMode.OpenOrCreate, FileAccess.Write))
			{
				string strTemp = xmlLicenses.OuterXml;
				// One byte per character holds because ASCII encoding emits exactly one byte per
				// char, substituting '?' for characters outside ASCII.
				inputBytes = new byte[strTemp.Length];
				SymmetricAlgorithm des = SymmetricAlgorithm.Create();
				using(CryptoStream cs = new CryptoStream(fs, des.CreateEncryptor(rgbKey, rgbIV), CryptoStreamMode.Write))
				{
					ASCIIEncoding ascEnc = new ASCIIEncoding();
					ascEnc.GetBytes(strTemp, 0, strTemp.Length, inputBytes, 0);
					// Disposing the CryptoStream at the end of the using block writes the final
					// padded block before the file stream closes.
					cs.Write(inputBytes, 0, inputBytes.Length);
				}
			}
		}
		private void readDecodedXML()
		{
			ASCIIEncoding ascEnc = new ASCIIEncoding();
			byte[] inputBytes;
			string strFileName = Application.ExecutablePath;
			string strPath = strFileName.Substring(0,(strFileName.LastIndexOf("\\")+1));
			using (FileStream fs = new FileStream(strPath + "okrypt.pcf", FileMode.Open, FileAccess.Read))
			{
				String resultString;
				inputBytes = new byte[fs.Length];
				fs.Read(inputBytes,0,inputBytes.Length);
				resultString = ascEnc.GetString(inputBytes,0,inputBytes.Length);
				xmlLicenses.LoadXml(resultString);
				fs.Close();
			}
		}
		#endregion
		#region XML DOM trigged GUI changes
		private void readAndDecrypt()
		{
			xmlLicenses = LoadLicenses();
		}

		/// <summary>
		/// Rebuilds the list from scratch on each call. It shows the name element of every product
		/// whose installed attribute is exactly "yes", except a product whose code is "ALL". A
		/// product lacking the installed, code or name node makes SelectSingleNode return null and
		/// the call throw.
		/// </summary>
		private void updateGUIFromDOM()
		{
			// Clear the list
			lvLicenses.Items.Clear();
			XmlNode		productNode;
			XmlNodeList productNodeList = xmlLicenses.SelectNodes("pyroconfig/installed-products/product");
			string strInstalled;
			string strCode;
			for(int i=0;i<productNodeList.Count;i++)
			{
				productNode = productNodeList.Item(i);
				strInstalled = productNode.SelectSingleNode("@installed").InnerText;
				strCode = productNode.SelectSingleNode("@code").InnerText;
				if ((String.Compare(strInstalled,"yes")==0) && (String.Compare(strCode,"ALL")!=0))
				{
					ListViewItem item = new ListViewItem(productNode.SelectSingleNode("name").InnerText);
					lvLicenses.Items.Add(item);
				}
			}
		}
		/// <summary>
		/// Spreads up to sixteen non-whitespace characters from the pasted text over the boxes,
		/// four each, and ignores the rest. For "ABCD EFGH IJKL MNOP", the spaces are skipped and
		/// counts 1–4, 5–8, 9–12 and 13–16 fill boxes one to four. Only whitespace is skipped, so a
		/// hyphen is counted as a character.
		/// </summary>
		private void pasteLicense(string strLicense)
		{
			int l_index;
			int l_count = 0;
			// Clear all boxes

			l_index = 0;
			tbLicense1.Text = String.Empty;
			tbLicense2.Text = String.Empty;
			tbLicense3.Text = String.Empty;
			tbLicense4.Text = String.Empty;
			while (l_count < 16 && l_index < strLicense.Length)
			{
				string strchar = strLicense.Substring(l_index,1);
				if (strchar.Trim().Length > 0)
				{
					l_count++;
					switch(l_count)
					{
						case 1:
						case 2:
						case 3:
						case 4:
							// Assigning SelectedText inserts at the caret, which appends here
							// because every box was cleared above.
							tbLicense1.SelectedText = strchar;
							break;
						case 5:
						case 6:
						case 7:
						case 8:
							tbLicense2.SelectedText = strchar;
							break;
						case 9:
						case 10:
						case 11:
						case 12:
							tbLicense3.SelectedText = strchar;
							break;
						case 13:
						case 14:
						case 15:
						case 16:
							tbLicense4.SelectedText = strchar;
							break;
					}
				}
				l_index = l_index + 1;
			}
		}
		#endregion
	}
}
