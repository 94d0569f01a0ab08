/*
 * Holds the public state of the primer view and turns keyboard and mouse input into changes of
 * that state. The state covers the template and its cached strings, the primers and PCR regions,
 * the images, the Tm settings and the text selection. Most setters store their value and call
 * Refresh so the control repaints at once. The Tm-related setters also rerun
 * CalcMeltingTemperatures, and SetTemplate rebuilds the cached sequences, the CpG lookup and the
 * computed values before resizing. The selection lives in selectionStart and selectionEnd, which
 * may run backwards and use negative values for nothing selected. Mouse presses are hit-tested
 * against fixed layout rectangles in a set order and recorded in mouseTarget and focusedControl,
 * which the Delete key handler later reads.
 */
#region
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using Telvonix.SequenceFramework.Analysis;
using Telvonix.SequenceFramework.Sequence;
using System.Drawing.Drawing2D;
using Region = Telvonix.SequenceFramework.Analysis.Region;

#endregion

namespace Telvonix.Gui.Controls
{
    public partial class PrimerViewControl : UserControl
    {
        #region Region and primer display

        [Description("Hide or show the PCR regions")]
        public PrimerRegionState PrimerRegionState
        {
            get
            {
                return primerRegionState;
            }
            set
            {
                // Only the stored state changes here; the repaint that follows is what shows or
                // hides the regions.
                primerRegionState = value;
                this.Refresh();
            }
        }

        /// <summary>
        /// Sets the horizontal scroll bar to the position in the sequence
        /// </summary>
        /// <param name="position">Centre around this position if possible</param>
        public void CenterPosition(int position)
        {
            // Positions at or past the end of the template leave the scroll bar where it is, so
            // with an empty template nothing ever moves.
            if (position < this.TemplateSequence.Length)
            {
                // Puts the position about half a view from the left edge, and positions near the
                // start (negative ones included) clamp to 0. The scroll bar itself rejects a value
                // above its Maximum with ArgumentOutOfRangeException.
                this.hScrollBar.Value = Math.Max(0, position - VISIBLE_CHARS / 2);
            }
        }
        #region Designer settings

        /// <summary>
        /// Get/sets a MeltingTemperatureAnalysis object to use when
        /// calculating Tm for primers
        /// </summary>
        [Description("Gets/sets a MeltingTemperatureAnalysis object to use when calculating Tm for primers")]
        public MeltingTemperatureAnalysis MeltingTemperatureAnalysis
        {
            get
            {
                return meltingTemperatureAnalysis;
            }
            set
            {
                // Unlike the other Tm settings, assigning an analysis object neither recalculates
                // the Tm values nor repaints.
                meltingTemperatureAnalysis = value;
            }
        }

        /// <summary>
        /// Gets the visible region of the view (start and length)
        /// </summary>
        [Description("Gets the visible region of the view (start and length)")]
        public Region VisibleRegion
        {
            get
            {
                // The start is one less than the scroll bar value, so a scroll value of 1 gives a
                // region starting at 0. The length is always VISIBLE_CHARS, even when fewer
                // characters remain before the end of the template.
                return new Region(hScrollBar.Value - 1, VISIBLE_CHARS);
            }
        }

        /// <summary>
        /// Gets/sets the target region
        /// </summary>
        [Description("Gets the visible region of the view (start and length)")]
        public Region TargetRegion
        {
            get
            {
                return targetRegion;
            }
            set
            {
                // Stored as given, without clamping to the template length.
                targetRegion = value;
                this.Refresh();
            }
        }

        /// <summary>
        /// Gets/sets the font
        /// </summary>
        [Description("Gets/sets the font")]
        public override Font Font
        {
            get
            {
                return base.Font;
            }
            set
            {
                base.Font = value;
                // Runs the control's resize handling with null event data while the new font is
                // already in place, before the repaint.
                OnResize(null);
                this.Refresh();
            }
        }

        /// <summary>
        /// Gets/sets whether the user can move and
        /// resize primers and regio
        /// </summary>
        [Description("Gets/sets whether the user can move and resize primers and regions")]
        public bool Locked
        {
            get
            {
                return locked;
            }
            set
            {
                // Only the flag is stored; the mouse press handler in this file records targets
                // whatever its value.
                locked = value;
                this.Refresh();
            }
        }

        /// <summary>
        /// Gets the number of visible characters
        /// </summary>
        [Description("Gets the number of visible characters")]
        public int NumberOfVisibleCharacters
        {
            get
            {
                return VISIBLE_CHARS;
            }
        }

        /// <summary>
        /// Select a part of the amplicon
        /// </summary>
        /// <param name="start">Start position of the selection</param>
        /// <param name="length">Length of the selection</param>
        public void Select(int start, int length)
        {

            // A backward selection (start after end) whose anchor equals start + length keeps its
            // direction: the anchor stays at the high end and the new start becomes the low end.
            // For example, with selectionStart 10 and selectionEnd 4, Select(6, 4) gives start 10
            // and end 6.
            if (start + length == selectionStart && selectionStart > selectionEnd)
            {
                selectionStart = start + length;
                selectionEnd = start;
                // Only the anchor can pass the template end on this path, so only it is clamped; a
                // negative start is not raised to zero.
                if (selectionStart > this.TemplateSequence.Length) selectionStart = this.TemplateSequence.Length;
                this.Refresh();
                return;
            }

            // Every other call makes a forward selection from start to start + length.
            selectionStart = start;
            selectionEnd = start + length;
            // Only the end is clamped to the template length. Select(-1, -1) leaves start -1 and
            // end -2, which SelectedText reads as no selection.
            if (selectionEnd > this.TemplateSequence.Length) selectionEnd = this.TemplateSequence.Length;

            this.Refresh();
        }

        /// <summary>
        /// Get/sets the start position of the selection
        /// </summary>
        [Description("Get/sets the start position of the selection")]
        public int SelectionStart
        {
            get
            {
                // Returns the lower of the two fields, so callers see the left edge whether the
                // selection was made forwards or backwards. With no selection this value is
                // negative.
                return (selectionStart <= selectionEnd) ? selectionStart : selectionEnd;
            }
            set
            {
                // Writes the raw start field without ordering or clamping and leaves selectionEnd
                // as it was, so it can turn a forward selection into a backward one.
                this.selectionStart = value;
                this.Refresh();
            }
        }

        /// <summary>
        /// Get/sets the length of the selection
        /// </summary>
        [Description("Get/sets the length of the selection")]
        public int SelectionLength
        {
            get
            {
                // Forward selections count end minus start. Backward selections and equal fields
                // count start minus end plus one, so start 7 with end 4 gives 4, and start 5 with
                // end 5 gives 1.
                return (selectionStart < selectionEnd) ? selectionEnd - selectionStart :
                    selectionStart - selectionEnd + 1;
            }
            set
            {
                // Measures from the raw start field and always makes a forward selection, clamped
                // at the template end; a negative value puts the end before the start.
                selectionEnd = selectionStart + value;
                if (selectionEnd > this.TemplateSequence.Length) selectionEnd = this.TemplateSequence.Length;
                this.Refresh();
            }
        }

        /// <summary>
        /// Get the selected text from the template sequence
        /// </summary>
        [Description("Get the selected text from the template sequence")]
        public string SelectedText
        {
            get
            {
                // A negative end or start means there is no selection (Escape and SetTemplate
                // set both below zero, and Shift+Right or a Shift-click then moves only the end),
                // so an empty string is returned.
                if (selectionEnd < 0 || selectionStart < 0) return "";
                string seq;
                // A backward selection takes the characters from the end field up to, but not
                // including, the start field.
                if (selectionEnd < selectionStart)
                {
                    try
                    {
                        // Substring throws ArgumentOutOfRangeException when the range runs past
                        // the string. The catch then takes everything from the lower index to the
                        // end, and that call also throws if the index itself lies beyond the
                        // string.
                        seq = this.TemplateSequence.Substring(selectionEnd, selectionStart - selectionEnd);
                    }
                    catch
                    {
                        seq = this.TemplateSequence.Substring(selectionEnd);
                    }
                }
                else
                {
                    try
                    {
                        // Forward case: start 2 and end 5 on "ACGTAC" return "GTA".
                        seq = this.TemplateSequence.Substring(selectionStart, selectionEnd - selectionStart);
                    }
                    catch
                    {
                        seq = this.TemplateSequence.Substring(selectionStart);
                    }
                }
                return seq;
            }
        }

        /// <summary>
        /// Gets/sets whether the Free Energy graph is visible
        /// </summary>
        [Description("Gets/sets whether the Free Energy graph is visible")]
        public bool FreeEnergyGraph
        {
            get { return showFreeEnergy; }
            set
            {
                // Switching this graph on recalculates nothing here; it only repaints.
                showFreeEnergy = value;
                this.Refresh();
            }
        }

        /// <summary>
        /// Gets/sets whether the Tm graph is visible
        /// </summary>
        [Description("Gets/sets whether the Tm graph is visible")]
        public bool MeltingTemperatureGraph
        {
            get
            {
                // Templates shorter than 21 characters report false whatever the stored flag, so
                // the graph stays hidden for them.
                if (TemplateSequence == null || TemplateSequence.Length < 21)
                    return false;

                return showMeltingTemperature;
            }
            set
            {
                // Nothing happens when the value does not change. Turning the graph on
                // recalculates the Tm values before the repaint, while turning it off keeps the
                // values already computed.
                if (showMeltingTemperature != value)
                {
                    showMeltingTemperature = value;
                    if (showMeltingTemperature) CalcMeltingTemperatures();
                    this.Refresh();
                }
            }
        }

        /// <summary>
        /// Gets/sets the length of primers to calculate Tm. Default is 20.
        /// </summary>
        [Description("Gets/sets the length of primers to calculate Tm. Default is 20.")]
        public int MeltingTemperaturePrimerLength
        {
            get
            {
                return meltingTemperaturePrimerLength;
            }
            set
            {
                // Recalculation runs only when the length actually changes, but the control
                // repaints on every assignment. The value is not checked, so zero or a negative
                // length goes straight to CalcMeltingTemperatures.
                if (value != meltingTemperaturePrimerLength)
                {
                    meltingTemperaturePrimerLength = value;
                    CalcMeltingTemperatures();
                }
                this.Refresh();
            }
        }

        /// <summary>
        /// Gets/sets the template to show.
        /// </summary>
        [Description("Gets/sets the template to show.")]
        public Template Template
        {
            get { return template; }
            set
            {
                // Setting the property always drops any converted-CpG information, because it
                // passes null for that list.
                SetTemplate(value, null);
            }

        }

        /// <summary>
        /// Sets the template to show.
        /// </summary>
        /// <param name="template">Template to show</param>
        /// <param name="convertedCpGBases">List of integers describing the positions of CpG bases that were converted to TpG/CpA</param>
        [Description("Sets the template to show.")]
        public void SetTemplate(Template template, List<int> convertedCpGBases)
        {
            this.template = template;
            // The selection is cleared before the new strings are stored. Select(-1, -1) leaves
            // both fields negative, so nothing stays selected from the old template.
            this.Select(-1, -1);
            if (this.template != null)
            {
                // The template's string form and its complementary sequence are cached; a null
                // template gives two empty strings rather than null.
                this.templateSequence = template.ToString();
                this.complTemplSequence = template.ComplementarySequence;
            }
            else
            {
                this.templateSequence = "";
                this.complTemplSequence = "";
            }
            // Converted positions become a dictionary whose key and value are both the position,
            // and a null list leaves the field null. Dictionary.Add throws ArgumentException if
            // the list holds the same position twice.
            this.convertedCpGBases = null;
            if (convertedCpGBases != null)
            {
                this.convertedCpGBases = new Dictionary<int, int>(convertedCpGBases.Count);
                foreach (int x in convertedCpGBases)
                    this.convertedCpGBases.Add(x, x);
            }
            // Both calculations run after the strings and the CpG lookup are replaced, so they run
            // with the new template in place.
            CalcDeltaValues();
            CalcMeltingTemperatures();

            // Resize handling runs with the new sequence in place, before the final repaint.
            this.OnResize(EventArgs.Empty);
            this.Refresh();
        }

        [Description("Get the sequence (as a string) of the template sequence.")]
        private string TemplateSequence
        {
            get
            {
                // Never returns null, so callers can use Length and Substring without a null
                // check; with no template it is the empty string.
                return (templateSequence == null) ? "" : templateSequence;
            }
        }

        /// <summary>
        /// Gets/sets the forward PCR region.
        /// </summary>
        [Description("Gets/sets the forward PCR region.")]
        public Region ForwardPCRPrimerRegion
        {
            // An unset region reads as an empty region at 0 rather than null, and a fresh Region
            // is built on each read while it stays unset.
            get { return forwardPCRPrimerRegion == null ? new Region(0, 0) : forwardPCRPrimerRegion; }
            set
            {
                // Null is accepted, and it is what the Delete key stores to remove the region.
                forwardPCRPrimerRegion = value;
                this.Refresh();
            }
        }

        /// <summary>
        /// Gets/sets the reverse PCR region.
        /// </summary>
        [Description("Gets/sets the reverse PCR region.")]
        public Region ReversePCRPrimerRegion
        {
            get
            {
                // Same rule as the forward region: an unset reverse region reads as a new empty
                // region at 0.
                return reversePCRPrimerRegion == null ? new Region(0, 0) : reversePCRPrimerRegion;
            }
            set
            {
                reversePCRPrimerRegion = value;
                this.Refresh();
            }
        }

        /// <summary>
        /// Gets/sets the image for warnings.
        /// </summary>
        [Description("Gets/sets the image for warnings.")]
        public Image WarningImage
        {
            get { return warningImage; }
            set
            {
                warningImage = value;
                this.Refresh();
            }
        }

        /// <summary>
        /// Gets/sets the image for the sequencing primer (shown in the left bar).
        /// </summary>
        [Description("Gets/sets the image for the sequencing primer (shown in the left bar).")]
        public Image SequencingPrimerImage
        {
            get { return spImage; }
            set
            {
                spImage = value;
                this.Refresh();
            }
        }

        /// <summary>
        /// Gets/sets the image for the forward PCR primer (shown in the left bar).
        /// </summary>
        [Description("Gets/sets the image for the forward PCR primer (shown in the left bar).")]
        public Image ForwardPrimerImage
        {
            get { return fwdImage; }
            set
            {
                fwdImage = value;
                this.Refresh();
            }
        }

        /// <summary>
        /// Gets/sets the image for the reverse PCR primer (shown in the left bar).
        /// </summary>
        [Description("Gets/sets the image for the reverse PCR primer (shown in the left bar).")]
        public Image ReversePrimerImage
        {
            get { return revImage; }
            set
            {
                revImage = value;
                this.Refresh();
            }
        }

        /// <summary>
        /// Gets/sets the image for the biotin.
        /// </summary>
        [Description("Gets/sets the image for the biotin.")]
        public Image BiotinImage
        {
            get { return biotinImage; }
            set
            {
                biotinImage = value;
                this.Refresh();
            }
        }

        /// <summary>
        /// Gets/sets the primer type (fwd/rev) that is biotinylated.
        /// </summary>
        [Description("Gets/sets the primer type (fwd/rev) that is biotinylated.")]
        public PrimerType BiotinylatedPrimer
        {
            get { return biotinylatedPrimer; }
            set
            {
                biotinylatedPrimer = value;
                this.Refresh();
            }
        }

        /// <summary>
        /// Gets/sets forward PCR Primer (upper).
        /// </summary>
        [Description("Gets/sets forward PCR Primer (upper).")]
        public PCRPrimer ForwardPCRPrimer
        {
            get
            {
                return forwardPCRPrimer;
            }
            set
            {
                // Null removes the primer; the Delete key assigns null through this setter.
                forwardPCRPrimer = value;
                this.Refresh();
            }
        }

        /// <summary>
        /// Gets/sets an optional offset for position numbering
        /// </summary>
        [Description("Gets/sets an optional offset for position numbering")]
        public int SequenceOffset
        {
            get
            {
                return sequenceOffset;
            }
            set
            {
                sequenceOffset = value;
                this.Refresh();
            }
        }

        /// <summary>
        /// Gets/sets the method to use when calculating Tm
        /// </summary>
        [Description("Gets/sets the method to use when calculating Tm")]
        public MeltingTemperatureMethod MeltingTemperatureMethod
        {
            get
            {
                return meltingTemperatureMethod;
            }
            set
            {
                // Changing the method recalculates the Tm values and repaints; assigning the
                // current method does nothing.
                if (meltingTemperatureMethod != value)
                {
                    meltingTemperatureMethod = value;
                    CalcMeltingTemperatures();
                    this.Refresh();
                }
            }
        }

        /// <summary>
        /// Gets/sets the reverse PCR Primer
        /// </summary>
        [Description("Gets/sets the reverse PCR Primer")]
        public PCRPrimer ReversePCRPrimer
        {
            get
            {
                return reversePCRPrimer;
            }
            set
            {
                reversePCRPrimer = value;
                this.Refresh();
            }
        }

        /// <summary>
        /// Sets/gets the start of the region of interest. (Deprecated)
        /// </summary>
        [Description("Sets/gets the start of the region of interest. (Deprecated)")]
        public int RegionOfInterestStart
        {
            get
            {
                return regionOfInterestStart;
            }
            set
            {
                regionOfInterestStart = value;
                this.Refresh();
            }
        }

        /// <summary>
        /// Sets/gets the length of the region of interest. (Deprecated)
        /// </summary>
        [Description("Sets/gets the length of the region of interest. (Deprecated)")]
        public int RegionOfInterestLength
        {
            get
            {
                return regionOfInterestLength;
            }
            set
            {
                regionOfInterestLength = value;
                this.Refresh();
            }
        }

        /// <summary>
        /// Gets/sets the sequencing primer
        /// </summary>
        [Description("Gets/sets the sequencing primer")]
        public SequencingPrimer SequencingPrimer
        {
            get
            {
                return sequencingPrimer;
            }
            set
            {
                sequencingPrimer = value;
                this.Refresh();
            }
        }
        #endregion

        #endregion Region and primer display

        /// <summary>
        /// Delete removes whatever focusedControl names, either a primer or a PCR region, by
        /// assigning null through its property, which also repaints. It then raises the matching
        /// changed event if it has subscribers.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == Keys.Delete)
            {
                // When the focus is the sequence, the show/hide area or nothing, no item is
                // removed, yet Delete is still reported as handled.
                switch (focusedControl)
                {
                    case MouseTarget.ForwardPCRPrimer:
                        this.ForwardPCRPrimer = null;
                        if (this.ForwardPrimerChanged != null)
                            ForwardPrimerChanged(this, EventArgs.Empty);
                        break;
                    case MouseTarget.ReversePCRPrimer:
                        this.ReversePCRPrimer = null;
                        if (this.ReversePrimerChanged != null)
                            ReversePrimerChanged(this, EventArgs.Empty);
                        break;
                    case MouseTarget.SequencingPrimer:
                        this.SequencingPrimer = null;
                        if (this.SequencingPrimerChanged != null)
                            SequencingPrimerChanged(this, EventArgs.Empty);
                        break;
                    case MouseTarget.ForwardPCRArea:
                        this.ForwardPCRPrimerRegion = null;
                        if (this.ForwardPCRPrimerRegionChanged != null)
                            ForwardPCRPrimerRegionChanged(this, EventArgs.Empty);
                        break;
                    case MouseTarget.ReversePCRArea:
                        this.ReversePCRPrimerRegion = null;
                        if (this.ReversePCRPrimerRegionChanged != null)
                            ReversePCRPrimerRegionChanged(this, EventArgs.Empty);
                        break;
                }
                // Returning true keeps Delete from base processing. focusedControl is not reset,
                // so a second Delete assigns null to the same item again and raises its event
                // again.
                return true;
            }
            else return base.ProcessCmdKey(ref msg, keyData);
        }

        protected override void OnKeyUp(KeyEventArgs args)
        {
            // Keys act when they are released. Escape clears the selection by setting both fields
            // to -1.
            if (args.KeyData == Keys.Escape)
            {
                selectionEnd = -1;
                selectionStart = -1;
                this.Refresh();
            }
            else if (args.KeyData == Keys.Left)
            {
                // Left moves a one-character selection back one place: start 5 becomes start 4
                // with end 5. From start 0 it becomes -1, and the selection is cleared.
                selectionStart = Math.Max(selectionStart - 1, -1);
                if (selectionStart == -1) selectionEnd = -1;
                else selectionEnd = selectionStart + 1;
                this.Refresh();
            }
            else if (args.KeyData == Keys.Right)
            {
                // Right moves it forward one place, capped at the template length. With length 10,
                // start 8 becomes 9 with end 10, and start 9 becomes 10 with end -1, which
                // SelectedText reads as empty.
                selectionStart = Math.Min(selectionStart + 1, this.TemplateSequence.Length);
                if (selectionStart < this.TemplateSequence.Length) selectionEnd = selectionStart + 1;
                else selectionEnd = -1;
                this.Refresh();
            }
            else if (args.KeyData == (Keys.Right | Keys.Shift))
            {
                // Only the exact Shift+Right combination gets here. The end grows by one, capped
                // at the template length, and the start stays put, so from a cleared selection the
                // end goes from -1 to 0 while the start stays -1.
                selectionEnd = Math.Min(this.TemplateSequence.Length, selectionEnd + 1);
                this.Refresh();
            }

            // Base handling runs after the selection has changed, so KeyUp subscribers see the new
            // state.
            base.OnKeyUp(args);
        }

        /// <summary>
        /// A left press records the press point and picks one target by testing, in order, the
        /// graph band, the forward and reverse PCR areas, the sequencing primer, the forward and
        /// reverse primers, the left show/hide area and then the sequence, so the first match wins
        /// where rectangles overlap. A right press hit-tests the same items and reports them
        /// through RightMouseButtonUp.
        /// </summary>
        void PrimerView_MouseDown(object o, MouseEventArgs args)
        {
            // The catch discards every exception, including ones thrown by RightMouseButtonUp
            // subscribers, so a failure leaves set whatever fields were already assigned.
            try
            {
                if (args.Button == MouseButtons.Left)
                {
                    // AutoScrollPosition.Y is zero or negative once scrolled, so subtracting it
                    // turns the press into a content coordinate that can be compared with the
                    // fixed layout locations.
                    mouseDownLocation = new PointF(args.X, args.Y - this.AutoScrollPosition.Y);
                    // Both targets are reset on each left press, so a press in the graph band
                    // leaves nothing focused for Delete.
                    mouseTarget = MouseTarget.None;
                    focusedControl = MouseTarget.None;
                }

                // A band from 2 pixels above to 2 pixels below RULER_HEIGHT + GRAPH_HEIGHT counts
                // as the graph area, and it is tested before any item.
                if (args.Button == MouseButtons.Left &&
                    mouseDownLocation.Y >= RULER_HEIGHT + GRAPH_HEIGHT - 2 &&
                    mouseDownLocation.Y <= RULER_HEIGHT + GRAPH_HEIGHT + 2)
                {
                    mouseTarget = MouseTarget.GraphArea;
                }
                else if (args.Button == MouseButtons.Left)
                {
                    // The region getter returns an empty region rather than null when unset, so
                    // the hit depends only on the rectangle.
                    if (ForwardPCRPrimerRegion != null
      && mouseDownLocation.X >= FORWARD_PCR_AREA_LOCATION.X
      && mouseDownLocation.X <= FORWARD_PCR_AREA_LOCATION.X + FORWARD_PCR_AREA_SIZE.Width
      && mouseDownLocation.Y >= FORWARD_PCR_AREA_LOCATION.Y
      && mouseDownLocation.Y <= FORWARD_PCR_AREA_LOCATION.Y + FORWARD_PCR_AREA_SIZE.Height)
                    {
                        // The offset into the rectangle goes to mouseDownOffsetX. A press within
                        // 12 pixels of the left or right edge picks that edge target and anywhere
                        // else picks the whole area, while focusedControl always names the whole
                        // area.
                        mouseDownOffsetX = mouseDownLocation.X - FORWARD_PCR_AREA_LOCATION.X;

                        if (mouseDownLocation.X < FORWARD_PCR_AREA_LOCATION.X + 12)
                            mouseTarget = MouseTarget.ForwardPCRAreaLeft;
                        else if (mouseDownLocation.X > FORWARD_PCR_AREA_LOCATION.X + FORWARD_PCR_AREA_SIZE.Width - 12)
                            mouseTarget = MouseTarget.ForwardPCRAreaRight;
                        else
                            mouseTarget = MouseTarget.ForwardPCRArea;

                        focusedControl = MouseTarget.ForwardPCRArea;
                        // The region's start and length at press time are saved in originalRegion
                        // as a new Region.
                        originalRegion = new Region(ForwardPCRPrimerRegion.Start, ForwardPCRPrimerRegion.Length);
                    }
                    else if (ReversePCRPrimerRegion != null
                        && mouseDownLocation.X >= REVERSE_PCR_AREA_LOCATION.X
                        && mouseDownLocation.X <= REVERSE_PCR_AREA_LOCATION.X + REVERSE_PCR_AREA_SIZE.Width
                        && mouseDownLocation.Y >= REVERSE_PCR_AREA_LOCATION.Y
                        && mouseDownLocation.Y <= REVERSE_PCR_AREA_LOCATION.Y + REVERSE_PCR_AREA_SIZE.Height)
                    {
                        // Same split into edge and middle targets as the forward area, using the
                        // reverse rectangle.
                        mouseDownOffsetX = mouseDownLocation.X - REVERSE_PCR_AREA_LOCATION.X;

                        if (mouseDownLocation.X < REVERSE_PCR_AREA_LOCATION.X + 12)
                            mouseTarget = MouseTarget.ReversePCRAreaLeft;
                        else if (mouseDownLocation.X > REVERSE_PCR_AREA_LOCATION.X + REVERSE_PCR_AREA_SIZE.Width - 12)
                            mouseTarget = MouseTarget.ReversePCRAreaRight;
                        else
                            mouseTarget = MouseTarget.ReversePCRArea;

                        focusedControl = MouseTarget.ReversePCRArea;
                        originalRegion = new Region(ReversePCRPrimerRegion.Start, ReversePCRPrimerRegion.Length);
                    }

                    else if (SequencingPrimer != null
                        && mouseDownLocation.X >= SEQUENCING_PRIMER_LOCATION.X
                        && mouseDownLocation.X <= SEQUENCING_PRIMER_LOCATION.X + SEQUENCING_PRIMER_SIZE.Width
                        && mouseDownLocation.Y >= SEQUENCING_PRIMER_LOCATION.Y
                        && mouseDownLocation.Y <= SEQUENCING_PRIMER_LOCATION.Y + SEQUENCING_PRIMER_SIZE.Height)
                    {
                        mouseDownOffsetX = mouseDownLocation.X - SEQUENCING_PRIMER_LOCATION.X;

                        // Primer edge bands are one character (stringWidth) wide rather than 12
                        // pixels. For example, with stringWidth 8 and a 160-pixel primer, x below
                        // 8 grabs the left end and x above 152 the right end.
                        float x = mouseDownLocation.X - SEQUENCING_PRIMER_LOCATION.X;

                        if (x < stringWidth)
                            mouseTarget = MouseTarget.SequencingPrimerLeft;
                        else if (x > SEQUENCING_PRIMER_SIZE.Width - stringWidth)
                            mouseTarget = MouseTarget.SequencingPrimerRight;
                        else
                            mouseTarget = MouseTarget.SequencingPrimer;
                        focusedControl = MouseTarget.SequencingPrimer;
                    }
                    else if (ForwardPCRPrimer != null
                        && mouseDownLocation.X >= FORWARD_PRIMER_LOCATION.X
                        && mouseDownLocation.X <= FORWARD_PRIMER_LOCATION.X + FORWARD_PRIMER_SIZE.Width
                        && mouseDownLocation.Y >= FORWARD_PRIMER_LOCATION.Y
                        && mouseDownLocation.Y <= FORWARD_PRIMER_LOCATION.Y + FORWARD_PRIMER_SIZE.Height)
                    {
                        mouseDownOffsetX = mouseDownLocation.X - FORWARD_PRIMER_LOCATION.X;

                        // Same one-character edge bands as the sequencing primer, measured on the
                        // forward primer rectangle.
                        float x = mouseDownLocation.X - FORWARD_PRIMER_LOCATION.X;

                        if (x < stringWidth)
                            mouseTarget = MouseTarget.ForwardPCRPrimerLeft;
                        else if (x > FORWARD_PRIMER_SIZE.Width - stringWidth)
                            mouseTarget = MouseTarget.ForwardPCRPrimerRight;
                        else
                            mouseTarget = MouseTarget.ForwardPCRPrimer;
                        focusedControl = MouseTarget.ForwardPCRPrimer;
                    }

                    else if (ReversePCRPrimer != null
                        && mouseDownLocation.X >= REVERSE_PRIMER_LOCATION.X
                        && mouseDownLocation.X <= REVERSE_PRIMER_LOCATION.X + REVERSE_PRIMER_SIZE.Width
                        && mouseDownLocation.Y >= REVERSE_PRIMER_LOCATION.Y
                        && mouseDownLocation.Y <= REVERSE_PRIMER_LOCATION.Y + REVERSE_PRIMER_SIZE.Height)
                    {
                        mouseDownOffsetX = mouseDownLocation.X - REVERSE_PRIMER_LOCATION.X;

                        // Same one-character edge bands, measured on the reverse primer rectangle.
                        float x = mouseDownLocation.X - REVERSE_PRIMER_LOCATION.X;

                        if (x < stringWidth)
                            mouseTarget = MouseTarget.ReversePCRPrimerLeft;
                        else if (x > REVERSE_PRIMER_SIZE.Width - stringWidth)
                            mouseTarget = MouseTarget.ReversePCRPrimerRight;
                        else
                            mouseTarget = MouseTarget.ReversePCRPrimer;
                        focusedControl = MouseTarget.ReversePCRPrimer;
                    }
                    else if (mouseDownLocation.X < stringWidth * 6)
                    {
                        // Presses left of six character widths that hit no item land on the
                        // show/hide area, which also takes the focus.
                        mouseTarget = focusedControl = MouseTarget.ShowHideArea;
                    }
                    else
                    {
                        // Any other press is on the sequence. The column is the press X divided by
                        // the character width, plus the scroll value, minus 7: with stringWidth 8,
                        // X 100 and scroll value 1, p is 12 + 1 - 7 = 6. It is then clamped to the
                        // range from 0 to the template length.
                        mouseTarget = MouseTarget.Sequence;
                        focusedControl = MouseTarget.Sequence;

                        // set start position of selection
                        int p = (int)(args.X / stringWidth) + hScrollBar.Value - 7;

                        // if shift is down, select
                        if ((ModifierKeys & Keys.Shift) == Keys.Shift)
                            selectionEnd = Math.Min(Math.Max(p, 0), this.TemplateSequence.Length);
                        else
                        {
                            // A plain press starts a one-character selection at p. With Shift held
                            // only the end moves, so the old start becomes the anchor and the
                            // selection may run backwards.
                            selectionStart = Math.Min(Math.Max(p, 0), this.TemplateSequence.Length);
                            selectionEnd = selectionStart + 1;
                        }
                    }
                }
                else if (args.Button == MouseButtons.Right)
                {
                    // Without a RightMouseButtonUp subscriber a right press does nothing at all,
                    // not even a repaint.
                    if (this.RightMouseButtonUp == null) return;
                    // The press is hit-tested where it lands, not where the last left press was.
                    mouseDownLocation = new PointF(args.X, args.Y - this.AutoScrollPosition.Y);

                    // The right-button test follows the left-button order but has no graph band,
                    // show/hide area or edge targets. Each hit focuses the item, repaints and then
                    // raises the event with the primer object, or with null for the PCR areas.
                    if (ForwardPCRPrimerRegion != null
                        && mouseDownLocation.X >= FORWARD_PCR_AREA_LOCATION.X
                        && mouseDownLocation.X <= FORWARD_PCR_AREA_LOCATION.X + FORWARD_PCR_AREA_SIZE.Width
                        && mouseDownLocation.Y >= FORWARD_PCR_AREA_LOCATION.Y
                        && mouseDownLocation.Y <= FORWARD_PCR_AREA_LOCATION.Y + FORWARD_PCR_AREA_SIZE.Height)
                    {
                        mouseTarget = MouseTarget.ForwardPCRArea;
                        focusedControl = MouseTarget.ForwardPCRArea;
                        this.Refresh();
                        RightMouseButtonUp(MouseTarget.ForwardPCRArea, null);

                    }
                    else if (ReversePCRPrimerRegion != null
                        && mouseDownLocation.X >= REVERSE_PCR_AREA_LOCATION.X
                        && mouseDownLocation.X <= REVERSE_PCR_AREA_LOCATION.X + REVERSE_PCR_AREA_SIZE.Width
                        && mouseDownLocation.Y >= REVERSE_PCR_AREA_LOCATION.Y
                        && mouseDownLocation.Y <= REVERSE_PCR_AREA_LOCATION.Y + REVERSE_PCR_AREA_SIZE.Height)
                    {
                        mouseTarget = MouseTarget.ReversePCRArea;
                        focusedControl = MouseTarget.ReversePCRArea;
                        this.Refresh();
                        RightMouseButtonUp(MouseTarget.ReversePCRArea, null);

                    }

                    else if (SequencingPrimer != null
                        && mouseDownLocation.X >= SEQUENCING_PRIMER_LOCATION.X
                        && mouseDownLocation.X <= SEQUENCING_PRIMER_LOCATION.X + SEQUENCING_PRIMER_SIZE.Width
                        && mouseDownLocation.Y >= SEQUENCING_PRIMER_LOCATION.Y
                        && mouseDownLocation.Y <= SEQUENCING_PRIMER_LOCATION.Y + SEQUENCING_PRIMER_SIZE.Height)
                    {
                        mouseTarget = MouseTarget.SequencingPrimer;
                        focusedControl = MouseTarget.SequencingPrimer;
                        this.Refresh();
                        RightMouseButtonUp(MouseTarget.SequencingPrimer, SequencingPrimer);
                    }
                    else if (ForwardPCRPrimer != null
                        && mouseDownLocation.X >= FORWARD_PRIMER_LOCATION.X
                        && mouseDownLocation.X <= FORWARD_PRIMER_LOCATION.X + FORWARD_PRIMER_SIZE.Width
                        && mouseDownLocation.Y >= FORWARD_PRIMER_LOCATION.Y
                        && mouseDownLocation.Y <= FORWARD_PRIMER_LOCATION.Y + FORWARD_PRIMER_SIZE.Height)
                    {
                        mouseTarget = MouseTarget.ForwardPCRPrimer;
                        focusedControl = MouseTarget.ForwardPCRPrimer;
                        this.Refresh();
                        RightMouseButtonUp(MouseTarget.ForwardPCRPrimer, ForwardPCRPrimer);
                    }

                    else if (ReversePCRPrimer != null
                        && mouseDownLocation.X >= REVERSE_PRIMER_LOCATION.X
                        && mouseDownLocation.X <= REVERSE_PRIMER_LOCATION.X + REVERSE_PRIMER_SIZE.Width
                        && mouseDownLocation.Y >= REVERSE_PRIMER_LOCATION.Y
                        && mouseDownLocation.Y <= REVERSE_PRIMER_LOCATION.Y + REVERSE_PRIMER_SIZE.Height)
                    {
                        mouseTarget = MouseTarget.ReversePCRPrimer;
                        focusedControl = MouseTarget.ReversePCRPrimer;
                        this.Refresh();
                        RightMouseButtonUp(MouseTarget.ReversePCRPrimer, ReversePCRPrimer);
                    }
                    else
                    {
                        // A press outside every item reports the sequence without changing
                        // mouseTarget or focusedControl and without repainting.
                        RightMouseButtonUp(MouseTarget.Sequence, null);
                    }
                    // Returning skips the shared repaint below, which the hit branches have
                    // already done.
                    return;
                }
                // Left presses and presses with other buttons repaint here.
                this.Refresh();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Leaving the control restores the default cursor, moves the stored press point to (-1,
        /// -1) above and left of all content, and repaints. Errors are swallowed as in the press
        /// handler.
        /// </summary>
        void PrimerView_MouseLeave(object o, EventArgs args)
        {
            try
            {
                this.Cursor = Cursors.Default;
                this.mouseDownLocation.X = -1;
                this.mouseDownLocation.Y = -1;
                this.Refresh();
            }
            catch
            {
            }
        }
    }
}
