using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Xsl;
using System.IO;
using System.Reflection;

using Telvonix.Gui.Controls;
using Telvonix.SequenceFramework.Sequence;
using Telvonix.SequenceFramework.Analysis;
using Telvonix.SequenceFramework.Exceptions;
using FrameworkAssayDesign;
using GUIAssayDesign.Properties;
using AnalysisRegion = Telvonix.SequenceFramework.Analysis.Region;

namespace GUIAssayDesign {
    public partial class AssayWindow : System.Windows.Forms.Form {

        #region Event Handling
        #region Region Popu-ef
        /// <summary>
        /// Clear target region.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void mnClearTargetRegion_Click(object sender, System.EventArgs e) {
            // The region handlers catch PyroException from the assay and show it in a message box,
            // so the error does not escape the menu event.
            try {
                // ClearAnalysisResults asks the user to confirm, and nothing changes unless it
                // returns true; this handler, forward PCR and clear PCR pass the same prompt and
                // flags, while reverse PCR passes a different prompt and false as the last flag.
                if (ClearAnalysisResults("Unlocked primers and assay results will be lost if region is changed  \nDo you want to proceed?", false, true)) {
                    assay.Sequence.TargetRegion = AnalysisRegion.Empty;
                    // A locked sequencing primer survives the clearing of the target region; only
                    // an unlocked one is dropped.
                    if (!assay.ActiveSeqPrimerLocked) {
                        assay.SetActiveSequencingPrimer(null);
                    }
                    assay.RemoveAnalysisResultFromActivePrimers(false);
                }
            }
            catch (PyroException err) {
                MessageBox.Show(this, err.Message, POPUPCAPTION);
            }
        }//mnClearTargetRegion_Click

        /// <summary>
        /// Set forward PCR region.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void mnSetForwardPCRRegion_Click(Object sender, System.EventArgs e) {
            try {
                if (ClearAnalysisResults("Unlocked primers and assay results will be lost if region is changed  \nDo you want to proceed?", false, true)) {
                    // The region is taken from parsed positions, so the sequence is switched to
                    // parse mode first; if parsing fails, the handler returns without setting the
                    // region.
                    if (!SetParseMode(false)) return;
                    SetRegions(SequenceRegion.ForwardPCRRegion);
                    // The region display is forced visible and the PCR-region flag is set, so the
                    // region just chosen is shown.
                    primerView.PrimerRegionState = PrimerRegionState.ForcedVisible;
                    assay.PCRRegionsChecked = true;
                    assay.RemoveAnalysisResultFromActivePrimers(false);
                    // Once the old results are removed, the active primer set is analysed again
                    // against the new region.
                    assay.ReAnalyzeActivePrimerSet();
                }
            }
            catch (PyroException err) {
                MessageBox.Show(this, err.Message, POPUPCAPTION);
            }
        }

        /// <summary>
        /// Set reverse PCR region.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void mnSetReversePCRRegion_Click(Object sender, System.EventArgs e) {
            try {
                if (ClearAnalysisResults("Assay results will be lost if region is changed  \nDo you want to proceed?", false, false)) {
                    if (!SetParseMode(false)) return;
                    SetRegions(SequenceRegion.ReversePCRRegion);
                    primerView.PrimerRegionState = PrimerRegionState.ForcedVisible;
                    assay.PCRRegionsChecked = true;
                    assay.RemoveAnalysisResultFromActivePrimers(false);
                    assay.ReAnalyzeActivePrimerSet();
                }
            }
            catch (PyroException err) {
                MessageBox.Show(this, err.Message, POPUPCAPTION);
            }
        }

        /// <summary>
        /// Clear PCR region.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void mnClearPCRRegions_Click(object sender, System.EventArgs e) {
            try {
                if (ClearAnalysisResults("Unlocked primers and assay results will be lost if region is changed  \nDo you want to proceed?", false, true)) {
                    // Both PCR regions are emptied together, and then the active primer set is
                    // reanalysed without them.
                    assay.Sequence.ForwardPCRPrimerRegion = AnalysisRegion.Empty;
                    assay.Sequence.ReversePCRPrimerRegion = AnalysisRegion.Empty;
                    assay.ReAnalyzeActivePrimerSet();
                }
            }
            catch (PyroException err) {
                MessageBox.Show(this, err.Message, POPUPCAPTION);
            }
        }

        #endregion

        #region Popup Edit
        private void mnDelete_Click(object sender, System.EventArgs e) {
            try {
                // activeMouseTarget decides which of the three active primers is removed. Any
                // other target does nothing, and exceptions are swallowed, so a failed delete
                // gives no message.
                switch (activeMouseTarget) {
                    case MouseTarget.ForwardPCRPrimer: {
                        assay.SetActiveFwdPCRPrimer(null);
                        break;
                    }
                    case MouseTarget.ReversePCRPrimer: {
                        assay.SetActiveRevPCRPrimer(null);
                        break;
                    }
                    case MouseTarget.SequencingPrimer: {
                        assay.SetActiveSequencingPrimer(null);
                        break;
                    }
                    default: { break; }
                }
            }
            catch { }
        }

        private void mnCut_Click(object sender, System.EventArgs e) {
            try {
                // The item's context menu tells which control was right-clicked. If that control
                // is not an ExtendedRichTextBox, the cast throws and the empty catch turns the
                // command into a no-op; Paste works the same way.
                MenuItem item = (MenuItem)sender;
                ContextMenu contextMenu = item.GetContextMenu();
                ExtendedRichTextBox rtb = (ExtendedRichTextBox)contextMenu.SourceControl;
                rtb.Cut();
            }
            catch {}
        }

        private void mnCopy_Click(object sender, System.EventArgs e) {
            try {
                MenuItem item = (MenuItem)sender;
                ContextMenu contextMenu = item.GetContextMenu();
                Control source = contextMenu.SourceControl;

                // For a source of any other type, ert is null and the call throws, which the empty
                // catch absorbs, so Copy does nothing there.
                ExtendedRichTextBox ert = source as ExtendedRichTextBox;
                ert.Copy();
                
            }
            catch {}
        }

        /// <summary>
        /// This overload only unpacks the region's Start and Length.
        /// </summary>
        private string GetSelectedAsTypedStringPart(string orig, AnalysisRegion selection, Template t) {
            return GetSelectedAsTypedStringPart(orig, selection.Start, selection.Length, t);
        }

        private string GetSelectedAsTypedStringPart(string orig, int start, int length, Template t) {
            // Selections are kept in PreferredAllele notation while the text shown here is in AsTyped
            // notation, so both ends are mapped separately; the copied length is the mapped end
            // minus the mapped start, which may differ from the original length.
            int s = t.PositionMapper(start, SequenceOutputNotation.PreferredAllele, SequenceOutputNotation.AsTyped);
            int e = t.PositionMapper(start + length,SequenceOutputNotation.PreferredAllele, SequenceOutputNotation.AsTyped);

            // Example: if start 4 maps to 4 and start+length 7 maps to 9, the result is the five
            // characters of orig from index 4; a mapped end past orig's length makes Substring
            // throw.
            return orig.Substring(s, e - s);
        }

        private void mnCopyEnteredSequence_Click(object sender, System.EventArgs e) {
            string sq = "";
            // A CpG assay with text in the original-sequence editor copies from that editor; every
            // other case copies from the main sequence editor.
            if (assay.ApplicationType == AssayType.CPG && seqEdOriginalSequence.SequenceEdit.Text != "") {
                // Main tab is visible so we need to copy from the original sequence
                if (mode == Mode.Edit) {
                    // In edit mode the editor already shows AsTyped text, so its selected text is
                    // copied unchanged.
                    sq = seqEdOriginalSequence.SequenceEdit.SelectedText;
                } else {
                    // In parse mode the stored main selection is in PreferredAllele positions, so
                    // it is mapped onto the original sequence's AsTyped representation before
                    // being cut out.
                    Template t = assay.CpGOriginalSequence.TemplateSequence;
                    sq = assay.CpGOriginalSequence.Representation;
                    sq = GetSelectedAsTypedStringPart(sq, mainSelectionStart, mainSelectionLength, t);
                }
            } else {
                // Forward or reverse complement tab is visible
                if (mode == Mode.Edit) {
                    sq = sequenceEditor.SequenceEdit.SelectedText;
                } else {
                    // The current strand selection is in PreferredAllele positions and is mapped
                    // onto the typed representation of the assay sequence.
                    sq = assay.Sequence.Representation.ToString();
                    Template t = assay.Sequence.TemplateSequence;
                    sq = GetSelectedAsTypedStringPart(sq, CurrentStrandSelection, t);
                }
            }
            
            Clipboard.SetDataObject(sq);
        }

        private void mnuCopyConvertedSequence_Click(object sender, EventArgs e) {
            // Unlike the entered-sequence copy, this ignores mode and assay type and always cuts
            // from the assay sequence's representation using the current strand selection.
            string sq = assay.Sequence.Representation.ToString();
            sq = GetSelectedAsTypedStringPart(sq, CurrentStrandSelection, assay.Sequence.TemplateSequence);

            Clipboard.SetDataObject(sq);
        }

        private void mnSelectAll_Click(object sender, System.EventArgs e)
        {
            try {
                MenuItem item = (MenuItem)sender;
                ContextMenu contextMenu = item.GetContextMenu();
                Control source = contextMenu.SourceControl;
                // Select All works on an editor text box or on the primer view; any other source
                // is ignored.
                if (source is ExtendedRichTextBox) {
                    ((ExtendedRichTextBox)source).SelectAll();
                } else if (source is PrimerViewControl) {
                    ((PrimerViewControl)source).SelectAll();
                }
            }
            catch{}
        }

        private void mnPaste_Click(object sender, System.EventArgs e)
        {
            try {
                MenuItem item = (MenuItem)sender;
                ContextMenu contextMenu = item.GetContextMenu();
                ExtendedRichTextBox rtb = (ExtendedRichTextBox)contextMenu.SourceControl;
                rtb.Paste();
            }
            catch{}
        }
        #endregion

        #region Popup Graphs
        private void mnFreeEnergy_Click(object sender, System.EventArgs e)
        {
            try
            {
                // Toggle: a checked menu item turns the graph off and an unchecked one turns it
                // on; exceptions are swallowed.
                if (mnuViewGibbsFreeEnergy.Checked)
                    assay.GibbsGraphChecked = false;
                else 
                    assay.GibbsGraphChecked = true;
                // this will only affect display of designed primers
                // no reanalyzeactiveprimSet needed
            }
            catch{}
        }

        private void mnMeltTemp_Click(object sender, System.EventArgs e) {
            try {
                if (mnuViewMeltingTemperature.Checked)
                    assay.MeltTempGraphChecked = false;
                else
                    assay.MeltTempGraphChecked = true;
                // this will only affect display of designed primers
                // no reanalyzeactiveprimSet needed
            }
            catch { }
        }

        private void mnViewPCRRegions_Click(object sender, EventArgs e) {
            try {
                // Same toggle for PCR regions; only the display flag changes, with no removal of
                // results or reanalysis.
                if (mnuViewPCRRegions.Checked) {
                    assay.PCRRegionsChecked = false;
                } else {
                    assay.PCRRegionsChecked = true;
                }
            } catch { } 
        }
        #endregion

        #region Popu-Primer
        public void ShowAlignDialog() {
            // Reuses the menu handler, so the dialog opens at the same starting position whichever
            // way it is reached.
            mnSetOffsetView_Click(this, EventArgs.Empty);
        }

        private void mnSetOffsetView_Click(object sender, System.EventArgs e) {
            try {
                // The dialog's starting position is the strand selection start plus the primer
                // view's sequence offset, e.g. a selection at 10 with offset 100 gives 110.
                AlignPosition apWnd = new AlignPosition(assay,CurrentStrandSelection.Start + primerView.SequenceOffset);
                apWnd.ShowDialog();
            }
            catch { }
        }
        #endregion

        #region PrimerView
        private void primerView_GotFocus(object sender, System.EventArgs e)
        {
            try
            {
                // Focus changes are raised again as the window's own events, with the window as
                // sender, only when a handler is attached.
                if (PrimerViewGotFocus != null)
                    PrimerViewGotFocus(this, System.EventArgs.Empty);
            }
            catch{}
        }

        private void primerView_LostFocus(object sender, System.EventArgs e)
        {
            try
            {
                if (PrimerViewLostFocus != null)
                    PrimerViewLostFocus(this, System.EventArgs.Empty);
            }
            catch{}
        }
        #endregion

        private void mnCloneAssay_Click(object sender, System.EventArgs e) {
            // Cloning is handed to the main window reached through the singleton event manager.
            SingletonEventManager.Instance.MainWindowInstance.CloneAssay(assay);
        }

        #endregion

        #region sequence handling
        /// <summary>
        /// Parses a sequence string.
        /// </summary>
        /// <param name="sequence">Preferred string representation.</param>
        /// <param name="error">Error.</param>
        /// <returns>Parsed object</returns>
        private Template ParseSequence(string sequence, out System.Exception error) {
            // error is null on success; on failure the Template constructor's exception is
            // returned through error and the result is null, so callers test the return value
            // instead of catching.
            error = null;
            Template seq;
            try {
                seq = new Template(sequence, assay.ApplicationType);
            } catch (Exception e) {
                error = e;
                return null;
            }

            return seq;
        }        

        /// <summary>
        /// Handles parsing of raw sequence represenation.
        /// </summary>
        private bool SetSequenceFromTextEdit(bool forceReparse) {

            // A reparse happens only when the user changed the text or the caller forces it;
            // otherwise the method only clears the status bar and CpG control points and returns
            // true.
            if (sequenceEditor.SequenceEdit.IsModified || forceReparse) {
                // a new sequence needs to be parsed in order to proceed. Discard
                // all sequencing and primer settings.
                // Do the parsing before everything else, so in case of failed parsing
                // nothing else can be done.
                if (!supressReParse) {

                    Template tmpseq = null;
                    System.Exception ex;

                    // A forced reparse rebuilds the template from the assay's stored
                    // representation; a normal one uses the editor's current text.
                    if (forceReparse) {
                        tmpseq = ParseSequence(assay.Sequence.Representation, out ex);
                    } else {
                        tmpseq = ParseSequence(sequenceEditor.SequenceEdit.Text, out ex);
                    }
                    
                    // A parse error is shown, with its error region when it is a
                    // SequenceException, and false is returned before anything in the assay
                    // changes.
                    if (tmpseq == null) {
                        ShowError(ex, sequenceEditor);
                        return false;
                    } else {
                        ShowError(null, sequenceEditor);
                    }

                    try {
                        // first make sure old Representation is compared
                        sequenceEditor.SequenceEdit.TransferPolymorphismInfo(tmpseq);
                        
                        // SetTemplate replaces the assay's template only after polymorphism info
                        // has been transferred; a failure in either step returns false with no
                        // message.
                        assay.Sequence.SetTemplate(tmpseq);
                    } catch {
                        return false;
                    }

                    try {
                        // Unlocked primers and all three regions are reset because their positions
                        // referred to the previous sequence; SetTargetRegion is then called on the
                        // assay, and any failure here is shown in a message box and returns false.
                        assay.ClearUnlockedPrimers();
                        assay.Sequence.ForwardPCRPrimerRegion = AnalysisRegion.Empty;
                        assay.Sequence.ReversePCRPrimerRegion = AnalysisRegion.Empty;
                        assay.Sequence.TargetRegion = AnalysisRegion.Empty;
                        assay.SetTargetRegion();
                    }
                    catch (Exception e) {
                        MessageBox.Show(e.Message);
                        return false;
                    }

                    // These cached strings are what setEditAppearance and setParseAppearance test
                    // against null to decide whether the main editor holds parsed content.
                    parsedSequence = assay.Sequence.Preferred;
                    representationSequence = assay.Sequence.Representation;
                } // if(!SupressReparse)
            } // if sequenceEditor.SequenceEdit.IsModified
            // The status bar is reset on every successful path, including when no reparse was
            // needed.
            sbpErrorText.Text = string.Empty;
            sbpErrorText.ToolTipText = "Analysis progress";
            sequenceEditor.SetCpGControlPoints(null);

            return true;
        }

        /// <summary>
        /// Shifts the target and PCR regions to follow the editor's EditedRegions: an edit that
        /// ends at or before a region's start adds its Diff to that region's shift, and an edit
        /// that reaches into the region marks it as broken.
        /// </summary>
        private void AdjustRegions() {
            int targetDiffs = 0;
            int fPCRDiffs = 0;
            int rPCRDiffs = 0;

            bool targetErr = false;
            bool fPCRErr = false;
            bool rPCRErr = false;

            foreach (TextEdit te in sequenceEditor.SequenceEdit.EditedRegions) {
                // Example: target 50–60; an edit ending at 40 with Diff +3 moves the start to 53,
                // while an edit spanning 48–55 sets targetErr and the target is cleared. Edits
                // that start at or after the region's end match neither branch.
                if (te.End <= assay.Sequence.TargetRegion.Start) {
                    targetDiffs += te.Diff;
                } else if (te.End < assay.Sequence.TargetRegion.End || te.Start < assay.Sequence.TargetRegion.End) {
                    targetErr = true;
                }

                if (te.End <= assay.Sequence.ForwardPCRPrimerRegion.Start) {
                    fPCRDiffs += te.Diff;
                } else if (te.End < assay.Sequence.ForwardPCRPrimerRegion.End || te.Start < assay.Sequence.ForwardPCRPrimerRegion.End) {
                    fPCRErr = true;
                }

                if (te.End <= assay.Sequence.ReversePCRPrimerRegion.Start) {
                    rPCRDiffs += te.Diff;
                } else if (te.End < assay.Sequence.ReversePCRPrimerRegion.End || te.Start < assay.Sequence.ReversePCRPrimerRegion.End) {
                    rPCRErr = true;
                }
            }

            // An empty region stays empty, and a region overlapped by an edit is cleared rather
            // than moved.
            if (!targetErr && !assay.Sequence.TargetRegion.IsEmpty) {
                assay.Sequence.TargetRegion.Start += targetDiffs;
            } else {
                assay.Sequence.TargetRegion = AnalysisRegion.Empty; 
            }

            if (!fPCRErr && !assay.Sequence.ForwardPCRPrimerRegion.IsEmpty) {
                assay.Sequence.ForwardPCRPrimerRegion.Start += fPCRDiffs;
            } else {
                assay.Sequence.ForwardPCRPrimerRegion = AnalysisRegion.Empty;
            }

            if (!rPCRErr && !assay.Sequence.ReversePCRPrimerRegion.IsEmpty) {
                assay.Sequence.ReversePCRPrimerRegion.Start += rPCRDiffs;
            } else {
                assay.Sequence.ReversePCRPrimerRegion = AnalysisRegion.Empty;
            }
        }        

        private bool SetParseMode(bool forceReparse) {
            // With no assay there is nothing to parse, and this counts as success.
            if (assay == null) return true;
            if (assay.ApplicationType == AssayType.CPG) {
                // A CpG assay already in parse mode returns at once. The non-CpG path always calls
                // SetSequenceFromTextEdit, which itself skips unmodified text.
                if (mode == Mode.Parse) return true;

                try {
                    System.Exception error;
                    // The original sequence is parsed into its own field rather than into the
                    // assay template, and its raw text is kept as representationOriginalSequence.
                    parsedOriginalSequence = ParseSequence(seqEdOriginalSequence.SequenceEdit.Text, out error);
                    if (parsedOriginalSequence == null) {
                        ShowError(error, seqEdOriginalSequence);
                        return false;
                    }
                    ShowError(null, seqEdOriginalSequence);
                    representationOriginalSequence = seqEdOriginalSequence.SequenceEdit.Text;
                    // In this branch prevMode is left as it was when setParseAppearance runs; any
                    // exception in this block makes the method return false.
                    mode = Mode.Parse;
                    setParseAppearance();
                } catch { return false; }
            } else {
                bool success = SetSequenceFromTextEdit(forceReparse);
                if (success) {
                    mode = Mode.Parse;
                    setParseAppearance();
                    // prevMode is updated only after setParseAppearance, so during that call it
                    // still holds the old mode, and an Edit value there makes it map the selection
                    // from AsTyped to PreferredAllele.
                    prevMode = mode;
                } else {
                    return false;
                }
            }

            return true;
        }

        private void SetEditMode() {
            // Only the change from Parse to Edit does anything; calling this in edit mode is a
            // no-op.
            if (mode == Mode.Parse) {
                // prevMode is set to Parse before the appearance change, so setEditAppearance maps
                // the selection from PreferredAllele to AsTyped notation; it is then set to Edit.
                prevMode = mode;
                mode = Mode.Edit;
                setEditAppearance();
                prevMode = mode;
            }
        }

        private void setEditAppearance() {
            // The counter is raised while selections are being set and lowered in finally, so an
            // exception cannot leave it raised; it is a counter, so nested calls balance.
            isSettingSelection++;
            try {
                if (representationSequence != null) {
                    int start = sequenceEditor.SequenceEdit.SelectionStart;
                    int length = sequenceEditor.SequenceEdit.SelectionLength;

                    if (prevMode == Mode.Parse) {
                        int prevStart = start;
                        int len = length;
                        start = assay.Sequence.TemplateSequence.PositionMapper(prevStart, SequenceOutputNotation.PreferredAllele, SequenceOutputNotation.AsTyped);
                        // The length is the mapped end minus the mapped start, e.g. three
                        // characters at 5 that map to 5 and 10 become a length of 5.
                        length = assay.Sequence.TemplateSequence.PositionMapper(prevStart + len, SequenceOutputNotation.PreferredAllele, SequenceOutputNotation.AsTyped) - start;
                    }

                    // Changing the notation changes the editor's text, so the selection is applied
                    // only afterwards.
                    sequenceEditor.SequenceEdit.Notation = SequenceOutputNotation.AsTyped;

                    // The selection is clamped in three steps: keep it if it fits the new text,
                    // else put the caret at its start if that fits, else put the caret at the end
                    // of the text.
                    if (start + length <= sequenceEditor.SequenceEdit.Text.Length && start >= 0 && length >= 0) {
                        sequenceEditor.SequenceEdit.Select(start, length);
                    } else if (start < sequenceEditor.SequenceEdit.Text.Length && start >= 0) {
                        sequenceEditor.SequenceEdit.Select(start, 0);
                    } else {
                        sequenceEditor.SequenceEdit.Select(sequenceEditor.SequenceEdit.Text.Length, 0);
                    }
                }

                if (representationOriginalSequence != null) {
                    int start = seqEdOriginalSequence.SequenceEdit.SelectionStart;
                    int length = seqEdOriginalSequence.SequenceEdit.SelectionLength;

                    if (prevMode == Mode.Parse) {
                        int prevStart = start;
                        int len = length;
                        // When the original editor has no template yet, the positions are used
                        // without mapping.
                        if (seqEdOriginalSequence.SequenceEdit.Template != null) {
                            start = seqEdOriginalSequence.SequenceEdit.Template.PositionMapper(prevStart, SequenceOutputNotation.PreferredAllele, SequenceOutputNotation.AsTyped);
                            length = seqEdOriginalSequence.SequenceEdit.Template.PositionMapper(prevStart + len, SequenceOutputNotation.PreferredAllele, SequenceOutputNotation.AsTyped) - start;
                        }
                    }

                    seqEdOriginalSequence.SequenceEdit.Notation = SequenceOutputNotation.AsTyped;
                    // The complement editor is switched to AsTyped together with the original
                    // editor.
                    seqEdOriginalCompSequence.SequenceEdit.Notation = SequenceOutputNotation.AsTyped;

                    if (start + length <= seqEdOriginalSequence.SequenceEdit.Text.Length && start >= 0 && length >= 0) {
                        seqEdOriginalSequence.SequenceEdit.Select(start, length);
                    } else if (start < seqEdOriginalSequence.SequenceEdit.Text.Length && start >= 0) {
                        seqEdOriginalSequence.SequenceEdit.Select(start, 0);
                    } else {
                        seqEdOriginalSequence.SequenceEdit.Select(sequenceEditor.SequenceEdit.Text.Length, 0);
                    }
                }
            } finally {
                isSettingSelection--;
            }
        }

        private void setParseAppearance() {
            isSettingSelection++;
            try {
                if (parsedSequence != null) {
                    // Any exception while updating the main editor is swallowed, so the
                    // original-sequence editors are still updated.
                    try {
                        int start = sequenceEditor.SequenceEdit.SelectionStart;
                        int length = sequenceEditor.SequenceEdit.SelectionLength;

                        // This is the reverse of the edit-mode mapping: positions go from
                        // AsTyped to PreferredAllele notation, because the editor shows PreferredAllele text
                        // while in parse mode.
                        if (prevMode == Mode.Edit) {
                            int prevStart = start;
                            int len = length;
                            start = assay.Sequence.TemplateSequence.PositionMapper(prevStart, SequenceOutputNotation.AsTyped, SequenceOutputNotation.PreferredAllele);
                            length = assay.Sequence.TemplateSequence.PositionMapper(prevStart + len, SequenceOutputNotation.AsTyped, SequenceOutputNotation.PreferredAllele) - start;
                        }

                        sequenceEditor.SequenceEdit.Notation = SequenceOutputNotation.PreferredAllele;

                        // The same three-way clamp as in edit mode, followed by
                        // AdjustTextEditSelection.
                        if (start + length <= sequenceEditor.SequenceEdit.Text.Length) {
                            sequenceEditor.SequenceEdit.Select(start, length);
                        } else if (start < sequenceEditor.SequenceEdit.Text.Length) {
                            sequenceEditor.SequenceEdit.Select(start, 0);
                        } else {
                            sequenceEditor.SequenceEdit.Select(sequenceEditor.SequenceEdit.Text.Length, 0);
                        }
                        AdjustTextEditSelection();
                    } catch {
                    }
                }

                if (parsedOriginalSequence != null) {
                    // The notation is set to PreferredAllele before the polymorphism transfer and
                    // SetSequence and again after them, and then the original editor's selection
                    // is updated.
                    seqEdOriginalSequence.SequenceEdit.Notation = SequenceOutputNotation.PreferredAllele;
                    seqEdOriginalSequence.SequenceEdit.TransferPolymorphismInfo(parsedOriginalSequence);
                    seqEdOriginalSequence.SetSequence(parsedOriginalSequence);
                    seqEdOriginalSequence.SequenceEdit.Notation = SequenceOutputNotation.PreferredAllele;
                    UpdateOriginalTextEditSelection();

                    // The complement editor is reparsed from its own text; when that parse fails,
                    // ParseSequence returns null and that null is passed to SetSequence.
                    seqEdOriginalCompSequence.SetSequence(ParseSequence(seqEdOriginalCompSequence.SequenceEdit.Text, out System.Exception error));
                    seqEdOriginalCompSequence.SequenceEdit.Notation = SequenceOutputNotation.PreferredAllele;
                }
            } finally {
                isSettingSelection--;
            }
        }

        private void ShowError(System.Exception e, SequenceEditControl editor) {
            // A null exception only resets the status bar; the editor's ErrorRegion is not touched
            // here.
            if (e == null) {
                sbpErrorText.Text = string.Empty;
                sbpErrorText.ToolTipText = "Analysis progress";
                return;
            }

            if (e is SequenceException) {
                // A SequenceException carries the position and length of the bad input, which the
                // editor highlights as its error region.
                editor.SequenceEdit.ErrorRegion = new AnalysisRegion(((SequenceException)e).Position, ((SequenceException)e).Length);
            }
            sbpErrorText.Text = e.Message;
            sbpErrorText.ToolTipText = e.Message;
        }
        #endregion

        private void AdjustPrimerViewSelection() {
            int start = primerView.SelectionStart;
            int len = primerView.SelectionLength;

            // AdjustSelection can change start and len by reference, and the primer view is
            // reselected only when it returns true.
            if (AdjustSelection(ref start, ref len)) {
                primerView.Select(start, len);
            }
        }
        #region internal browser manipulation 
        /// <summary>
        /// Both properties read through the browser control each time, so they can be null before a
        /// page has loaded.
        /// </summary>
        private HtmlDocument document {
            get {return wbInfo.Document;}
        }
        private HtmlElement body {
            get {
                return document.Body;}
        }

        private void Navigate(string url) {
            try {
                wbInfo.Navigate(url);
                wbInfo.Invalidate();
            } catch {}
        }

        private void DoTransform(string xslDocName) {
            XmlDocument doc = new XmlDocument();
            
            XslTransform xsl = new XslTransform();
            XsltArgumentList args = new XsltArgumentList();
            // The stylesheet is looked up in the xml folder beside the executable.
            string strExecFolder = Directory.GetParent(Application.ExecutablePath).ToString();
            xslDocName = strExecFolder + @"\xml\" + xslDocName;

            try {
                if (document == null || document.Body == null) {
                    // A page from the user application-data folder is loaded so that the browser
                    // has a body to write into.
                    Navigate(Application.UserAppDataPath + @"\info.html");

                    // Pumps the message loop until the browser has loaded a document with a body,
                    // since the transformed HTML is written into that body; a browser without an
                    // engine never loads one, so the wait gives up after a second.
                    DateTime giveUp = DateTime.Now.AddSeconds(1);
                    while ((document == null || document.Body == null) && DateTime.Now < giveUp) {
                        Application.DoEvents();
                        // minor potential problem here:
                        // document == null || document.Body == null => four possible cases. May not always be true.
                        // should work in any case, but a bit worse when reentrency exists.
                    }
                }
            } catch {}

            try {
                xsl.Load(xslDocName);
                // The stylesheet receives the active primer set's id, the assay type name, the
                // alignment offset (0 when there is none) and the path of the images folder.
                args.AddParam("index", String.Empty, assay.ActivePrimerSet.Id);
                args.AddParam("type", String.Empty, assay.ApplicationType.ToString());
                if (assay.AlignOffset != null) {
                    // AlignOffset is a string parsed as an int; a value that is not numeric
                    // throws, and the empty catch then drops the whole transform.
                    args.AddParam("offset", String.Empty, int.Parse(assay.AlignOffset));
                } else {
                    args.AddParam("offset", String.Empty, 0);
                }
                args.AddParam("path", String.Empty, Application.StartupPath + "\\images");

                if (assay.ActivePrimerSet != null) {
                    doc.LoadXml(assay.ActivePrimerSet.BriefXml);

                    MemoryStream ms = new MemoryStream();
                    xsl.Transform(doc, args, ms, null);
                    // The stream is rewound so that the reader starts at the transformed output.
                    ms.Position = 0L;
                    StreamReader sr = new StreamReader(ms);
                    
                    string html = sr.ReadToEnd();
                    // Only the text between <body> and </body> is kept, because it becomes the
                    // inner HTML of the existing body; e.g. "<html><body><p>x</p></body></html>"
                    // becomes "<p>x</p>", and a tag that is missing leaves that side as it is.
                    int index = html.IndexOf("<body>");
                    if (index > -1) {
                        html = html.Substring(index + "<body>".Length);
                    }

                    index = html.IndexOf("</body>");
                    if (index > -1) {
                        html = html.Substring(0, index);
                    }
                    setInnerHtmlAndInvalidate(html);
                }
            } catch {}
        }
        private void setInnerHtmlAndInvalidate(string sHtml) {
            // A call from another thread is sent to the browser's UI thread and this call returns.
            if (wbInfo.InvokeRequired) {
                wbInfo.Invoke((MethodInvoker)(() => setInnerHtmlAndInvalidate(sHtml)));
                return;
            }

            try {
                // Failures while setting the body are swallowed, and a repaint is still requested.
                document.Body.InnerHtml = sHtml;
            } catch {}

            wbInfo.Invalidate();
        }
        #endregion

        #region import
        /// <summary>
        /// Returns an empty string when the dialog is cancelled; callers test the length.
        /// </summary>
        public static string OpenImportFile() {
            string fileName = string.Empty;

            FileDialog fd = new OpenFileDialog();
            fd.Filter = "txt files (*.txt)|*.txt|All files (*.*)|*.*";
            fd.FilterIndex = 1;
            fd.Title = "Import Sequence";
            if (fd.ShowDialog() == DialogResult.OK) {
                fileName = fd.FileName;
            }
            return fileName;
        }

        /// <summary>
        /// Import a raw sequence file.
        /// </summary>
        public bool ImportSequence() {
            string fileName = string.Empty;
            bool bOK = false;

            try {
                fileName = OpenImportFile();

                if (fileName.Length > 0) {
                    // using closes the file even when the import throws; the exception is then
                    // shown as a warning and false is returned.
                    using (StreamReader sr = new StreamReader(fileName)) {
                        ImportSequence(sr, false);
                        bOK = true;
                    }
                }
            } catch (Exception e) {
                MessageBox.Show(this, e.Message, POPUPCAPTION, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

            return bOK;
        }

        /// <summary>
        /// Import a raw sequence file.
        /// </summary>
        public void ImportSequence(StreamReader sr, bool import_name) {
            string strSeq;
            // An empty stream imports nothing and raises no error.
            if (sr.Peek() != -1) {
                // Peek does not consume, so the FASTA importer still sees the '>' header line. For
                // EMBL and GenBank the first line has already been read, so those importers start
                // at the second line.
                if (sr.Peek() == '>') {
                    // FASTA
                    if (mode != Mode.Edit) SetEditMode();
                    strSeq = assay.ImportFASTA(sr, import_name);
                } else {
                    string l = sr.ReadLine();
                    if (l.StartsWith("ID")) {
                        // EMBL
                        if (mode != Mode.Edit) SetEditMode();

                        strSeq =  assay.ImportEMBL(sr);

                    } else if (l.StartsWith("LOCUS")) {
                        // GenBank
                        if (mode != Mode.Edit) SetEditMode();
                        
                        strSeq = assay.ImportGenBank(sr);
                    } else {
                        // A first line that matches none of the three formats is rejected.
                        throw new PyroException("Unknown or unsupported sequence format.");
                    }
                }
                // Imports longer than 10000 characters are rejected before any editor changes,
                // e.g. 10001 fails and exactly 10000 passes.
                if (strSeq.Length > 10000) {
                    throw new PyroException("Could not import sequence: \r\nSequence is too long; more than 10000 bases.");
                }
                SetInitialSequence(strSeq);
            }
        }

        public void SetInitialSequence(string sequence) {
            if (sequence.Length > 0) {
                try {
                    // Clean up the input...
                    string seq = Template.PreParseInput(sequence);
                    SetEditMode();
                    // CpG text goes into the original-sequence editor and its tab is activated;
                    // any other assay type uses the main editor.
                    if (assay.ApplicationType == AssayType.CPG) {
                        seqEdOriginalSequence.SequenceEdit.SetInitialText(seq);
                        ActivateOriginalTextEditTab();
                    } else {
                        sequenceEditor.SequenceEdit.SetInitialText(seq);
                    }
                    // The result of SetParseMode is not checked here.
                    SetParseMode(false);
                    if (assay.ApplicationType == AssayType.CPG) {
                        // For CpG assays, SetCpGSequence then runs after the parse attempt.
                        SetCpGSequence();
                    }
                }
                catch (SequenceException e) {
                    // Only SequenceException is caught here; other exceptions reach the caller,
                    // where ImportSequence() shows them as a warning.
                    MessageBox.Show("Unable to parse sequence: " + e.Message, POPUPCAPTION, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
        }

        #endregion

        #region public properties
        public bool EnableReportButton {
            get {
                return imgBtnReport.Enabled;
            } set {
                imgBtnReport.Enabled = value;
            }
        }

        /// <summary>
        /// Write all entered properties to the current assay sequence
        /// </summary>
        public string WriteSequenceInfoToAssay() {
            // An empty result means success; otherwise it describes which parse failed, and a
            // later failure overwrites an earlier message.
            string invalid = string.Empty;
            if (assay != null) {
                // Set the description property
                assay.Description = tbDescription.Text;
                // Set the user property
                assay.User = txtUserName.Text;
                // Set the notes property
                assay.Notes = tbNotes.Text;
                // Set the name properties
                if (assay.Results != null && assay.Results.FinalPrimerSet != null) {
                    // Final primer names are taken from the three comment boxes only when a final
                    // primer set exists.
                    assay.Results.FinalPrimerSet.PCRPrimers.ReversePrimer.Name = txtFinalReversePrimerComment.Text;
                    assay.Results.FinalPrimerSet.SequencingPrimer.Name = txtFinalSequencingPrimerComment.Text;
                    assay.Results.FinalPrimerSet.PCRPrimers.ForwardPrimer.Name = txtFinalForwardPrimerComment.Text;
                }

                if (assay.ApplicationType == AssayType.CPG) {
                    // For CpG the original sequence is parsed and SetCpGSequence runs even when
                    // that parse fails.
                    if (!SetParseMode(false)) {
                        invalid = "Something went wrong when interpreting the original sequence.";
                    }
                    SetCpGSequence();
                }

                // This makes sure the main sequence is parsed as well; after a successful CpG
                // parse above, mode is already Parse and this step is skipped.
                if (mode != Mode.Parse) {
                    if (!SetParseMode(false)) {
                        invalid = "Something went wrong when interpreting the sequence.";
                    }
                }
            }
            return invalid;
        }
        #endregion

    } // class AssayWindow
} // namespace GUIAssayDesign
