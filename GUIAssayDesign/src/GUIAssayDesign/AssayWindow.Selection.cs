/*
 * Keeps one shared selection (mainSelectionStart and mainSelectionLength, in upper-strand,
 * preferred-allele positions) in step across four views: the converted-sequence text editor, the
 * primer view, the original-sequence editor and its reverse-complement view. SetSelection takes a
 * selection from whichever view reported it and converts it into the shared coordinates, mirroring
 * for the lower strand and mapping as-typed to preferred-allele positions in Edit mode. It then
 * pushes the result to the other views through the Update*Selection methods, with the
 * isSettingSelection counter stopping the echoed selection events from re-entering. The same class
 * drives the CpG workflow: text typed on the original tab is bisulfite-converted into
 * assay.Sequence by SetCpGSequence when the user leaves that tab, presses Return or changes
 * strand. Tab activation raises currentEditorChanged, and two paint handlers shade the strand
 * panels.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

using Telvonix.Gui.Controls;
using Telvonix.SequenceFramework.Analysis;
using Telvonix.SequenceFramework.Sequence;
using FrameworkAssayDesign;



#pragma warning disable 108

namespace GUIAssayDesign
{
    /// <summary>
    /// AssayWindow houses the controls necessary
    /// for the user to visually manipulate many
    /// properties of the assay object.
    /// </summary>
    public partial class AssayWindow : Form
    {
        /// <summary>
        /// Carries which kind of editor became active; the Activate*Tab methods raise
        /// currentEditorChanged with it, passing Original for the original tab and Converted for
        /// both the text-edit and graphical tabs.
        /// </summary>
        public class CurrentEditorChangedEventArgs : EventArgs
        {
            public SequenceEditorType CurrentEditor;
            public CurrentEditorChangedEventArgs(SequenceEditorType type)
            {
                CurrentEditor = type;
            }
        }

        /// <summary>
        /// Records the user's answer to the "already bisulfite-converted?" question for the current
        /// original text. Every set or update of that text resets it to Unknown, so the question
        /// can be asked again for new text.
        /// </summary>
        private enum ConvertStatus
        {
            Unknown = 0,
            Converted = 1,
            NotConverted = 2
        };

        /// <summary>
        /// In Edit mode the editors' selection offsets are as-typed text positions and must be
        /// mapped through PositionMapper to preferred-allele positions before they become the
        /// shared selection; in Parse mode they are used directly.
        /// </summary>
        private enum Mode
        {
            Parse = 0,
            Edit = 1
        };

        /// <summary>
        /// Original means the original-sequence tab; Converted covers every other tab.
        /// </summary>
        public enum SequenceEditorType
        {
            Original = 0,
            Converted = 1
        };

        private enum SequenceRegion
        {
            ForwardPCRRegion = 0,
            ReversePCRRegion,
            Target
        }

        private delegate void ShowAnalysisResults(PrimerCollection primers,
                                                          int intTab,
                                                          bool switchTab);

        #region Added Fields

        /// <summary>
        /// Built once when the type is initialized. The four name constants are the keys, so they
        /// must differ from one another or Add throws while the class is being initialized.
        /// </summary>
        private static Dictionary<string, AssayType> _assayTypeDescriptions =
            CreateAssayTypeDescriptions();

        private static Dictionary<string, AssayType> CreateAssayTypeDescriptions()
        {
            var typeDescription =
                new Dictionary<string, AssayType>();
            typeDescription.Add(AssayTypeName_AQ, AssayType.AQ);
            typeDescription.Add(AssayTypeName_CPG, AssayType.CPG);
            typeDescription.Add(AssayTypeName_Genotyping, AssayType.Genotyping);
            typeDescription.Add(AssayTypeName_SQA, AssayType.SQA);
            return typeDescription;

        }


        /// <summary>
        /// The indexer throws KeyNotFoundException for any text that is not one of the four
        /// registered names.
        /// </summary>
        private static AssayType TranslateAssayTypeDescriptionToAssayType(string desc)
        {
            return _assayTypeDescriptions[desc];

        }

        /// <summary>
        /// Reverse lookup by a linear scan over the four entries; returns the first matching name,
        /// or an empty string for an AssayType that is not registered.
        /// </summary>
        private static string GetAssayTypeDescription(AssayType a)
        {
            foreach (var pair in _assayTypeDescriptions)
            {
                if (pair.Value == a)
                    return pair.Key;
            }

            return "";
        }

        #region currentStrandSelection

        /// <summary>
        /// Gives the shared selection in the coordinates of the strand being worked on. The lower
        /// strand counts from the other end, so its start is the template length minus the
        /// selection's end: for example, a template of 100, a start of 10 and a length of 5 give a
        /// lower-strand start of 100 - 10 - 5 = 85, still 5 long.
        /// </summary>
        private Telvonix.SequenceFramework.Analysis.Region CurrentStrandSelection
        {
            get
            {
                int strandStart;

                if (selectLowerChkBox.Checked)
                {
                    strandStart = assay.Sequence.TemplateSequence.Length - mainSelectionStart - mainSelectionLength;
                }
                else
                {
                    strandStart = mainSelectionStart;
                }

                return new Telvonix.SequenceFramework.Analysis.Region(strandStart, mainSelectionLength);
            }
        }

        #endregion

        #region Update Selection
        /// <summary>
        /// Updates the rich text box's (the SequenceEdit) selection 
        /// indexes and lenght properties to match the parallel
        /// memebers in the current DNAregion.
        /// </summary>
        private void UpdateOriginalTextEditSelection()
        {
            // Parse mode uses the shared coordinates unchanged.
            int selStart = this.mainSelectionStart;
            int selLength = this.mainSelectionLength;


            if (mode == Mode.Edit)
            {
                try
                {
                    // Builds a fresh Template from the editor's current text rather than the
                    // assay's, so the mapping matches what is on screen. Start and end are mapped
                    // separately and subtracted, so characters inside the selection that map
                    // differently still give the right on-screen length. If either mapping throws,
                    // the unmapped values are used.
                    Template tmp = new Template(seqEdOriginalSequence.SequenceEdit.Text);
                    selStart = tmp.PositionMapper(mainSelectionStart,SequenceOutputNotation.PreferredAllele,SequenceOutputNotation.AsTyped);
                    selLength = tmp.PositionMapper(mainSelectionStart + mainSelectionLength,SequenceOutputNotation.PreferredAllele, SequenceOutputNotation.AsTyped) - selStart;
                }
                catch
                {
                }
            }

            seqEdOriginalSequence.SequenceEdit.Select(selStart, selLength);
        }

        private void UpdateTextEditSelection()
        {
            int selStart = this.mainSelectionStart;
            int selLength = this.mainSelectionLength;

            // Unlike the original editor, this mapping uses the assay's own template and has no
            // fallback, so an exception from PositionMapper leaves the method.
            if (mode == Mode.Edit)
            {
                //this psedo sequence is in active notation though, we now need it converted to seqEd
                selStart= assay.Sequence.TemplateSequence.PositionMapper(mainSelectionStart, SequenceOutputNotation.PreferredAllele, SequenceOutputNotation.AsTyped);                
                selLength = assay.Sequence.TemplateSequence.PositionMapper(mainSelectionStart + mainSelectionLength, SequenceOutputNotation.PreferredAllele, SequenceOutputNotation.AsTyped) - selStart;
            }

            // The editor shows the lower strand in reverse order, so the selection is mirrored
            // against its text length: text length 100, start 10 and length 5 select from 85.
            if (selectLowerChkBox.Checked)
            {
                //reverse the sequence
                sequenceEditor.SequenceEdit.Select(sequenceEditor.SequenceEdit.Text.Length - selStart - selLength, selLength);
            }
            else
            {
                sequenceEditor.SequenceEdit.Select(selStart, selLength);
            }

        }

        /// <summary>
        /// Uses the shared coordinates without any Edit-mode mapping, mirrored against the
        /// converted editor's text length when the lower strand is chosen.
        /// </summary>
        private void UpdatePrimerViewSelection()
        {

            if (selectLowerChkBox.Checked)
            {
                // The same mirroring as for the text editor; the view's SequenceOffset only
                // numbers its ruler.
                primerView.Select(sequenceEditor.SequenceEdit.Text.Length - mainSelectionStart - mainSelectionLength, mainSelectionLength);
            }
            else
            {
                primerView.Select(mainSelectionStart, mainSelectionLength);
            }

        }

        #endregion

        #region SetSelection
        /// <summary>
        /// Sets the provided offset and length as the currently selected region.
        /// </summary>
        /// <param name="start">Offset of the selection</param>
        /// <param name="length">Length of the selection</param>
        /// <param name="viewer">The window for which the selection has already been made (where the user had previously selected some region)</param>
        private void SetSelection(int start, int length, object viewer)
        {
            // Selecting text in the other views raises their own selection events, which call back
            // into this method. While the counter is above zero those echoed calls return at once
            // instead of overwriting the shared selection.
            if (this.isSettingSelection > 0)
                return;

            try
            {
                //we are setting the selection, so we don't want changes in one to reflect in the other
                this.isSettingSelection++;

                // Each branch converts the selection of the view that raised it into shared
                // coordinates, then updates only the other views, leaving the source view's
                // selection as the user made it.
                if (viewer == this.sequenceEditor)
                {
                    var box = ((SequenceEditControl)viewer).SequenceEdit;

                    mainSelectionLength = length;

                    // Mirroring here reads the box's own SelectionStart, not the start argument:
                    // with text length 100, SelectionStart 85 and length 5, the shared start
                    // becomes 10.
                    if (selectLowerChkBox.Checked)
                        mainSelectionStart = box.Text.Length - box.SelectionStart - length;
                    else
                        mainSelectionStart = start;

                    if (mode == Mode.Edit)
                    {
                        //convert position to emboss notation, as this offset
                        //is not valid for edit mode
                        try
                        {
                            Template tmp = sequenceEditor.SequenceEdit.Template;
                            int preferredStart = tmp.PositionMapper(mainSelectionStart, SequenceOutputNotation.AsTyped, SequenceOutputNotation.PreferredAllele);
                            // The length is computed before mainSelectionStart is overwritten,
                            // because the end position it maps still needs the old as-typed start;
                            // swapping these two steps would map the wrong end.
                            mainSelectionLength = tmp.PositionMapper(mainSelectionStart + mainSelectionLength, SequenceOutputNotation.AsTyped, SequenceOutputNotation.PreferredAllele) - preferredStart;
                            mainSelectionStart = preferredStart;
                        }
                        catch
                        {
                            //if position update fails, do it on char transcription indexes
                        }
                    }

                    UpdateOriginalTextEditSelection();
                    UpdatePrimerViewSelection();
                }
                else if (viewer == this.primerView)
                {
                    //Update sequenceEditor... Set selecttion in this window...
                    PrimerViewControl viewerControl = viewer as PrimerViewControl;

                    mainSelectionLength = length;

                    if (selectLowerChkBox.Checked)
                    {
                        // Mirrors the primer view index into upper-strand order, the inverse of the
                        // lower-strand branch in UpdatePrimerViewSelection.
                        mainSelectionStart = sequenceEditor.SequenceEdit.Text.Length - viewerControl.SelectionStart - length;
                    }
                    else
                    {
                        mainSelectionStart = viewerControl.SelectionStart;
                    }

                    UpdateOriginalTextEditSelection();
                    UpdateTextEditSelection();

                }
                else if (viewer == seqEdOriginalSequence)
                {
                    // The original editor always shows the upper original strand, so no mirroring
                    // is applied here.
                    ExtendedRichTextBox box = ((SequenceEditControl)viewer).SequenceEdit;

                    mainSelectionLength = length;
                    mainSelectionStart = start;

                    //update the complementary hash
                    int len;

                    // The mirroring length depends on the mode: the raw text length in Edit mode
                    // and the parsed template length otherwise.
                    if (mode == Mode.Edit)
                    {
                        len = box.Text.Length;
                        try
                        {
                            Template tmp=new Template(box.Text);
                            int preferredStart = tmp.PositionMapper(mainSelectionStart, SequenceOutputNotation.AsTyped, SequenceOutputNotation.PreferredAllele);
                            mainSelectionLength = tmp.PositionMapper(mainSelectionStart + mainSelectionLength, SequenceOutputNotation.AsTyped, SequenceOutputNotation.PreferredAllele) - preferredStart;
                            mainSelectionStart = preferredStart;
                        }
                        catch
                        {
                            //if position update fails, do it on char transcription indexes
                        }
                    }
                    else
                    {
                        len = box.Template.Length;
                    }
                    // The complement view shows the reverse complement, so the same bases sit at
                    // len - start - length, using the raw start and length from the event. For
                    // example, len 50, start 4 and length 6 select from 40 in the complement view.
                    seqEdOriginalCompSequence.SequenceEdit.Select(len - start - length, length);

                    UpdateTextEditSelection();
                    UpdatePrimerViewSelection();
                }
                else if (viewer == seqEdOriginalCompSequence)
                {
                    ExtendedRichTextBox box = ((SequenceEditControl)viewer).SequenceEdit;

                    // A selection made in the complement view is first mirrored back into
                    // upper-strand positions and shown in the original editor before any Edit-mode
                    // mapping.
                    int len = (mode == Mode.Edit) ? box.Text.Length : box.Template.Length;

                    mainSelectionLength = length;
                    mainSelectionStart = len - start - length;

                    //update the complementary hash
                    seqEdOriginalSequence.SequenceEdit.Select(mainSelectionStart, mainSelectionLength);

                    if (mode == Mode.Edit)
                    {
                        try
                        {
                            Template tmp = seqEdOriginalCompSequence.SequenceEdit.Template;
                            int preferredStart = tmp.PositionMapper(mainSelectionStart, SequenceOutputNotation.AsTyped, SequenceOutputNotation.PreferredAllele);
                            mainSelectionLength = tmp.PositionMapper(mainSelectionStart + mainSelectionLength, SequenceOutputNotation.AsTyped, SequenceOutputNotation.PreferredAllele) - preferredStart;
                            mainSelectionStart = preferredStart;
                        }
                        catch
                        {
                            //if position update fails, do it on char transcription indexes
                        }
                    }

                    UpdateTextEditSelection();
                    UpdatePrimerViewSelection();
                }
                
                // The status bar receives the raw start reported by the source view, not the
                // converted shared start.
                UpdatePositionField(start);
            }
            finally
            {
                //we are no longer in the process of setting the selection
                this.isSettingSelection--;
            }
        }

        #endregion

        /// <summary>
        /// Turns a 0-based index into a 1-based position shifted by the alignment offset: a start
        /// of 9 with AlignOffset "100" shows "Position: 110". AlignOffset must hold integer text,
        /// or int.Parse throws a FormatException.
        /// </summary>
        private void UpdatePositionField(int startPos)
        {
         
            if (startPos >= 0)
            {
                startPos += int.Parse(AssayObject.AlignOffset);

                sbpBasePosition.Text = "Position: " + (startPos+1).ToString();
            }
            else
            {
                // A negative start is shown as "++" instead of a number.
                sbpBasePosition.Text = "Position: ++";//alert user no position for gap(s)
            }
        }

        #endregion

        #region Set reverse complement sequence

        /// <summary>
        /// The complement panel is shaded only while the lower strand is chosen. The rectangle is
        /// inset one pixel on each side, and drawing errors are swallowed; for example,
        /// LinearGradientBrush throws on an empty rectangle when the panel has no size.
        /// </summary>
        private void originalCompEditorPanel_Paint(object sender, PaintEventArgs e)
        {
            if (selectLowerChkBox.Checked)
            {
                try
                {
                    Rectangle rect = new Rectangle(1,
                                                    1,
                                                    originalCompEditorPanel.Width - 2,
                                                    originalCompEditorPanel.Height - 2);

                    System.Drawing.Drawing2D.LinearGradientBrush brush =
                        new System.Drawing.Drawing2D.LinearGradientBrush(rect,
                                                                         SystemColors.ActiveCaption,
                                                                         SystemColors.GradientInactiveCaption,
                                                                         60f);

                    e.Graphics.FillRectangle(brush, rect);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// The panel is always shaded; only the blend changes with the strand choice.
        /// </summary>
        private void pnlSelectSequence_Paint(object sender, PaintEventArgs e)
        {
            try
            {
                Rectangle rect = new Rectangle(0,
                                                0,
                                                pnlSelectSequence.Width - 2,
                                                pnlSelectSequence.Height - 2);

                System.Drawing.Drawing2D.LinearGradientBrush brush =
                    new System.Drawing.Drawing2D.LinearGradientBrush(rect,
                                                                     SystemColors.Control,
                                                                     SystemColors.GradientInactiveCaption,
                                                                     LinearGradientMode.Vertical);

                if (selectLowerChkBox.Checked)
                {
                    brush.Blend = this.lowerSequenceBlend;
                }
                else
                {
                    brush.Blend = this.upperSequenceBlend;
                }

                e.Graphics.FillRectangle(brush, rect);
            }
            catch
            {
            }
        }

        #endregion

        #region CpG

        /// <summary>
        /// Acts only when the original tab is absent. The tab list is rebuilt in a fixed order so
        /// the original tab comes first, with ignoreTabChange set so the Clear and Add calls do not
        /// run SelectedTabChanged. The previously selected tab is restored if it is still present,
        /// otherwise the text-edit tab is selected.
        /// </summary>
        private void ShowCpGOriginalSequenceTab()
        {
            if (!tcSequence.TabPages.Contains(tpOriginalTextEdit))
            {
                TabPage sel = tcSequence.SelectedTab;
                try
                {
                    ignoreTabChange = true;
                    tcSequence.SuspendLayout();
                    tcSequence.TabPages.Clear();

                    tcSequence.TabPages.Add(tpOriginalTextEdit);
                    tcSequence.TabPages.Add(tpTextEdit);
                    tcSequence.TabPages.Add(tpSequence);
                    tcSequence.TabPages.Add(tpNotes);

                    if (tcSequence.TabPages.Contains(sel))
                    {
                        tcSequence.SelectedTab = sel;
                    }
                    else
                    {
                        tcSequence.SelectedTab = tpTextEdit;
                    }
                }
                finally
                {
                    tcSequence.ResumeLayout();
                    ignoreTabChange = false;
                }
            }
        }

        /// <summary>
        /// Removing the tab can move the selection, so the previous tab is reselected if it remains
        /// and the text-edit tab is used otherwise.
        /// </summary>
        private void HideCpGOriginalSequenceTab()
        {
            TabPage sel = tcSequence.SelectedTab;
            tcSequence.TabPages.Remove(tpOriginalTextEdit);
            if (tcSequence.TabPages.Contains(sel))
            {
                tcSequence.SelectedTab = sel;
            }
            else
            {
                tcSequence.SelectedTab = tpTextEdit;
            }
        }

        /// <summary>
        /// Marking every change as handled makes the reverse-complement view read-only; it is only
        /// ever filled from the original sequence.
        /// </summary>
        private void seqEdOriginalCompSequence_TextChanging(Control c, FeedBackEventArgs e)
        {

            //User is not allowed to change hash sequence
            e.Handled = true;
        }


        /// <summary>
        /// In Edit mode, Return leaves Edit mode and runs the conversion at once. In the other mode
        /// it only reaches the clear handling when the text has actually been modified.
        /// </summary>
        private void seqEdOriginalSequence_ReturnPressed(object o, EventArgs e)
        {
            FeedBackEventArgs args = (FeedBackEventArgs)e;

            if (mode == Mode.Edit)
            {
                SetParseMode(false);
                SetCpGSequence();
            }
            else
            {
                if(seqEdOriginalSequence.SequenceEdit.IsModified)
                    HandleClearOnTextChangeEvenet(args);
            }
        }

        /// <summary>
        /// Only outside Edit mode does a change go to HandleClearOnTextChangeEvenet.
        /// </summary>
        private void seqEdOriginalSequence_TextChanging(Control sender, FeedBackEventArgs e)
        {
            if (mode != Mode.Edit)
                HandleClearOnTextChangeEvenet(e); 
        }

        private void seqEdOriginalSequence_TextUpdated(object sender, EventArgs e)
        {
           // Caches the typed text, switches to Edit mode if needed, then regenerates the
           // reverse-complement view. Resetting the conversion status means new text is checked
           // again for being already converted.
           representationOriginalSequence = seqEdOriginalSequence.SequenceEdit.Text;


           
            //this is the same as "SetParseMode(false);", but we don't want that event to fire when:
            //a) setting the initial text (parsing for the first time), or
            //b) parsing that the user has specifically requested (by pressing the parse button)
            //Why not?  Because this is NOT what the textUpdated event means.  IT means "updated by something other than the parse function".
            if (mode != Mode.Edit)
            {
                SetEditMode();
            }

            try
            {
                seqEdOriginalCompSequence.SetSequence(new Template(Sequence.GetReverseComplementarySequence(seqEdOriginalSequence.SequenceEdit.Text)));
                conversionStatus = ConvertStatus.Unknown;
            }
            catch
            {
            }
        }

        private void seqEdOriginalSequence_InitialTextSet(object sender, EventArgs e)
        {

            try
            {
                // Same complement refresh as TextUpdated, but without switching mode, since
                // setting the initial text is not a user edit.
                seqEdOriginalCompSequence.SetSequence(new Template(Sequence.GetReverseComplementarySequence(seqEdOriginalSequence.SequenceEdit.Text)));
                conversionStatus = ConvertStatus.Unknown;
            }
            catch
            {
            }
        }

        private void SetCpGSequence()
        {
            // Converts the original text into the assay sequence only when something changed: the
            // assay sequence is empty, the stored original differs from the editor, or the strand
            // choice differs from the one last used.
            string seq = seqEdOriginalSequence.SequenceEdit.Template.Representation;

            CAssay.CpGSequence selected = CAssay.CpGSequence.ConvertedUpper;
            if (selectLowerChkBox.Checked)
                selected = CAssay.CpGSequence.ConvertedLower;

            //If a new sequence has been entered... check for bisulfite conversion
            if ((assay.Sequence.Representation == "") ||
                (assay.CpGOriginalSequence.Representation != seq) ||
                 assay.CpGCurrentSequence != selected)
            {
                // Text with no C base might already be bisulfite-converted. The question is asked
                // only while the status is Unknown: Yes takes the text as the converted sequence
                // and stops, while No stores NotConverted so it is not asked again for this text.
                if (ConvertStatus.Unknown == conversionStatus && CSequence.IsPossiblyConverted(seq))
                {
                    string message = "There is no C base anywhere in the original sequence. Is it possibly an already Bisulfite-converted sequence ?";
                    if (selectLowerChkBox.Checked)
                    {
                        message += "\n\n(The lower strand of an already converted sequence can't be used.)";
                    }

                    if (MessageBox.Show(message, POPUPCAPTION,
                         MessageBoxButtons.YesNo,
                         MessageBoxIcon.Question,
                         MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                    {
                        SetAlreadyConvertedCpgSequence();
                        this.ActivateTextEditTab();
                        return;
                    }
                    else
                    {
                        conversionStatus = ConvertStatus.NotConverted;
                    }
                }                
                //the sequence changed, ... but the transcription is the same :)
                if (assay.CpGOriginalSequence.Representation == seq && assay.CpGCurrentSequence != selected)
                {
                    assay.Sequence.ReverseRegions();
                }

                var temp = new CSequence();

                temp.SetTemplate(seqEdOriginalSequence.SequenceEdit.Template);
                temp.CopyPolymorphisms(assay.CpGOriginalSequence, false);
                assay.CpGOriginalSequence.SetTemplate(seqEdOriginalSequence.SequenceEdit.Template);

                string convertedSequence;

                // The upper strand transforms the original IUPAC text directly. The lower strand
                // transforms its reverse complement, so the converted sequence always reads in the
                // chosen strand's own direction.
                if (selectUpperChkBox.Checked)
                {
                    convertedSequence = CSequence.CpGTransform(assay.CpGOriginalSequence.IUPACRepresentation);
                    assay.CpGCurrentSequence = CAssay.CpGSequence.ConvertedUpper;
                }
                else
                {
                    convertedSequence = CSequence.CpGTransform(Sequence.GetReverseComplementarySequence(assay.CpGOriginalSequence.IUPACRepresentation));
                    assay.CpGCurrentSequence = CAssay.CpGSequence.ConvertedLower;
                }

                //We don't want changes in one tab to be reflected in the other tab
                isSettingSelection++;
                try
                {
                    assay.Sequence.SetSequence(convertedSequence);
                    // Polymorphisms are copied from the original, with the reverse flag set only
                    // when the lower strand was converted, so their positions line up with the
                    // reversed text.
                    assay.Sequence.CopyPolymorphisms(assay.CpGOriginalSequence, assay.CpGCurrentSequence == CAssay.CpGSequence.ConvertedLower);
                    HiglightBisulfiteControlsInConvertedEditor();
                }
                finally
                {
                    isSettingSelection--;
                }

            }
        }

        private void SetAlreadyConvertedCpgSequence()
        {
            // Takes the typed text as an already converted sequence: the stored original is
            // emptied and the upper strand is forced, because a converted sequence has no usable
            // lower strand.
            assay.CpGOriginalSequence.SetTemplate(new Template(""));
            representationOriginalSequence = "";

            assay.CpGCurrentSequence = CAssay.CpGSequence.ConvertedUpper;
            SetCpGSequenceIndicators(CAssay.CpGSequence.ConvertedUpper);

            sequenceEditor.SequenceEdit.Notation = SequenceOutputNotation.PreferredAllele;
            // The typed text must be read into the assay sequence before the original editor is
            // cleared on the next line, or the sequence would be lost.
            assay.Sequence.SetSequence(seqEdOriginalSequence.SequenceEdit.Template.Representation);
            seqEdOriginalSequence.SetSequence(new Template());
            seqEdOriginalCompSequence.SetSequence(new Template());
            // Converted status makes SelectLowerChkBox_Click refuse the lower strand later.
            conversionStatus = ConvertStatus.Converted;
        }

        private void SelectUpperChkBox_Click(object sender, EventArgs e)
        {
            // Clicking the strand that is already chosen does nothing. Otherwise the indicators
            // change only if ClearAnalysisResults confirms discarding primers and results.
            if (selectUpperChkBox.Checked) return;

            if (ClearAnalysisResults("Primers and assay results will be lost if upper sequence is chosen. \nDo you want to proceed?", true, true))
            {
                SetCpGSequenceIndicators(CAssay.CpGSequence.ConvertedUpper);
            }
        }

        private void SelectLowerChkBox_Click(object sender, EventArgs e)
        {
            if (selectLowerChkBox.Checked) return;

            // Edit mode is left first, so the original text is parsed before it is checked for
            // conversion.
            SetParseMode(false);

            // An already converted sequence has no lower strand, so the switch is refused and the
            // upper strand stays.
            if (conversionStatus == ConvertStatus.Converted)
            {
                MessageBox.Show("The lower strand of an already converted sequence can't be used.", POPUPCAPTION, MessageBoxButtons.OK,
                                 MessageBoxIcon.Information);
                return;

            }

            // The same no-C check as in SetCpGSequence, asked only while the status is Unknown;
            // Yes switches to the converted upper strand and stops.
            if (ConvertStatus.Unknown == conversionStatus && CSequence.IsPossiblyConverted(seqEdOriginalSequence.SequenceEdit.Template.Representation))
            {
                if (MessageBox.Show("There is no C base anywhere in the original sequence. Is it possibly an already Bisulfite-converted sequence ?\n\n(The lower strand of an already converted sequence can't be used.)", POPUPCAPTION,
                   MessageBoxButtons.YesNo,
                   MessageBoxIcon.Question,
                   MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                {
                    SetAlreadyConvertedCpgSequence();
                    ActivateTextEditTab();
                    return;
                }
                else
                {
                    conversionStatus = ConvertStatus.NotConverted;
                }
            }

            if (ClearAnalysisResults("Primers and assay results will be lost if lower sequence is chosen. \nDo you want to proceed?", true, true))
            {
                SetCpGSequenceIndicators(CAssay.CpGSequence.ConvertedLower);
            }

        }

        #endregion

        #region SelectedTabChanged Events

        private void SelectedTabChanged(object sender, EventArgs e)
        {

            if (ignoreTabChange)
                return;

            // Leaving the original tab runs the conversion before currentTab is updated, so the
            // destination tab shows a converted sequence that matches the original text.
            if ((currentTab == tpOriginalTextEdit) && (currentTab != tcSequence.SelectedTab))
            {
                SetCpGSequence();
            }

            currentTab = tcSequence.SelectedTab;


            if (tcSequence.SelectedTab == tpOriginalTextEdit)
            {
                ActivateOriginalTextEditTab();
            }
            else if (tcSequence.SelectedTab == tpTextEdit)
            {
                ActivateTextEditTab();
            }
            else if (tcSequence.SelectedTab == tpSequence)
            {
                ActivateGraphicalViewTab();
            }
        }

        /// <summary>
        /// Brings the tab forward if it is not already selected, copies the shared selection into
        /// the original editor, focuses it and reports the Original editor to listeners.
        /// </summary>
        private void ActivateOriginalTextEditTab()
        {

            if (tcSequence.SelectedTab != tpOriginalTextEdit)
            {
                tcSequence.SelectedTab = tpOriginalTextEdit;
            }

            UpdateOriginalTextEditSelection();
            seqEdOriginalSequence.SequenceEdit.Focus();

            if (currentEditorChanged != null)
                currentEditorChanged(this, new CurrentEditorChangedEventArgs(SequenceEditorType.Original));

            seqEdOriginalSequence.Select();
        }

        /// <summary>
        /// Reports Converted, like the graphical tab, because both show the converted sequence.
        /// </summary>
        private void ActivateTextEditTab()
        {
            if (tcSequence.SelectedTab != tpTextEdit)
            {
                tcSequence.SelectedTab = tpTextEdit;
            }

            UpdateTextEditSelection();
            sequenceEditor.Select();

            if (currentEditorChanged != null)
                currentEditorChanged(this, new CurrentEditorChangedEventArgs(SequenceEditorType.Converted));
        }

        private void ActivateGraphicalViewTab()
        {
            if (tcSequence.SelectedTab != tpSequence)
            {
                tcSequence.SelectedTab = tpSequence;
            }

            // Refreshes the primer view from the shared selection before focusing it, so it
            // matches what was selected in the other tabs.
            UpdatePrimerViewSelection();
            primerView.Select();

            if (currentEditorChanged != null)
                currentEditorChanged(this, new CurrentEditorChangedEventArgs(SequenceEditorType.Converted));

        }

        /// <summary>
        /// Leaves Edit mode and records the original tab as current, so the next SelectedTabChanged
        /// sees the original tab being left and runs SetCpGSequence.
        /// </summary>
        private void tpOriginalTextEdit_Leave(object sender, EventArgs e)
        {
            this.SetParseMode(false);
            this.currentTab = tpOriginalTextEdit;
        }

        #endregion

        #region Events and Properties

        /// <summary>
        /// Original only while the original tab is selected; every other tab, the notes tab
        /// included, counts as Converted.
        /// </summary>
        public SequenceEditorType ActiveSequenceEditor
        {
            get
            {
                if (tcSequence.SelectedTab == tpOriginalTextEdit)
                {
                    return SequenceEditorType.Original;
                }
                else
                {
                    return SequenceEditorType.Converted;
                }
            }
        }
        #endregion

        public void RefreshAssayBackground()
        {
            switch (assayType)
            {
                case AssayTypeName_Genotyping:
                    break;

                case AssayTypeName_AQ:
                    break;

                case AssayTypeName_SQA:
                    break;

                case AssayTypeName_CPG:
                    break;
            }
        }
    }
}
#pragma warning restore 108
