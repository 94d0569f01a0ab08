/*
 * Sets up the primer view control and turns user input into its callbacks. The constructor fills
 * default lists, colours and the Tm method. The mouse-up, wheel and scroll handlers raise
 * PrimerClick, the primer and region change events, PolymorphismClick, SelectionChanged and
 * VisibleRegionChanged. Mouse-up reads state left by the other mouse handlers (focusedControl,
 * mouseTarget, mouseDownLocation, originalRegion, editedPrimer), so it depends on them having run
 * first. A key buffer, cleared by a 500 ms timer, watches for a typed word that starts a timed
 * animation; the animation rewrites the graph data and complementary text, then ends by
 * reassigning Template.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using Telvonix.SequenceFramework.Analysis;
using Telvonix.SequenceFramework.Sequence;

namespace Telvonix.Gui.Controls
{
	public partial class PrimerViewControl : UserControl
	{
        /// <summary>
        /// The true argument asks the clipboard to keep SelectedText after the application exits.
        /// </summary>
        public void Copy()
        {            
			Clipboard.SetDataObject(SelectedText, true);			
        }

        public void SelectAll()
        {
            // Selection and the SelectionChanged callback happen only when the template has content.
            if (template.Representation.Length > 0)
            {
                Select(0, TemplateSequence.Length);
                if (SelectionChanged != null) SelectionChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Visibility flags for the three primer rows; mouse-up toggles each one when its label in
        /// the show/hide area is clicked.
        /// </summary>
        private bool showForwardPrimer = true;
        private bool showReversePrimer = true;
        private bool showSequencingPrimer = true;
        private Gui.Controls.PrimerRegionState primerRegionState = PrimerRegionState.Hidden;

        private PrimerType biotinylatedPrimer = PrimerType.None;
        private string templateSequence = "";
        /// <summary>
        /// Overwritten with scrolling text during the animation, which ends by reassigning
        /// Template.
        /// </summary>
        private string complTemplSequence = "";
        /// <summary>
        /// Stays at (-1,-1) until the first press. Mouse-up compares this Y with args.Y -
        /// AutoScrollPosition.Y, so the stored Y must be in the same scroll-adjusted coordinates.
        /// </summary>
        private PointF mouseDownLocation = new PointF(-1, -1);
        private float GRAPH_HEIGHT = 79;
        private float RULER_HEIGHT = 16;
        private int meltingTemperaturePrimerLength = 20;
        /// <summary>
        /// Per-position ΔG values and the Tm and ΔG ranges. The animation scales its noise by maxDG
        /// / 20 and minTm / 100, so with maxDG at its 1.0 default each ΔG step moves by at most
        /// 0.05.
        /// </summary>
        List<double> deltaG = new List<double>();
        double minTm = 1.0;
        double maxTm = 1.0;
        double minDG = 1.0;
        double maxDG = 1.0;

        /// <summary>
        /// Creates the polymorphism and warning lists and picks default brushes, pen, offset and Tm
        /// method, then builds the child controls. The casts succeed because the Brushes properties
        /// return SolidBrush objects.
        /// </summary>
        public PrimerViewControl()
		{            
			polymorhicPositions = new ArrayList();
            warnings = new ArrayList();
            highlightBackgroundColor = (SolidBrush)Brushes.LightSkyBlue;
            polymorphismColor = (SolidBrush)Brushes.BlanchedAlmond;
            sequenceOffset = 0;
            freeEnergyGraphColor = Pens.Red;
            meltingTemperatureMethod = MeltingTemperatureMethod.NearestNeighbor;
            
            sequenceColor = (SolidBrush)Brushes.Gray;
            ampliconColor = (SolidBrush)Brushes.SteelBlue;
            rulerColor = (SolidBrush)Brushes.Cornsilk;
			InitializeComponent();
		}

        /// <summary>
        /// Only the designer container is disposed here, and it owns the tool tip. The scroll bar
        /// is in Controls, so base.Dispose handles it. The static brushes and pens below are shared
        /// by every instance and are not freed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }

        static readonly Brush targetBrush = new SolidBrush(Color.FromArgb(205, 219, 229));
        static readonly Brush polyBgBrush = new SolidBrush(Color.FromArgb(205, 219, 229));//polymorphism
        static readonly Brush selectionBrush = new SolidBrush(Color.SteelBlue);
        static readonly Brush selectionMtBrush = new SolidBrush(Color.FromArgb(12, 92, 173));
        static readonly Pen selBorderPen = new Pen(Color.FromArgb(47, 110, 168));
        static readonly Pen selBorderTarget = new Pen(Color.FromArgb(190, 200, 194));
        static readonly Pen defaultMtPen = new Pen(Color.FromArgb(157, 153, 136));
        static readonly Pen selectionMtPen = new Pen(Color.FromArgb(15, 77, 140));
        static readonly Pen darkGrayBorderPen = new Pen(Color.DarkGray, 3);
        static readonly Pen whiteBorderPen = new Pen(Color.White, 3);
        static readonly Pen darkGray = new Pen(Color.FromArgb(94, 92, 81));
        static readonly Pen gray = new Pen(Color.FromArgb(157, 153, 136));
        static readonly Pen highlight = new Pen(Color.FromArgb(235, 233, 215));
        static readonly Brush bgBrush = new SolidBrush(Color.FromArgb(215, 211, 174));
        static readonly Pen marksPen = new Pen(Color.FromArgb(108, 104, 75));
        /// <summary>
        /// The four-argument FromArgb takes alpha first, so 200 gives a partly transparent fill;
        /// the pen draws with this same brush.
        /// </summary>
        static readonly SolidBrush misprimingBrush = new SolidBrush(Color.FromArgb(200, 169, 169, 169));
        static readonly Pen misprimingPen = new Pen(misprimingBrush);
        static readonly Color PYROORANGE = Color.FromArgb(255, 102, 0);
        static readonly Brush pyroOrangeBrush = new SolidBrush(PYROORANGE);
        /// <summary>
        /// Alpha 40 makes this a faint black overlay.
        /// </summary>
        static readonly Brush focusedPrimerTransparentBrush = new SolidBrush(Color.FromArgb(40, 0, 0, 0));

        /// <summary>
        /// Zero kelvin expressed in degrees Celsius.
        /// </summary>
        public static double ABSOLUTE_ZERO = -273.15;

        #region event handlers
        /// <summary>
        /// Checks the cases in order: a focused primer, then a dragged forward or reverse region,
        /// then the show/hide labels, then the sequence. Exceptions are swallowed, and when one
        /// occurs mouseTarget keeps its value.
        /// </summary>
        void PrimerView_MouseUp(object o, MouseEventArgs args)
        {
        	try
        	{
	            if (focusedControl == MouseTarget.ForwardPCRPrimer &&
	                args.Button == MouseButtons.Left)
	            {
	                // A release at the exact press point with no edit counts as a click, and
	                // PrimerClick receives the primer's target in place of the sender. Otherwise
	                // ForwardPrimerChanged fires. E.g. unscrolled, pressing at (50,30) and
	                // releasing at (50,30) is a click, while releasing at (51,30) raises the
	                // change event.
	                if (!editedPrimer &&
	                    mouseDownLocation.X == args.X &&
	                    mouseDownLocation.Y == args.Y - AutoScrollPosition.Y)
	                {
	                    if (PrimerClick != null)
	                        PrimerClick(MouseTarget.ForwardPCRPrimer, EventArgs.Empty);
	                }
	                else
	                {
	                    if (ForwardPrimerChanged != null)
	                        ForwardPrimerChanged(this, EventArgs.Empty);
	                }
	                // Cleared so that a later plain click is not taken as an edit.
	                editedPrimer = false;
	            }
	            else if (focusedControl == MouseTarget.ReversePCRPrimer &&
	                args.Button == MouseButtons.Left)
	            {
	                if (!editedPrimer &&
	                    mouseDownLocation.X == args.X &&
	                    mouseDownLocation.Y == args.Y - AutoScrollPosition.Y)
	                {
	                    if (PrimerClick != null)
	                        PrimerClick(MouseTarget.ReversePCRPrimer, EventArgs.Empty);
	                }
	                else
	                {
	                    if (ReversePrimerChanged != null)
	                    	ReversePrimerChanged(this, EventArgs.Empty);
	                }
	                editedPrimer = false;
	            }
	            else if (focusedControl == MouseTarget.SequencingPrimer &&
	                args.Button == MouseButtons.Left)
	            {
	                if (!editedPrimer &&
	                    mouseDownLocation.X == args.X &&
	                    mouseDownLocation.Y == args.Y - AutoScrollPosition.Y)
	                {
	                    if (PrimerClick != null)
	                        PrimerClick(MouseTarget.SequencingPrimer, EventArgs.Empty);
	                }
	                else
	                {
	                    if (SequencingPrimerChanged != null)
	                    	SequencingPrimerChanged(this, EventArgs.Empty);
	                }
	                editedPrimer = false;
	            }
	            else if (mouseTarget == MouseTarget.ForwardPCRArea ||
	            	mouseTarget == MouseTarget.ForwardPCRAreaLeft ||
	            	mouseTarget == MouseTarget.ForwardPCRAreaRight)
	            {
	                // The region event fires only if the start or length differs from
	                // originalRegion; a region with equal start and length raises nothing.
	                if ((originalRegion.Start != ForwardPCRPrimerRegion.Start || 
	                    originalRegion.Length != ForwardPCRPrimerRegion.Length))
	                {
	                    if (ForwardPCRPrimerRegionChanged != null) ForwardPCRPrimerRegionChanged(this, EventArgs.Empty);
	                }
	            }
	            else if (mouseTarget == MouseTarget.ReversePCRArea ||
	            	mouseTarget == MouseTarget.ReversePCRAreaLeft ||
	            	mouseTarget == MouseTarget.ReversePCRAreaRight)
	            {
	                if ((originalRegion.Start != ReversePCRPrimerRegion.Start || 
	                    originalRegion.Length != ReversePCRPrimerRegion.Length))
	                {
	                    if (ReversePCRPrimerRegionChanged != null) ReversePCRPrimerRegionChanged(this, EventArgs.Empty);
	                }
	            }
	            else if (args.Button == MouseButtons.Left &&
	                mouseTarget == MouseTarget.ShowHideArea)
	            {
	            	// Any focused primer loses focus when a show/hide label is pressed.
	            	focusedControl = MouseTarget.None;
	                // Only presses within the first six character widths reach the labels. The
	                // press Y is matched against each primer row's band, with both bounds
	                // included, and the first band that matches toggles its row and repaints.
	                if (mouseDownLocation.X < stringWidth * 6)
	                {
	                    

	                    if (mouseDownLocation.Y >= FORWARD_PRIMER_LOCATION.Y 
	                        && mouseDownLocation.Y <= FORWARD_PRIMER_LOCATION.Y + FORWARD_PRIMER_SIZE.Height)
	                    {
                            showForwardPrimer = !showForwardPrimer;                            
                            Invalidate();
	                    }
	                    else if (mouseDownLocation.Y >= REVERSE_PRIMER_LOCATION.Y 
	                        && mouseDownLocation.Y <= REVERSE_PRIMER_LOCATION.Y + REVERSE_PRIMER_SIZE.Height)
	                    {
                            showReversePrimer = !showReversePrimer;
                            Invalidate();
	                    }
	                    else if (mouseDownLocation.Y >= SEQUENCING_PRIMER_LOCATION.Y 
	                        && mouseDownLocation.Y <= SEQUENCING_PRIMER_LOCATION.Y + SEQUENCING_PRIMER_SIZE.Height)
	                    {
                            showSequencingPrimer = !showSequencingPrimer;
                            Invalidate();
	                    }
	                }
	            }
	            else if (args.Button == MouseButtons.Left &&
	                mouseTarget == MouseTarget.Sequence)
	            {
	                if (polymorhicPositions != null)
                    {
                        foreach (PolymorphicPosition p in polymorhicPositions)
                        {
                            // The polymorphism callback fires only when the press X lies within
                            // p's span and the release is at the same point. SelectionChanged below is raised on
                            // every left release over the sequence.
                            if (mouseDownLocation.X >= p.X &&
                                mouseDownLocation.X <= p.X + p.Width &&
                                mouseDownLocation.X == args.X)
                            {
                                if (mouseDownLocation.Y == args.Y - AutoScrollPosition.Y &&
                                    PolymorphismClick != null)
                                {
                                    PolymorphismClick(p.Polymorphism, EventArgs.Empty);
                                }
                            }
                        }
                    }
                    if (SelectionChanged != null) SelectionChanged(this, EventArgs.Empty);
	                // Refresh repaints at once instead of queueing the repaint as Invalidate does.
	                Refresh();
	            }

            	// Reset so that the next mouse-up does not act on a stale target.
            	mouseTarget = MouseTarget.None;
        	}
        	catch {
        	}
        }


        private void hScrollBar_ValueChanged(object sender, System.EventArgs args)
        {
            try
            {
                // Taking focus lets later keys and wheel turns reach this control.
                this.Focus();
                // Refresh paints synchronously, so the VisibleRegionChanged callback runs after the new scroll
                // position is drawn.
                this.Refresh();
                if (VisibleRegionChanged != null) this.VisibleRegionChanged(this, args);
            }
            catch { }
        }

        private void PrimerView_MouseWheel(object o, MouseEventArgs args)
        {
            try
            {
                this.Focus();

                // Each 120-unit wheel notch moves one character, and a positive Delta scrolls
                // left. Integer division drops partial notches: a Delta of 60 moves nothing. E.g.
                // Value 10 with Delta 240 gives 8. With Maximum 50 and VISIBLE_CHARS 40 the value
                // is capped at 11, and the cap is floored at 0.
                int newValue = hScrollBar.Value - args.Delta / 120;


                // Setting Value raises ValueChanged when the value differs, so the repaint and
                // VisibleRegionChanged come from that handler.
                hScrollBar.Value =
                    Math.Min(Math.Max(newValue, 0),
                             Math.Max(hScrollBar.Maximum - VISIBLE_CHARS + 1, 0));
            }
            catch { }

        }

        /// <summary>
        /// A wheel turn over the scroll bar only takes focus and repaints; any value change arrives
        /// through ValueChanged.
        /// </summary>
        private void hScrollBar_MouseWheel(object sender, MouseEventArgs e)
        {
            try
            {
                this.Focus();
                this.Refresh();
            }
            catch { }
        }
        #endregion

        /// <summary>
        /// Check if the primer placement is ok
        /// </summary>
        private bool isAcceptedPriming(int start, int end)
        {
            // Maps both positions to subsequence indices, then scans indices from startIndex - 1
            // up to endIndex - 1. Any Polymorphism that is not an SNP rejects the placement, so
            // SNPs may lie under a primer.
            int startIndex;
            template.SubsequenceAtPosition(start, SequenceOutputNotation.PreferredAllele,
                    IncludeAdjacent.Right, out startIndex);
            int endIndex;
            template.SubsequenceAtPosition(end, SequenceOutputNotation.PreferredAllele,
                    IncludeAdjacent.Right, out endIndex);
            for (int i = startIndex - 1; i < endIndex; i++)
            {
                Subsequence s = template.Subsequences[i];
                if (s is Polymorphism && !(s is SNP))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        ///  Required method for Designer support - do not modify
        ///  the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.hScrollBar = new System.Windows.Forms.HScrollBar();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.SuspendLayout();
            // 
            // hScrollBar
            // 
            this.hScrollBar.Anchor = ((AnchorStyles)(((AnchorStyles.Bottom | AnchorStyles.Left) 
|AnchorStyles.Right)));
            this.hScrollBar.LargeChange = 1;
            this.hScrollBar.Location = new System.Drawing.Point(40, 103);
            this.hScrollBar.Maximum = 0;
            this.hScrollBar.Name = "hScrollBar";
            this.hScrollBar.Size = new System.Drawing.Size(256, 17);
            this.hScrollBar.TabIndex = 0;
            this.hScrollBar.ValueChanged += new System.EventHandler(this.hScrollBar_ValueChanged);
            this.hScrollBar.MouseWheel +=
                new MouseEventHandler(this.hScrollBar_MouseWheel);
            this.Controls.Add(this.hScrollBar);
            // 
            // PrimerViewControl
            // 
            this.Name = "PrimerViewControl";
            this.Size = new System.Drawing.Size(296, 120);
            this.MouseUp += 
                new MouseEventHandler(this.PrimerView_MouseUp);
            this.MouseMove += 
                new MouseEventHandler(this.PrimerView_MouseMove);
            this.MouseWheel += 
            	new MouseEventHandler(this.PrimerView_MouseWheel);
            this.MouseLeave +=
            	new System.EventHandler(this.PrimerView_MouseLeave);
            this.MouseDown += 
            	new MouseEventHandler(this.PrimerView_MouseDown);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Each key replaces the timer with a new 500 ms one. The buffer of key names therefore
        /// keeps growing while keys come less than 500 ms apart, and a tick clears it.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            try
            {
                if (keyBufferTimer != null)
                {
                    keyBufferTimer.Stop();
                    keyBufferTimer.Dispose();
                }

                // KeyCode.ToString gives names such as "A", so letters typed in a row build a
                // word. Keys such as Shift add longer names like "ShiftKey" and spoil the match.
                typedKeys += e.KeyCode.ToString();
                keyBufferTimer = new Timer();
                keyBufferTimer.Interval = 500;
                keyBufferTimer.Tick += keyBufferTimer_Tick;

                // Only an exact match of the whole buffer counts. Because the buffer only grows, a
                // wrong key blocks any match until the timer clears the buffer.
                if (typedKeys.Equals("PRADA"))
                {
                    typedKeys = string.Empty;
                    StartPrada();
                }

                keyBufferTimer.Start();
                
            }
            catch
            {

            }
            
            // Runs even when the buffering throws, so KeyDown handlers still see every key.
            base.OnKeyDown(e);
        }

        private string typedKeys = string.Empty;

        /// <summary>
        /// Scrolls back to the start, resets the step counter and replaces any running animation
        /// timer with a 150 ms one whose ticks call AnimationStep. If any step throws, it reassigns
        /// Template and repaints instead.
        /// </summary>
        private void StartPrada()
        {
            try
            {
                hScrollBar.Value = 0;
                animationStep = 0;
                keyBufferTimer.Dispose();

                if (animationTimer != null)
                {
                    animationTimer.Stop();
                    animationTimer.Dispose();
                }

                animationTimer = new Timer();
                animationTimer.Interval = 150;
                animationTimer.Tick += animationTimer_Tick;
                animationTimer.Start();
            }
            catch
            {
                Template = template;
                this.Refresh();
            }
        }

        private void AnimationStep()
        {
            // Covers the visible window plus one position to its left: from Value - 1 (floored at
            // 0) to Value + VISIBLE_CHARS, capped at the sequence length. E.g. Value 0,
            // VISIBLE_CHARS 40 and a sequence of 30 give positions 0 to 29.
            int pos = Math.Max(hScrollBar.Value - 1, 0);
            int end = Math.Min(templateSequence.Length, hScrollBar.Value + VISIBLE_CHARS);
            // Seeded from the clock ticks, cast to int.
            System.Random r = new Random((int)DateTime.Now.Ticks);

            for (int i = pos; i < end; i++)
            {
                if (i < deltaG.Count)
                {
                    if (animationStep > VISIBLE_CHARS)
                    {
                        // r.NextDouble() - 1.0 lies in [-1, 0), so each later step lowers ΔG by up
                        // to maxDG / 20; with maxDG 2.0 that is up to 0.1.
                        deltaG[i] += (maxDG / 20.0) * (r.NextDouble() - 1.0);
                    }
                    else
                    {
                        // While animationStep is at most VISIBLE_CHARS, each step copies a neighbour's
                        // value into the ΔG entry, so the graph appears to slide; later steps add
                        // noise instead.
                        if (i < deltaG.Count - 1 && i < VISIBLE_CHARS - 1)
                            deltaG[i] = deltaG[i + 1];
                        else if (deltaG.Count > 0 && i - VISIBLE_CHARS + 1 >= 0)
                            deltaG[i] = deltaG[i - VISIBLE_CHARS + 1];
                    }
                }

                if (i < meltingTemperatures.Count)
                {
                    if (animationStep > VISIBLE_CHARS)
                    {
                        // The same negative factor means that later steps raise Tm by up to minTm
                        // / 100 and earlier steps lower it.
                        meltingTemperatures[i] -= ((minTm / 100.0) * (r.NextDouble() - 1.0));
                    }
                    else
                    {
                        meltingTemperatures[i] += ((minTm / 100.0) * (r.NextDouble() - 1.0));
                    }
                }
            }

            // After step 100 the selection blinks in pairs of steps: step % 4 of 0 or 1 selects 0
            // to end, and 2 or 3 clears it to -1. E.g. step 101 selects and step 102 clears.
            if (animationStep > 100)
            {
                if (animationStep % 4 < 2)
                {
                    selectionStart = 0;
                    selectionEnd = end;
                }
                else
                {
                    selectionStart = -1;
                    selectionEnd = -1;
                }
            }

            // The credits string is padded on both sides with pos + end + 1 spaces, so it scrolls
            // in from blank and back out. Substring(animationStep) moves it one character per step and is
            // clamped to the text length.
            string spaces = new string(' ', pos + end + 1);
            string text = spaces + "ALEX MORROW - ROBIN FIELD - SAM TUCKER - CASEY HOLT - JORDAN PIKE - TAYLOR REED - MORGAN LANE - JAMIE CROSS - RILEY STONE - DREW MARSH" + spaces;
            text = text.Substring(Math.Min(animationStep, text.Length));
            complTemplSequence = text;
            this.Refresh();
            // The animation ends at animationStep 180, after 181 steps or about 27 seconds at 150 ms. It
            // then reassigns Template, the same call that StartPrada's failure path makes.
            if (animationStep == 180)
            {
                animationTimer.Stop();
                animationTimer.Dispose();
                Template = template;
            }

            // Incremented after the end check, so the tick that sees 180 is the one that stops the
            // animation.
            animationStep++;
        }

        /// <summary>
        /// Fires 500 ms after the last key unless a later key has replaced the timer. The tick
        /// empties the buffer, and this timer is disposed and not started again.
        /// </summary>
        void keyBufferTimer_Tick(object sender, EventArgs e)
        {
            keyBufferTimer.Dispose();
            typedKeys = string.Empty;
        }

        void animationTimer_Tick(object sender, EventArgs e)
        {
            this.AnimationStep();
        }

        int GetTargetPosition(bool reverse)
        {
            int ret = 0;
            // A non-empty target region wins. Otherwise the first subsequence that is not
            // Conserved is used; reverse gives its end and forward its start. Returns 0 if
            // neither exists.
            if (TargetRegion != null && TargetRegion.Length > 0)
            {
                ret = reverse ? TargetRegion.End : TargetRegion.Start;
            }
            else
            {
                foreach (Subsequence subSequence in Template.Subsequences)
                {
                    if (subSequence.Type != SubsequenceType.Conserved)
                    {
                        // For reverse, the result is the position just past the subsequence:
                        // Position 120 with Length 5 gives 125.
                        ret = reverse ? subSequence.Position + subSequence.Length : subSequence.Position;
                        break;
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// These signatures match the calls to PolymorphismClick and PrimerClick above, which pass
        /// the clicked polymorphism or primer target as the first argument.
        /// </summary>
        public delegate void PolymorphismClickDelegate(Telvonix.SequenceFramework.Sequence.Polymorphism p, EventArgs args);
        public delegate void PrimerClickDelegate(MouseTarget p, EventArgs args);
        public delegate void RightMouseButtonUpOnPrimer(MouseTarget t, Primer p);
    }
}
