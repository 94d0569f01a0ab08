using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;

namespace Sellezo.PyroSmart.Exceptions
{
	/// <summary>
	/// Shows an error: the message beside its icon, the receipt written to the error log and the
	/// screenshot taken when the error came. The buttons follow ErrorDialogButtons: Continue and OK
	/// close with DialogResult.OK, Quit closes with DialogResult.Abort (the managers then end the
	/// process), and Save writes the receipt to a text file chosen by the user and the screenshot to
	/// a PNG file of the same name, leaving the dialog open.
	/// </summary>
	public class ExceptionDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.PictureBox pbIcon;
		private System.Windows.Forms.Label lblMessage;
		private System.Windows.Forms.TextBox tbReceipt;
		private System.Windows.Forms.PictureBox pbScreenShot;
		private System.Windows.Forms.Button cmdSave;
		private System.Windows.Forms.Button cmdContinue;
		private System.Windows.Forms.Button cmdQuit;
		private System.ComponentModel.IContainer components = null;

		public ExceptionDialog(string message, string receipt, MessageBoxIcon icon, ErrorDialogButtons buttons)
		{
			InitializeComponent();

			this.lblMessage.Text = message;
			this.tbReceipt.Text = receipt;
			this.ActiveControl = this.cmdContinue;

			switch (icon)
			{
				case MessageBoxIcon.Hand:
					this.pbIcon.Image = SystemIcons.Error.ToBitmap();
					break;
				case MessageBoxIcon.Question:
					this.pbIcon.Image = SystemIcons.Question.ToBitmap();
					break;
				case MessageBoxIcon.Exclamation:
					this.pbIcon.Image = SystemIcons.Warning.ToBitmap();
					break;
				case MessageBoxIcon.Asterisk:
					this.pbIcon.Image = SystemIcons.Information.ToBitmap();
					break;
			}

			// The buttons sit right-aligned: Quit only for SaveContinueQuit, Save for both Save sets.
			switch (buttons)
			{
				case ErrorDialogButtons.Ok:
					this.cmdContinue.Text = "OK";
					this.cmdSave.Visible = false;
					this.cmdQuit.Visible = false;
					this.cmdContinue.Left = this.cmdQuit.Left;
					break;
				case ErrorDialogButtons.SaveOk:
					this.cmdContinue.Text = "OK";
					this.cmdQuit.Visible = false;
					this.cmdSave.Left = this.cmdContinue.Left;
					this.cmdContinue.Left = this.cmdQuit.Left;
					break;
			}
		}

		/// <summary>
		/// The screen as it was when the error came; shown scaled to fit.
		/// </summary>
		public Bitmap ScreenShot
		{
			get { return (Bitmap)this.pbScreenShot.Image; }
			set { this.pbScreenShot.Image = value; }
		}

		private void cmdSave_Click(object sender, System.EventArgs e)
		{
			try
			{
				SaveFileDialog sfd = new SaveFileDialog();
				sfd.Filter = "txt files (*.txt)|*.txt|All files (*.*)|*.*";
				sfd.FileName = "Error report.txt";
				if (sfd.ShowDialog(this) == DialogResult.OK)
				{
					File.WriteAllText(sfd.FileName, this.lblMessage.Text + Environment.NewLine + this.tbReceipt.Text);
					if (this.ScreenShot != null)
					{
						this.ScreenShot.Save(Path.ChangeExtension(sfd.FileName, ".png"), ImageFormat.Png);
					}
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, ex.Message, this.Text);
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
			this.pbIcon = new System.Windows.Forms.PictureBox();
			this.lblMessage = new System.Windows.Forms.Label();
			this.tbReceipt = new System.Windows.Forms.TextBox();
			this.pbScreenShot = new System.Windows.Forms.PictureBox();
			this.cmdSave = new System.Windows.Forms.Button();
			this.cmdContinue = new System.Windows.Forms.Button();
			this.cmdQuit = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.pbIcon)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pbScreenShot)).BeginInit();
			this.SuspendLayout();
			// 
			// pbIcon
			// 
			this.pbIcon.Location = new System.Drawing.Point(12, 12);
			this.pbIcon.Name = "pbIcon";
			this.pbIcon.Size = new System.Drawing.Size(32, 32);
			this.pbIcon.TabIndex = 0;
			this.pbIcon.TabStop = false;
			// 
			// lblMessage
			// 
			this.lblMessage.Location = new System.Drawing.Point(56, 12);
			this.lblMessage.Name = "lblMessage";
			this.lblMessage.Size = new System.Drawing.Size(440, 52);
			this.lblMessage.TabIndex = 1;
			// 
			// tbReceipt
			// 
			this.tbReceipt.Location = new System.Drawing.Point(12, 72);
			this.tbReceipt.Multiline = true;
			this.tbReceipt.Name = "tbReceipt";
			this.tbReceipt.ReadOnly = true;
			this.tbReceipt.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.tbReceipt.Size = new System.Drawing.Size(484, 136);
			this.tbReceipt.TabIndex = 2;
			this.tbReceipt.WordWrap = false;
			// 
			// pbScreenShot
			// 
			this.pbScreenShot.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pbScreenShot.Location = new System.Drawing.Point(12, 216);
			this.pbScreenShot.Name = "pbScreenShot";
			this.pbScreenShot.Size = new System.Drawing.Size(484, 200);
			this.pbScreenShot.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
			this.pbScreenShot.TabIndex = 3;
			this.pbScreenShot.TabStop = false;
			// 
			// cmdSave
			// 
			this.cmdSave.Location = new System.Drawing.Point(248, 428);
			this.cmdSave.Name = "cmdSave";
			this.cmdSave.Size = new System.Drawing.Size(80, 24);
			this.cmdSave.TabIndex = 4;
			this.cmdSave.Text = "Save...";
			this.cmdSave.Click += new System.EventHandler(this.cmdSave_Click);
			// 
			// cmdContinue
			// 
			this.cmdContinue.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.cmdContinue.Location = new System.Drawing.Point(332, 428);
			this.cmdContinue.Name = "cmdContinue";
			this.cmdContinue.Size = new System.Drawing.Size(80, 24);
			this.cmdContinue.TabIndex = 5;
			this.cmdContinue.Text = "Continue";
			// 
			// cmdQuit
			// 
			this.cmdQuit.DialogResult = System.Windows.Forms.DialogResult.Abort;
			this.cmdQuit.Location = new System.Drawing.Point(416, 428);
			this.cmdQuit.Name = "cmdQuit";
			this.cmdQuit.Size = new System.Drawing.Size(80, 24);
			this.cmdQuit.TabIndex = 6;
			this.cmdQuit.Text = "Quit";
			// 
			// ExceptionDialog
			// 
			this.AcceptButton = this.cmdContinue;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(508, 464);
			this.Controls.Add(this.pbIcon);
			this.Controls.Add(this.lblMessage);
			this.Controls.Add(this.tbReceipt);
			this.Controls.Add(this.pbScreenShot);
			this.Controls.Add(this.cmdSave);
			this.Controls.Add(this.cmdContinue);
			this.Controls.Add(this.cmdQuit);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ExceptionDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.TopMost = true;
			((System.ComponentModel.ISupportInitialize)(this.pbIcon)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pbScreenShot)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
