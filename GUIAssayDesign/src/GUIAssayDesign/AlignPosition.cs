using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using FrameworkAssayDesign;

namespace GUIAssayDesign
{
	/// <summary>
	/// Asks which number the selected base shall carry and shifts the assay's align offset so it
	/// does. The position passed in is the base's 0-based index plus the current offset, so the
	/// base is shown as position + 1, as in the status bar.
	/// </summary>
	public class AlignPosition : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblPosition;
		private System.Windows.Forms.NumericUpDown nudPosition;
		private System.Windows.Forms.Button cmdOK;
		private System.Windows.Forms.Button cmdCancel;
		private System.ComponentModel.IContainer components = null;

		private CAssay assay;
		private int position;

		public AlignPosition(CAssay assay, int position)
		{
			InitializeComponent();

			this.assay = assay;
			this.position = position;
			this.nudPosition.Value = position + 1;
		}

		/// <summary>
		/// CAssay.AlignOffset adds what it is given, so the shift from the shown to the wanted number
		/// is passed.
		/// </summary>
		private void cmdOK_Click(object sender, System.EventArgs e)
		{
			try
			{
				int shift = (int)nudPosition.Value - (position + 1);
				assay.AlignOffset = shift.ToString();
				this.DialogResult = DialogResult.OK;
				Close();
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, ex.Message, MainWindow.POPUPCAPTION);
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblPosition = new System.Windows.Forms.Label();
			this.nudPosition = new System.Windows.Forms.NumericUpDown();
			this.cmdOK = new System.Windows.Forms.Button();
			this.cmdCancel = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.nudPosition)).BeginInit();
			this.SuspendLayout();
			// 
			// lblPosition
			// 
			this.lblPosition.Location = new System.Drawing.Point(8, 12);
			this.lblPosition.Name = "lblPosition";
			this.lblPosition.Size = new System.Drawing.Size(160, 16);
			this.lblPosition.TabIndex = 0;
			this.lblPosition.Text = "Position of the selected base:";
			// 
			// nudPosition
			// 
			this.nudPosition.Location = new System.Drawing.Point(172, 10);
			this.nudPosition.Maximum = new decimal(new int[] {
            1000000000,
            0,
            0,
            0});
			this.nudPosition.Minimum = new decimal(new int[] {
            1000000000,
            0,
            0,
            -2147483648});
			this.nudPosition.Name = "nudPosition";
			this.nudPosition.Size = new System.Drawing.Size(96, 20);
			this.nudPosition.TabIndex = 1;
			// 
			// cmdOK
			// 
			this.cmdOK.Location = new System.Drawing.Point(104, 44);
			this.cmdOK.Name = "cmdOK";
			this.cmdOK.Size = new System.Drawing.Size(80, 24);
			this.cmdOK.TabIndex = 2;
			this.cmdOK.Text = "OK";
			this.cmdOK.Click += new System.EventHandler(this.cmdOK_Click);
			// 
			// cmdCancel
			// 
			this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cmdCancel.Location = new System.Drawing.Point(188, 44);
			this.cmdCancel.Name = "cmdCancel";
			this.cmdCancel.Size = new System.Drawing.Size(80, 24);
			this.cmdCancel.TabIndex = 3;
			this.cmdCancel.Text = "Cancel";
			// 
			// AlignPosition
			// 
			this.AcceptButton = this.cmdOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.cmdCancel;
			this.ClientSize = new System.Drawing.Size(276, 76);
			this.Controls.Add(this.lblPosition);
			this.Controls.Add(this.nudPosition);
			this.Controls.Add(this.cmdOK);
			this.Controls.Add(this.cmdCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AlignPosition";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Align Position";
			((System.ComponentModel.ISupportInitialize)(this.nudPosition)).EndInit();
			this.ResumeLayout(false);
		}
	}
}
