/*
 * Handles the assay window's text-field commits, assay type changes, closing, background design
 * runs and the context menu's enable and visibility rules. The Leave handlers copy edited text
 * into the assay and swallow any exception. Primer-name boxes check the new name for uniqueness
 * before renaming. StartCompleteDesign validates the sequence and then runs RunCompleteDesign on a
 * below-normal-priority thread. That thread waits on the shared MainWindow.AnalysisLock mutex,
 * routes every UI change through Invoke and re-enables the controls in a finally block. OnClosing
 * makes any pending Leave handler run before it checks AssayEdited, and aborts a live analysis
 * thread. The menu popup sets item visibility by source control, then enables items through
 * ShouldEnable checks on Analyzing, the selected tab, mode and CurrentStrandSelection.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Reflection;

using Telvonix.SequenceFramework;
using Telvonix.SequenceFramework.Analysis;
using Telvonix.SequenceFramework.Sequence;
using Telvonix.SequenceFramework.Exceptions;
using System.ComponentModel;

using Sellezo.PyroSmart.Exceptions;

using Region = Telvonix.SequenceFramework.Analysis.Region;
using PyroSortOrder = Telvonix.SequenceFramework.Analysis.SortOrder;

namespace GUIAssayDesign
{
	/// <summary>
	/// Summary description for AssayWindow.
	/// </summary>

    public partial class AssayWindow : Form
    {

        //------------- Text Edit -------------
        private void tbDescription_Leave(object sender, EventArgs e)
        {
            // Any exception from the assay setter is swallowed, so leaving the box never shows an
            // error; the text is simply not stored.
            try
            {
                assay.Description = tbDescription.Text;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Same pattern as the description handler: the notes text is copied on leave and setter
        /// errors are ignored.
        /// </summary>
        private void tbNotes_Leave(object sender, EventArgs e)
        {
            try
            {
                assay.Notes = tbNotes.Text;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Commits a new forward primer name for the final primer set when the box loses focus.
        /// Nothing happens when there is no final set or the text equals the current name. A name
        /// already in the primer list is refused with a message, and the box keeps the typed text.
        /// Exceptions are swallowed.
        /// </summary>
        private void txtFinalForwardPrimerComment_Leave(object sender, EventArgs e)
        {
            try
            {
                if(assay.Results.FinalPrimerSet != null)
                {
                    string oldId = assay.Results.FinalPrimerSet.PCRPrimers.ForwardPrimer.Name;
                    string newId = txtFinalForwardPrimerComment.Text;
                    if(newId != oldId)
                    {
                        // Uniqueness is only checked once the name really differs, so leaving the
                        // box with the primer's own name never raises the duplicate warning
                        // against itself.
                        if(assay.Results.IsUniquePrimerId(newId))
                        {
                            assay.ChangeFinalPrimerSetPrimerName(assay.Results.FinalPrimerSet.PCRPrimers.ForwardPrimer, newId);
                        }
                        else
                        {
                            MessageBox.Show("The name already exist in the primer list");
                        }
                    }
                }
            }
            catch 
            {
            }
        }

        /// <summary>
        /// Same flow as the forward handler, applied to the reverse PCR primer of the final primer
        /// set.
        /// </summary>
        private void txtFinalReversePrimerComment_Leave(object sender, EventArgs e)
        {
            try
            {
                if(assay.Results.FinalPrimerSet != null)
                {
                    string oldId = assay.Results.FinalPrimerSet.PCRPrimers.ReversePrimer.Name;
                string newId = txtFinalReversePrimerComment.Text;
                if(newId != oldId)
                {
                    if(assay.Results.IsUniquePrimerId(newId))
                    {
                        assay.ChangeFinalPrimerSetPrimerName(assay.Results.FinalPrimerSet.PCRPrimers.ReversePrimer, newId);
                    }
                    else
                    {
                        MessageBox.Show("The name already exist in the primer list");
                    }
                }
                }    
            }
            catch
            {
            }
        }

        /// <summary>
        /// Same flow for the sequencing primer, which hangs directly off FinalPrimerSet rather than
        /// under PCRPrimers.
        /// </summary>
        private void txtFinalSequencingPrimerComment_Leave(object sender, EventArgs e)
        {
            try
            {
                if(assay.Results.FinalPrimerSet != null)
                {
                    string oldId = assay.Results.FinalPrimerSet.SequencingPrimer.Name;
                    string newId = txtFinalSequencingPrimerComment.Text;
                    if(newId != oldId)
                    {
                        if(assay.Results.IsUniquePrimerId(newId))
                        {
                            assay.ChangeFinalPrimerSetPrimerName(assay.Results.FinalPrimerSet.SequencingPrimer, newId);
                        }
                        else
                        {
                            MessageBox.Show("The name already exist in the primer list");
                        }
                    }
                }
            }
            catch
            {
            }
        }


        //-------------- File handling --------------
        
        private void AssayTypeSelectedIndexChanged(object sender, EventArgs eventArgs) 
        {
            if(assayType != cbAssayType.Text)  // prohibit the repeated message
            {
                try
                {
                    // On the first selection assayType is still null, so no confirmation is asked.
                    // After that, the user must agree to clearing the results, or the change is
                    // undone.
                    bool ongoing = true;
                    if(assayType != null)
                    {
                        if (!ClearAnalysisResults("Primers and assay results will be lost if assay type is changed.\nDo you want to proceed?", true, true))
                        {
                            ongoing = false;
                            // Putting the old item back raises this handler again. The combo text
                            // then equals assayType, so the outer check stops a second prompt.
                            cbAssayType.SelectedItem = assayType;
                        }
                    }
                    if(ongoing)
                    {
                        assayType = cbAssayType.Text;
                        AssayType atype = TranslateAssayTypeDescriptionToAssayType(assayType);
                        // The old type is captured before ApplicationType is assigned, because the
                        // CpG enter/exit and reparse decisions below compare the old and new
                        // types.
                        AssayType oldType = assay.ApplicationType;

                        // The status bar is touched only when combination results exist. It asks
                        // for re-analysis when the combo text differs from the assay's stored type
                        // name; ApplicationType still holds the old type at this point.
                        if(assay.Results != null && assay.Results.CombinationResults != null && assay.Results.CombinationResults.Count > 0)
                        {
                            if(assayType != assay.ApplicationType.ToString())
                            {
                                sbpErrorText.Text = "Please re-analyze to apply the new assay type setting";
                            }
                            else
                            {
                                sbpErrorText.Text = string.Empty;
                            }
                        }

                        // Apply new assay type and if necessary update sequence and cpg mode
                        assay.ApplicationType = atype;

                        // Entering CpG is called with true here, while SetAssayType passes false
                        // at load. Exit runs only when the previous type was CpG, so a switch
                        // between two non-CpG types touches neither.
                        if (atype == AssayType.CPG)
                        {
                            EnterCpGMode(true);
                        }
                        else if (oldType == AssayType.CPG)
                        {
                            ExitCpGMode();
                        }      
              
                        RefreshAssayBackground();
                        // The new type is stored as the main window's DefaultAssayType.
                        SingletonEventManager.Instance.MainWindowInstance.DefaultAssayType = assay.ApplicationType;
			
                        // Re-parsing is forced only when switching into or out of CpG.
                        // Changes between other types keep the current parse.
                        if (oldType == AssayType.CPG && atype != AssayType.CPG 
                            || oldType != AssayType.CPG && atype == AssayType.CPG) 
                        {
                            SetParseMode(true);
                        } 
                        else 
                        {
                            SetParseMode(false);
                        }

                        // The target region is emptied and then rebuilt by SetTargetRegion, so no
                        // target from the old type survives the change.
                        assay.Sequence.TargetRegion = Telvonix.SequenceFramework.Analysis.Region.Empty;
                        assay.SetTargetRegion();


                        // Update primers and backgrounds
                        assay.ReAnalyzeActivePrimerSet();
                        // The melting temperature analysis is rebuilt for the new ApplicationType.
                        // It reads its settings from the "MeltingTemperatureAnalysis" node of the
                        // primer candidate generator.
                        primerView.MeltingTemperatureAnalysis = new MeltingTemperatureAnalysis(assay.PCRPrimerDesign.PrimerCandidateGenerator.SelectSingleNode("MeltingTemperatureAnalysis"), null, assay.ApplicationType, new PenaltyMaxLinLinMax());
                    }
                }
                catch(Exception ex)
                {
                    // Any failure during the switch is shown as a message. By then assayType may
                    // already hold the new text while later steps did not run.
                    MessageBox.Show(ex.Message, "Error");
                }
            }
        }

        /// <summary>
        /// Syncs the combo box and CpG mode with the assay's stored type when the window loads.
        /// assayType is set before SelectedItem, so the change handler sees equal values and
        /// neither prompts nor reparses.
        /// </summary>
        private void SetAssayType() 
        {

            if (assay.ApplicationType == AssayType.CPG)
            {
                EnterCpGMode(false);
            }
            string assayTypeDescription = GetAssayTypeDescription(assay.ApplicationType);
            assayType = assayTypeDescription;
            cbAssayType.SelectedItem = assayTypeDescription;
            RefreshAssayBackground();
        }


        /// <summary>
        /// Loads the assay's sequences into the editors at startup. An empty preferred sequence
        /// puts the window into edit mode and opens the original-text tab for CpG or the text tab
        /// otherwise. A present sequence is parsed without forcing and the sequence tab is shown.
        /// </summary>
        private void SetSequenceAtStartup() 
        {
            parsedSequence = assay.Sequence.Preferred;
            representationSequence = assay.Sequence.Representation;
            sequenceEditor.SetSequence(assay.Sequence.TemplateSequence);

            if(assay.Sequence.Preferred.Length == 0)
            {
                //no sequence
                SetEditMode();

                if(assay.ApplicationType == AssayType.CPG)
                {
                   ActivateOriginalTextEditTab();
                }
                else
                {
                   ActivateTextEditTab();
                }
            }
            else
            {
                //application has sequence information: select parse mode and show SEQUENCE tab.
                SetParseMode(false);
                tcSequence.SelectedTab = tpSequence;
            }

            // The primer view only gets a template when a parsed sequence exists. The CpG
            // converted bases are passed along with it.
            if (parsedSequence.Length>0)
            {
                primerView.SetTemplate(assay.Sequence.TemplateSequence, assay.CpGConvertedBases);
            }
            // AlignOffset is a string parsed with int.Parse, so a non-numeric value throws here.
            // Both views get the same offset so their positions line up.
            primerView.SequenceOffset = int.Parse(assay.AlignOffset);
            sequenceEditor.SequenceEdit.SequenceOffset = int.Parse(assay.AlignOffset);
        }


        /// <summary>
        /// Clears the edited flag first so OnClosing skips the save prompt, then asks the form to
        /// close.
        /// </summary>
        public void CloseWithoutSaving()
        {
            assay.AssayEdited = false;
            Close();
            // Mono ignores Close while another form is modal, as the batch dialog is: the window
            // then goes through the same closing steps here.
            if (!IsDisposed)
            {
                // Runs the closing sequence by hand. OnClosing can still cancel, for example while
                // analysis is running, and only when it does not are OnClosed and Dispose called.
                CancelEventArgs args = new CancelEventArgs();
                OnClosing(args);
                if (!args.Cancel)
                {
                    OnClosed(EventArgs.Empty);
                    Dispose();
                }
            }
        }
        
        /// <summary>
        /// Handle title bar cross-clicks
        /// </summary>
        /// <param name="args"></param>
	    protected override void OnClosing(CancelEventArgs args)
	    {
            // Brings the window to the front before any of the message boxes below are shown for
            // it.
            Activate();

            // While analysis is running the close is refused at once, and nothing else is checked
            // or saved.
            if (assay.Analyzing)
            {
                MessageBox.Show("Please stop analysis before closing the assay", "Close Assay", MessageBoxButtons.OK);
                args.Cancel = true;
                return;
            }

            // Moves focus to another focusable control and then back again, so the Leave handler
            // of the active text box runs before the edited flag is checked. Without this, a
            // description, note or primer name still being typed would not reach the assay. The
            // loop wraps round to the first control when GetNextControl returns null, and stops
            // when it comes back to the current control. With no active control there is nothing
            // to leave: the loop is skipped, as it would never end while a modal dialog (the batch)
            // keeps every control from taking focus.
            Control next = GetNextControl(ActiveControl, true);
            Control current = ActiveControl;
            while(current != null && next != current && !next.Focus())
            {
                next = GetNextControl(next, true);
                if(next == null)
                    next = GetNextControl(null, true);
            }
            if(current != null)
                current.Focus();

		
            // Only an edited assay prompts. Cancel keeps the window open, No closes without
            // saving, and Yes saves through the MDI parent.
            if(assay.AssayEdited)
            {
                string name = AssayObject.AssayName;

                string message = string.Format("Do you want to save '{0}' before it is closed ?",name);
                DialogResult result = MessageBox.Show(this, message, "Unsaved data", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);

                if (result == DialogResult.Cancel)
                {
                    args.Cancel = true;
                    return;
                }

                if(result == DialogResult.Yes)
                {
                    MainWindow parent = MdiParent as MainWindow;
                    // Without a MainWindow parent nothing is saved and the close goes ahead. A
                    // failed FlushAndSaveAssay cancels the close and leaves the window open.
                    if(parent != null)
                        args.Cancel = !parent.FlushAndSaveAssay(false);
                    if(args.Cancel)
                        return;
                }
            }
            
            // A design thread that is still alive is aborted before the base closing logic runs.
            // RunCompleteDesign then passes the ThreadAbortException to Error without a message
            // box.
            if(analysisThread != null && analysisThread.IsAlive)
            {
                analysisThread.Abort();
            }
            
            base.OnClosing(args);
        }

        /// <summary>
        /// Removes this assay from the parent project; any exception is ignored and the window
        /// stays as it is.
        /// </summary>
        public void CloseAssay_Click(object sender, EventArgs e)
        {
            try
            {
                parentProject.ProjectObject.RemoveAssay(this.assay);
            }
            catch
            {
            }
        }
        //---------------APPLICATION ASSAY DESIGN-----------------------------
        public bool StartCompleteDesign(bool showErrorMessage)
        {            
            // WriteSequenceInfoToAssay returns an empty string when the sequence has no errors.
            // Any other text blocks the run and returns false, with a warning shown only when
            // showErrorMessage is set.
            string sequenceErrors;
            sequenceErrors = WriteSequenceInfoToAssay();
            if(sequenceErrors==string.Empty)
            { 
                SingletonEventManager.Instance.MainWindowInstance.PrepareToRunAssay();
                // Calling the editor's Leave handler directly commits pending text edits before
                // the thread reads the assay.
                sequenceEditor_Leave(tpTextEdit, EventArgs.Empty);

                // An earlier run that is still alive is aborted, so this window has at most one
                // analysis thread working on the assay.
                if(analysisThread != null && analysisThread.IsAlive)
                {
                    analysisThread.Abort();
                }

                // The run happens off the UI thread at below-normal priority. Returning true means
                // the run was started, not that the design succeeded.
                analysisThread = new Thread(delegate()
                {
                    RunCompleteDesign(showErrorMessage);
                });
                analysisThread.Name = "analysisThread";
                analysisThread.Priority = ThreadPriority.BelowNormal;
                analysisThread.Start();

                return true;
            }
            else
            {
                if(showErrorMessage)
                    MessageBox.Show(this,"Errors in sequence have to be resolved before analyzing.",POPUPCAPTION,MessageBoxButtons.OK,MessageBoxIcon.Warning);
                return false;
            }
        }

        /// <summary>
        /// Reports a failed design run. GetBaseException unwraps to the innermost exception. A
        /// thread abort is not logged and keeps showbox as passed. A PyroException goes to ErrorLog
        /// and also keeps showbox. Any other exception goes to HandledExceptionManager and
        /// suppresses the box.
        /// </summary>
        public void Error(Exception ex, bool showbox)
        {
            // Log exception
            bool logAsException = false;

            Exception innerExc = ex.GetBaseException();
            if (!(innerExc is ThreadAbortException))
            {
                if(innerExc is PyroException)
                {
                    ErrorLog.LogException("Exception occured during analysis", ex);
                }
                else
                {
                    showbox = false;
                    logAsException = true;
                }
            }

            if(logAsException)
                HandledExceptionManager.HandleException("Error during analysis", Text, ex);
			
			
            //Signal failed to queue
            string error_mess = ex.Message;

            // The assay is told of the failure in every case, abort included, using the outer
            // exception's message rather than the unwrapped one.
            assay.SignalDesignFailed(error_mess);

            if (showbox)
                MessageBox.Show(this, error_mess, POPUPCAPTION, MessageBoxButtons.OK, MessageBoxIcon.Information); 
            
        }

        /// <summary>
        /// Body of the analysis thread; it reaches the UI only through Invoke. It disables the
        /// controls and shows a queued message, then blocks on MainWindow.AnalysisLock, a static
        /// mutex on MainWindow, so any other caller waiting on it has to queue.
        /// </summary>
        private void RunCompleteDesign(bool showErrorMessage)
        {
            try
            {
                Invoke(new MethodInvoker(() =>
                                         { 
                                             pbAnalys.Value = 0; 
                                             DisableControls(); 
                                             sbpErrorText.Text = "Analysis queued, waiting for my turn";

                                         }));

                // WaitOne sits outside the inner try, so ReleaseMutex is only reached once the
                // mutex is actually held.
                MainWindow.AnalysisLock.WaitOne();

                try
                {
                    Invoke(new MethodInvoker(() =>
                                             { 
                                                 sbpErrorText.Text = string.Empty; 

                                             }));

                    // The full design and the sort by the assay's SortOrder and Filter both run
                    // while holding the lock.
                    assay.RunComplete();
                
                    assay.SortPrimerSetResults((PyroSortOrder)assay.SortOrder, assay.Filter);
                }
                finally
                {
                    // Released in finally, so an exception or abort inside RunComplete still frees
                    // the lock for the next queued run.
                    MainWindow.AnalysisLock.ReleaseMutex();
                }
            }
            catch(Exception ex)
            {
                Invoke(new MethodInvoker(() =>
                {
                    // A ThreadAbortException, as raised by Abort on close or restart, is reported
                    // without a message box. Other errors may show one, following Error's rules.
                    var abortAnalysis = ex.GetBaseException() is ThreadAbortException;
                    Error(ex, !abortAnalysis);
                }));
            }
            finally
            {
                // Controls are re-enabled and the status text cleared on every exit path,
                // including failure and abort.
                Invoke(new MethodInvoker(() => 
                                         {
                                             EnableControls(); 
                                             sbpErrorText.Text = string.Empty; 
                                         }));
            }
        }

        /// <summary>
        /// Puts the window into the running state. The stop button is the only toolbar button left
        /// enabled, and the primer view is both locked and disabled. EnableControls reverses each
        /// of these settings.
        /// </summary>
        private void DisableControls()
        {
            pbAnalys.Value = 0;
            Cursor = Cursors.AppStarting;
            imgBtnAnalyse.AnimateImage();
            imgBtnAnalyse.Enabled = false; 
            sbpErrorText.Text = string.Empty;
            cbAssayType.Enabled = false;
            sequenceEditor.Enabled = false;
            primerView.Enabled = false;

            imgBtnImport.Enabled = false;
            imgBtnReport.Enabled = false;
            imgBtnSettings.Enabled = false;
            imgBtnSave.Enabled = false;
            imgBtnStop.Enabled = true;

            primerView.Locked = true;
            pnlSelectSequence.Enabled = false;

        }

        /// <summary>
        /// Restores the editing state after a run. The report button is enabled only when
        /// combination results exist and an active primer set is chosen.
        /// </summary>
        private void EnableControls()
        {
            pbAnalys.Value = 0;
            Cursor = Cursors.Default;
            imgBtnAnalyse.Enabled = true;
            imgBtnAnalyse.stopAnimation();
            sbpErrorText.Text = string.Empty;
            cbAssayType.Enabled = true;
            sequenceEditor.Enabled = true;

            imgBtnImport.Enabled = true;
            imgBtnReport.Enabled = assay.Results.CombinationResults != null && assay.Results.CombinationResults.Count > 0 && assay.ActivePrimerSet != null;
            imgBtnSettings.Enabled = true;
            imgBtnSave.Enabled = true;
            imgBtnStop.Enabled = false;

            primerView.Locked = false;
            primerView.Enabled = true;
            pnlSelectSequence.Enabled = true;
        }

        //----------------Popupmenu actions------------------

        private void cmAssayMenu_Popup(object sender, EventArgs e)
        {
            // Visibility is decided first from the control that opened the menu, and enabled
            // states are computed afterwards from the selection, mode and analysis state.
            SetVisibleMenuItems(sender);

            mnuCut.Enabled = ShouldEnableCut();
            mnuCopy.Enabled = ShouldEnableCopy();
            // Both copy variants share the copy rule. In the sequence editor only one of them is
            // visible, chosen by whether the assay is CpG.
            mnuCopyConvertedSequence.Enabled = mnuCopyEnteredSequence.Enabled = ShouldEnableCopy();
            mnuPaste.Enabled = ShouldEnablePaste();
            mnuRevertChanges.Enabled = ShouldEnableRevert();

            // Set PCR/Target regions
            mnuViewPCRRegions.Enabled = ShouldEnableClearPCRRegions();
            mnuSetForwardPCRRegion.Enabled = ShouldEnableSetForwardPCRRegion();
            mnuSetReversePCRRegion.Enabled = ShouldEnableSetReversePCRRegion();
            mnuClearPCRRegions.Enabled = mnuViewPCRRegions.Enabled;
            // A parent submenu is enabled when any of its children is, so a submenu with every
            // child disabled cannot be opened.
            mnuPCRRegions.Enabled = mnuSetForwardPCRRegion.Enabled || mnuSetReversePCRRegion.Enabled || mnuClearPCRRegions.Enabled;

            mnuSetTargetRegion.Enabled = ShouldEnableSetTargetRegion();
            mnuClearTargetRegion.Enabled = ShouldEnableClearTargetRegion();
            mnuTargetRegion.Enabled = mnuSetTargetRegion.Enabled || mnuClearTargetRegion.Enabled;
            
            
            // Set primers
            bool canSetAsPCRPrimer, canSetAsBioPCRPrimer, canSetAsNoBioPCRPrimer, canSetAsSequencingPrimer;
            ShouldEnablePrimerSetting(out canSetAsPCRPrimer, out canSetAsBioPCRPrimer, out canSetAsNoBioPCRPrimer, out canSetAsSequencingPrimer);

            mnuSetAsPCRPrimer.Enabled = canSetAsPCRPrimer;
            mnuSetBiotinylatedPCRPrimer.Enabled = canSetAsBioPCRPrimer;
            mnuSetNotBiotinylatedPCRPrimer.Enabled = canSetAsNoBioPCRPrimer;
            mnuSetAsSequencingPrimer.Enabled = canSetAsSequencingPrimer;
        }

        private void SetVisibleMenuItems(object cmMenu)
        {
            // The original sequence display gets edit and copy items only. The sequence editor
            // adds region, primer and align items. The primer view drops the edit items and adds
            // view and zoom. A menu opened from any other control keeps its previous visibility.
            ContextMenu menu = (ContextMenu)cmMenu;
            Control source = menu.SourceControl;

            // Original sequence display
            if (source == seqEdOriginalSequence.SequenceEdit)
            {
                mnuRevertChanges.Visible = true;
                mnuRevertChangesSeparator.Visible = true;
                mnuCut.Visible = true;
                mnuCopy.Visible = true;
                mnuCopyEnteredSequence.Visible = true;
                mnuCopyConvertedSequence.Visible = false;
                mnuPaste.Visible = true;
                mnuView.Visible = false;
                mnuViewSeparator.Visible = false;
                mnuPCRRegions.Visible = false;
                mnuTargetRegion.Visible = false;
                mnuRegionsSeparator.Visible = false;
                mnuSetAsPCRPrimer.Visible = false;
                mnuSetAsSequencingPrimer.Visible = false;
                mnuSetPrimerSeparator.Visible = false;
                mnuAlignPosition.Visible = false;
                mnuAlignPositionSeparator.Visible = false;
                mnuZoomIn.Visible = false;
                mnuZoomOut.Visible = false;
                mnuZoomSeparator.Visible = false;
            }
            // Add/Target sequence display
            else if (source == sequenceEditor.SequenceEdit)
            {
                mnuRevertChanges.Visible = true;
                mnuRevertChangesSeparator.Visible = true;
                mnuCut.Visible = true;
                mnuCopy.Visible = true;
                bool isCpGAssay = (assay.ApplicationType == AssayType.CPG);
                mnuCopyEnteredSequence.Visible = ! isCpGAssay ;
                mnuCopyConvertedSequence.Visible = isCpGAssay;
                mnuPaste.Visible = true;
                mnuView.Visible = false;
                mnuViewSeparator.Visible = false;
                mnuPCRRegions.Visible = true;
                mnuTargetRegion.Visible = true;
                mnuRegionsSeparator.Visible = true;
                mnuSetAsPCRPrimer.Visible = true;
                mnuSetAsSequencingPrimer.Visible = true;
                mnuSetPrimerSeparator.Visible = true;
                mnuAlignPosition.Visible = true;
                mnuAlignPositionSeparator.Visible = true;
                mnuZoomIn.Visible = false;
                mnuZoomOut.Visible = false;
                mnuZoomSeparator.Visible = false;
            }
            // Analyzer sequence display
            else if (source == primerView)
            {
                mnuRevertChanges.Visible = false;
                mnuRevertChangesSeparator.Visible = false;
                mnuCut.Visible = false;
                mnuCopy.Visible = false;
                mnuCopyEnteredSequence.Visible = false;
                mnuCopyConvertedSequence.Visible = false;
                mnuPaste.Visible = false;
                mnuView.Visible = true;
                mnuViewSeparator.Visible = true;
                mnuPCRRegions.Visible = true;
                mnuTargetRegion.Visible = true;
                mnuRegionsSeparator.Visible = true;
                mnuSetAsPCRPrimer.Visible = true;
                mnuSetAsSequencingPrimer.Visible = true;
                mnuSetPrimerSeparator.Visible = true;
                mnuAlignPosition.Visible = true;
                mnuAlignPositionSeparator.Visible = true;
                mnuZoomIn.Visible = true;
                mnuZoomOut.Visible = true;
                mnuZoomSeparator.Visible = true;
            }
        }

        /// <summary>
        /// The target can only be set when analysis is idle, the sequence or text tab is shown and
        /// mode is Edit. The selection must be non-empty, start at or after the forward PCR
        /// region's end, end before the reverse region's start, and pass the locked-primer check.
        /// Example: forward end 40 and reverse start 200; a selection of 50..120 passes the
        /// position tests, while one starting at 30 fails.
        /// </summary>
        private bool ShouldEnableSetTargetRegion()
        {
            if(assay.Analyzing)
            {
                return false;
            }
            if(tcSequence.SelectedTab != tpSequence && tcSequence.SelectedTab != tpTextEdit)
            {
                return false;
            }
            if(mode != Mode.Edit)
            {
                return false;
            }

            Region region = CurrentStrandSelection;
            int end = region.End;

            if(region.Length > 0)
            {
                if(assay.Sequence.ForwardPCRPrimerRegion.IsEmpty || region.Start >= assay.Sequence.ForwardPCRPrimerRegion.End)
                {
                    if (assay.Sequence.ReversePCRPrimerRegion.IsEmpty || end < assay.Sequence.ReversePCRPrimerRegion.Start)
                    {
                        return IsTargetRegionValidWithLockedPrimers(region.Start, region.Length);
                    }
                }
            }

              return false;
        }

        /// <summary>
        /// The reverse PCR region needs a selection starting at or after the end of the target and
        /// of the forward region. Each test is skipped when that region is empty.
        /// </summary>
        private bool ShouldEnableSetReversePCRRegion()
        {
            if(assay.Analyzing)
            {
                return false;
            }
            if(tcSequence.SelectedTab != tpSequence && tcSequence.SelectedTab != tpTextEdit)
            {
                return false;
            }
            if(mode != Mode.Edit)
            {
                return false;
            }

            Region region = CurrentStrandSelection;

            if (region.Length > 0)
            {
                if (assay.Sequence.TargetRegion.IsEmpty || region.Start >= assay.Sequence.TargetRegion.End)
                {
                    if (assay.Sequence.ForwardPCRPrimerRegion.IsEmpty || (region.Start >= assay.Sequence.ForwardPCRPrimerRegion.End))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// The forward PCR region needs a selection ending at or before the start of the target and
        /// of the reverse region. The non-empty test reads mainSelectionLength, while the end bound
        /// comes from CurrentStrandSelection.
        /// </summary>
        private bool ShouldEnableSetForwardPCRRegion()
        {
            if(assay.Analyzing)
            {
                return false;
            }
            if(tcSequence.SelectedTab != tpSequence && tcSequence.SelectedTab != tpTextEdit)
            {
                return false;
            }
            if(mode != Mode.Edit)
            {
                return false;
            }

            Region region = CurrentStrandSelection;
            int end = region.End;

            if(mainSelectionLength > 0)
            {
                if(assay.Sequence.TargetRegion.IsEmpty || end <= assay.Sequence.TargetRegion.Start)
                {
                    if (assay.Sequence.ReversePCRPrimerRegion.IsEmpty || end <= assay.Sequence.ReversePCRPrimerRegion.Start)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Clearing is offered when either PCR region is set, behind the same analysis, tab and
        /// mode gates as the setters.
        /// </summary>
        private bool ShouldEnableClearPCRRegions()
        {
            if(assay.Analyzing)
            {
                return false;
            }
            if(tcSequence.SelectedTab != tpSequence && tcSequence.SelectedTab != tpTextEdit)
            {
                return false;
            }
            if(mode != Mode.Edit)
            {
                return false;
            }

            return !assay.Sequence.ForwardPCRPrimerRegion.IsEmpty || !assay.Sequence.ReversePCRPrimerRegion.IsEmpty;
        }


        /// <summary>
        /// Copy has no analysis, tab or mode gate; a non-empty selection on the current strand is
        /// enough.
        /// </summary>
        private bool ShouldEnableCopy()
        {
            Region region = CurrentStrandSelection;
            return region.Length > 0;
        }

        /// <summary>
        /// In a CpG assay the text tab cannot be cut from. Other tabs and assay types only need a
        /// selection while analysis is idle.
        /// </summary>
        private bool ShouldEnableCut()
        {
            if(assay.Analyzing)
            {
                return false;
            }

            Region region = CurrentStrandSelection;
            //Cut is only possible in Edit tab, not in cpg text tab.
            return region.Length > 0 && (assay.ApplicationType != AssayType.CPG || tcSequence.SelectedTab != tpTextEdit);
        }

        private bool ShouldEnablePaste()
        {
            if(assay.Analyzing)
            {
                return false;
            }

            //Paste is only possible in Edit tab, not in cpg text tab.
            return assay.ApplicationType != AssayType.CPG || tcSequence.SelectedTab != tpTextEdit;
        }

        /// <summary>
        /// Revert needs the cut conditions plus Edit mode. The Analyzing check repeats the one
        /// already inside ShouldEnableCut.
        /// </summary>
        private bool ShouldEnableRevert()
        {
            if (assay.Analyzing)
            {
                return false;
            }

            return ShouldEnableCut() && mode == Mode.Edit;
        }

        /// <summary>
        /// Same gates as the region setters, checked in a different order. It returns true only
        /// when a target region exists to clear.
        /// </summary>
        private bool ShouldEnableClearTargetRegion()
        {
            if(assay.Analyzing)
            {
                return false;
            }
            if(mode != Mode.Edit)
            {
                return false;
            }
            if(tcSequence.SelectedTab != tpSequence && tcSequence.SelectedTab != tpTextEdit)
            {
                return false;
            }
            return !assay.Sequence.TargetRegion.IsEmpty;
        }

        /// <summary>
        /// Decides which primer menu items apply to the selection. A selection is treated as
        /// forward when IsUpstream holds for its end, or reverse when IsDownstream holds for its
        /// start. With no target, it is classed by lying wholly inside the forward or reverse PCR
        /// region. The biotin and sequencing flags then follow the active primers, and the primers
        /// in the primer view narrow them further.
        /// </summary>
        private void ShouldEnablePrimerSetting(out bool pcrPrimer, out bool pcrBiotinPrimer, out bool pcrNoBiotinPrimer, out bool pcrSequencingPrimer)
        {
            // All outputs start false, so each early return, an empty selection or an unclassified
            // one leaves every primer item disabled.
            pcrBiotinPrimer = false;
            pcrNoBiotinPrimer = false;
            pcrPrimer = false;
            pcrSequencingPrimer = false;

            PrimerType primerType = PrimerType.None;

            if (assay.Analyzing)
            {
                return;
            }
            if(tcSequence.SelectedTab != tpSequence && tcSequence.SelectedTab != tpTextEdit)
            {
                return;
            }
            Region region = CurrentStrandSelection;
            if(region.Length > 0)
            {
                int selStart = region.Start;
                int selEnd = region.End;
                    
                if(IsUpstream(selEnd)) 
                {
                    primerType = PrimerType.ForwardPCRPrimer;
                }
                else if(IsDownstream(selStart)) 
                {
                    primerType = PrimerType.ReversePCRPrimer;
                }
                else if (assay.Sequence.TargetRegion.IsEmpty) 
                {
                    if(selStart >= assay.Sequence.ForwardPCRPrimerRegion.Start && selEnd <= assay.Sequence.ForwardPCRPrimerRegion.End) 
                    {
                        primerType = PrimerType.ForwardPCRPrimer;
                    } 
                    else if (selStart >= assay.Sequence.ReversePCRPrimerRegion.Start && selEnd <= assay.Sequence.ReversePCRPrimerRegion.End) 
                    {
                        primerType = PrimerType.ReversePCRPrimer;
                    }
                }
                switch (primerType) 
                {
                    case PrimerType.ForwardPCRPrimer:
                        pcrPrimer = true;
                        // With no active PCR primers, a forward selection may also become the
                        // sequencing primer. If there is no sequencing primer either, both biotin
                        // choices open.
                        if(assay.ActiveFwdPCRPrimer == null && assay.ActiveRevPCRPrimer == null)
                        {
                            pcrSequencingPrimer = true;
                            if(assay.ActiveSequencingPrimer == null)
                            {
                                pcrNoBiotinPrimer = true;
                                pcrBiotinPrimer = true;
                            }
                        }
                        // If the reverse primer is biotinylated, the forward may be set
                        // unbiotinylated or as the sequencing primer. If the forward is
                        // biotinylated, only the biotin choice is added. If neither is, all three
                        // open.
                        if (assay.BiotinylatedPrimer == PrimerType.ReversePCRPrimer)
                        {
                            pcrNoBiotinPrimer = true;
                            pcrSequencingPrimer = true;
                        }
                        else if (assay.BiotinylatedPrimer == PrimerType.ForwardPCRPrimer)
                        {
                            pcrBiotinPrimer = true;
                        }
                        else
                        {
                            pcrNoBiotinPrimer = true;
                            pcrBiotinPrimer = true;
                            pcrSequencingPrimer = true;
                        }
                        // A sequencing primer may not start before the forward PCR primer's
                        // priming position, and a forward PCR primer may not start after the
                        // sequencing primer's. Example: forward priming at 100, so a selection
                        // starting at 90 loses the sequencing choice.
                        if(primerView.ForwardPCRPrimer != null && selStart < primerView.ForwardPCRPrimer.GlobalPrimingPosition)
                        {
                            pcrSequencingPrimer = false;
                        }
                        if(primerView.SequencingPrimer != null && selStart > primerView.SequencingPrimer.GlobalPrimingPosition)
                        {
                            pcrPrimer = false;
                        }
                        break;
                    case PrimerType.ReversePCRPrimer:
                        pcrPrimer = true;
                        // Mirror of the forward case: with no active PCR primers, a reverse
                        // selection may be the sequencing primer, and with no sequencing primer
                        // both biotin choices open.
                        if(assay.ActiveFwdPCRPrimer == null && assay.ActiveRevPCRPrimer == null)
                        {
                            pcrSequencingPrimer = true;
                            if(assay.ActiveSequencingPrimer == null)
                            {
                                pcrNoBiotinPrimer = true;
                                pcrBiotinPrimer = true;

                            }
                        }
                        // Biotin rules mirror the forward case with the roles of the forward and
                        // reverse primers swapped.
                        if (assay.BiotinylatedPrimer == PrimerType.ForwardPCRPrimer)
                        {
                            pcrNoBiotinPrimer = true;
                            pcrSequencingPrimer = true;
                        }
                        else if (assay.BiotinylatedPrimer == PrimerType.ReversePCRPrimer)
                        {
                            pcrBiotinPrimer = true;
                        }
                        else
                        {
                            pcrNoBiotinPrimer = true;
                            pcrBiotinPrimer = true;
                            pcrSequencingPrimer = true;
                        }

                        // Reverse-side bounds use priming position plus length. With a reverse
                        // primer at 300 of length 20, a selection ending at 325 exceeds 320 and
                        // loses the sequencing choice.
                        if(primerView.ReversePCRPrimer != null && selEnd > primerView.ReversePCRPrimer.GlobalPrimingPosition + primerView.ReversePCRPrimer.Length)
                        {
                            pcrSequencingPrimer = false;
                        }
                        if(primerView.SequencingPrimer != null && selEnd < primerView.SequencingPrimer.GlobalPrimingPosition + primerView.SequencingPrimer.Length)
                        {
                            pcrPrimer = false;
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Builds a candidate target from the selection and hands CheckPrimerValidity only the
        /// locked active primers. Unlocked ones are passed as null, so they never block the target.
        /// An empty message means the target is valid.
        /// </summary>
        private bool IsTargetRegionValidWithLockedPrimers(int selStart, int selLength)
        {
            SequencingPrimer seqPrim = assay.ActiveSeqPrimerLocked ? assay.ActiveSequencingPrimer : null;
            PCRPrimer fwdPrim = assay.ActiveFwdPrimerLocked ? assay.ActiveFwdPCRPrimer : null;
            PCRPrimer revPrim = assay.ActiveRevPrimerLocked ? assay.ActiveRevPCRPrimer : null;
            Region target = new Region(selStart, selLength);
               
            string mess = assay.CheckPrimerValidity(seqPrim, fwdPrim, revPrim, target);
            return mess == "";
        }
        
        /// <summary>
        /// If the active primer set is locked, present a confirmation dialog and return a bool
        /// whether the target region and the primers should be unlocked and removed (return value true) 
        /// or if the current action should be aborted (return value false)
        /// </summary>
        /// <returns></returns>
        private bool ConfirmSetTargetAndClearAnalysisResults()
        {
            bool unlocked = false;

            // With no target set, results are removed without asking and the action proceeds.
            // Otherwise the user has to confirm through ClearAnalysisResults, and declining
            // returns false.
            if(assay.Sequence.TargetRegion == null || assay.Sequence.TargetRegion.IsEmpty)
            {
                //Force removal of analysis results so that the PCR vs Sequencing classification does not interfere
                //with the unlocking of primers that change class where a target region is not set.
                assay.ForceRemovalOfAnalysisResults(false);
                unlocked = true;
            }
            else
            {
                unlocked = ClearAnalysisResults("Unlocked primers and assay results will be lost if region is changed  \nDo you want to proceed?", false, true);
            }
                
            if (unlocked)
            {
                // Unlocked primers are dropped only after the go-ahead; locked primers stay in
                // place.
                assay.ClearUnlockedPrimers();
            }

            return unlocked;
        }
        #region setTargetRegionType
        /// <summary>
        /// After confirmation, a failed parse returns before any region changes. The target is then
        /// taken from the selection, the active primers lose their analysis results and the set is
        /// analyzed again. Only PyroException is caught and shown; other exceptions propagate.
        /// </summary>
        public void mnSetTarget_Click(object sender, EventArgs e)
        {
            try
            {
                if (ConfirmSetTargetAndClearAnalysisResults())
                {
                    if (!SetParseMode(false)) return; // to make sure the two tabs are synchronised
                    SetRegions(SequenceRegion.Target);
                    assay.RemoveAnalysisResultFromActivePrimers(false);
                    assay.ReAnalyzeActivePrimerSet();
                }
            }
            catch(PyroException pe)
            {
                MessageBox.Show(this, "Could not set target region.\n" + pe.Message, POPUPCAPTION, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }
        #endregion
    }
}
