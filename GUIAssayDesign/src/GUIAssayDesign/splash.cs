/*
 * Shows a borderless-looking, topmost splash window that is sized to its application image and
 * overlays the running product version on that image. The constructor first builds the designer
 * layout, then resizes the window and moves the version label into the picture box. Clicking the
 * picture disposes whichever form is active at that moment.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace GUIAssayDesign
{
	public class splash : System.Windows.Forms.Form
	{
		private System.Windows.Forms.PictureBox splashPictureBox;
		private System.Windows.Forms.Label tmp_version;

		private System.ComponentModel.IContainer components;

		public splash()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

            // Sizes the window to the image so no background shows around it.
            this.ClientSize = this.splashPictureBox.Image.Size;

            // Replaces the designer placeholder text with the assembly's product version, so the
            // shown version always matches the build.
            this.tmp_version.Text = Application.ProductVersion.ToString();
            // Moves the label onto the picture box while keeping its on-screen position. A
            // Transparent back colour only shows the image behind it when the picture box is the
            // label's parent.
            Point currentPoint = this.PointToScreen(this.tmp_version.Location);
            currentPoint = this.splashPictureBox.PointToClient(currentPoint);
            this.tmp_version.Parent = this.splashPictureBox;
            this.tmp_version.Location = currentPoint;
            this.tmp_version.BackColor = Color.Transparent;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// InitializeComponent here never assigns components, so it stays null and this
				// check skips the call.
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}						
        private void InitializeComponent()
        {
            this.tmp_version = new System.Windows.Forms.Label();
            this.splashPictureBox = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.splashPictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // tmp_version
            // 
            this.tmp_version.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tmp_version.ForeColor = System.Drawing.Color.Black;
            this.tmp_version.Location = new System.Drawing.Point(27, 153);
            this.tmp_version.Name = "tmp_version";
            this.tmp_version.Size = new System.Drawing.Size(123, 28);
            this.tmp_version.TabIndex = 5;
            this.tmp_version.Text = "Debug Version";
            this.tmp_version.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // splashPictureBox
            // 
            this.splashPictureBox.BackColor = System.Drawing.Color.Transparent;
            this.splashPictureBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splashPictureBox.Image = global::GUIAssayDesign.Properties.Resources.PyroMark_ADSW_2_0_Application_name_600x500px;
            this.splashPictureBox.Location = new System.Drawing.Point(0, 0);
            this.splashPictureBox.Name = "splashPictureBox";
            this.splashPictureBox.Size = new System.Drawing.Size(426, 588);
            this.splashPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.splashPictureBox.TabIndex = 3;
            this.splashPictureBox.TabStop = false;
            this.splashPictureBox.Click += new System.EventHandler(this.splashPictureBox_Click);
            // 
            // splash
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(426, 588);
            this.ControlBox = false;
            this.Controls.Add(this.tmp_version);
            this.Controls.Add(this.splashPictureBox);
            this.ForeColor = System.Drawing.Color.White;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "splash";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.TopMost = true;
            ((System.ComponentModel.ISupportInitialize)(this.splashPictureBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

		}

        /// <summary>
        /// Disposes Form.ActiveForm rather than this form. If no form of the application is active
        /// that is null, and the resulting exception is swallowed.
        /// </summary>
        private void splashPictureBox_Click(object sender, EventArgs e)
        {
            try
            {
                Form active = Form.ActiveForm;
                active.Dispose();
            }
            catch
            {
            }
        }

        private void panel1_Paint(object sender, PaintEventArgs e)
        {

        }
	}
}
