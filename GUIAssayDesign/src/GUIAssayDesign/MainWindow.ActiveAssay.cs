/*
 * Keeps the main form's panels, menus and primer boxes in step with whichever assay is active.
 * OnActiveAssayChanged is the hub: it unsubscribes from the old assay, saves that assay's primer
 * box text, swaps activeAssay, subscribes to the new one, restores its controls, and then calls
 * RefreshOverview to rebuild the overview panel. From then on, events raised by the assay and its
 * Results and Sequence objects flow into the handlers here, which copy assay state into the UI.
 * Control and menu handlers push user edits back into the assay, and most of them discard any
 * exception. The members share activeAssay, activeAssayWindow, the manual*Primer flags,
 * currentPolymorphisms and selectedPolymorphismIndex.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Threading;
using System.Windows.Forms;

using FrameworkAssayDesign;
using Telvonix.SequenceFramework.Sequence;
using Telvonix.SequenceFramework.Analysis;
using Telvonix.SequenceFramework.Exceptions;
using Telvonix.Gui.Controls;

namespace GUIAssayDesign {
    public partial class MainWindow : Form {
        /// <summary>
        /// Static, so a single Mutex instance is shared by every MainWindow in the process.
        /// </summary>
        private static Mutex analysis_mutex = new Mutex();

        /// <summary>
        /// Private nested exception that always carries the fixed message "Invalid license".
        /// </summary>
        private class InvalidLicenseException : Exception {
            public InvalidLicenseException() : base("Invalid license") {
            }
        }

        /// <summary>
        /// The members name the FASTA, EMBL and GenBank sequence file formats.
        /// </summary>
        private enum ImportType {
            FASTA, EMBL, GENBANK
        }
        private enum SequenceRegion {
            ForwardPCRRegion,
            ReversePCRRegion,
            Target
        }

        /// <summary>
        /// activeAssay_AnalysisProgressResults has this same signature, taking the PrimerCollection
        /// to display.
        /// </summary>
        public delegate void ShowAnalysisResults(PrimerCollection primers);

        /// <summary>
        /// With an active primer set, fills the three primer boxes and id labels from that set's
        /// primers. Without one, it falls back to the three single-primer handlers. It then syncs
        /// the list selection, the set id, score and direction icons, and the lock toggles. Any
        /// exception ends the remaining updates and is discarded.
        /// </summary>
        void OnActivePrimerSetChanged(CAssay a, EventArgs e) {
            try {
                if (activeAssay.ActivePrimerSet != null) {
                    tbCompleteSequencePrimer.Enabled = true;
                    tbCompleteForwardPCRPrimer.Enabled = true;
                    tbCompleteReversePCRPrimer.Enabled = true;
                    tbCompleteForwardPCRPrimer.Text = activeAssay.ActivePrimerSet.PCRPrimers.ForwardPrimer.Representation;
                    tbCompleteReversePCRPrimer.Text = activeAssay.ActivePrimerSet.PCRPrimers.ReversePrimer.Representation;
                    tbCompleteSequencePrimer.Text = activeAssay.ActivePrimerSet.SequencingPrimer.Representation;
                    // These flags are cleared because the boxes now hold the set's primers rather
                    // than user edits. The tbComplete*_Leave handlers set them to true again when
                    // the text is modified.
                    manualFwdPCRPrimer = false;
                    manualRevPCRPrimer = false;
                    manualSeqPrimer = false;
                    // The id labels show each primer's Name after ChopPrimerId, not the raw name.
                    lblSequencePrimerId.Text = ChopPrimerId(activeAssay.ActivePrimerSet.SequencingPrimer.Name);
                    lblForwardPCRPrimerId.Text = ChopPrimerId(activeAssay.ActivePrimerSet.PCRPrimers.ForwardPrimer.Name);
                    lblReversePCRPrimerId.Text = ChopPrimerId(activeAssay.ActivePrimerSet.PCRPrimers.ReversePrimer.Name);
                } else { 
                     OnActiveFwdPCRPrimerChanged(a, e);
                     OnActiveRevPCRPrimerChanged(a, e);
                     OnActiveSequencingPrimerChanged(a, e);
                }
                plPCRandSeqPrimersList.SetSelectedPrimerNoEvent(activeAssay.ActivePrimerSet);
                UpdatePrimerSetIdAndScore();
                UpdatePrimerDirectionIcons();
                if ( activeAssay != null) {
                    // The lock toggles mirror the assay's per-primer lock flags, so they follow
                    // the newly selected set.
                    pcbCompleteLockPCRPrimerF.Checked = activeAssay.ActiveFwdPrimerLocked;
                    pcbCompleteLockPCRPrimerR.Checked = activeAssay.ActiveRevPrimerLocked;
                    pcbCompleteLockSequencePrimer.Checked = activeAssay.ActiveSeqPrimerLocked;
                }
            } catch {
            }
        }
        /// <summary>
        /// Removes exactly the 23 subscriptions that SetActiveAssayEvents adds. It must run while
        /// activeAssay still refers to the old assay; if it ran after the reassignment, the old
        /// assay would keep calling into this form.
        /// </summary>
        private void ReleaseActiveAssayEvents() {
            if (activeAssay != null) {
                activeAssay.MeltTempGraphCheckedChanged-= OnMeltingTempChangedHandler;
                activeAssay.GibbsGraphCheckedChanged -=  OnFreeEnergyChangedHandler;
                activeAssay.PCRRegionCheckedChanged-=OnPCRRegionsChangedHandler;
                activeAssay.PrimerDesignStarted -= OnDesignStartedHandler;
                activeAssay.PrimerDesignComplete -= OnDesignCompleteHandler;
                activeAssay.PrimerDesignFailed -= OnDesignFailedHandler;
                activeAssay.Results.CombinationResultsChanged -= OnSequenceCombinationChangedHandler;
                activeAssay.AlignOffsetChanged -= OnAlignOffsetChangedHandler;
                activeAssay.ActivePrimerSetChanged -= OnActivePrimerSetChangedHandler;
                activeAssay.Results.FinalPrimerSetChanged -= OnFinalPrimerSetChangedHandler;
                activeAssay.ActiveFwdPCRPrimerChanged -= OnActiveFwdPCRPrimerChangedHandler;
                activeAssay.ActiveRevPCRPrimerChanged -= OnActiveRevPCRPrimerChangedHandler;
                activeAssay.ActiveSequencingPrimerChanged -= OnActiveSequencingPrimerChangedHandler;
                activeAssay.ActiveFwdPrimerLockedChanged -= OnActiveFwdPrimerLockedChangedHandler;
                activeAssay.ActiveRevPrimerLockedChanged -= OnActiveRevPrimerLockedChangedHandler;
                activeAssay.ActiveSeqPrimerLockedChanged -= OnActiveSeqPrimerLockedChangedHandler;
                activeAssay.BiotinylatedPrimerChanged -= OnBiotinylatedPrimerChangedHandler;
                activeAssay.Sequence.SequenceChanged -= OnSequenceChangedHandler;
                activeAssay.CpGOriginalSequence.SequenceChanged -= OnCpGOriginalSequenceChangedHandler;
                activeAssay.Sequence.PreferredAllelesChanged -= OnPreferredAllelesChangedHandler;
                activeAssay.Sequence.TemplateLengthChanged -= OnTemplateLengthChangedHandler;
                activeAssay.ActivePrimerSetNameChanged -= OnActivePrimerSetNameChangedHandler;
                activeAssay.AnalysisProgressResults -= activeAssay_AnalysisProgressResultsHandler;                
            }
        }

        /// <summary>
        /// Subscribes to the active assay and to its Results, Sequence and CpGOriginalSequence
        /// objects. Each call has to be paired with ReleaseActiveAssayEvents, or the handlers would
        /// be attached twice. OnActiveAssayChanged always releases before it sets.
        /// </summary>
        private void SetActiveAssayEvents() {
            if (activeAssay != null) {
                activeAssay.MeltTempGraphCheckedChanged += OnMeltingTempChangedHandler;
                activeAssay.GibbsGraphCheckedChanged += OnFreeEnergyChangedHandler;
                activeAssay.PCRRegionCheckedChanged += OnPCRRegionsChangedHandler;
                activeAssay.PrimerDesignStarted += OnDesignStartedHandler;
                activeAssay.PrimerDesignComplete += OnDesignCompleteHandler;
                activeAssay.PrimerDesignFailed += OnDesignFailedHandler;
                activeAssay.Results.CombinationResultsChanged += OnSequenceCombinationChangedHandler;
                activeAssay.AlignOffsetChanged += OnAlignOffsetChangedHandler;
                activeAssay.ActivePrimerSetChanged += OnActivePrimerSetChangedHandler;
                activeAssay.Results.FinalPrimerSetChanged += OnFinalPrimerSetChangedHandler;
                activeAssay.ActiveFwdPCRPrimerChanged += OnActiveFwdPCRPrimerChangedHandler;
                activeAssay.ActiveRevPCRPrimerChanged += OnActiveRevPCRPrimerChangedHandler;
                activeAssay.ActiveSequencingPrimerChanged += OnActiveSequencingPrimerChangedHandler;
                activeAssay.ActiveFwdPrimerLockedChanged += OnActiveFwdPrimerLockedChangedHandler;
                activeAssay.ActiveRevPrimerLockedChanged +=OnActiveRevPrimerLockedChangedHandler;
                activeAssay.ActiveSeqPrimerLockedChanged += OnActiveSeqPrimerLockedChangedHandler;
                activeAssay.BiotinylatedPrimerChanged += OnBiotinylatedPrimerChangedHandler;
                activeAssay.Sequence.SequenceChanged += OnSequenceChangedHandler;
                activeAssay.CpGOriginalSequence.SequenceChanged += OnCpGOriginalSequenceChangedHandler;
                activeAssay.Sequence.PreferredAllelesChanged += OnPreferredAllelesChangedHandler;
                activeAssay.Sequence.TemplateLengthChanged += OnTemplateLengthChangedHandler;
                activeAssay.ActivePrimerSetNameChanged += OnActivePrimerSetNameChangedHandler;
                activeAssay.AnalysisProgressResults += activeAssay_AnalysisProgressResultsHandler;
           }
        }

        /// <summary>
        /// The body runs when the assay actually changes. A null assay also passes, even when
        /// nothing was active, so clearing can be repeated.
        /// </summary>
        public void OnActiveAssayChanged(CAssay assay, EventArgs e) {
            if (activeAssay != assay || assay == null) {
                ReleaseActiveAssayEvents();
                ReleaseOverviewEvents();
                if (activeAssay !=null) {
                    // The current box text is stored in the outgoing assay, so edits survive a
                    // switch. When that assay becomes active again, the values are written back
                    // and emptied.
                    activeAssay.LatestForwardPCRPrimer = tbCompleteForwardPCRPrimer.Text;
                    activeAssay.LatestReversePCRPrimer = tbCompleteReversePCRPrimer.Text;
                    activeAssay.LatestSequencePrimer = tbCompleteSequencePrimer.Text;
                }
                // Active assay has changed.
                activeAssay = assay;
                // Runs after the reassignment, so the menu reflects the new assay, which may be
                // null.
                UpdateAssayMenu();
                
                // If new assay is another one than the previous active assay
                if (assay != null) {
                    // The sort combo and the unique-primer checkbox are restored from values the
                    // assay stored earlier; cboSortOrder_SelectedIndexChanged saves SortOrder.
                    cboSortOrder.SelectedIndex = activeAssay.SortOrder;
                    cbUniqueSeqPrimer.Checked = activeAssay.Filter;
                    tbPosition.ReadOnly = true;
                    tbVariation.ReadOnly = true;
                    AssayEnabled = true;
                    // Handlers are attached before ShowPrimerSets and OnActivePrimerSetChanged
                    // fill the controls, so later changes to the assay reach the form.
                    SetActiveAssayEvents();
                    UpdatePolymorphisms();
                    DefaultAssayType = assay.ApplicationType;
                    ShowPrimerSets(activeAssay.Results.CombinationResults);
                    SetEnabledTextFields();
                    OnActivePrimerSetChanged(assay, e);

                    // This runs after OnActivePrimerSetChanged, so saved text overrides the set's
                    // primers. Example: the user types a forward primer in assay A and switches to
                    // B, so A keeps that text; switching back to A first shows the set's primer,
                    // then replaces it with the typed text and empties LatestForwardPCRPrimer.
                    if (activeAssay.LatestForwardPCRPrimer.Length > 0) {
                        tbCompleteForwardPCRPrimer.Text = activeAssay.LatestForwardPCRPrimer;
                        activeAssay.LatestForwardPCRPrimer = "";
                    }
                    if (activeAssay.LatestReversePCRPrimer.Length > 0) {
                        tbCompleteReversePCRPrimer.Text = activeAssay.LatestReversePCRPrimer;
                        activeAssay.LatestReversePCRPrimer = "";
                    }
                    if (activeAssay.LatestSequencePrimer.Length > 0) {
                        tbCompleteSequencePrimer.Text = activeAssay.LatestSequencePrimer;
                        activeAssay.LatestSequencePrimer = "";
                    }
                } else if (freeAssays.ProjectObject.Count == 0) {
                    ClearAnalysisResult();
                    UpdatePrimerDirectionIcons();
                    pcbCompleteLockPCRPrimerF.Checked = false;
                    pcbCompleteLockPCRPrimerR.Checked = false;
                    pcbCompleteLockSequencePrimer.Checked = false;
                    UpdatePolymorphisms();
                    ShowPrimerSets(null);
                    AssayEnabled = false;
                    CompleteForwardPCRPrimerTextBox.Enabled = false;
                    CompleteReversePCRPrimerTextBox.Enabled = false;
                    CompleteSequencePrimerTextBox.Enabled = false;
                    PolyNameTextBox.Enabled = false;
                }

                // Runs in the null case too, so the overview is emptied when no assay is active.
                RefreshOverview();
            }
        }
       
        /// <summary>
        /// Mirrors the results' final primer set into the primer list control.
        /// </summary>
        private void OnFinalPrimerSetChanged(CResults result, EventArgs e) {
            plPCRandSeqPrimersList.FinalPrimer = result.FinalPrimerSet;
        }
      
        /// <summary>
        /// Compares each MDI assay window's AssayObject with the assay by reference; returns null
        /// when no window shows the assay.
        /// </summary>
        private AssayWindow FindAssayWindow(CAssay assay) {
            foreach (AssayWindow aw in GetAssayWindows()) {
                if (assay == aw.AssayObject) {
                    return aw;
                }
            }
            return null;
        }
        /// <summary>
        /// Closes the assay's window without saving, and throws PyroException when no open window
        /// holds the assay.
        /// </summary>
        public void CloseAssayWindow(CAssay assay) {
            AssayWindow aw = FindAssayWindow(assay);
            if (aw != null) {
                aw.CloseWithoutSaving();
            } else {
                throw new PyroException("Could not close "+ assay.AssayName);
            }
        }

       /// <summary>
       /// Brings the assay's window forward, and does nothing when none is open.
       /// </summary>
       public void ActivateAssayWindow(CAssay assay) {
            AssayWindow aw = FindAssayWindow(assay);
            if ( aw != null ) aw.Select();
        }

        ///
        /// Handlers for changes in the current project
        ///

        public void OnProjectWindowActivated(ProjectWindow projectWindow, EventArgs e) {
            // Project commands are enabled only for a non-null project window other than
            // freeAssays. Null and freeAssays both disable them; the second condition is always
            // true once the first fails.
            if (projectWindow != null) {
                if (projectWindow == freeAssays) {
                    ProjectEnabled = false;
                } else if (projectWindow != freeAssays) {
                    ProjectEnabled = true;
                }
            } else {
                ProjectEnabled = false;
            }
        }
       
        ///
        /// Handlers for changes in the current assay
        ///

        public void OnMeltingTempChanged(CAssay assay, EventArgs e) {
            // This handler and the next two read activeAssay rather than the parameter. They are
            // attached only to activeAssay, so the two refer to the same object.
            mnMeltingTemp.Checked = activeAssay.MeltTempGraphChecked;
        }

        public void OnFreeEnergyChanged(CAssay assay, EventArgs e) {
            mnFreeEnergy.Checked = activeAssay.GibbsGraphChecked;
        }
 
        public void OnPCRRegionsChanged(CAssay assay, EventArgs e) {
            mnViewRegions.Checked = activeAssay.PCRRegionsChecked;
        }

        ///
        /// Handlers for changes in the overview panel
        ///
        private void ReleaseOverviewEvents() {
            // Mirrors SetOverviewEvents one for one. OnSequenceChangedHandler serves sequence, PCR
            // region and target region changes, so any of them redraws the overview sequence.
            if (activeAssay != null) {
                activeAssay.Sequence.SequenceChanged -= OnSequenceChangedHandler;
                activeAssay.Sequence.ForwardPCRPrimerRegionChanged -= OnSequenceChangedHandler;
                activeAssay.Sequence.ReversePCRPrimerRegionChanged -= OnSequenceChangedHandler;
                activeAssay.ActiveFwdPCRPrimerChanged -= OnPCRPrimerPairChangedHandler;
                activeAssay.ActiveRevPCRPrimerChanged -= OnPCRPrimerPairChangedHandler;
                activeAssay.ActiveSequencingPrimerChanged -= OnSequencingPrimerChangedHandler;
                activeAssay.ActivePrimerSetChanged -= OnPrimerSetChangedHandler;
                activeAssay.Sequence.TargetRegionChanged -= OnSequenceChangedHandler;
            }
        }

        private void SetOverviewEvents() {
            if (activeAssay != null) {
                activeAssay.Sequence.SequenceChanged += OnSequenceChangedHandler;
                activeAssay.Sequence.ForwardPCRPrimerRegionChanged += OnSequenceChangedHandler;
                activeAssay.Sequence.ReversePCRPrimerRegionChanged += OnSequenceChangedHandler;
                activeAssay.ActiveFwdPCRPrimerChanged += OnPCRPrimerPairChangedHandler;
                activeAssay.ActiveRevPCRPrimerChanged += OnPCRPrimerPairChangedHandler;
                activeAssay.ActiveSequencingPrimerChanged += OnSequencingPrimerChangedHandler;
                activeAssay.ActivePrimerSetChanged += OnPrimerSetChangedHandler;
                activeAssay.Sequence.TargetRegionChanged += OnSequenceChangedHandler;
           }
        }

        /// <summary>
        /// Resets every overview view first, so a null assay leaves an empty panel with a
        /// zero-length visible region. It then subscribes the overview handlers;
        /// OnActiveAssayChanged calls ReleaseOverviewEvents beforehand, which keeps the
        /// subscriptions paired.
        /// </summary>
        private void RefreshOverview() {
            // Clear all text fields regarding the overview panel.
            UpdatePCRPrimerPair(null, null);
            UpdateSequencingPrimer(null);
            UpdateSequence(null);
            UpdateVisibleRegions(new Telvonix.SequenceFramework.Analysis.Region(0, 0));
            
            // Return if an assay is not selected
            if (activeAssay == null)
                return;

            SetOverviewEvents();
            if (activeAssay.Sequence != null) {
                UpdateSequence(activeAssay.Sequence);
            }
            if (activeAssayWindow != null) {
                UpdateVisibleRegions(activeAssayWindow.VisibleSequenceRegion);
            }
            // The active primer set's primers take precedence; otherwise the individually active
            // primers are shown. When Results is null, the primer views stay cleared.
            if (activeAssay.Results != null) {
                PrimerSet ps = activeAssay.ActivePrimerSet;
                SequencingPrimer sp = activeAssay.ActiveSequencingPrimer;
                if (ps != null) {
                    UpdatePCRPrimerPair(ps.PCRPrimers.ForwardPrimer, ps.PCRPrimers.ReversePrimer);
                    UpdateSequencingPrimer(ps.SequencingPrimer);
                } else {
                    UpdatePCRPrimerPair(activeAssay.ActiveFwdPCRPrimer, activeAssay.ActiveRevPCRPrimer);
                    UpdateSequencingPrimer(sp);
                }
            }
        }

        /// <summary>
        /// Ignores windows showing other assays, so the overview only follows the active assay's
        /// window. The sender must be an AssayWindow or the cast throws.
        /// </summary>
        void OnVisibleRegionChanged(object o, EventArgs args) {
            if (activeAssay == ((AssayWindow)o).AssayObject) {
                UpdateVisibleRegions(((AssayWindow)o).VisibleSequenceRegion);
            }
        }

        /// 
        /// Handlers for changes to the overview panel
        /// 
        void OnPolymorphismSelected(Polymorphism poly, EventArgs args) {
            // selectedPolymorphismIndex is one-based, and zero means none. A match at list
            // position 2 stores 3. The loop does not stop at a match, so when a polymorphism
            // appears more than once the last one wins.
            if ( null != currentPolymorphisms) {
                for (int i=0;i<currentPolymorphisms.Count;i++) {
                    if (((CPolymorphism)currentPolymorphisms[i]).Polymorphism == poly) {
                        selectedPolymorphismIndex = i + 1;
                        ShowPolymorphism(i + 1);
                        UpdateNavigatorControls();
                    }
                }
            }
        }

        /// <summary>
        /// Redraws the overview PCR pair from the assay's individually active forward and reverse
        /// primers.
        /// </summary>
        void OnPCRPrimerPairChanged(CAssay assay, EventArgs args) {
            UpdatePCRPrimerPair(assay.ActiveFwdPCRPrimer, assay.ActiveRevPCRPrimer);
        }

        void OnSequencingPrimerChanged(CAssay assay, EventArgs args) {
            UpdateSequencingPrimer(assay.ActiveSequencingPrimer);
        }

        /// <summary>
        /// With a primer set active, the overview shows that set's primers; without one, all primer
        /// views are cleared.
        /// </summary>
        void OnPrimerSetChanged(CAssay assay, EventArgs args) {
            if (assay.ActivePrimerSet != null) {
                UpdatePCRPrimerPair(assay.ActivePrimerSet.PCRPrimers.ForwardPrimer, assay.ActivePrimerSet.PCRPrimers.ReversePrimer);
                UpdateSequencingPrimer(assay.ActivePrimerSet.SequencingPrimer);
            } else {
                UpdatePCRPrimerPair(null,null);
                UpdateSequencingPrimer(null);
            }

        }

        /// <summary>
        /// Called when a sequence change event is triggered.
        /// Current handler is for OriginalSequence and Sequence
        /// </summary>
        /// <param name="sequence">The sequence.</param>
        /// <param name="args">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void OnSequenceChanged(CSequence sequence, EventArgs args) {
            // The polymorphism list is rebuilt from Sequence only when the converted editor is
            // showing. The overview sequence is redrawn either way.
            if ( activeAssayWindow.ActiveSequenceEditor == AssayWindow.SequenceEditorType.Converted)
                UpdatePolymorphisms();
             UpdateSequence(sequence);            
        }

        /// <summary>
        /// Called when a sequence change event is triggered.
        /// Current handler is for CpGOriginalSequence
        /// </summary>
        /// <param name="sequence">The sequence.</param>
        /// <param name="args">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void OnCpGOriginalSequenceChanged(CSequence sequence, EventArgs args) {
            // The counterpart for CpGOriginalSequence: the list is rebuilt only when the original
            // editor is showing, so the list always follows the sequence on screen.
            if(activeAssayWindow.ActiveSequenceEditor == AssayWindow.SequenceEditorType.Original)
                UpdatePolymorphisms();
        }

        /// <summary>
        /// Switching editors always rebuilds the list, because the sequence it is based on changes.
        /// </summary>
        private void OnCurrentEditorChanged(object sender, AssayWindow.CurrentEditorChangedEventArgs ea) {
            UpdatePolymorphisms();
        }

        /// <summary>
        /// Scrolls the active assay window to centre the given position, and does nothing when no
        /// window is active.
        /// </summary>
        private void OnChangeOverviewCenter(int position) {
            if (activeAssayWindow != null) {
                activeAssayWindow.CenterPosition(position);
            }
        }

        /// <summary>
        /// Widths below 50 count as hidden. Showing sets the width to 270 and hiding sets it to 0,
        /// and the menu text is updated to match the new state.
        /// </summary>
        private void mnViewOverview_Click(object sender, EventArgs e) {
            try {
                if (pnlTools.Width < 50) {
                    pnlTools.Width = 270;
                    mnViewOverview.Text = "Hide results panel";
                } else {
                    pnlTools.Width = 0;
                    mnViewOverview.Text = "Show results panel";
                }
            } catch {
            }
        }

        /// <summary>
        /// The base handling and Application.Exit run only when closing has not already been
        /// cancelled. Exit then closes every form of the application.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e) {
            // PR cancelation check
            if (!e.Cancel) {
                base.OnClosing(e);
                Application.Exit();
            }
        }
       
        /// <summary>
        /// An empty assay is created at startup when none is open, and the splash screen is
        /// disposed and cleared only once.
        /// </summary>
        private void MainWindow_Load(object sender, EventArgs e) {
            try {
                if (activeAssayWindow == null) {
                    NewAssay();
                }
                if (splashScreen != null) {
                    splashScreen.Dispose();
                    splashScreen = null;
                }
            } catch {
            }
        }

        /// <summary>
        /// Sequence info is written from both the main window and the active assay window before
        /// Close, which goes through OnClosing.
        /// </summary>
        private void mnExit_Click(object sender, EventArgs e) {
            try {
                if (activeAssayWindow != null) {
                    WriteSequenceInfoToAssay();
                    activeAssayWindow.WriteSequenceInfoToAssay();
                }
                Close();
            } catch {}
        }

        /// <summary>
        /// GetAssayWindows returns a new list, so closing windows inside the loop does not alter
        /// the collection being enumerated.
        /// </summary>
        private void OnCloseAllAssays(object sender, EventArgs e) {
            foreach (AssayWindow a in GetAssayWindows()) {
                if (a != null) {
                    WriteSequenceInfoToAssay();
                    a.WriteSequenceInfoToAssay();
                    a.Close();
                }
            }
        }

        /// <summary>
        /// The selected combination becomes the assay's active primer set. That in turn raises
        /// ActivePrimerSetChanged, which updates the boxes.
        /// </summary>
        private void OnCombinationItemSelected(PrimerSet ps, EventArgs e) {
            try {
                activeAssay.SetActivePrimerSet(ps);
            } catch {}
        }
   
        private void OnCombinationItemDoubleClicked(PrimerSet ps, EventArgs e) {
            try {
                ShowReport();
            } catch {}
        }

        private void OnCombinationItemDelete(PrimerSet ps, EventArgs e) {
            try {
                // Acts on the assay's active primer set. It passes the combo's sort text through
                // ConvertSortOrder together with the unique sequencing primer filter.
                activeAssay.RemoveActivePrimerSetFromList(ConvertSortOrder(cboSortOrder.SelectedItem.ToString()),cbUniqueSeqPrimer.Checked);
            } catch { }
        }
 
        /// <summary>
        /// Marks the double-clicked-independent final set in the results. FinalPrimerSetChanged
        /// then reaches OnFinalPrimerSetChanged.
        /// </summary>
        private void OnCombinationItemFinal(PrimerSet ps, EventArgs e) {
            try {
                activeAssay.SetFinalPrimerSet(ps);
            } catch {}
        }

        /// <summary>
        /// Any change to the combination results repopulates the primer list from the active assay.
        /// </summary>
        private void OnSequenceCombinationChanged(CResults c, EventArgs e) {
            try {
                ShowPrimerSets(activeAssay.Results.CombinationResults);
            } catch (Exception) {}
        }
        
        #region  event handlers
        /// <summary>
        /// When focus leaves a modified box, the primer is flagged as manual before the text is
        /// pushed into the assay. The flag stays set until OnActivePrimerSetChanged clears it.
        /// </summary>
        private void tbCompleteForwardPCRPrimer_Leave(object sender, EventArgs e) {
            try {
                if (IsFwdPrimerModified) {
                    manualFwdPCRPrimer = true;
                    
                }
                SetCompleteForwardPCRPrimer();
            } catch {}
        }
        
        private void tbCompleteReversePCRPrimer_Leave(object sender, EventArgs e) {
            try {
                if (IsRevPrimerModified) {
                    manualRevPCRPrimer = true;
                    
                }
                SetCompleteReversePCRPrimer();
            } catch {}
        }
        
        private void tbCompleteSequencePrimer_Leave(object sender, EventArgs e) {
            try {
                if (IsSeqPrimerModified) {
                    manualSeqPrimer = true;
                    
                }
                SetCompleteSequencingPrimer();
            } catch {}
        }
      
        /// <summary>
        /// The requested lock state is the inverse of the toggle's current Checked value. The click
        /// is ignored when no assay is active or while an analysis runs.
        /// </summary>
        private void pcbCompleteLockPCRPrimerF_MouseDown(object sender, MouseEventArgs e) {
            try {
                if ( activeAssay != null && !activeAssay.Analyzing) {
                    activeAssay.ActiveFwdPrimerLocked = !pcbCompleteLockPCRPrimerF.Checked;
                }
            } catch {}
        }
        
        private void pcbCompleteLockPCRPrimerR_MouseDown(object sender, MouseEventArgs e) {
            try {
                if ( activeAssay != null && !activeAssay.Analyzing) {
                    activeAssay.ActiveRevPrimerLocked = !pcbCompleteLockPCRPrimerR.Checked;
                }
            } catch {}
        }
        
        private void pcbCompleteLockSequencePrimer_MouseDown(object sender, MouseEventArgs e) {
            try {
                if ( activeAssay != null && !activeAssay.Analyzing) {
                    activeAssay.ActiveSeqPrimerLocked = !pcbCompleteLockSequencePrimer.Checked;
                }
            } catch {}
        }
      
        /// <summary>
        /// Re-sorts with the current filter, then stores the index so OnActiveAssayChanged can
        /// restore the combo later.
        /// </summary>
        private void cboSortOrder_SelectedIndexChanged(object sender, EventArgs e) {
            try {
                if ( activeAssay != null ) {
                    activeAssay.SortPrimerSetResults(ConvertSortOrder(cboSortOrder.SelectedItem.ToString()),cbUniqueSeqPrimer.Checked);
                    activeAssay.SortOrder = cboSortOrder.SelectedIndex;
                }
            } catch {}
        }
       
        /// <summary>
        /// Double-clicking the splitter toggles the results panel just like the menu item.
        /// </summary>
        private void splitter1_DoubleClick(object sender, EventArgs e) {
            try {
                mnViewOverview_Click(sender, e);
            } catch {}
        }
        #endregion
      
        private void OnPrimerViewGotFocus(object sender, EventArgs e) {
        }

        /// <summary>
        /// Losing focus disables both set-primer menu items; gaining focus changes nothing.
        /// </summary>
        private void OnPrimerViewLostFocus(object sender, EventArgs e) {
            mnSetSeqPrimer.Enabled = false;
            mnSetPCRPrimer.Enabled = false;
        }

        /// <summary>
        /// Called when [run batch].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void OnRunBatch(object sender, EventArgs e) {
            // FlushInfoToAssay returns error text, and any non-empty text aborts the batch with a
            // warning listing it. With no active project or no assays, the method returns
            // silently.
            string notification;
            if((notification = FlushInfoToAssay()) != string.Empty) {
                MessageBox.Show(this, "Before running batch, resolve the following errors:\n" + notification,
                    POPUPCAPTION, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            CAssayCollection assays = AssayList();
            if (assays == null || assays.Count == 0)
                return;
            // Prepare for batch run and call windowes opens a new window
            PrepareToRunAssay();
            batchWindow = new BatchDesign(this, assays, BatchDirectory);

            // When the batch dialog closes and no assay is active, the project's first assay is
            // activated.
            batchWindow.Closed += delegate(object s, EventArgs ea) {
                CAssayCollection collection = AssayList();
                if (activeAssay == null && collection.Count > 0)
                    OnActiveAssayChanged(collection[0], EventArgs.Empty);
            };
            // Modal, so the main window waits until the batch dialog closes.
            batchWindow.ShowDialog();
        
        }

        /// <summary>
        /// Partial results are shown as analysis progress is reported, replacing the list each
        /// time.
        /// </summary>
        private void activeAssay_AnalysisProgressResults(PrimerCollection p) {
            ShowPrimerSets(p);
        }
    
        /// <summary>
        /// Requires a valid one-based selection and an active window. The user must confirm the
        /// loss of unlocked primers and results before anything changes.
        /// </summary>
        private void OnClickSetTargetRegion(object sender, EventArgs e) {
            if (selectedPolymorphismIndex > 0 && selectedPolymorphismIndex <= currentPolymorphisms.Count
                && activeAssayWindow != null) {
                try {
                     if (activeAssayWindow.ClearAnalysisResults(
                         "Unlocked primers and assay results will be lost if the target region is changed.\nDo you want to proceed?",false, true)) {
                        CPolymorphism cp;
                        // The index is reapplied only if the list still holds that many entries
                        // after SetTargetRegion.
                        int origIndex = selectedPolymorphismIndex;
                        
                        cp = (CPolymorphism)currentPolymorphisms[selectedPolymorphismIndex-1];
                        activeAssay.SetTargetRegion(cp.Polymorphism);
                        if (origIndex <= currentPolymorphisms.Count) {
                            selectedPolymorphismIndex = origIndex;
                            ShowPolymorphism(selectedPolymorphismIndex);
                            UpdateNavigatorControls();
                        }
                        // The flag is set before OnPreferredAllelesChanged so the preferred allele
                        // is updated for the new target. Old results are then removed and the
                        // active set is analysed again.
                        updatePreferredAllele = true;
                        OnPreferredAllelesChanged(activeAssay.Sequence, e);
                        activeAssay.RemoveAnalysisResultFromActivePrimers(false);
                        activeAssay.ReAnalyzeActivePrimerSet();
                    }
                } catch (Exception ex) {
                    // Any failure while setting the target is reported to the user instead of
                    // being discarded.
                    MessageBox.Show("Could not set target region.\n" + ex.Message, POPUPCAPTION, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
        }

        /// <summary>
        /// Copies only the MDI children that are AssayWindow instances into a new list sized to the
        /// child count.
        /// </summary>
        public List<AssayWindow> GetAssayWindows() {
            Form[] mdiChildren = this.MdiChildren;
            List<AssayWindow> assayWindows = new List<AssayWindow>(mdiChildren.Length);
            foreach (Form w in mdiChildren) {
                AssayWindow a = w as AssayWindow;
                if (a != null) assayWindows.Add(a);
            }
            return assayWindows;
        }

        /// <summary>
        /// Returns null when there is no active project window; OnRunBatch checks for that.
        /// </summary>
        private CAssayCollection AssayList() {
            ProjectWindow pw = SingletonEventManager.Instance.ActiveProjectWindow;
            if (pw == null)
                return null;
            return pw.ProjectObject.AssayList;
        }

        /// <summary>
        /// The report button is enabled only when all three primer boxes are non-empty; nothing
        /// happens without an active assay window.
        /// </summary>
        public void UpdateReportChoice() {
            Boolean missingPrimer = tbCompleteForwardPCRPrimer.Text == "" || tbCompleteReversePCRPrimer.Text == "" || tbCompleteSequencePrimer.Text == "";
            if (activeAssayWindow != null) {
                activeAssayWindow.EnableReportButton = !missingPrimer;
            }
        }
    }
}
