/*
 * Fills a read-only, two-tab report window for an assay. The constructor turns each XmlDocument
 * into indented text through IndentedXml; the primer-set tab stays empty, and the assay tab stays
 * selected, when there is no active set. The Close button and Escape both close the form.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using FrameworkAssayDesign;

namespace GUIAssayDesign
{
	/// <summary>
	/// Read-only report of an assay: one tab holds the assay as CAssay.ToXml gives it without the
	/// results, the other its active primer set as CAssay.ActivePrimerSetXml gives it (empty when the
	/// assay has no active set).
	/// </summary>
	public class Report : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TabControl tcReport;
		private System.Windows.Forms.TabPage tpAssay;
		private System.Windows.Forms.TabPage tpPrimerSet;
		private System.Windows.Forms.TextBox tbAssay;
		private System.Windows.Forms.TextBox tbPrimerSet;
		private System.Windows.Forms.Button cmdClose;
		private System.ComponentModel.IContainer components = null;

		public Report(CAssay assay)
		{
			InitializeComponent();

			this.Text = "Report - " + assay.AssayName;
			this.tbAssay.Text = IndentedXml(assay.ToXml(true));
			if (assay.ActivePrimerSet != null)
			{
				this.tbPrimerSet.Text = IndentedXml(assay.ActivePrimerSetXml());
				// With an active set, the window opens on the primer-set tab.
				this.tcReport.SelectedTab = this.tpPrimerSet;
			}
		}

		/// <summary>
		/// The document as indented text, with Windows line breaks so multi-line values such as the
		/// report sequence keep their layout in the text box.
		/// </summary>
		private static string IndentedXml(XmlDocument doc)
		{
			StringWriter sw = new StringWriter();
			XmlTextWriter writer = new XmlTextWriter(sw);
			writer.Formatting = Formatting.Indented;
			// Only the root element is written, so no XML declaration appears.
			doc.DocumentElement.WriteTo(writer);
			// Flushing first puts all buffered output into sw before it is read.
			writer.Flush();
			// Collapsing CRLF first keeps existing breaks from doubling; "a\r\nb\nc" becomes
			// "a\r\nb\r\nc".
			return sw.ToString().Replace("\r\n", "\n").Replace("\n", "\r\n");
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
			this.tcReport = new System.Windows.Forms.TabControl();
			this.tpAssay = new System.Windows.Forms.TabPage();
			this.tbAssay = new System.Windows.Forms.TextBox();
			this.tpPrimerSet = new System.Windows.Forms.TabPage();
			this.tbPrimerSet = new System.Windows.Forms.TextBox();
			this.cmdClose = new System.Windows.Forms.Button();
			this.tcReport.SuspendLayout();
			this.tpAssay.SuspendLayout();
			this.tpPrimerSet.SuspendLayout();
			this.SuspendLayout();
			// 
			// tcReport
			// 
			this.tcReport.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.tcReport.Controls.Add(this.tpAssay);
			this.tcReport.Controls.Add(this.tpPrimerSet);
			this.tcReport.Location = new System.Drawing.Point(8, 8);
			this.tcReport.Name = "tcReport";
			this.tcReport.SelectedIndex = 0;
			this.tcReport.Size = new System.Drawing.Size(676, 480);
			this.tcReport.TabIndex = 0;
			// 
			// tpAssay
			// 
			this.tpAssay.Controls.Add(this.tbAssay);
			this.tpAssay.Location = new System.Drawing.Point(4, 22);
			this.tpAssay.Name = "tpAssay";
			this.tpAssay.Size = new System.Drawing.Size(668, 454);
			this.tpAssay.TabIndex = 0;
			this.tpAssay.Text = "Assay";
			// 
			// tbAssay
			// 
			this.tbAssay.BackColor = System.Drawing.SystemColors.Window;
			this.tbAssay.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tbAssay.Font = new System.Drawing.Font("Lucida Console", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.tbAssay.Multiline = true;
			this.tbAssay.Name = "tbAssay";
			this.tbAssay.ReadOnly = true;
			this.tbAssay.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.tbAssay.TabIndex = 0;
			this.tbAssay.WordWrap = false;
			// 
			// tpPrimerSet
			// 
			this.tpPrimerSet.Controls.Add(this.tbPrimerSet);
			this.tpPrimerSet.Location = new System.Drawing.Point(4, 22);
			this.tpPrimerSet.Name = "tpPrimerSet";
			this.tpPrimerSet.Size = new System.Drawing.Size(668, 454);
			this.tpPrimerSet.TabIndex = 1;
			this.tpPrimerSet.Text = "Active Primer Set";
			// 
			// tbPrimerSet
			// 
			this.tbPrimerSet.BackColor = System.Drawing.SystemColors.Window;
			this.tbPrimerSet.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tbPrimerSet.Font = new System.Drawing.Font("Lucida Console", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.tbPrimerSet.Multiline = true;
			this.tbPrimerSet.Name = "tbPrimerSet";
			this.tbPrimerSet.ReadOnly = true;
			this.tbPrimerSet.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.tbPrimerSet.TabIndex = 0;
			this.tbPrimerSet.WordWrap = false;
			// 
			// cmdClose
			// 
			this.cmdClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.cmdClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cmdClose.Location = new System.Drawing.Point(604, 496);
			this.cmdClose.Name = "cmdClose";
			this.cmdClose.Size = new System.Drawing.Size(80, 24);
			this.cmdClose.TabIndex = 1;
			this.cmdClose.Text = "Close";
			this.cmdClose.Click += new System.EventHandler(this.cmdClose_Click);
			// 
			// Report
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.cmdClose;
			this.ClientSize = new System.Drawing.Size(692, 528);
			this.Controls.Add(this.tcReport);
			this.Controls.Add(this.cmdClose);
			this.MinimizeBox = false;
			this.Name = "Report";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Report";
			this.tcReport.ResumeLayout(false);
			this.tpAssay.ResumeLayout(false);
			this.tpAssay.PerformLayout();
			this.tpPrimerSet.ResumeLayout(false);
			this.tpPrimerSet.PerformLayout();
			this.ResumeLayout(false);
		}

		private void cmdClose_Click(object sender, System.EventArgs e)
		{
			Close();
		}
	}
}
