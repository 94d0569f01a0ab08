/*
 * Event handlers and helpers for the assay window. They fill the final-primer panel from the assay
 * results and keep the primer view in step with the active primer set. They also gate sequence
 * editing, run the find panel and switch the bisulfite (CpG) original/converted sequence mode. The
 * toolbar actions covered are import, analyse, report, settings, stop, save and zoom. The shared
 * form state is mode, findString, ttPoly, bisulfiteTreatmentPositionsCache and the assay object.
 * Editing moves from parse mode to edit mode only after the user confirms that results will be
 * cleared. It returns to parse mode through SetParseMode(false) on Return, Revert, leaving an
 * editor or entering CpG mode.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Globalization;

using System.Xml.Xsl;

using Telvonix.Gui.Controls;

using Telvonix.SequenceFramework.Analysis;
using Telvonix.SequenceFramework.Sequence;
using Sequence=Telvonix.SequenceFramework.Sequence.Sequence;
using Telvonix.SequenceFramework.Exceptions;

using FrameworkAssayDesign;

namespace GUIAssayDesign
{
    public partial class AssayWindow : System.Windows.Forms.Form
    {
        #region Event Handlers
        /// <summary>
        /// Refreshes the three final-primer rows (forward, reverse, sequencing) when the results
        /// object that raised the event is this assay's current Results; events from any other
        /// results object are ignored. Each row is filled independently, and any row whose primer
        /// is missing is blanked, so a partial primer set shows only the rows that exist.
        /// </summary>
        private void OnFinalPrimerSetChanged(CResults res, EventArgs e)
        {
            if (res==assay.Results)
            {
                NumberFormatInfo format = new NumberFormatInfo();
                format.NumberDecimalDigits = 0;
                format.NumberDecimalSeparator = ".";

                Telvonix.SequenceFramework.Sequence.PrimerSet ps = null;

                if (this.assay != null)
                    if (this.assay.Results != null)
                        ps = this.assay.Results.FinalPrimerSet;

                #region Final forward primer
                // The forward branch also enables all three comment boxes and fills the reverse
                // and sequencing names. It sets the S2A label and chooses which images from
                // imgListPrimers the three pictures show.
                if (ps != null && ps.PCRPrimers != null && ps.PCRPrimers.ForwardPrimer != null)
                {
                    lblFinalForwardPrimerSequence.Text = ps.PCRPrimers.ForwardPrimer.ToString();
                    lblFinalForwardPrimerLength.Text = lblFinalForwardPrimerSequence.Text.Length.ToString();
                    // The forward position is reported as GlobalPrimingPosition plus primer
                    // length. For example, position 100 with a 20-base primer shows 120.
                    lblFinalForwardPrimerPosition.Text = (ps.PCRPrimers.ForwardPrimer.GlobalPrimingPosition + ps.PCRPrimers.ForwardPrimer.Length).ToString();
                    // Math.Round rounds halves to even by default, so a Tm of 62.5 shows as 62 and
                    // 63.5 as 64; the same applies to GC and the other rows.
                    lblFinalForwardPrimerTm.Text = Math.Round(ps.PCRPrimers.ForwardPrimer.MeltingTemperature).ToString();
                    lblFinalForwardPrimerGC.Text = Math.Round(ps.PCRPrimers.ForwardPrimer.GCContent).ToString();

                    txtFinalReversePrimerComment.Enabled = true;
                    txtFinalForwardPrimerComment.Enabled = true;
                    txtFinalSequencingPrimerComment.Enabled = true;


                    txtFinalForwardPrimerComment.Text = ps.PCRPrimers.ForwardPrimer.Name.ToString();
                    txtFinalReversePrimerComment.Text = ps.PCRPrimers.ReversePrimer.Name.ToString();
                    txtFinalSequencingPrimerComment.Text = ps.SequencingPrimer.Name.ToString();

                    this.lblS2A.Text = ps.SequencingPrimer.S2A.Representation;


                    // Image indexes 0, 1 and 2 are used when the sequencing primer is reversed,
                    // and 4, 3 and 5 otherwise.
                    if (ps.SequencingPrimer.Reverse == true)
                    {
                        this.picForwardPrimer.Image = this.imgListPrimers.Images[0];
                        this.picReversePrimer.Image = this.imgListPrimers.Images[1];
                        this.picSequencingPrimer.Image = this.imgListPrimers.Images[2];
                    }
                    else
                    {
                        this.picForwardPrimer.Image = this.imgListPrimers.Images[4];
                        this.picReversePrimer.Image = this.imgListPrimers.Images[3];
                        this.picSequencingPrimer.Image = this.imgListPrimers.Images[5];
                    }
                }
                else
                {
                    lblFinalForwardPrimerSequence.Text = string.Empty;
                    lblFinalForwardPrimerLength.Text = string.Empty;
                    lblFinalForwardPrimerPosition.Text = string.Empty;
                    lblFinalForwardPrimerTm.Text = string.Empty;
                    lblFinalForwardPrimerGC.Text = string.Empty;
                    txtFinalForwardPrimerComment.Text = string.Empty;
                    txtFinalForwardPrimerComment.Enabled = false;
                    this.lblS2A.Text = string.Empty;
                }
                #endregion


                #region Final reverse primer
                if (ps != null && ps.PCRPrimers != null && ps.PCRPrimers.ReversePrimer != null)
                {
                    lblFinalReversePrimerSequence.Text = ps.PCRPrimers.ReversePrimer.ToString();
                    lblFinalReversePrimerLength.Text = lblFinalReversePrimerSequence.Text.Length.ToString();
                    // The reverse position is GlobalPrimingPosition plus one, so a priming
                    // position of 100 shows as 101.
                    lblFinalReversePrimerPosition.Text = (ps.PCRPrimers.ReversePrimer.GlobalPrimingPosition + 1).ToString();
                    lblFinalReversePrimerTm.Text = Math.Round(ps.PCRPrimers.ReversePrimer.MeltingTemperature).ToString();
                    lblFinalReversePrimerGC.Text = Math.Round(ps.PCRPrimers.ReversePrimer.GCContent).ToString();

                    txtFinalReversePrimerComment.Text = ps.PCRPrimers.ReversePrimer.Name.ToString();
                }
                else
                {
                    lblFinalReversePrimerSequence.Text = string.Empty;
                    lblFinalReversePrimerLength.Text = string.Empty;
                    lblFinalReversePrimerPosition.Text = string.Empty;
                    lblFinalReversePrimerTm.Text = string.Empty;
                    lblFinalReversePrimerGC.Text = string.Empty;
                    txtFinalReversePrimerComment.Text = string.Empty;
                    txtFinalReversePrimerComment.Enabled = false;
                }
                #endregion

                #region Final sequencing primer
                if (ps != null && ps.SequencingPrimer != null)
                {
                    lblFinalSequencingPrimerSequence.Text = ps.SequencingPrimer.ToString();
                    lblFinalSequencingPrimerLength.Text = lblFinalSequencingPrimerSequence.Text.Length.ToString();

                    // A forward sequencing primer uses the same position rule as the forward PCR
                    // primer (start plus length). A reversed one uses the reverse PCR primer rule
                    // (start plus one).
                    if (!ps.SequencingPrimer.Reverse)
                        lblFinalSequencingPrimerPosition.Text = (ps.SequencingPrimer.GlobalPrimingPosition + ps.SequencingPrimer.Length).ToString();
                    else
                        lblFinalSequencingPrimerPosition.Text = (ps.SequencingPrimer.GlobalPrimingPosition + 1).ToString();

                    lblFinalSequencingPrimerTm.Text = Math.Round(ps.SequencingPrimer.MeltingTemperature).ToString();
                    lblFinalSequencingPrimerGC.Text = Math.Round(ps.SequencingPrimer.GCContent).ToString();

                    txtFinalSequencingPrimerComment.Text = ps.SequencingPrimer.Name.ToString();
                }
                else
                {
                    lblFinalSequencingPrimerSequence.Text = string.Empty;
                    lblFinalSequencingPrimerLength.Text = string.Empty;
                    lblFinalSequencingPrimerPosition.Text = string.Empty;
                    lblFinalSequencingPrimerTm.Text = string.Empty;
                    lblFinalSequencingPrimerGC.Text = string.Empty;
                    txtFinalSequencingPrimerComment.Text = string.Empty;
                    txtFinalSequencingPrimerComment.Enabled = false;
                }
                #endregion
            }
        }

        /// <summary>
        /// Pushes the assay's biotinylated-primer setting into the primer view; the sender argument
        /// is not consulted.
        /// </summary>
        public void OnBiotinylatedPrimerChanged(CAssay a, EventArgs e)
        {
            primerView.BiotinylatedPrimer = assay.BiotinylatedPrimer;
        }

        /// <summary>
        /// Keeps the primer view and the info browser in step with the assay's active primer set.
        /// Events from other assays are ignored.
        /// </summary>
        public void OnSelectedPrimerSetChanged(CAssay a, EventArgs e)
        {
            if (a == assay)
            {
                Telvonix.SequenceFramework.Sequence.PrimerSet ps = assay.ActivePrimerSet;

                
                if (ps != null)
                {
                    this.primerView.ForwardPCRPrimer = ps.PCRPrimers.ForwardPrimer;
                    this.primerView.ReversePCRPrimer = ps.PCRPrimers.ReversePrimer;
                    this.primerView.SequencingPrimer = ps.SequencingPrimer;
                    // Without a sequencing primer, the biotin marker is resolved by reference
                    // comparison against the set's two PCR primers. If it matches neither, the
                    // view's previous value is kept.
                    if (ps.SequencingPrimer == null)
                    {
                        if (ps.BiotinylatedPrimer == ps.PCRPrimers.ForwardPrimer)
                            this.primerView.BiotinylatedPrimer = PrimerType.ForwardPCRPrimer;
                        else if (ps.BiotinylatedPrimer == ps.PCRPrimers.ReversePrimer)
                            this.primerView.BiotinylatedPrimer = PrimerType.ReversePCRPrimer;
                    }

                    // The primer-set info page is rendered only when combination results exist.
                    // Transform errors show a warning only while the window is visible, so a
                    // hidden window stays silent.
                    try
                    {
                        if (this.assay.Results.CombinationResults != null)
                            DoTransform("PrimerSetInfo.xsl");
                    }
                    catch(Exception ex)
                    {
                        if (this.Visible)
                            MessageBox.Show(this, ex.Message, POPUPCAPTION, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }
                else
                {
                    // With no active set, the view falls back to the individually chosen primers,
                    // and the browser shows the info.html page from the user's application data
                    // folder.
                    primerView.ForwardPCRPrimer = a.ActiveFwdPCRPrimer;
                    primerView.ReversePCRPrimer = a.ActiveRevPCRPrimer;
                    primerView.SequencingPrimer = a.ActiveSequencingPrimer;
                    this.Navigate(Application.UserAppDataPath + @"\info.html");
                }
            }
        }

        private void AssayWindow_Load(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// Resets the isSettingSelection counter to 0 before running the normal selection handling.
        /// </summary>
        private void OnNewSelection(object o, EventArgs e)
        {
            isSettingSelection = 0;
            OnSelectionChanged(o, e);
        }

        /// <summary>
        /// Shared by OnTextChanging and OnTextBoxReturn. Accepting the prompt switches to edit
        /// mode; a PyroException is shown to the user and leaves the event unhandled.
        /// </summary>
        void HandleClearOnTextChangeEvenet (FeedBackEventArgs ea)
        {
            try
            {
                // Editing the sequence invalidates everything derived from it, so the user must
                // confirm clearing results, primers and regions; declining
                // marks the event handled, which cancels the edit.
                if (assay.ClearAnalysisResults("Regions, primers and assay results will be lost if sequence is edited. \nDo you want to proceed?", CAssay.WhatToClear.AnalysisResults | CAssay.WhatToClear.ActivePrimerSet | CAssay.WhatToClear.AllRegions))
                {
                    SetEditMode();
                }
                else
                {
                    ea.Handled=true;
                }
            }
            catch (PyroException ex)
            {
                MessageBox.Show(this, ex.Message, POPUPCAPTION);
            }
        }

        /// <summary>
        /// Runs before a change to the sequence text is applied; setting e.Handled rejects the
        /// change.
        /// </summary>
        private void OnTextChanging(object o, FeedBackEventArgs e)
        {
            // Bisulfite-converted (CPG) sequences are read-only, so every edit is rejected with an
            // information box.
            if ( assay.ApplicationType ==  AssayType.CPG)
            {
                MessageBox.Show(this, "Bisulfite-converted sequence can not be edited.", POPUPCAPTION, MessageBoxButtons.OK, MessageBoxIcon.Information);
                e.Handled = true;
                return;
            }

            // receive OnTextchanging
            if (mode!=Mode.Edit)
            {
                HandleClearOnTextChangeEvenet (e);
            }
        }

        /// <summary>
        /// Return in parse mode asks the same clearing question as typing does; in any other mode
        /// it commits the edit by going back to parse mode. CPG assays ignore Return entirely.
        /// </summary>
        private void OnTextBoxReturn(object s, EventArgs e)
        {
            if (assay.ApplicationType ==  AssayType.CPG)
                return;

            // The cast requires the editor to raise this event with FeedBackEventArgs; any other
            // type throws InvalidCastException.
            FeedBackEventArgs ea = (FeedBackEventArgs)e;            
            if (mode==Mode.Parse)
            {
                HandleClearOnTextChangeEvenet(ea);
            }
            else
            {
                SetParseMode(false);
            }
        }

        /// <summary>
        /// Shows a tooltip for the base under the mouse, only in parse mode and only for
        /// MouseIdxEventArgs. The previous tooltip is disposed first, so leaving a polymorphism
        /// removes its tip.
        /// </summary>
        private void OnMouseIdxChanged(object sender, MouseEventArgs e)
        {
            ttPoly.Dispose();
            if (e != null && mode == Mode.Parse && e is MouseIdxEventArgs)
            {
                String tip;
                int pos = ((MouseIdxEventArgs)e).Index;
                ICollection polys = assay.Sequence.GetPolymorphisms();
                foreach (CPolymorphism p in polys)
                {

                    int polyStart = p.Position;
                    // A polymorphism covers its preferred allele. For example, position 40 with a
                    // 3-base allele spans indexes 40 to 42 inclusive.
                    int polyEnd = polyStart + p.PreferredAllele.Length - 1;

                    // The first polymorphism covering the index wins and the method returns, so
                    // the bisulfite check below runs only when no polymorphism matches.
                    if (pos >= polyStart && pos <= polyEnd)
                    {
                        // The display position is the editor's preferred-allele mapping plus one,
                        // then plus AlignOffset. For example, mapped index 9 with offset "100"
                        // shows 110. int.Parse throws FormatException if AlignOffset is not an
                        // integer.
                        int displayPosition;

                        //construct tooltip
                        this.ttPoly = new System.Windows.Forms.ToolTip(this.components);
                        this.ttPoly.InitialDelay = 10;

                        //num base of poly wrt. template
                        displayPosition = sequenceEditor.SequenceEdit.MapPosition(p.Position, SequenceOutputNotation.PreferredAllele) + 1;

                        // num base  wrt offset
                        displayPosition += int.Parse(AssayObject.AlignOffset);

                        // Unknown-type polymorphisms show a placeholder with their length instead
                        // of their representation.
                        if (p.Polymorphism.Type == SubsequenceType.Unknown)
                        {
                            tip = String.Format("{0}: NNN..NN\nPosition: {1}\nLength: {2}", p.Name, displayPosition, p.Polymorphism.Length);
                        }
                        else
                        {
                            tip = String.Format("{0}: {1}\nPosition: {2}", p.Name, p.Representation, displayPosition);
                        }

                        ttPoly.SetToolTip(this.sequenceEditor.SequenceEdit, tip);
                        return;
                    }
                }

                //check bisulfite tx positions
                if (this.bisulfiteTreatmentPositionsCache.ContainsKey(pos))
                {
                    //construct tooltip
                    this.ttPoly = new System.Windows.Forms.ToolTip(this.components);
                    this.ttPoly.InitialDelay = 10;
                    ttPoly.SetToolTip(this.sequenceEditor.SequenceEdit, "Possible Bisulfite Treatment Control");

                }
            }
        }

        /// <summary>
        /// Revert only matters while editing; in parse mode it does nothing.
        /// </summary>
        private void OnRevertPressed(object o, EventArgs e)
        {
            if (mode == Mode.Edit)
            {
                SetParseMode(false);
            }
        }

        /// <summary>
        /// Once the editor gets its first text, the window goes to parse mode and the bisulfite
        /// control positions are marked.
        /// </summary>
        private void OnInitialTextSet(object o, EventArgs e)
        {
            SetParseMode(false);
            HiglightBisulfiteControlsInConvertedEditor();
        }

        /// <summary>
        /// Dispatches by sender type: sequence editors and the primer view each adjust their own
        /// selection before the shared SetSelection. Other senders are ignored.
        /// </summary>
        private void OnSelectionChanged(object o, EventArgs e)
        {
            if (o is SequenceEditControl)
            {
                SequenceEditControl tbSender = o as SequenceEditControl;
                // Selection is only restored in parse mode, so it does not fight the caret while
                // the user is typing.
                if (mode == Mode.Parse) // don't restore when user makes an edit
                    AdjustTextEditSelection();

                SetSelection(tbSender.SelectionStart, tbSender.SelectionLength, tbSender);
                return;
            }

            if (o is PrimerViewControl)
            {
                AdjustPrimerViewSelection();
                SetSelection(primerView.SelectionStart, primerView.SelectionLength, primerView);
                return;
            }
        }

        /// <summary>
        /// When the plain text tab is shown, focus goes straight to the sequence editor on window
        /// activation.
        /// </summary>
        protected override void OnActivated(EventArgs e)
        {
            if (tcSequence.SelectedTab == tpTextEdit)                
                sequenceEditor.SequenceEdit.Focus();
                
            base.OnActivated(e);
        }

        /// <summary>
        /// Leaving the editor commits any edit in progress by returning to parse mode and clears
        /// the base-position status text. Any exception is swallowed.
        /// </summary>
        private void sequenceEditor_Leave(object sender, EventArgs e)
        {
            try
            {
                if (mode!=Mode.Parse)
                {
                    SetParseMode(false);
                }

                sbpBasePosition.Text = string.Empty;
            }
            catch { }
        }

        /// <summary>
        /// Same as sequenceEditor_Leave for the original (unconverted) CpG editor, plus
        /// SetCpGSequence after a pending edit is parsed.
        /// </summary>
        private void seqEdOriginalSequence_Leave(object sender, EventArgs e)
        {
            try
            {
                if (mode!=Mode.Parse)
                {
                    SetParseMode(false);
                    SetCpGSequence();
                }

                sbpBasePosition.Text = string.Empty;
            }
            catch { }
        }

        private void OnAnalyseClick(object sender, EventArgs e)
        {
            this.Focus();
            //start a complete analysis, thread is started within...
            StartCompleteDesign(true);
        }

        /// <summary>
        /// A report window is opened only when the assay has results. Each click creates a new
        /// Report and stores it in the report field; exceptions are swallowed.
        /// </summary>
        private void OnReportClick(object sender, EventArgs e)
        {
            try
            {
                this.Focus();

                if (assay != null && assay.Results != null)
                {
                    report = new Report(assay);
                    report.Show();
                }

            }
            catch { }
        }

        /// <summary>
        /// Imports a sequence into the assay, replacing its current data after confirmation.
        /// </summary>
        private void OnImportClick(object sender, EventArgs e)
        {
            this.Focus();

            try
            {
                // check if we have already analysis results and hence confirmation 
                // is needed
                if (assay.Results.CombinationResults != null && assay.Results.CombinationResults.Count > 0 ||
                    assay.ActiveFwdPCRPrimer != null || assay.ActiveRevPCRPrimer != null ||
                    assay.ActiveSequencingPrimer != null || SequenceEditTextBox.Text != "")
                {
                    if (MessageBox.Show("This assay will be replaced with the imported data", "Assay Import", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) != DialogResult.OK)
                        return;
                }

                // ImportSequence returning false leaves the assay untouched. On success the three
                // regions are emptied, the selection in the visible editor is reset to -1, and
                // SetTargetRegion runs; analysis results are then removed.
                if (ImportSequence())
                {
                    // clear previously selected region, finally set default
                    assay.Sequence.TargetRegion = Telvonix.SequenceFramework.Analysis.Region.Empty;
                    assay.Sequence.ForwardPCRPrimerRegion = Telvonix.SequenceFramework.Analysis.Region.Empty;
                    assay.Sequence.ReversePCRPrimerRegion = Telvonix.SequenceFramework.Analysis.Region.Empty;

                    SequenceEditControl sec = sequenceEditor;

                    if (this.tcSequence.SelectedTab == this.tpOriginalTextEdit)
                        sec = this.seqEdOriginalSequence;


                    SetSelection(-1, 0, sec);

                    assay.SetTargetRegion();


                    this.assay.ForceRemovalOfAnalysisResults(true);
                }
            }
            catch(PyroException ex)
            {
                MessageBox.Show(this, ex.Message, POPUPCAPTION);
            }
        }

        /// <summary>
        /// resultsExist tells the settings dialog that results exist or may still appear. That is
        /// the case when the analysis thread is running or the results list is non-empty.
        /// </summary>
        private void OnSettingsClick(object sender, EventArgs e)
        {
            bool resultsExist = false;

            this.Focus();

            if (this.assay.Results != null)
            {
                // analysis aborted, but new (mysterious) results discovered
                if ((analysisThread != null && analysisThread.IsAlive) ||
                    (this.assay.Results.CombinationResults != null && this.assay.Results.CombinationResults.Count > 0))
                    resultsExist = true;
            }

            AssaySettings a = new AssaySettings(assay, parentProject.ProjectObject, resultsExist);
            // ShowDialog blocks until the dialog closes; Activate runs only afterwards.
            a.ShowDialog();
            a.Activate();
        }

        /// <summary>
        /// Thread.Abort raises a ThreadAbortException inside the running analysis thread; nothing
        /// happens when no thread was started.
        /// </summary>
        public void OnStopClick(object sender, EventArgs e)
        {
            this.Focus();

            if (analysisThread != null)
                analysisThread.Abort();

        }

        /// <summary>
        /// The save button is disabled for the duration of the save and re-enabled in finally, even
        /// when saving throws. If the MDI parent is not a MainWindow, mwin is null and the call
        /// throws.
        /// </summary>
        private void OnSaveClick(object sender, EventArgs e)
        {
            try
            {
                MainWindow mwin = this.MdiParent as MainWindow;
                this.imgBtnSave.Enabled = false;
                this.Activate();
                mwin.FlushAndSaveAssay(false);
            }
            finally
            {
                this.imgBtnSave.Enabled = true;
            }
        }

        /// <summary>
        /// The three primer menu handlers show PyroException as a warning; other exception types
        /// propagate to the caller.
        /// </summary>
        private void mnSetSequencingPrimer_Click(object sender, EventArgs e)
        {
            try
            {
                SetSequencingPrimer();
            }
            catch(PyroException ex)
            {
                MessageBox.Show(this, ex.Message, POPUPCAPTION, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        private void mnBiotinPCRPrimer_Click(object sender, EventArgs e)
        {
            try
            {
                // true asks SetPCRPrimer for a biotinylated PCR primer; mnNoBiotinPCRPrimer_Click
                // passes false.
                SetPCRPrimer(true);
            }
            catch(PyroException ex)
            {
                MessageBox.Show(this, ex.Message, POPUPCAPTION, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }        
        }

        private void mnNoBiotinPCRPrimer_Click(object sender, EventArgs e)
        {
            try
            {
                SetPCRPrimer(false);
            }
            catch(PyroException ex)
            {
                MessageBox.Show(this, ex.Message, POPUPCAPTION, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Copies the user name into the assay when the box loses focus; errors are ignored.
        /// </summary>
        private void txtUserName_Leave(object sender, EventArgs e)
        {
            try
            {
                assay.User = txtUserName.Text;
            }
            catch {}
        }

        private void mnRevert_Click(object sender, EventArgs e)
        {
            try
            {
                sequenceEditor.SequenceEdit.Revert(); 
            }
            catch { }
        }

        /// <summary>
        /// Zoom grows the primer view font by one point only while it is below 18 pt, so 17.5
        /// becomes 18.5 and then stops.
        /// </summary>
        private void mnZoomIn_Click(object sender, EventArgs e)
        {
            try
            {
                Font f = primerView.Font;
                if (f.SizeInPoints < 18)
                {
                    float newSize = f.SizeInPoints + 1.0f;
                    // The new Font is built from family and size only, so it has regular style.
                    primerView.Font = new Font(f.FontFamily, newSize);
                    primerView.Refresh();
                }
            }
            catch { }        
        }

        /// <summary>
        /// Zoom out mirrors zoom in: a point is removed only above 6 pt, so 6.5 becomes 5.5 and
        /// then stops.
        /// </summary>
        private void mnZoomOut_Click(object sender, EventArgs e)
        {
            try
            {       
                Font f = primerView.Font;
                if (f.SizeInPoints > 6)
                {
                    float newSize = f.SizeInPoints - 1.0f;
                    primerView.Font = new Font(f.FontFamily, newSize);
                    primerView.Refresh();
                }
            }
            catch { }        
        }

        private void OnGotFocus(object sender, EventArgs e)
        {
            if (tcSequence.SelectedTab == tpTextEdit)
                sequenceEditor.SequenceEdit.Focus();
        }

        /// <summary>
        /// The base handler runs first, then the shortcuts. F3 repeats the last search (Shift+F3
        /// backwards), but only after a non-empty search. Ctrl with plus or minus zooms; the
        /// Modifiers test is exact, so Ctrl+Shift+plus does nothing.
        /// </summary>
        protected override void OnKeyDown (KeyEventArgs e)
        {
            base.OnKeyDown (e);

            try
            {
                if (e.KeyCode == Keys.F3  && findString!=null && findString.Length>0)
                {
                    if ((e.Modifiers & Keys.Shift) == Keys.Shift)
                        FindPrevious(findString);
                    else
                        FindNext(findString);
                }
                else if ((e.KeyCode == Keys.Add || e.KeyCode==Keys.Oemplus) && e.Modifiers == Keys.Control)
                    mnZoomIn_Click(this, EventArgs.Empty);
                else if ((e.KeyCode == Keys.Subtract || e.KeyCode == Keys.OemMinus) && e.Modifiers == Keys.Control)
                    mnZoomOut_Click(this, EventArgs.Empty);
            }
            catch { }        
        }


        #endregion Event Handlers


        #region Find, two different approaches
        // Approach one, show SPACE delimited
        public bool CanDoFind
        {
            // Find is available on every tab except the notes tab.
            get
            {
                return this.tcSequence.SelectedTab != this.tpNotes;
            }
        }

        /// <summary>
        /// The find panel is opened at 80 pixels high; btnClose_Click collapses it to 0.
        /// </summary>
        public void ShowFind()
        {
            pnlFind.Visible = true;
            pnlFind.Height = 80;
            txtFind.Select();
        }

        /// <summary>
        /// Searches forward, wrapping to the start, in the editor of the visible tab. The search
        /// string is uppercased, stripped of whitespace and stored in findString for F3.
        /// </summary>
        void FindNext(string find)
        {
            SequenceEditControl sec = this.sequenceEditor;

            if (this.tcSequence.SelectedTab == this.tpOriginalTextEdit)
                sec = this.seqEdOriginalSequence;

            sbpErrorText.Text=string.Empty;

            findString = Telvonix.SequenceFramework.Sequence.Sequence.RemoveWhitespaces(find.ToUpper());
            // The template's IUPAC string is searched; if it is empty, the editor text with spaces
            // and line breaks removed is used instead.
            string full = sec.SequenceEdit.Template.ToIUPACString();
            if (full==null || full.Length==0)
            {
                full = sec.SequenceEdit.Text.Replace(" ", string.Empty);
                full = full.Replace("\r", string.Empty);
                full = full.Replace("\n", string.Empty);
            }

            // The search starts one base after the selection so a repeat finds the next hit, not
            // the same one. For example, in 10 bases a selection at 3 starts at 4, while one at 9
            // or -1 restarts at 0.
            int start = sec.SelectionStart;
            if (start >=0 && start<full.Length-1)
                start ++; // make sure we to begin to search after the selected string, got to next char
            else
                start = 0;

            if (full.Length>= start)
            {
                // With no hit after start, the search wraps around to index 0.
                int pos = full.IndexOf(findString, start);
                if (pos<0)
                    pos = full.IndexOf(findString, 0);

                if (pos>-1)
                {
                    sec.SequenceEdit.Select(pos, findString.Length);
                    this.primerView.CenterPosition(pos);
                }
                else
                {
                    // On failure the selection start goes to -1 and the status bar reports "Not
                    // found."
                    sec.SequenceEdit.Select(-1, findString.Length);
                    sbpErrorText.Text="Not found.";
                }
            }
            else
            {
                SetSelection(0, 0, sec);
                FindNext(findString);
            }
        }

        /// <summary>
        /// Backward counterpart of FindNext with the same editor choice, normalisation and text
        /// source.
        /// </summary>
        void FindPrevious(string find)
        {
            SequenceEditControl sec = this.sequenceEditor;

            if (this.tcSequence.SelectedTab == this.tpOriginalTextEdit)
                sec = this.seqEdOriginalSequence;

            sbpErrorText.Text=string.Empty;

            findString = Telvonix.SequenceFramework.Sequence.Sequence.RemoveWhitespaces(find.ToUpper());
            string full = sec.SequenceEdit.Template.ToIUPACString();
            if (full==null || full.Length==0)
            {
                full = sec.SequenceEdit.Text.Replace(" ", string.Empty);
                full = full.Replace("\r", string.Empty);
                full = full.Replace("\n", string.Empty);
            }

            // The start steps one base before the selection. A selection at 0, at the last base or
            // outside the text starts from the final index instead.
            int start = sec.SelectionStart;
            if (start >0 && start<full.Length-1)
                start --; // make sure we to look backwards  before the selected string
            else
                start = full.Length-1;


            // LastIndexOf looks backwards from start, so only matches lying entirely at or before
            // start are found. Without a hit, it wraps to search from the end.
            int pos = full.LastIndexOf(findString, start);
            if (pos<0)
                pos = full.LastIndexOf(findString, full.Length -1);
            
            
            if (pos>-1)
            {
                sec.SequenceEdit.Select(pos, findString.Length);
                this.primerView.CenterPosition(pos);
            }
            else
            {
                // On failure the caret moves to the end of the editor text.
                sec.SequenceEdit.Select(sec.SequenceEdit.Text.Length, 0);
                sbpErrorText.Text="Not found.";
            }

        }

        /// <summary>
        /// Button search errors, including an unknown direction, are swallowed silently.
        /// </summary>
        private void btnNext_Click(object sender, EventArgs e)
        {
            try
            {                
                FindNext(ReadTheSearchStringFromGUI());
            }
            catch {}
        }

        private void btnPrevious_Click(object sender, EventArgs e)
        {
            try
            {
                FindPrevious(ReadTheSearchStringFromGUI());
            }
            catch{}
        }

        /// <summary>
        /// Turns the find box text into the string to search for, according to the direction combo
        /// box. The reverse complementary choice reverses first and then complements; the result is
        /// converted to IUPAC form.
        /// </summary>
        private string ReadTheSearchStringFromGUI()
        {
            string find = this.txtFind.Text.ToUpper();
            string direction = (string)this.cbSearchDirection.SelectedItem;
            switch (direction)
            {
                case "Forward Sequence":
                    break;
                case "Reverse Sequence":
                    find = Telvonix.SequenceFramework.Sequence.Sequence.GetReverseSequence(find);
                    break;
                case "Forward Complementary Sequence":
                    find = Telvonix.SequenceFramework.Sequence.Sequence.GetComplementarySequence(find);
                    break;
                case "Reverse Complementary Sequence":
                    find = Telvonix.SequenceFramework.Sequence.Sequence.GetReverseSequence(find);
                    find = Telvonix.SequenceFramework.Sequence.Sequence.GetComplementarySequence(find);
                    break;
                // An unselected or unknown direction throws PyroException, which the button
                // handlers swallow.
                default:
                    throw new PyroException("Unknown search direction :"+direction);
            }
            return Telvonix.SequenceFramework.Sequence.Sequence.ConvertToIUPAC(find);
        }

        /// <summary>
        /// Hides and collapses the find panel; focus returns to the sequence editor only when the
        /// text tab is visible.
        /// </summary>
        private void btnClose_Click(object sender, EventArgs e)
        {
            try
            {
                pnlFind.Visible = false;
                pnlFind.Height = 0;
                if (this.tcSequence.SelectedTab == this.tpTextEdit)
                    this.SequenceEditTextBox.Focus();

            }
            catch { }
        }

        /// <summary>
        /// The currently searched text string
        /// </summary>
        public string FindText
        {
            get
            {
                return this.txtFind.Text;
            }
            set
            {
                this.txtFind.Text = value;
            }
        }
        #endregion

        #region CpG
        /// <summary>
        /// Switches the window into bisulfite mode. If requested, the current template and its
        /// polymorphisms move into CpGOriginalSequence and the main sequence is emptied. The
        /// original editor then shows that sequence, and the text-edit tab is relabelled "Converted
        /// Sequence" with a greyed background.
        /// </summary>
        private void EnterCpGMode(bool use_sequence_as_original)
        {   
            pnlSelectSequence.Visible = true;
            SetCpGSequenceIndicators(assay.CpGCurrentSequence);

            // The complementary original editor starts from an empty Template on every entry.
            seqEdOriginalCompSequence.SetSequence(new Template());

            if (use_sequence_as_original)
            {
                CSequence sequence = assay.Sequence;
                assay.CpGOriginalSequence.SetTemplate(sequence.TemplateSequence);
                assay.CpGOriginalSequence.CopyPolymorphisms(sequence, false);
                assay.Sequence.SetTemplate(new Template(string.Empty));
            }

            seqEdOriginalSequence.SetSequence(assay.CpGOriginalSequence.TemplateSequence);
            // The original editor's text is kept in representationOriginalSequence right after
            // loading.
            representationOriginalSequence = seqEdOriginalSequence.SequenceEdit.Text;

            ShowCpGOriginalSequenceTab();
            ActivateOriginalTextEditTab();
            // The TextUpdated handler is invoked directly, so the new original sequence is
            // processed as if the user had changed it.
            seqEdOriginalSequence_TextUpdated(this, EventArgs.Empty);


            tpTextEdit.Text = "Converted Sequence";
            sequenceEditor.SequenceEdit.BackColor = SystemColors.Control;

            //highlight bisulfite controls in the sequence editor if any.
            HiglightBisulfiteControlsInConvertedEditor();
            SetParseMode(false);
        }

        /// <summary>
        /// Leaves bisulfite mode, restoring the tab name and background from
        /// sequenceEditorOriginalName and sequenceEditorOriginalColor.
        /// </summary>
        private void ExitCpGMode()
        {            
            // first resurrect the old sequence from the cpg duplicate.
            if (seqEdOriginalSequence.SequenceEdit.Template.Representation != string.Empty ||
                sequenceEditor.SequenceEdit.Template.Representation == string.Empty)
            {
                assay.Sequence.SetTemplate(seqEdOriginalSequence.SequenceEdit.Template);
                                                
                assay.Sequence.CopyPolymorphisms(assay.CpGOriginalSequence, false);                
            }


            // clear the cpg DATA
            assay.CpGOriginalSequence = new CSequence();

            seqEdOriginalSequence.SetSequence(assay.CpGOriginalSequence.TemplateSequence);
            seqEdOriginalCompSequence.SetSequence(assay.CpGOriginalSequence.TemplateSequence);
            representationOriginalSequence = string.Empty;
                   

            // update the ui
            pnlSelectSequence.Visible = false;            
            HideCpGOriginalSequenceTab();
    

            tpTextEdit.Text = sequenceEditorOriginalName;
            sequenceEditor.SequenceEdit.BackColor = sequenceEditorOriginalColor;
        }


        /// <summary>
        /// ConvertedLower checks the lower box and shows its label; every other value selects the
        /// upper one. Both selections are then recomputed and the panels repainted.
        /// </summary>
        private void SetCpGSequenceIndicators(CAssay.CpGSequence type)
        {
            if (type == CAssay.CpGSequence.ConvertedLower)
            {
                selectLowerChkBox.Checked = true;
                selectUpperChkBox.Checked = false;

                labelUpperSelected.Visible = false;
                labelLowerSelected.Visible = true;
            }
            else
            {
                selectLowerChkBox.Checked = false;
                selectUpperChkBox.Checked = true;

                labelUpperSelected.Visible = true;
                labelLowerSelected.Visible = false;
            }

            this.UpdateTextEditSelection();
            this.UpdatePrimerViewSelection();
            tpOriginalTextEdit.Refresh();
            pnlSelectSequence.Refresh();
        }


        /// <summary>
        /// Rebuilds bisulfiteTreatmentPositionsCache from the assay's converted-base list for the
        /// mouse tooltip lookup. The editor receives the same list to mark those bases.
        /// </summary>
        private void HiglightBisulfiteControlsInConvertedEditor()
        {
             List<int> points = this.assay.CpGConvertedBases;

            //cache              
            bisulfiteTreatmentPositionsCache.Clear();
            // A null list leaves the cache empty but is still passed to the editor.
            if (points != null)
            {
                foreach (int p in points)
                {
                    bisulfiteTreatmentPositionsCache.Add(p, p);
                }
            }
            sequenceEditor.SetCpGControlPoints(points);
        }

   
        #endregion

        #region GUI STUFFF
        /// <summary>
        /// Fills the original editor panel with a gradient only while the upper sequence is
        /// selected. The rectangle is inset one pixel on each side and the gradient runs at 60
        /// degrees; drawing errors are ignored.
        /// </summary>
        private void originalEditorPanel_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            if (selectUpperChkBox.Checked == true)
            {
                try
                {
                    Rectangle r = new Rectangle(1, 1, originalEditorPanel.Width - 2, originalEditorPanel.Height - 2);
                    System.Drawing.Drawing2D.LinearGradientBrush gb = new System.Drawing.Drawing2D.LinearGradientBrush(r, SystemColors.ActiveCaption, SystemColors.GradientInactiveCaption, 60.0f);
                    e.Graphics.FillRectangle(gb, r);
                }
                catch {}
            }
        }
        #endregion
    }
}
