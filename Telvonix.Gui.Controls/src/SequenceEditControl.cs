/*
 * Builds a sequence editor: an ExtendedRichTextBox sits beside a line-number PictureBox in a split
 * container whose left panel is fixed at 64 pixels. The constructor lays out the children, hands
 * the picture box to the editor, then wires forwarders so each editor event is raised again from
 * this control. Selection, sequence and control-point calls pass straight through to the inner
 * editor, which SequenceEdit also exposes directly.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Telvonix.SequenceFramework.Sequence;
using System.Collections.Generic;

using Telvonix.SequenceFramework.Analysis;

namespace Telvonix.Gui.Controls
{
	public class SequenceEditControl : System.Windows.Forms.UserControl
	{
		#region Local Variables

		ExtendedRichTextBox tbSequence;
		private SplitContainer splitContainer1;
		private PictureBox lineNumberPicture;
		private System.ComponentModel.Container components = null;

		#endregion
		
		#region EventHandlers

		public event FeedBackEventHandler TextChanging;
        public event EventHandler NewSelection = null;
        public event EventHandler DisplayedTextChanged = null;
        public event EventHandler ReturnPressed = null;
        public event EventHandler RevertPressed = null;
        public event EventHandler InitialTextSet = null;
        public event EventHandler TextUpdated = null;
        public event EventHandler SelectionChanged = null;
        public event MouseEventHandler MouseIdxChanged = null;

		#endregion

		public SequenceEditControl()
		{
			InitializeComponent();
			tbSequence.Height = 10000; // maxLength for sure              
			// Both fields are created in InitializeComponent, so this call and the event hookup
			// must come after it.
			tbSequence.SetLinePictureBox( lineNumberPicture );
			HookupEditorEventForwarders();
		}

		public void SetCpGControlPoints( List<int> pointPosList )
		{
			SequenceEdit.SetCpGControlPoints( pointPosList );
		}

		#region EventHandler Forwarders
		/// <summary>
		/// The editor's sender is dropped and this control is passed instead, so subscribers see
		/// the outer control. The null check skips the call when no one has subscribed.
		/// </summary>
		private void DoForwardCall( EventHandler handler, object sender, EventArgs ea )
		{
			if ( handler != null )
				handler( this, ea );
		}

		private void DoForwardCall( MouseEventHandler handler, object sender, MouseEventArgs ea )
		{
			if ( handler != null )
				handler( this, ea );
		}

		private void HookupEditorEventForwarders()
		{
            // Each anonymous handler reads the outer event field when it fires, so subscribers
            // added after construction are still reached.
            tbSequence.NewSelection += delegate( object sender, EventArgs ea ) 
			{ 
				DoForwardCall( NewSelection, sender, ea );
			};

			tbSequence.DisplayedTextChanged += delegate( object sender, EventArgs ea )
			{
				DoForwardCall( DisplayedTextChanged, sender, ea );
			};

			tbSequence.ReturnPressed += delegate( object sender, EventArgs ea )
			{
				DoForwardCall( ReturnPressed, sender, ea );
			};

			tbSequence.RevertPressed += delegate( object sender, EventArgs ea )
			{
				DoForwardCall( RevertPressed, sender, ea );
			};

			tbSequence.InitialTextSet += delegate( object sender, EventArgs ea )
			{
				DoForwardCall( InitialTextSet, sender, ea );
			};

			tbSequence.TextUpdated += delegate( object sender, EventArgs ea )
			{
				DoForwardCall( TextUpdated, sender, ea );
			};

			tbSequence.SelectionChanged += delegate( object sender, EventArgs ea )
			{
				DoForwardCall( SelectionChanged, sender, ea );
			};

			tbSequence.MouseIdxChanged += delegate( object sender, MouseEventArgs ea )
			{
				DoForwardCall( MouseIdxChanged, sender, ea );
			};
		}
		#endregion

		public void SetSequence( Template t )
		{
			tbSequence.SetSequence( t );
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}
		 
		public int SelectionStart
		{
			get { return tbSequence.SelectionStart; }
			set { tbSequence.SelectionStart = value; }
		}
		
		public int SelectionLength
		{
			get { return tbSequence.SelectionLength; }
			set { tbSequence.SelectionLength = value; }
		}

		/// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
		private void InitializeComponent()
		{
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.lineNumberPicture = new System.Windows.Forms.PictureBox();
            this.tbSequence = new Telvonix.Gui.Controls.ExtendedRichTextBox();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.lineNumberPicture)).BeginInit();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer1.IsSplitterFixed = true;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.lineNumberPicture);
            this.splitContainer1.Panel1MinSize = 64;
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.tbSequence);
            this.splitContainer1.Panel2MinSize = 100;
            this.splitContainer1.Size = new System.Drawing.Size(910, 640);
            this.splitContainer1.SplitterDistance = 64;
            this.splitContainer1.SplitterWidth = 1;
            this.splitContainer1.TabIndex = 3;
            this.splitContainer1.TabStop = false;
            // 
            // lineNumberPicture
            // 
            this.lineNumberPicture.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.lineNumberPicture.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lineNumberPicture.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lineNumberPicture.ErrorImage = null;
            this.lineNumberPicture.Location = new System.Drawing.Point(0, 0);
            this.lineNumberPicture.Name = "lineNumberPicture";
            this.lineNumberPicture.Size = new System.Drawing.Size(64, 640);
            this.lineNumberPicture.TabIndex = 0;
            this.lineNumberPicture.TabStop = false;
            // 
            // tbSequence
            // 
            this.tbSequence.AccessibleRole = System.Windows.Forms.AccessibleRole.Text;
            this.tbSequence.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tbSequence.ErrorRegion = new Telvonix.SequenceFramework.Analysis.Region() { Length = 0, Start = 0 };
            this.tbSequence.ForwardPCRPrimerRegion = new Telvonix.SequenceFramework.Analysis.Region() { Length = 0, Start = 0 };
            this.tbSequence.HideSelection = false;
            this.tbSequence.Location = new System.Drawing.Point(0, 0);
            this.tbSequence.MaxLength = 10000;
            this.tbSequence.Name = "tbSequence";
            this.tbSequence.Notation = Telvonix.SequenceFramework.Sequence.SequenceOutputNotation.AsTyped;
            this.tbSequence.ReversePCRPrimerRegion = new Telvonix.SequenceFramework.Analysis.Region() { Length = 0, Start = 0 };
            this.tbSequence.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.Vertical;
            this.tbSequence.SequenceOffset = 0;
            this.tbSequence.Size = new System.Drawing.Size(845, 640);
            this.tbSequence.TabIndex = 1;
            this.tbSequence.TargetRegion = new Telvonix.SequenceFramework.Analysis.Region() { Length = 0, Start = 0 };
            this.tbSequence.Template = null;
            this.tbSequence.Text = "";
            this.tbSequence.WordWrap = false;
            this.tbSequence.TextChanging += new System.EventHandler(this.tbSequence_TextChanging);
            // 
            // SequenceEditControl
            // 
            this.Controls.Add(this.splitContainer1);
            this.Name = "SequenceEditControl";
            this.Size = new System.Drawing.Size(910, 640);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.lineNumberPicture)).EndInit();
            this.ResumeLayout(false);

		}

		public ExtendedRichTextBox SequenceEdit
		{
			get { return tbSequence; }
		}

		/// <summary>
		/// Only the setter is overridden, so reading Font returns this control's inherited font,
		/// not the editor's.
		/// </summary>
		public override Font Font
		{
			set { tbSequence.Font = value; }
		}

		private void tbSequence_TextChanging( object sender, EventArgs e )
		{
			// The as-cast yields null for arguments that are not FeedBackEventArgs, so
			// TextChanging subscribers then receive null.
			FeedBackEventArgs fe = e as FeedBackEventArgs;
			if ( TextChanging != null )
				TextChanging( this, fe );
		}	
	}
}
