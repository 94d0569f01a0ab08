/*
 * Shows the program's About dialog, with the product version and a read-only disclaimer, plus a
 * hidden animation. Holding Ctrl lets the OK button be dragged with the mouse; the Ctrl state
 * comes from the form's key events and the drag state from the button's mouse events. Dropping the
 * button wholly inside the splash picture starts the animated image and the push timer, which
 * slides the content controls right. When the animated image has left the form, the disclaimer box
 * is resized, filled with credits and lowered into view by the drop timer. Releasing Ctrl returns
 * the button to its designed spot, and closing the form stops every timer.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace GUIAssayDesign
{
	public class About : System.Windows.Forms.Form
	{
        #region member variables
        private System.Windows.Forms.PictureBox pbSplashImage;
        private System.Windows.Forms.TextBox tbDisclaimer;
        private System.Windows.Forms.Label lblVersion;
        private System.Windows.Forms.Button cmdOK;
        /// <summary>
        /// True while Ctrl is held; the form sees key presses even when the OK button has focus
        /// because KeyPreview is set in InitializeComponent.
        /// </summary>
        private bool bCtrl = false;
        /// <summary>
        /// True between MouseDown and MouseUp on the OK button; the button is only dragged while
        /// both this and bCtrl are set.
        /// </summary>
        private bool bMouseDown = false;
        private System.ComponentModel.IContainer components;
        private Telvonix.Gui.Controls.PyroButton imgAnimated;
        private System.Windows.Forms.Timer tmrPusher;
        private System.Windows.Forms.Timer tmrDropper;
        private System.Windows.Forms.Timer tmrExpander;
        private PictureBox pictureSellezo;
        private Panel panelSellezo;
        /// <summary>
        /// Its parity picks the font size in tmrExpander_Tick and it rises by one each tick.
        /// </summary>
        private int counter = 0;
        #endregion member variables

        #region constructors
        public About()
        {
            InitializeComponent();
            
            // Parks the animated image one width left of the form, bottom-aligned with the splash
            // picture (Top = 96 + 152 - 64 = 184), so the push timer slides it in from off-screen.
            imgAnimated.Left = -imgAnimated.Width;
            imgAnimated.Top = pbSplashImage.Top + pbSplashImage.Height - imgAnimated.Height;
            
            // The designer never enables these timers either, so nothing moves until the hidden
            // animation is triggered.
            this.tmrPusher.Enabled = false;
            this.tmrDropper.Enabled = false;
            
            this.lblVersion.Text = "PyroMark Assay Design version " + Application.ProductVersion.ToString();

            string disclaimer = "" + "\u00A9 Copyright 2008 - 2016 RALSATRA group\r\n" + "Telvonix and Pyrogram are registered trademarks of the RALSATRA group.\r\n" + "Microsoft and Windows are either registered trademarks or trademarks of Microsoft Corporation in the United States and/or other countries.\r\n" + "All other trademarks are the property of their respective owners. ";
            disclaimer += "\r\n\r\nPlease visit www.ralsatra.com";

            this.tbDisclaimer.Text = disclaimer;
            // Leaves no selection, so the text does not appear highlighted when the dialog opens.
            this.tbDisclaimer.SelectionStart = 0;
            this.tbDisclaimer.SelectionLength = 0;
        }
        #endregion constructors

        #region public methods
        /// <summary>
        /// Draws a gray line with a white line just below it at y = 257, an etched rule between the
        /// disclaimer box (bottom at 32 + 216 = 248) and the OK button (top at 264); x2 is measured
        /// from the outer form width.
        /// </summary>
        protected override void OnPaint(System.Windows.Forms.PaintEventArgs args)
        {

            try
            {
                
                Pen pen1 = System.Drawing.Pens.Gray;
                Pen pen2 = System.Drawing.Pens.White;
                
                int x1 = 5;
                int x2 = this.Width - 12;
                int y = 257;

                args.Graphics.DrawLine(pen1, x1, y, x2, y);
                args.Graphics.DrawLine(pen2, x1, y + 1, x2, y + 1);
            }
            catch
            {
            }
        }
        #endregion public methods

        #region private methods

        /// <summary>
        /// Stops all three timers and the animation so no tick moves controls on a form that is
        /// closing.
        /// </summary>
        private void About_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                this.tmrPusher.Enabled = false;
                this.tmrDropper.Enabled = false;
                this.tmrExpander.Enabled = false;

                this.imgAnimated.stopAnimation();
            }
            catch
            {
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(About));
            this.pbSplashImage = new System.Windows.Forms.PictureBox();
            this.tbDisclaimer = new System.Windows.Forms.TextBox();
            this.lblVersion = new System.Windows.Forms.Label();
            this.cmdOK = new System.Windows.Forms.Button();
            this.tmrPusher = new System.Windows.Forms.Timer(this.components);
            this.imgAnimated = new Telvonix.Gui.Controls.PyroButton();
            this.tmrDropper = new System.Windows.Forms.Timer(this.components);
            this.tmrExpander = new System.Windows.Forms.Timer(this.components);
            this.pictureSellezo = new System.Windows.Forms.PictureBox();
            this.panelSellezo = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(this.pbSplashImage)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.imgAnimated)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureSellezo)).BeginInit();
            this.SuspendLayout();
            // 
            // pbSplashImage
            // 
            this.pbSplashImage.BackColor = System.Drawing.Color.White;
            this.pbSplashImage.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.pbSplashImage.Image = global::GUIAssayDesign.Properties.Resources._2b_PyroMark_ADSW_2_0_About_Screen_Laptop_156x148px;
            this.pbSplashImage.Location = new System.Drawing.Point(8, 96);
            this.pbSplashImage.Name = "pbSplashImage";
            this.pbSplashImage.Size = new System.Drawing.Size(154, 152);
            this.pbSplashImage.TabIndex = 0;
            this.pbSplashImage.TabStop = false;
            // 
            // tbDisclaimer
            // 
            this.tbDisclaimer.Location = new System.Drawing.Point(176, 32);
            this.tbDisclaimer.Multiline = true;
            this.tbDisclaimer.Name = "tbDisclaimer";
            this.tbDisclaimer.ReadOnly = true;
            this.tbDisclaimer.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.tbDisclaimer.Size = new System.Drawing.Size(320, 216);
            this.tbDisclaimer.TabIndex = 1;
            // 
            // lblVersion
            // 
            this.lblVersion.Location = new System.Drawing.Point(176, 8);
            this.lblVersion.Name = "lblVersion";
            this.lblVersion.Size = new System.Drawing.Size(320, 16);
            this.lblVersion.TabIndex = 2;
            this.lblVersion.Text = "Version";
            // 
            // cmdOK
            // 
            this.cmdOK.Location = new System.Drawing.Point(400, 264);
            this.cmdOK.Name = "cmdOK";
            this.cmdOK.Size = new System.Drawing.Size(80, 24);
            this.cmdOK.TabIndex = 3;
            this.cmdOK.Text = "OK";
            this.cmdOK.Click += new System.EventHandler(this.cmdOK_Click);
            this.cmdOK.MouseDown += new System.Windows.Forms.MouseEventHandler(this.cmdOK_MouseDown);
            this.cmdOK.MouseMove += new System.Windows.Forms.MouseEventHandler(this.cmdOK_MouseMove);
            this.cmdOK.MouseUp += new System.Windows.Forms.MouseEventHandler(this.cmdOK_MouseUp);
            // 
            // tmrPusher
            // 
            this.tmrPusher.Interval = 1;
            this.tmrPusher.Tick += new System.EventHandler(this.tmrPusher_Tick);
            // 
            // imgAnimated
            // 
            this.imgAnimated.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.imgAnimated.AnimatedImage = ((System.Drawing.Image)(resources.GetObject("imgAnimated.AnimatedImage")));
            this.imgAnimated.Cursor = System.Windows.Forms.Cursors.Hand;
            this.imgAnimated.InactiveImage = null;
            this.imgAnimated.Location = new System.Drawing.Point(224, 200);
            this.imgAnimated.MouseDownImage = null;
            this.imgAnimated.MouseUpImage = null;
            this.imgAnimated.Name = "imgAnimated";
            this.imgAnimated.Size = new System.Drawing.Size(100, 64);
            this.imgAnimated.TabIndex = 64;
            this.imgAnimated.TabStop = false;
            // 
            // tmrDropper
            // 
            this.tmrDropper.Interval = 1;
            this.tmrDropper.Tick += new System.EventHandler(this.tmrDropper_Tick);
            // 
            // tmrExpander
            // 
            this.tmrExpander.Interval = 1;
            this.tmrExpander.Tick += new System.EventHandler(this.tmrExpander_Tick);
            // 
            // pictureSellezo
            // 
            this.pictureSellezo.BackColor = System.Drawing.Color.White;
            this.pictureSellezo.Image = global::GUIAssayDesign.Properties.Resources._2b_PyroMark_ADSW_2_0_About_Screen_Logo_156x78px;
            this.pictureSellezo.Location = new System.Drawing.Point(10, 10);
            this.pictureSellezo.Name = "pictureSellezo";
            this.pictureSellezo.Size = new System.Drawing.Size(155, 80);
            this.pictureSellezo.TabIndex = 65;
            this.pictureSellezo.TabStop = false;
            // 
            // panelSellezo
            // 
            this.panelSellezo.BackColor = System.Drawing.Color.White;
            this.panelSellezo.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panelSellezo.Location = new System.Drawing.Point(8, 8);
            this.panelSellezo.Name = "panelSellezo";
            this.panelSellezo.Size = new System.Drawing.Size(160, 82);
            this.panelSellezo.TabIndex = 66;
            // 
            // About
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size(504, 304);
            this.Controls.Add(this.pictureSellezo);
            this.Controls.Add(this.panelSellezo);
            this.Controls.Add(this.imgAnimated);
            this.Controls.Add(this.cmdOK);
            this.Controls.Add(this.lblVersion);
            this.Controls.Add(this.tbDisclaimer);
            this.Controls.Add(this.pbSplashImage);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "About";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "About PyroMark Assay Design";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.About_Closing);
            this.Load += new System.EventHandler(this.About_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.About_KeyDown);
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.About_KeyUp);
            ((System.ComponentModel.ISupportInitialize)(this.pbSplashImage)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.imgAnimated)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureSellezo)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// Only a click without Ctrl closes the dialog, so releasing a Ctrl-drag over the button
        /// does not dismiss it.
        /// </summary>
        private void cmdOK_Click(object sender, System.EventArgs e)
        {
            try
            {
                if (bCtrl == false) this.Dispose();
            }
            catch
            {
            }
        }

        private void cmdOK_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            try
            {
                if (bCtrl == true && bMouseDown == true)
                {
                    // MousePosition is in screen coordinates, so subtracting the form's outer Left
                    // and half the button width centres it on the cursor; e.g. mouse X 600, form
                    // Left 300, width 80 gives Left 260. Top is raised by one and a half button
                    // heights (36 px).
                    this.cmdOK.Left = Control.MousePosition.X - this.Left - this.cmdOK.Width / 2;
                    this.cmdOK.Top = Control.MousePosition.Y - this.Top - this.cmdOK.Height * 3 / 2;
                }
            }
            catch
            {
            }
        }

        private void cmdOK_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            try
            {
                bMouseDown = true;
            }
            catch
            {
            }
        }
        

        private void cmdOK_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            try
            {
                // Cleared first, so the drag ends even when the drop does not start the animation.
                bMouseDown = false;

                if (bCtrl == true && this.ButtonInPictureBox() == true)
                {
                    this.imgAnimated.AnimateImage();
                    // Overrides the designer's 1 ms interval: each tick moves the content controls
                    // 5 px every 100 ms.
                    this.tmrPusher.Interval = 100;
                    this.tmrPusher.Enabled = true;
                }
            }
            catch
            {
            }
        }

        private void About_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            try
            {
                if (e.KeyCode == Keys.ControlKey)
                {
                    bCtrl = true;
                }
            }
            catch
            {
            }
        }

        private void About_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            try
            {
                if (e.KeyCode == Keys.ControlKey)
                {
                    bCtrl = false;
                    // Must match the designed location in InitializeComponent, so a dragged button
                    // snaps back when Ctrl is released.
                    this.cmdOK.Left = 400;
                    this.cmdOK.Top = 264;
                }
            }
            catch
            {
            }
        }

        private bool ButtonInPictureBox()
        {
            try
            {
                // Strict bounds: with the picture at (8, 96) sized 154x152 and the button 80x24,
                // Left must be 9 to 81 and Top 97 to 223; touching an edge does not count.
                if (this.cmdOK.Left > this.pbSplashImage.Left && this.cmdOK.Left + this.cmdOK.Width < this.pbSplashImage.Left + this.pbSplashImage.Width &&
                    this.cmdOK.Top > this.pbSplashImage.Top && this.cmdOK.Top + this.cmdOK.Height < this.pbSplashImage.Top + this.pbSplashImage.Height)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                // Any error counts as outside, so the animation does not start.
                return false;
            }
        }

        /// <summary>
        /// Replaces the disclaimer text with a credits list in 10 pt Arial and resets the selection
        /// to the start.
        /// </summary>
        private void ShowCredits()
        {
            string credits = "This fine program was created by:\r\n" + "Paula Brenner - 1st Sponsor\r\n" + "Clara Weston - 2nd Sponsor\r\n" + "Henrik Alder - 1st Project Manager\r\n" + "Oskar Fenwick - 2nd Project Manager\r\n" + "Tobias Marsh - Systems Developer\r\n" + "Viktor Hale - Systems Developer\r\n" + "Stefan Crane - Systems Developer\r\n" + "Lena Dorsey - Systems Developer\r\n" + "Jonas Pike - Systems Developer\r\n" + "Emil Vance - Systems Developer\r\n" + "Peter Holt - Systems Developer\r\n" + "Daniel Reed - Systems Developer\r\n" + "Simon Lark - Usability\r\n" + "Ingrid Moss - Test\r\n" + "Clara Weston - Test\r\n" + "Sofia Banks - Test\r\n" + "Helena Frost - Test\r\n" + "Karin Webb - Test\r\n" + "Julia Stone - Test\r\n" + "Linnea Gray - Test\r\n" + "Elsa North - Test\r\n" + "\r\n" + "Updated to version 2.0 by:\r\n" + "Marta Quill - 1st Sponsor\r\n" + "Sara Thorne - 2nd Sponsor\r\n" + "Axel Brook - 1st Project Manager\r\n" + "Karin Webb - 2nd Project Manager\r\n" + "Hugo Lane - Systems Developer\r\n" + "Leo Carver - Systems Developer\r\n" + "Filip Ward - Test\r\n" + "Greta Vale - Test\r\n" + "Sofia Banks - Test\r\n" + "Karin Webb - Test";

            Font font = new Font("Arial", 10, FontStyle.Regular);

            this.tbDisclaimer.Font = font;
            this.tbDisclaimer.Text = credits;
            this.tbDisclaimer.SelectionStart = 0;
            this.tbDisclaimer.SelectionLength = 0;
        }

        /// <summary>
        /// Shifts the six content controls 5 px right together; the OK button is not moved.
        /// </summary>
        private void Pusher()
        {
            this.panelSellezo.Left = this.panelSellezo.Left + 5;
            this.pictureSellezo.Left = this.pictureSellezo.Left + 5;
            this.imgAnimated.Left = this.imgAnimated.Left + 5;
            this.pbSplashImage.Left = this.pbSplashImage.Left + 5;
            this.tbDisclaimer.Left = this.tbDisclaimer.Left + 5;
            this.lblVersion.Left = this.lblVersion.Left + 5;
        }

        private void tmrPusher_Tick(object sender, System.EventArgs e)
        {
            try
            {
                // Keeps pushing until the animated image's Left reaches the form width; from -100
                // past a 504 px client area that is at least 121 ticks.
                if (this.imgAnimated.Left < this.Width)
                {
                    this.Pusher();
                }
                else
                {
                    this.tmrPusher.Enabled = false;
                    this.tmrDropper.Interval = 100;
                    this.tmrDropper.Enabled = true;
                    // Widens and re-anchors the disclaimer box at the left edge. Top is set from
                    // the old height (-216) before the height becomes 244.
                    this.tbDisclaimer.Left = 5;
                    this.tbDisclaimer.Top = -this.tbDisclaimer.Height;
                    this.tbDisclaimer.Width = this.Width - 17;
                    this.tbDisclaimer.Height = 244;

                    this.ShowCredits();
                }
            }
            catch
            {
            }
        }

        private void tmrDropper_Tick(object sender, System.EventArgs e)
        {
            try
            {
                // Lowers the box 5 px per tick while Top is below 4; from -216 that takes 44 ticks
                // to reach 4, then the timer stops.
                if (this.tbDisclaimer.Top < 4)
                {
                    this.tbDisclaimer.Top = this.tbDisclaimer.Top + 5;
                }
                else
                {
                    this.tmrDropper.Enabled = false;
                }
            }
            catch
            {
            }
        }

        private void tmrExpander_Tick(object sender, System.EventArgs e)
        {
            try
            {
                Font font;

                // Even counts give 10 pt and odd counts 12 pt, so the text size alternates on each
                // tick.
                if (this.counter % 2 == 0)
                {
                    font = new Font("Arial", 10, FontStyle.Regular);
                }
                else
                {
                    font = new Font("Arial", 12, FontStyle.Regular);
                }

                this.counter = this.counter + 1;

                this.tbDisclaimer.SelectionStart = 0;
                this.tbDisclaimer.SelectionLength = this.tbDisclaimer.Text.Length;
                this.tbDisclaimer.Font = font;
            }
            catch
            {
            }
        }

        private void About_Load(object sender, System.EventArgs e)
        {
        }

        #endregion private methods
    }
}
