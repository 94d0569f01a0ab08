#region Using directives

using System;
using System.ComponentModel;
using System.IO;
using System.Drawing;
using System.Xml;
using System.Windows.Forms;
using System.Text;
using System.Globalization;

using Telvonix;
using Telvonix.SequenceFramework;
using FrameworkAssayDesign;
using Telvonix.Gui.Controls;
using Telvonix.SequenceFramework.Exceptions;

#endregion

namespace GUIAssayDesign
{
    /// <summary>
    /// Settings dialog with two modes. With an assay it edits a copy of that assay's settings and
    /// saves them back on OK. Without one it edits the default settings file and can push them to
    /// open assays.
    /// </summary>
    public class AssaySettings : System.Windows.Forms.Form
    {
		private CAssay			assay;
        private CProject		project;
		private bool			fromMain;
		private XmlDocument		xmlDoc;
		private Button btCancel;
		private Button btOk;
        private TreeView tvPCRSettings;
		private SettingsGrid settingsGrid;
		private Button btFactory;
		private Splitter splitter1;
		private Label lbWarning;
		private Button btSetDefault;
        private Button btGetDefault;
		private SplitContainer EditorAreaContainer;
        private TableLayoutPanel mainLayoutTable;
        private TableLayoutPanel buttonLayoutTable;
		private Container components;
		private RowStyle _OrigWarningRowStyle = new RowStyle();
		private HelpProvider helpProvider1;

		#region Constructors + Dispose
		/// <summary>
		/// Defaults mode: assay stays null, so LoadXMLSettings reads the default file and
		/// PopulateTree lists every application type.
		/// </summary>
		public AssaySettings(CProject project, bool analysisResult)
		{
			InitializeComponent();
			HideWarningRow();

			this.project = project;
			fromMain = true;

			if ( analysisResult )
			{
				ShowWarning( "Please re-analyze to apply the new settings." );				
			}
			
			this.Text = "Default Assay Settings";
			btGetDefault.Visible		= false;
			btOk.Visible				= false;
			btOk.Enabled				= false;
			// OK is hidden and disabled in this mode, so Set As Default takes row 4, just above
			// Cancel.
			buttonLayoutTable.Controls.Add( btSetDefault, 0, 4 );
			xmlDoc						= new XmlDocument();
			
			LoadXMLSettings();
			PopulateTree();

			// The grid starts empty even though PopulateTree has just selected a leaf.
			settingsGrid.SettingsXml	= null;
			settingsGrid.Caption		= String.Empty;
		}

        public AssaySettings(CAssay currentAssay, CProject project, bool analysisResult)
		{
			InitializeComponent();
			HideWarningRow();

			assay			= currentAssay;
			this.project	= project;
			fromMain		= false;
			
			if ( analysisResult )
			{
				ShowWarning( "Please re-analyze to apply the new settings." );				
			}

            // PathToName can return null, in which case the assay name is used for the title.
            string s = assay.PathToName();
            this.Text = "Current Assay Settings - " + ((s != null) ? s : assay.AssayName) ;
			xmlDoc			= new XmlDocument();
			
			LoadXMLSettings();
			PopulateTree();

			settingsGrid.SettingsXml	= null;
			settingsGrid.Caption		= String.Empty;
		}

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing)
            {
				//  Explicitly call dispose when objects are present.
				if( null != components)
                {
                    components.Dispose();
				}
			}
            base.Dispose( disposing );
		}
		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AssaySettings));
			this.btCancel = new System.Windows.Forms.Button();
			this.btOk = new System.Windows.Forms.Button();
			this.tvPCRSettings = new System.Windows.Forms.TreeView();
			this.settingsGrid = new Telvonix.Gui.Controls.SettingsGrid();
			this.btFactory = new System.Windows.Forms.Button();
			this.btSetDefault = new System.Windows.Forms.Button();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.lbWarning = new System.Windows.Forms.Label();
			this.btGetDefault = new System.Windows.Forms.Button();
			this.EditorAreaContainer = new System.Windows.Forms.SplitContainer();
			this.mainLayoutTable = new System.Windows.Forms.TableLayoutPanel();
			this.buttonLayoutTable = new System.Windows.Forms.TableLayoutPanel();
			this.helpProvider1 = new System.Windows.Forms.HelpProvider();
			this.EditorAreaContainer.Panel1.SuspendLayout();
			this.EditorAreaContainer.Panel2.SuspendLayout();
			this.EditorAreaContainer.SuspendLayout();
			this.mainLayoutTable.SuspendLayout();
			this.buttonLayoutTable.SuspendLayout();
			this.SuspendLayout();
			// 
			// btCancel
			// 
			this.btCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btCancel.BackColor = System.Drawing.SystemColors.Control;
			this.btCancel.CausesValidation = false;
			this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btCancel.Location = new System.Drawing.Point(3, 354);
			this.btCancel.Name = "btCancel";
			this.helpProvider1.SetShowHelp(this.btCancel, true);
			this.btCancel.Size = new System.Drawing.Size(96, 25);
			this.btCancel.TabIndex = 27;
			this.btCancel.Text = "Cancel";
			this.btCancel.UseVisualStyleBackColor = false;
			this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
			// 
			// btOk
			// 
			this.btOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btOk.BackColor = System.Drawing.SystemColors.Control;
			this.btOk.Location = new System.Drawing.Point(3, 323);
			this.btOk.Name = "btOk";
			this.helpProvider1.SetShowHelp(this.btOk, true);
			this.btOk.Size = new System.Drawing.Size(96, 25);
			this.btOk.TabIndex = 26;
			this.btOk.Text = "OK";
			this.btOk.UseVisualStyleBackColor = false;
			this.btOk.Click += new System.EventHandler(this.btOk_Click);
			// 
			// tvPCRSettings
			// 
			this.tvPCRSettings.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tvPCRSettings.ForeColor = System.Drawing.SystemColors.WindowText;
			this.tvPCRSettings.HideSelection = false;
			this.tvPCRSettings.Location = new System.Drawing.Point(0, 0);
			this.tvPCRSettings.MinimumSize = new System.Drawing.Size(100, 0);
			this.tvPCRSettings.Name = "tvPCRSettings";
			this.helpProvider1.SetShowHelp(this.tvPCRSettings, true);
			this.tvPCRSettings.Size = new System.Drawing.Size(200, 382);
			this.tvPCRSettings.TabIndex = 51;
			this.tvPCRSettings.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tvPCRSettings_AfterSelect);
			// 
			// settingsGrid
			// 
			this.settingsGrid.AutoValidate = System.Windows.Forms.AutoValidate.EnableAllowFocusChange;
			this.settingsGrid.Caption = null;
			this.settingsGrid.ColumnWidth = 246;
			this.settingsGrid.Dock = System.Windows.Forms.DockStyle.Fill;
			this.settingsGrid.Location = new System.Drawing.Point(0, 0);
			this.settingsGrid.MinimumSize = new System.Drawing.Size(100, 50);
			this.settingsGrid.Name = "settingsGrid";
			this.settingsGrid.SettingsXml = null;
			this.helpProvider1.SetShowHelp(this.settingsGrid, true);
			this.settingsGrid.Size = new System.Drawing.Size(368, 382);
			this.settingsGrid.TabIndex = 52;
			// 
			// btFactory
			// 
			this.btFactory.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btFactory.CausesValidation = false;
			this.btFactory.Location = new System.Drawing.Point(3, 3);
			this.btFactory.Name = "btFactory";
			this.helpProvider1.SetShowHelp(this.btFactory, true);
			this.btFactory.Size = new System.Drawing.Size(96, 25);
			this.btFactory.TabIndex = 53;
			this.btFactory.Text = "Get Factory";
			this.btFactory.Click += new System.EventHandler(this.btFactory_Click);
			// 
			// btSetDefault
			// 
			this.btSetDefault.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btSetDefault.Location = new System.Drawing.Point(3, 65);
			this.btSetDefault.Name = "btSetDefault";
			this.helpProvider1.SetShowHelp(this.btSetDefault, true);
			this.btSetDefault.Size = new System.Drawing.Size(96, 25);
			this.btSetDefault.TabIndex = 54;
			this.btSetDefault.Text = "Set As Default";
			this.btSetDefault.Click += new System.EventHandler(this.btSetDefault_Click);
			// 
			// splitter1
			// 
			this.splitter1.Location = new System.Drawing.Point(0, 0);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(3, 408);
			this.splitter1.TabIndex = 55;
			this.splitter1.TabStop = false;
			// 
			// lbWarning
			// 
			this.lbWarning.BackColor = System.Drawing.SystemColors.ControlLight;
			this.lbWarning.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.mainLayoutTable.SetColumnSpan(this.lbWarning, 2);
			this.lbWarning.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lbWarning.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.lbWarning.Location = new System.Drawing.Point(3, 388);
			this.lbWarning.Margin = new System.Windows.Forms.Padding(3, 0, 3, 3);
			this.lbWarning.Name = "lbWarning";
			this.helpProvider1.SetShowHelp(this.lbWarning, true);
			this.lbWarning.Size = new System.Drawing.Size(680, 17);
			this.lbWarning.TabIndex = 56;
			this.lbWarning.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// btGetDefault
			// 
			this.btGetDefault.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btGetDefault.CausesValidation = false;
			this.btGetDefault.Location = new System.Drawing.Point(3, 34);
			this.btGetDefault.Name = "btGetDefault";
			this.helpProvider1.SetShowHelp(this.btGetDefault, true);
			this.btGetDefault.Size = new System.Drawing.Size(96, 25);
			this.btGetDefault.TabIndex = 57;
			this.btGetDefault.Text = "Get Default";
			this.btGetDefault.Click += new System.EventHandler(this.btGetDefault_Click);
			// 
			// EditorAreaContainer
			// 
			this.EditorAreaContainer.Dock = System.Windows.Forms.DockStyle.Fill;
			this.EditorAreaContainer.Location = new System.Drawing.Point(3, 3);
			this.EditorAreaContainer.Name = "EditorAreaContainer";
			// 
			// EditorAreaContainer.Panel1
			// 
			this.EditorAreaContainer.Panel1.Controls.Add(this.tvPCRSettings);
			this.EditorAreaContainer.Panel1MinSize = 100;
			// 
			// EditorAreaContainer.Panel2
			// 
			this.EditorAreaContainer.Panel2.Controls.Add(this.settingsGrid);
			this.EditorAreaContainer.Panel2MinSize = 100;
			this.EditorAreaContainer.Size = new System.Drawing.Size(572, 382);
			this.EditorAreaContainer.SplitterDistance = 200;
			this.EditorAreaContainer.TabIndex = 58;
			// 
			// mainLayoutTable
			// 
			this.mainLayoutTable.ColumnCount = 2;
			this.mainLayoutTable.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.mainLayoutTable.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 108F));
			this.mainLayoutTable.Controls.Add(this.EditorAreaContainer, 0, 0);
			this.mainLayoutTable.Controls.Add(this.lbWarning, 0, 1);
			this.mainLayoutTable.Controls.Add(this.buttonLayoutTable, 1, 0);
			this.mainLayoutTable.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mainLayoutTable.Location = new System.Drawing.Point(3, 0);
			this.mainLayoutTable.MinimumSize = new System.Drawing.Size(200, 0);
			this.mainLayoutTable.Name = "mainLayoutTable";
			this.mainLayoutTable.RowCount = 2;
			this.mainLayoutTable.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.mainLayoutTable.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			this.mainLayoutTable.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			this.helpProvider1.SetShowHelp(this.mainLayoutTable, true);
			this.mainLayoutTable.Size = new System.Drawing.Size(686, 408);
			this.mainLayoutTable.TabIndex = 60;
			// 
			// buttonLayoutTable
			// 
			this.buttonLayoutTable.ColumnCount = 1;
			this.buttonLayoutTable.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.buttonLayoutTable.Controls.Add(this.btCancel, 0, 5);
			this.buttonLayoutTable.Controls.Add(this.btFactory, 0, 0);
			this.buttonLayoutTable.Controls.Add(this.btOk, 0, 4);
			this.buttonLayoutTable.Controls.Add(this.btGetDefault, 0, 1);
			this.buttonLayoutTable.Controls.Add(this.btSetDefault, 0, 2);
			this.buttonLayoutTable.Dock = System.Windows.Forms.DockStyle.Fill;
			this.buttonLayoutTable.Location = new System.Drawing.Point(581, 3);
			this.buttonLayoutTable.Name = "buttonLayoutTable";
			this.buttonLayoutTable.RowCount = 6;
			this.buttonLayoutTable.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 31F));
			this.buttonLayoutTable.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 31F));
			this.buttonLayoutTable.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 31F));
			this.buttonLayoutTable.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.buttonLayoutTable.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 31F));
			this.buttonLayoutTable.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 31F));
			this.helpProvider1.SetShowHelp(this.buttonLayoutTable, true);
			this.buttonLayoutTable.Size = new System.Drawing.Size(102, 382);
			this.buttonLayoutTable.TabIndex = 59;
			// 
			// helpProvider1
			// 
			this.helpProvider1.HelpNamespace = "Assay_Design_SW_online_help.chm";
			// 
			// AssaySettings
			// 
			this.AcceptButton = this.btOk;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btCancel;
			this.ClientSize = new System.Drawing.Size(689, 408);
			this.Controls.Add(this.mainLayoutTable);
			this.Controls.Add(this.splitter1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(270, 270);
			this.Name = "AssaySettings";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Assay Settings";
			this.EditorAreaContainer.Panel1.ResumeLayout(false);
			this.EditorAreaContainer.Panel2.ResumeLayout(false);
			this.EditorAreaContainer.ResumeLayout(false);
			this.mainLayoutTable.ResumeLayout(false);
			this.buttonLayoutTable.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region Helper methods
		/// <summary>
		/// Gets the assay settings if exists, otherwise the default settings.
		/// </summary>
		private void LoadXMLSettings()
		{
			// In assay mode the assay's settings root is imported into a fresh document, so grid
			// edits reach the assay only through SaveSettings. Any failure is swallowed. A
			// document left without a Setup element yields no root nodes, and PopulateTree's
			// lookup of Nodes[0] then throws into its own message box.
			try
			{
				if ( assay != null )
				{
					xmlDoc		= new XmlDocument();
					xmlDoc.AppendChild( xmlDoc.ImportNode( assay.AllSettings().DocumentElement, true ) );
				}
				else
				{
					string filename;
					xmlDoc = CAssayXMLUtils.LoadDefaultSettings( out filename );
				}
			}
			catch
			{}
		}

		/// <summary>
		/// Creates a treenode using the information stored in the source tree node
		/// </summary>
		/// <param name="xNode">Source XmlNode</param>
		/// <returns>TreeNode</returns>
		public static TreeNode CreateTreeNode(XmlNode xNode) 
		{
			// The label comes from the "name" attribute, else the element name. Tag holds the
			// source node that AfterSelect binds to the grid. Callers null it for pure group
			// nodes.
			XmlAttribute xAttr = xNode.Attributes["name"];
			TreeNode tNode;
			if (xAttr == null) 
			{
				tNode = new TreeNode(xNode.Name);
			} 
			else 
			{
				tNode	= new TreeNode (xAttr.InnerText);
			}
			tNode.Tag  = xNode;

			return tNode;
		}
		
		/// <summary>
		/// PopulateTree is used to create a tree list of all the xml settings
		/// </summary>
		private void PopulateTree()
		{
			try
			{
				XmlNodeList	nodeList;

				// first clear the tree
                tvPCRSettings.Nodes.Clear();
				// Assay mode shows only the assay's own application type; defaults mode shows all
				// of them.
				string path = assay == null ? "Setup/*" : "Setup/" + assay.ApplicationType;
                nodeList = xmlDoc.SelectNodes( path );
                foreach (XmlNode xn in nodeList) 
				{
					if(xn is XmlElement) 
					{
						// create the node
						TreeNode treeRootNode	= CreateTreeNode(xn);
						// A null Tag makes AfterSelect ignore the root, so selecting it leaves the
						// grid unchanged.
						treeRootNode.Tag		= null;
						tvPCRSettings.Nodes.Add(treeRootNode);
						AddNode(xn, treeRootNode );
					}
				}
				// Expand all the nodes
				tvPCRSettings.ExpandAll();

				// Select the first leaf node
				TreeNode firstLeaf = tvPCRSettings.Nodes[ 0 ];
				// Descends through first children so the grid opens on a concrete setting rather
				// than a group.
				while ( firstLeaf.Nodes.Count > 0 )
				{
					firstLeaf = firstLeaf.Nodes[ 0 ];
				}
				tvPCRSettings.SelectedNode = firstLeaf;
			}
			catch(XmlException xmle)
			{
				System.Windows.Forms.MessageBox.Show(xmle.Message);
			}
			catch(Exception exp)
			{
				System.Windows.Forms.MessageBox.Show(exp.Message);
			}
		}

		/// <summary>
		/// Adds all nodes into the tree.
		/// </summary>
		/// <param name="inXmlNode">Current working XmlNode</param>
		/// <param name="inTreeNode">TreeNode pointing to the current working node in the tree.</param>
		private void AddNode(XmlNode inXmlNode, TreeNode inTreeNode)
		{
			// Only nodes with editable="true" and a type other than "list" are shown as editable.
			// Comments are skipped.
			if (inXmlNode.HasChildNodes) 
			{
				XmlNodeList nodeList = inXmlNode.ChildNodes;
				XmlNode cn;

				for (int i = 0; i < nodeList.Count; i++) 
				{    
					cn = inXmlNode.ChildNodes[i];
					// Skip comment nodes
					if ( !( cn is XmlComment ) )
					{
						// Skip lists
						XmlNode listAttrNode = cn.Attributes["type"];
						// hack just to skip the translation nodes since they are also of the type "list"
						XmlNode editable = cn.Attributes["editable"];
						if ( editable != null && editable.InnerText.ToLower().Equals( "true" ) )
						{
							if ( listAttrNode == null || ! (listAttrNode.InnerText.ToLower().Equals( "list" )) )
							{
								try
								{
									if ( cn.ChildNodes.Count > 1 )
									{
										TreeNode treeNode	= CreateTreeNode( cn );
										inTreeNode.Nodes.Add(treeNode);
										AddNode( cn, treeNode);
									}
									else
									{
										// don't add a child node if there is only one child
										TreeNode treeNode = CreateTreeNode( cn );
										if ( treeNode.Nodes.Count > 1 )
										{
											inTreeNode.Nodes.Add(treeNode);
										}
										else if ( treeNode.Nodes.Count > 0 )
										{
											inTreeNode.Nodes.Add(treeNode.Nodes[ 0 ]);
										}
									}
								}
								catch (Exception ex )
								{
									System.Windows.Forms.MessageBox.Show(ex.Message);
								}
							}
						}
						else
						{
							// A non-editable container is kept only if its subtree produced nodes.
							// A single resulting child is hoisted in place of the container, so
							// one-item levels never appear. Non-editable nodes with at most one
							// child are dropped.
							if ( cn.ChildNodes.Count > 1 )
							{
								TreeNode treeNode	= CreateTreeNode( cn );	
								treeNode.Tag		= null;
								AddNode( cn, treeNode);
								if ( treeNode.Nodes.Count > 1 )	// only add if there are editable child nodes
								{
									inTreeNode.Nodes.Add(treeNode);
								}
								else if ( treeNode.Nodes.Count > 0 )
								{
									inTreeNode.Nodes.Add(treeNode.Nodes[ 0 ]);
								}
							}
						}
					}
				}
			} 
			else 
			{
				inTreeNode.Text = inXmlNode.OuterXml.Trim();
			}
		}

		private void tvPCRSettings_BeforeSelect(object sender, System.Windows.Forms.TreeViewCancelEventArgs e)
		{
			if (! this.ValidateChildren() )
			{
				e.Cancel	= true;
			}
		}
		
		/// <summary>
		/// Used to reflect the current selcted node to the property grid.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void tvPCRSettings_AfterSelect(object sender, 
			System.Windows.Forms.TreeViewEventArgs e)
		{
			try
			{
				tvPCRSettings.Focus(); // needed to change focus in order for the validation to
				// happen. Also needed when waiting for an error MessageBox to appear.
				TreeNode	tn				= tvPCRSettings.SelectedNode;
				string		strSelectedNode = tn.Text;
				if ( tn.Tag != null )	// tag is null if node has child nodes >>> don't use the look up
				{
					XmlNode xnNode	= (XmlNode)tn.Tag;
					
					settingsGrid.Caption = strSelectedNode;
					settingsGrid.SettingsXml = xnNode;
				}
			}
			catch
			{}
		}

		/// <summary>
		/// Save the settings to a CAssay object
		/// </summary>
		private void SaveSettings(CAssay assay)
		{
			try
			{
				assay.ImportAlgorithmSettings(xmlDoc);
			}
            catch (Exception ex)
			{
				throw new PyroException("Failed to save settings to CAssay. ", ex);
			}
		}

		
		/// <summary>
		/// Save the doc to disk
		/// </summary>
		/// <param name="xDoc">XmlDocument that holds all the settings</param>
		private void SaveDefaultToXML(XmlDocument xDoc)
		{
			try
			{
                // This is the same per-user file that Get Default reads first.
                xDoc.Save( Application.UserAppDataPath + "/AssaySetup.xml" );
			}
			catch ( Exception ex )
			{
				throw new Exception( "Cannot save " + Application.UserAppDataPath + "/AssaySetup.xml", ex );
			}
		}
		
		/// <summary>
		/// The newline goes only between entries, so the message box text has no leading blank
		/// line. Each line reads "&lt;type&gt;: &lt;message&gt;".
		/// </summary>
		private static void AppendErrorStr( StringBuilder sb, string apptype, string message )
		{
			if ( sb.Length != 0 )
			{
				sb.Append( Environment.NewLine );
			}

			sb.Append( apptype );
			sb.Append( ": " );
			sb.Append( message );
		}

		private bool ValidateSettings()
		{			
			XmlNode setupNode = xmlDoc.SelectSingleNode( "Setup" );

			// LCID 1033 with user overrides off fixes '.' as the decimal separator, so values like
			// 0.2 parse the same on any user locale.
			CultureInfo cInfo = new CultureInfo(1033, false);

			StringBuilder	errStr	= new StringBuilder();

			// ValidationConstraints.None validates every child control. A grid edit that fails its
			// own validation stops here, before the XML is read.
			if ( ! ValidateChildren( ValidationConstraints.None ) )
			{
				return false;
			}

			// Every application type element is checked, and all messages are collected into one
			// box rather than stopping at the first.
			foreach( XmlNode appTypeNode in setupNode.ChildNodes )
			{
				XmlElement theNode = appTypeNode as XmlElement;
				if ( theNode != null )
				{
					// Parse settings
					string appType		= theNode.Name;

					// Each path must exist and hold a number. A missing node or malformed text
					// throws out of this method instead of adding a message.
					int minPCRPrimerLength = 
						int.Parse( theNode.SelectSingleNode( "PCRPrimerDesign/GeneralSettings/MinPrimerLength" ).InnerText, cInfo );
					int maxPCRPrimerLength = 
						int.Parse( theNode.SelectSingleNode( "PCRPrimerDesign/GeneralSettings/MaxPrimerLength" ).InnerText, cInfo );
					int maxPCRPrimerLengthInAnalysis	= 
						int.Parse( theNode.SelectSingleNode( "PCRPrimerDesign/PCRPrimerAnalysis/MaxPrimerLengthToAnalyze" ).InnerText, cInfo );
					int minAmpliconLength	=
						int.Parse( theNode.SelectSingleNode( "PCRPrimerDesign/GeneralSettings/MinAmpliconLength" ).InnerText, cInfo );
					int optimalAmpliconLength =
						int.Parse( theNode.SelectSingleNode( "PCRPrimerDesign/GeneralSettings/OptimalAmpliconLength" ).InnerText, cInfo );
					int maxAmpliconLength	=
						int.Parse( theNode.SelectSingleNode( "PCRPrimerDesign/GeneralSettings/MaxAmpliconLength" ).InnerText, cInfo );
					double primerConc		=
						double.Parse( theNode.SelectSingleNode( "PCRPrimerDesign/GeneralSettings/MeltingTemperatureAnalysis/MethodParameters/PrimerConcentration" ).InnerText, cInfo );
					double minTMPrimer	=
						double.Parse( theNode.SelectSingleNode( "PCRPrimerDesign/GeneralSettings/MeltingTemperatureAnalysis/MethodParameters/MinimumTemperature" ).InnerText, cInfo );
					double maxTMPrimer	=
						double.Parse( theNode.SelectSingleNode( "PCRPrimerDesign/GeneralSettings/MeltingTemperatureAnalysis/MethodParameters/MaximumTemperature" ).InnerText, cInfo );

					int minSeqPrimerLength = 
						int.Parse( theNode.SelectSingleNode( "SequencingPrimerDesign/GeneralSettings/MinPrimerLength" ).InnerText, cInfo );
					int maxSeqPrimerLength = 
						int.Parse( theNode.SelectSingleNode( "SequencingPrimerDesign/GeneralSettings/MaxPrimerLength" ).InnerText, cInfo );
					int maxSeqPrimerLengthInAnalysis	=
						int.Parse( theNode.SelectSingleNode( "SequencingPrimerDesign/SequencingPrimerAnalysis/MaxPrimerLengthToAnalyze" ).InnerText, cInfo );
					int minDist			=
						int.Parse( theNode.SelectSingleNode( "SequencingPrimerDesign/GeneralSettings/MinDistance" ).InnerText, cInfo );
					int maxDist			=
						int.Parse( theNode.SelectSingleNode( "SequencingPrimerDesign/GeneralSettings/MaxDistance" ).InnerText, cInfo );

					int primerSetCount	=
						int.Parse( theNode.SelectSingleNode( "PrimerSetDesign/PrimerSetCount" ).InnerText, cInfo );
					int minOverhang		=
						int.Parse( theNode.SelectSingleNode( "PrimerSetDesign/MinSeqPrimerOverhang" ).InnerText, cInfo );

					// Applicate rules
					//
					if ( minPCRPrimerLength <= 0 )
					{
						AppendErrorStr( errStr, appType, "PCR primers must be at least one nt long. You entered length " + minPCRPrimerLength + "." );
					}

					// Equal minimum and maximum lengths are allowed. For example, min 20 and max
					// 20 passes, while min 24 and max 18 fails.
					if ( minPCRPrimerLength > maxPCRPrimerLength )
					{
						AppendErrorStr( errStr, appType, "The maximum PCR primer length (" + maxPCRPrimerLength + ") can not be shorter than the minimum PCR primer length (" + minPCRPrimerLength + ")." );
					}

					if ( maxPCRPrimerLength > maxPCRPrimerLengthInAnalysis )
					{
						AppendErrorStr( errStr, appType, "The maximum PCR primer length (" + maxPCRPrimerLength + ") can not be longer than " + maxPCRPrimerLengthInAnalysis.ToString() + "." );
					}
					
					if ( minAmpliconLength <= 0 )
					{
						AppendErrorStr( errStr, appType, "The amplicon must be at least one nt long. You entered minimum length " + minAmpliconLength + "." );
					}

					// Amplicon lengths are strict: max must exceed min, so min 100 and max 100
					// fails.
					if ( maxAmpliconLength <= minAmpliconLength )
					{
						AppendErrorStr( errStr, appType, "The maximum amplicon length (" + maxAmpliconLength + ") must be longer than the minimum length (" + minAmpliconLength + ")." );
					}

					// The optimum may equal either bound. For example, 80 to 200 with optimum 200
					// passes.
					if ( optimalAmpliconLength > maxAmpliconLength || optimalAmpliconLength < minAmpliconLength )
					{
						AppendErrorStr( errStr, appType, "The optimal amplicon length (" + optimalAmpliconLength + ") must be shorter than the maximum amplicon length (" + maxAmpliconLength + ") and bigger than the minimum length (" + minAmpliconLength + ")." );
					}

					if ( primerConc < 0.0 )
					{
						AppendErrorStr( errStr, appType, "The primer concentration can not be smaller than 0.0 µM. You have entered " + primerConc + " µM." );
					}

					if ( minTMPrimer < 0.0 )
					{
						AppendErrorStr( errStr, appType, "The minimum pcr primer melting temperature can not be smaller than 0.0 °C. You have entered " + minTMPrimer + " °C." );
					}

					if ( maxTMPrimer < minTMPrimer )
					{
						AppendErrorStr( errStr, appType, "The minimum pcr primer melting temperature (" + minTMPrimer + " °C) must be below the maximum melting temperature (" + maxTMPrimer + " °C)." );
					}

					if ( minSeqPrimerLength <= 0 )
					{
						AppendErrorStr( errStr, appType, "Sequence primers must be at least one nt long. You entered length " + minSeqPrimerLength + "." );
					}

					if ( minSeqPrimerLength > maxSeqPrimerLength )
					{
						AppendErrorStr( errStr, appType, "The maximum sequence primer length (" + maxSeqPrimerLength + ") can not be shorter than the minimum sequence primer length (" + minSeqPrimerLength + ")." );
					}

					if ( maxSeqPrimerLength > maxSeqPrimerLengthInAnalysis )
					{
						AppendErrorStr( errStr, appType, "The maximum sequence primer length (" + maxSeqPrimerLength + ") can not be longer than " + maxSeqPrimerLengthInAnalysis.ToString() + "." );
					}

					if ( minDist < 0 )
					{
						AppendErrorStr( errStr, appType, "The minum distance from the target region must be zero or longer. You entered distance " + minDist + "." );
					}

					if ( minDist > maxDist )
					{
						AppendErrorStr( errStr, appType, "The maximum distance from the target region (" + maxDist + ") can not be shorter than the minimum distance (" + minDist + ")." );
					}

					// The primer set count must lie in 1..1000 inclusive.
					if ( primerSetCount < 1 )
					{
						AppendErrorStr( errStr, appType, "You must generate at least one primer set. You have entered " + primerSetCount + "." );
					}

					if ( primerSetCount > 1000 )
					{
						AppendErrorStr( errStr, appType, "You can not generate more than 1000 primer sets. You have entered " + primerSetCount + "." );
					}

					if ( minOverhang < 0 )
					{
						AppendErrorStr( errStr, appType, "The minimum sequence primer / pcr primer overhang must not be less than zero. You have entered " + minOverhang + "." );
					}

					double minTMSeqPrimer	=
						double.Parse( theNode.SelectSingleNode( "SequencingPrimerDesign/GeneralSettings/MeltingTemperatureAnalysis/MethodParameters/MinimumTemperature" ).InnerText, cInfo );
					double maxTMSeqPrimer	=
						double.Parse( theNode.SelectSingleNode( "SequencingPrimerDesign/GeneralSettings/MeltingTemperatureAnalysis/MethodParameters/MaximumTemperature" ).InnerText, cInfo );

					if ( minTMSeqPrimer < 0.0 )
					{
						AppendErrorStr( errStr, appType, String.Format( "The minimum sequencing primer melting temperature can not be smaller than 0.0 °C. You have entered {0}.", minTMSeqPrimer ) );
					}

					if ( minTMSeqPrimer > maxTMSeqPrimer )
					{
						AppendErrorStr( errStr, appType, String.Format( "The minimum sequencing primer melting temperature ({0}) must be below the maximum ({1}).", minTMSeqPrimer, maxTMSeqPrimer ) );
					}
				}
			}

			if ( errStr.Length != 0 )
			{
				System.Windows.Forms.MessageBox.Show( this, errStr.ToString(), "Error in settings", MessageBoxButtons.OK, MessageBoxIcon.Warning );
				return false;
			}

			return true;
		}
		
		private void btOk_Click( object sender, EventArgs e)
		{
			try
			{
				if ( ValidateSettings() )
				{
					// ClearAnalysisResults asks the user and returns whether to proceed. Settings
					// are saved only on true, but the dialog closes either way once validation
					// passes. This handler is reachable only in assay mode, since OK is hidden
					// otherwise.
					if ( assay.ClearAnalysisResults("Assay results will be lost if assay settings are changed.\nDo you want to proceed?", CAssay.WhatToClear.AnalysisResults | CAssay.WhatToClear.ActivePrimerSet ) )
					{
						SaveSettings( assay );						
					}
					Close();
				}
			}
			catch (Exception) 
			{			

			}
		}

		private void btCancel_Click( object sender, EventArgs e)
		{
			try
			{
				// Disabling auto-validation lets the form close while a grid field holds an
				// invalid value. The button itself also has CausesValidation off.
				this.AutoValidate	= AutoValidate.Disable;
				Close();
			}
			catch
			{
			}
		}

		private void btSetDefault_Click( object sender, EventArgs e)
		{
			try
			{
				if ( ! ValidateSettings() )	// validate first
				{
					return;
				}
				DialogResult dr;
				// Starts as No, so with no open assays the code skips straight to saving the
				// default file.
				dr	= DialogResult.No;
				if ( project.AssayList.Count > 0 )
				{
					dr	= MessageBox.Show( this, "Do you want to apply your new default settings to all open assays? If you choose no, the new settings will only be applied to new assays. ",
						"Default Assay Settings", 
						MessageBoxButtons.YesNoCancel,
						MessageBoxIcon.Question);
					
					if ( dr == DialogResult.Yes )	// user wants the settings applied to open assays
					{
						dr	= MessageBox.Show( this, "Do you want to apply your new default settings to all open assays, including the assays with analysis results? If you choose Yes, the analysis results of all your open assays will be deleted. If you choose No, only assays without analysis results will get new settings. ",
							"Default Assay Settings", 
							MessageBoxButtons.YesNoCancel,
							MessageBoxIcon.Question);
					
						if ( dr == DialogResult.Yes )	// user also wants results deleted
						{
							// save new settings to assays
							foreach ( CAssay assay in project.AssayList )
							{
								// Assays that are currently analyzing are never updated, in either
								// branch.
								if ( ! assay.Analyzing )
								{
									SaveSettings( assay );
								}
							}
						}
						else if ( dr == DialogResult.No )	// user don't want results deleted
						{
							// save new settings to the assays without results
							foreach ( CAssay assay in project.AssayList )
							{
								if ( ! assay.Analyzing )
								{
									// "Without results" means no combination results and no active
									// PCR or sequencing primer.
									if ( ( assay.Results.CombinationResults == null ||
										assay.Results.CombinationResults.Count <= 0 ) &&
										( assay.ActiveFwdPCRPrimer == null &&
										assay.ActiveRevPCRPrimer == null &&
										assay.ActiveSequencingPrimer == null ) )
									{
										SaveSettings( assay );
									}
								}
							}
						}
					}
				}	// else there are no open assays, save settings to the default XML doc.
				// Cancel in either prompt skips writing the file. Answering No to the first prompt
				// still writes the defaults, which then only affect new assays.
				if ( dr != DialogResult.Cancel )	// user didn't cancel
				{
					SaveDefaultToXML( xmlDoc );	
					// Only defaults mode closes here; in assay mode the dialog stays open after
					// saving defaults.
					if ( fromMain )
					{
						Close();
					}
				}
			}
            catch (Exception ex )
			{	
				throw new PyroException("Failed to save default settings", ex);
			}
		}
		
		private void btFactory_Click(object sender, EventArgs e)
		{
            try
			{
                // Replaces the edited document with the factory file from the install folder.
                // Nothing is saved until OK or Set As Default.
                xmlDoc.Load( Application.StartupPath + "/XML/default.xml" );
			}
			catch
			{
                throw new Exception("Cannot load " + Application.StartupPath + "/XML/default.xml");
			}

			try
			{
				PopulateTree();
				// The grid still references a node from the discarded content, so it is cleared.
				settingsGrid.SettingsXml = null;
				settingsGrid.Caption = String.Empty;
			}
			catch
			{}
		}

		private void btGetDefault_Click(object sender, EventArgs e)
		{
            // Load the settings from the default settings file.

            string fileName = Application.UserAppDataPath + "/AssaySetup.xml";
            // The user's saved defaults take precedence; the factory file is the fallback when
            // none has been saved.
            if (!File.Exists(fileName))
                fileName = Application.StartupPath + "/XML/default.xml";
            try
            {
                xmlDoc.Load(fileName);
            }
            catch
            {
                throw new Exception("Cannot load " + fileName);
            }

			try
			{
				PopulateTree();
				settingsGrid.SettingsXml = null;
				settingsGrid.Caption = String.Empty;
			}
			catch
			{}
		}

		private void ShowWarning( string msg )
		{
			// Grows the form by the label's height plus margin so the editor area keeps its size
			// when the row reappears. With the designer's 17 px label the form grows 24 px.
			Height += lbWarning.Height + 7;
			
			lbWarning.Visible	= true;
			lbWarning.Text		= msg;

			// Restores the size saved by HideWarningRow; with the designer layout this is 20 px
			// absolute.
			RowStyle rowStyle	= mainLayoutTable.RowStyles[ 1 ];
			rowStyle.SizeType	= _OrigWarningRowStyle.SizeType;
			rowStyle.Height		= _OrigWarningRowStyle.Height;
		}

		/// <summary>
		/// Must run before ShowWarning, because ShowWarning restores row 1 from the style saved
		/// here. Both constructors call it first for that reason. It collapses the row to 0 px
		/// absolute so the warning takes no space until shown.
		/// </summary>
		private void HideWarningRow()
		{
			RowStyle rowStyle	= mainLayoutTable.RowStyles[ 1 ];
			_OrigWarningRowStyle.Height		= rowStyle.Height;
			_OrigWarningRowStyle.SizeType	= rowStyle.SizeType;
			rowStyle.SizeType	= SizeType.Absolute;
			rowStyle.Height		= 0;
		}
		#endregion
	}
}
