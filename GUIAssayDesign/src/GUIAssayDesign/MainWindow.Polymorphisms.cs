/*
 * Keeps the polymorphism panel, the sequence overview control and the primer text boxes in step
 * with the active assay and its assay window. UpdatePolymorphisms copies the polymorphisms of the
 * sequence shown in the active editor into currentPolymorphisms and sorts them by position. The
 * rename, allele, navigation and removal handlers then work on that list through
 * selectedPolymorphismIndex, which is 1-based, with -1 meaning no assay. Positions are shown
 * 1-based and shifted by the assay's AlignOffset, and CreatePolymorphism undoes that shift before
 * adding to the sequence. Assay events copy primer text, lock state and icons into the controls,
 * and OnAssayWindowActivated moves this form's event subscriptions from one assay window to the
 * next.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace GUIAssayDesign
{
	public partial class MainWindow : System.Windows.Forms.Form
	{
        /// <summary>
        /// Runs the typed sequencing primer through Filter and puts the caret back where the user
        /// left it, moved by however many characters Filter added or removed. For example, text
        /// "ACGTZ" with the caret at 5 that filters to four characters gets its caret set to 5 + (4
        /// - 5) = 4.
        /// </summary>
        private void tbCompleteSequencePrimer_TextChanged(object sender, System.EventArgs e)
        {
            try
            {
                int iStart;
                // The length is read before filtering so that the difference from the filtered
                // length measures what Filter changed.
                int iLength = tbCompleteSequencePrimer.Text.Length;

                iStart = tbCompleteSequencePrimer.SelectionStart;
                // Assigning Text resets the caret, which is why SelectionStart was saved on the
                // line above.
                tbCompleteSequencePrimer.Text = Filter(tbCompleteSequencePrimer.Text);
                tbCompleteSequencePrimer.SelectionStart = iStart + (tbCompleteSequencePrimer.Text.Length - iLength);
                // The report choice is refreshed only after the text box holds the filtered
                // primer.
                UpdateReportChoice();
            }
            catch { }
        }
		#region SequenceOverview

		/// <summary>
		/// Copies the visible region's start and length into the overview so that it marks the part
		/// of the template currently on screen.
		/// </summary>
		private void UpdateVisibleRegions(Telvonix.SequenceFramework.Analysis.Region visibleRegion)
		{
			this.sequenceOverview.FirstVisibleCharacter = visibleRegion.Start;
			this.sequenceOverview.NumVisibleCharacters = visibleRegion.Length;
		}

		/// <summary>
		/// With a sequence, the overview gets the template, both PCR primer regions and the target
		/// start and length. With null, every one of these is reset to null or 0 so that no stale
		/// sequence stays drawn.
		/// </summary>
		private void UpdateSequence(FrameworkAssayDesign.CSequence sequence)
		{
			if (sequence != null)
			{
				this.sequenceOverview.Template = sequence.TemplateSequence;
				this.sequenceOverview.ForwardPCRRegion = sequence.ForwardPCRPrimerRegion;
				this.sequenceOverview.ReversePCRRegion = sequence.ReversePCRPrimerRegion;
				this.sequenceOverview.TargetStart = sequence.TargetRegion.Start;
				this.sequenceOverview.TargetLength = sequence.TargetRegion.Length;
			}
			else
			{
				this.sequenceOverview.Template = null;
				this.sequenceOverview.ForwardPCRRegion = null;
				this.sequenceOverview.ReversePCRRegion = null;
				this.sequenceOverview.TargetStart = 0;
				this.sequenceOverview.TargetLength = 0;
			}
		}

		private void UpdateSequencingPrimer(Telvonix.SequenceFramework.Sequence.SequencingPrimer sequencingPrimer)
		{
			this.sequenceOverview.SequencingPrimer = sequencingPrimer;
		}

		/// <summary>
		/// Both PCR primers are set together, so the overview never shows a forward primer from one
		/// pair beside a reverse primer from another.
		/// </summary>
		private void UpdatePCRPrimerPair(Telvonix.SequenceFramework.Sequence.PCRPrimer forwardPCRPrimer,
										Telvonix.SequenceFramework.Sequence.PCRPrimer reversePCRPrimer)
		{
			this.sequenceOverview.ForwardPCRPrimer = forwardPCRPrimer;
			this.sequenceOverview.ReversePCRPrimer = reversePCRPrimer;
		}

		#endregion

        #region polymorphisms

        /// <summary>
        /// Applies to existing polymorphisms only. A polymorphism that is still being entered gets
        /// its name when lblSaveToList_Click passes it to CreatePolymorphism.
        /// </summary>
        private void tbPolyName_Leave(object sender, System.EventArgs e)
        {
            try
            {
                if (bNewPolymorphism == false)
                {
                    SetPolymorphismName();
                    activeAssay.AssayEdited = true;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Renames the selected polymorphism from tbPolyName. The index is 1-based, hence the - 1.
        /// An empty name is refused with a message, and focus goes back to the name box.
        /// </summary>
        private void SetPolymorphismName()
        {
            try
            {
                FrameworkAssayDesign.CPolymorphism poly = (FrameworkAssayDesign.CPolymorphism)currentPolymorphisms[selectedPolymorphismIndex - 1];

                if (tbPolyName.Text.Length == 0 && poly != null)
                {
                    MessageBox.Show("Polymorphism must have a name", "Polymorphism");
                    tbPolyName.Focus();
                    return;
                }						
                else
                {
                    // Check for unique polymorphism name
                    bool bAlreadyExist = false;
                    FrameworkAssayDesign.CPolymorphism checkpoly;
                    for (int index = 0; index < currentPolymorphisms.Count && !bAlreadyExist; index++)
                    {
                        if (index != (selectedPolymorphismIndex - 1))
                        {
                            checkpoly = (FrameworkAssayDesign.CPolymorphism)currentPolymorphisms[index];
                            if (checkpoly.Name == tbPolyName.Text)
                            {
                                MessageBox.Show("The name '" + tbPolyName.Text + "' is already used by another polymorphism.", "Polymorphism", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                tbPolyName.Focus();
                                bAlreadyExist = true;
                            }
                        }
                    }
                    if (bAlreadyExist == true)
                        return;

                    // Set polymorphism name
                    poly.Name = tbPolyName.Text.ToString();
                    // After a rename, every combination result has its sequencing primer recompute
                    // its sequence to analyze, so results pick up the new name.
                    foreach(Telvonix.SequenceFramework.Sequence.PrimerSet curPrimerSet in activeAssay.Results.CombinationResults)
                    {
                        curPrimerSet.SequencingPrimer.CalculateSequenceToAnalyze(false);
                    }
                }
            }

            catch
            {
            }
        }

        /// <summary>
        /// Marks the next selection change as coming from the user. ShowPolymorphism sets
        /// SelectedIndex in code without this flag, so browsing never overwrites PreferredAllele.
        /// </summary>
        private void cbAlleles_Click(object sender, System.EventArgs e)
        {
            try
            {
                updatePreferredAllele = true;
            }
            catch
            {
            }
        }

        private void cbAlleles_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            try
            {
                FrameworkAssayDesign.CPolymorphism poly = (FrameworkAssayDesign.CPolymorphism)currentPolymorphisms[selectedPolymorphismIndex - 1];
                // The flag is cleared at once, so only one selection change per click is stored.
                if (updatePreferredAllele)
                {
                    updatePreferredAllele = false;
                    // The combo items were added one per allele, in order, so SelectedIndex also
                    // indexes poly.Alleles. The raw allele is stored rather than the item text,
                    // because the item text carries an "n. " prefix and may be cut to 20
                    // characters.
                    poly.PreferredAllele = poly.Alleles[cbAlleles.SelectedIndex].ToString();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Checks the text typed in tbVariation by parsing it as a Template. It returns true only
        /// when the parse yields exactly one subsequence and that subsequence is a Polymorphism.
        /// Any exception thrown while parsing is reported as invalid characters and returns false.
        /// </summary>
        private bool CheckInvalidCharsInPolymorphism()
        {
            try
            {
                Telvonix.SequenceFramework.Sequence.Template template;
                template = new Telvonix.SequenceFramework.Sequence.Template(tbVariation.Text);
                if (template.Subsequences.Count == 1)
                {
                    if (!(template.Subsequences[0] is Telvonix.SequenceFramework.Sequence.Polymorphism))
                    {
                        MessageBox.Show(this, "New polymorphism is not a polymorphism.", "Polymorphism");
                        return false;
                    }
                }
                else
                {
                    MessageBox.Show(this, "New polymorphism is not a single polymorphism.", "Polymorphism");
                    return false;
                }
            }
            catch
            {
                MessageBox.Show(this, "There are invalid characters in the new polymorphism.", "Polymorphism");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Saves a polymorphism typed into the panel. When the assay already has results,
        /// ClearAnalysisResults asks the user first, and a refusal leaves the sequence untouched.
        /// </summary>
        private void lblSaveToList_Click(object sender, System.EventArgs e)
        {
            bool bOKToSave = false;
            try
            {
                if (CheckInvalidCharsInPolymorphism() == true)
                {
                    if (activeAssay.Results == null)
                        bOKToSave = true;
                    else
                        bOKToSave = activeAssayWindow.ClearAnalysisResults("Assay results will be lost if sequence is edited \nDo you want to proceed?", false, true);

                    if (bOKToSave)
                    {
                        // Position and variation are editable only while a new polymorphism is
                        // being entered. CreatePolymorphism makes them read-only after a
                        // successful add, so a second click cannot add it twice.
                        if (!this.tbPosition.ReadOnly && !this.tbVariation.ReadOnly)
                        {
                            CreatePolymorphism(this.tbPosition.Text, this.tbVariation.Text, this.tbPolyName.Text);
                            // Analysis results attached to the active primers are removed, because
                            // the sequence they were computed for now holds another polymorphism.
                            activeAssay.RemoveAnalysisResultFromActivePrimers(false);
                        }
                    }				
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Goes to the first polymorphism unless CheckIncompletePolymorphism answers No. Yes means
        /// the user dropped an incomplete new entry, and Cancel means there was nothing to ask
        /// about.
        /// </summary>
        private void lblFirst_Click(object sender, System.EventArgs e)
        {
            try
            {
                if (CheckIncompletePolymorphism() != DialogResult.No)
                {
                    lblFirst.Focus();
                    selectedPolymorphismIndex = 1;
                    ShowPolymorphism(selectedPolymorphismIndex);
                    UpdateNavigatorControls();
                    // The overview is centred on the polymorphism's sequence position, and focus
                    // goes back to the sequence editor so that typing continues there.
                    FrameworkAssayDesign.CPolymorphism poly = (FrameworkAssayDesign.CPolymorphism)currentPolymorphisms[selectedPolymorphismIndex - 1];
                    if (poly != null)
                    {
                        OnChangeOverviewCenter(poly.Position);
                    }
                    bNewPolymorphism = false;
                    activeAssayWindow.SequenceEditTextBox.Focus();
    	        }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Same as lblFirst_Click, but the target is the last entry, whose 1-based index equals the
        /// list count.
        /// </summary>
        private void lblLast_Click(object sender, System.EventArgs e)
        {
            try
            {
                if (CheckIncompletePolymorphism() != DialogResult.No)
                {
                    lblLast.Focus();
                    selectedPolymorphismIndex = currentPolymorphisms.Count;
                    ShowPolymorphism(selectedPolymorphismIndex);
                    UpdateNavigatorControls();
                    FrameworkAssayDesign.CPolymorphism poly = (FrameworkAssayDesign.CPolymorphism)currentPolymorphisms[selectedPolymorphismIndex - 1];
                    if (poly != null)
                    {
                        OnChangeOverviewCenter(poly.Position);
                    }
                    bNewPolymorphism = false;
                    activeAssayWindow.SequenceEditTextBox.Focus();
                }
            }
            catch
            {
            }

        }

        /// <summary>
        /// Steps forward and wraps from the last entry to the first. For example, with 3 entries
        /// the index goes 2 → 3, then 3 → 1.
        /// </summary>
        private void lblNext_Click(object sender, System.EventArgs e)
        {
            try
            {
                if (CheckIncompletePolymorphism() != DialogResult.No)
                {
                    if (selectedPolymorphismIndex <= currentPolymorphisms.Count)
                    {
                        lblNext.Focus();
                        if (selectedPolymorphismIndex == currentPolymorphisms.Count)
                        {
                            selectedPolymorphismIndex = 1;
                        }
                        else
                        {
                            selectedPolymorphismIndex++;
                        }
                        ShowPolymorphism(selectedPolymorphismIndex);
                        UpdateNavigatorControls();
                        FrameworkAssayDesign.CPolymorphism poly = (FrameworkAssayDesign.CPolymorphism)currentPolymorphisms[selectedPolymorphismIndex-1];
                        if (poly != null)
                        {
                            OnChangeOverviewCenter(poly.Position);
                        }
                        bNewPolymorphism = false;
                        activeAssayWindow.SequenceEditTextBox.Focus();
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Steps back and wraps from the first entry to the last. For example, with 3 entries the
        /// index goes 1 → 3. The check for an index above 0 skips the -1 that UpdatePolymorphisms
        /// sets when there is no assay.
        /// </summary>
        private void lblPrevious_Click(object sender, System.EventArgs e)
        {
            try
            {
                if (CheckIncompletePolymorphism() != DialogResult.No)
                {
                    if (selectedPolymorphismIndex > 0)
                    {
                        lblPrevious.Focus();
                        if (selectedPolymorphismIndex == 1)
                        {
                            selectedPolymorphismIndex = currentPolymorphisms.Count;
                        }
                        else
                        {
                            selectedPolymorphismIndex--;
                        }
                        ShowPolymorphism(selectedPolymorphismIndex);
                        UpdateNavigatorControls();
                        FrameworkAssayDesign.CPolymorphism poly = (FrameworkAssayDesign.CPolymorphism)currentPolymorphisms[selectedPolymorphismIndex - 1];
                        if (poly != null)
                        {
                            OnChangeOverviewCenter(poly.Position);
                        }
                        bNewPolymorphism = false;
                        activeAssayWindow.SequenceEditTextBox.Focus();
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Removes the selected polymorphism from the assay's sequence, then shows a neighbour.
        /// Removing entry 3 of 3 selects entry 2, while removing entry 1 keeps index 1.
        /// </summary>
        private void lblRemove_Click(object sender, System.EventArgs e)
        {
            try
            {
                FrameworkAssayDesign.CPolymorphism poly = (FrameworkAssayDesign.CPolymorphism)currentPolymorphisms[selectedPolymorphismIndex - 1];
                // currentPolymorphisms is a separate ArrayList copy, so this call does not by
                // itself shrink it. The Count check below sees the list as it stands after
                // RemovePolymorphism returns.
                activeAssay.Sequence.RemovePolymorphism(poly);

                if (selectedPolymorphismIndex > 1)
                {
                    selectedPolymorphismIndex--;
                }

                if (currentPolymorphisms.Count > 0)
                {
                    ShowPolymorphism(selectedPolymorphismIndex);
                    UpdateNavigatorControls();
                    FrameworkAssayDesign.CPolymorphism poly2 = (FrameworkAssayDesign.CPolymorphism)currentPolymorphisms[selectedPolymorphismIndex - 1];
                    if (poly2 != null)
                    {
                        OnChangeOverviewCenter(poly2.Position);
                    }

                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Same caret-preserving pattern as the sequencing primer box, but using NumberFilter, so
        /// the position box keeps only what that filter returns.
        /// </summary>
        private void tbPosition_TextChanged(object sender, System.EventArgs e)
        {
            try
            {
                int iStart;
                int iLength = tbPosition.Text.Length;

                iStart = tbPosition.SelectionStart;
                tbPosition.Text = NumberFilter(tbPosition.Text);
                tbPosition.SelectionStart = iStart + (tbPosition.Text.Length - iLength);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Decides whether leaving the current entry may go ahead. Callers treat No as "stay here"
        /// and any other result as "go on".
        /// </summary>
        private DialogResult CheckIncompletePolymorphism()
        {
            // Any empty field counts as incomplete, including position or variation, even though
            // the message for an existing entry mentions only the name.
            if (tbPosition.Text.Length == 0 || tbVariation.Text.Length == 0 || tbPolyName.Text.Length == 0)
            {
                DialogResult result;
                if (bNewPolymorphism)
                {
                    result = MessageBox.Show(this, "New polymorphism not complete. Do you want to cancel the polymorphism?", "Polymorphism", MessageBoxButtons.YesNo);
                }
                else
                {
                    MessageBox.Show(this, "The current polymorphism needs a name.", "Polymorphism", MessageBoxButtons.OK);
                    result = DialogResult.No;
                }
                return result;
            }

            // Cancel is returned to mean "complete, nothing to ask", which callers let through
            // just like Yes.
            return DialogResult.Cancel;
        }

        /// <summary>
        /// Image indices come in pairs per button: 0/1 for first, 2/3 for previous, 4/5 for next
        /// and 6/7 for last. DisableNavigatorControls uses the odd ones. Previous and Next stay
        /// enabled at both ends because navigation wraps around. With a single entry, both First
        /// and Last are disabled.
        /// </summary>
        private void UpdateNavigatorControls()
        {
            lblFirst.ImageIndex = 0;
            lblPrevious.ImageIndex = 2;
            lblNext.ImageIndex = 4;
            lblLast.ImageIndex = 6;
            lblFirst.Enabled = true;
            lblPrevious.Enabled = true;
            lblNext.Enabled = true;
            lblLast.Enabled = true;
			
            if (selectedPolymorphismIndex == 1)
            {
                lblFirst.ImageIndex = 1;
                lblFirst.Enabled = false;
            }
            if (selectedPolymorphismIndex == currentPolymorphisms.Count)
            {
                lblLast.ImageIndex = 7;
                lblLast.Enabled = false;
            }
        }

        private void DisableNavigatorControls()
        {
            lblFirst.ImageIndex = 1;
            lblPrevious.ImageIndex = 3;
            lblNext.ImageIndex = 5;
            lblLast.ImageIndex = 7;
            lblFirst.Enabled = false;
            lblPrevious.Enabled = false;
            lblNext.Enabled = false;
            lblLast.Enabled = false;
        }

        /// <summary>
        /// Rebuilds the panel from scratch. The fields are cleared first, then the list is reloaded
        /// from the CpG original sequence or the main sequence, depending on which editor is
        /// active.
        /// </summary>
        private void UpdatePolymorphisms()
        {
            tbPolyName.Text = "";
            tbPosition.Text = "";
            tbVariation.Text = "";
            cbAlleles.Items.Clear();
            cbAlleles.Text = "";
            tbType.Text = "";
            ShowCount(0, 0);
            DisableNavigatorControls();

            if (activeAssay != null && activeAssayWindow != null)
            {
                if (activeAssayWindow.ActiveSequenceEditor == AssayWindow.SequenceEditorType.Original)
                {
                    currentPolymorphisms = new ArrayList(activeAssay.CpGOriginalSequence.GetPolymorphisms());
                }
                else // main sequence
                {
                    currentPolymorphisms = new ArrayList(activeAssay.Sequence.GetPolymorphisms());
                }

                if (currentPolymorphisms.Count > 0)
                {
                    SortPolymorphisms();
                    // A selection that is still in range is kept across reloads. Otherwise it
                    // resets to 1, so an index of 5 with only 3 entries left becomes 1.
                    if (currentPolymorphisms.Count < selectedPolymorphismIndex || selectedPolymorphismIndex <= 0)
                    {
                        selectedPolymorphismIndex = 1;
                    }
                    ShowPolymorphism(selectedPolymorphismIndex);
                    // While the assay is analyzing, the current entry is shown, but navigation,
                    // allele choice and renaming are turned off.
                    if (activeAssay.Analyzing)
                    {
                        DisableNavigatorControls();
                        cbAlleles.Enabled = false;
                        tbPolyName.Enabled = false;
                    }
                    else
                    {
                        UpdateNavigatorControls();
                        cbAlleles.Enabled = true;
                        tbPolyName.Enabled = true;
                    }
                }
                else
                {
                    DisableNavigatorControls();
                    cbAlleles.Enabled = false;
                    tbPolyName.Enabled = false;
                }
            }
            else
            {
                DisableNavigatorControls();
                tbPolyName.Enabled = false;
                cbAlleles.Enabled = false;
                // Without an assay or window, the list is null and the index is -1.
                // OnAlignOffsetChanged's guard rejects both.
                currentPolymorphisms = null;
                selectedPolymorphismIndex = -1;
            }
        }

        /// <summary>
        /// Orders currentPolymorphisms by ascending Position with a selection sort: each pass moves
        /// the lowest remaining entry into a new list. Positions 30, 10, 20 come out as 10, 20, 30.
        /// The strict &lt; keeps the earlier of two equal positions, so ties keep their original
        /// order.
        /// </summary>
        private void SortPolymorphisms()
        {
            ArrayList sortedPolymorphisms = new ArrayList();

            while (currentPolymorphisms.Count > 0)
            {
                FrameworkAssayDesign.CPolymorphism lowest = (FrameworkAssayDesign.CPolymorphism)currentPolymorphisms[0];

                foreach (FrameworkAssayDesign.CPolymorphism tempPoly in currentPolymorphisms)
                {
                    if (tempPoly.Position < lowest.Position)
                    {
                        lowest = tempPoly;
                    }
                }

                sortedPolymorphisms.Add(lowest);
                // ArrayList.Remove takes out the first element equal to lowest. This empties the
                // source list pass by pass and ends the while loop.
                currentPolymorphisms.Remove(lowest);
            }
            currentPolymorphisms = sortedPolymorphisms;
        }

        /// <summary>
        /// Fills the panel from the entry at the 1-based index. Index 0 clears the fields instead.
        /// </summary>
        private void ShowPolymorphism(int index)
        {
            try
            {
                if (index == 0)
                {
                    tbPolyName.Text = "";
                    tbPosition.Text = "";
                    tbVariation.Text = "";
                    ShowCount(0, 0);
                    cbAlleles.Items.Clear();
                }
                else
                {
                    FrameworkAssayDesign.CPolymorphism poly = (FrameworkAssayDesign.CPolymorphism)currentPolymorphisms[index - 1];

                    tbPolyName.Text = poly.Name;
                    // Position is 0-based in the sequence, and AlignOffset is a decimal string.
                    // Position 9 with AlignOffset "100" is displayed as 110.
                    int displayPosition = poly.Position + 1 + Convert.ToInt32(activeAssay.AlignOffset , 10);
                    tbPosition.Text = displayPosition.ToString();
                    // Only the first 20 characters of a long representation are shown in the box.
                    if (poly.Representation.Length > 20)
                    {
                        tbVariation.Text = poly.Representation.Substring(0, 20);
                    }
                    else
                    {
                        tbVariation.Text = poly.Representation;
                    }
                    ShowCount(index, currentPolymorphisms.Count);
                    ShowType(poly);
                    cbAlleles.Items.Clear();
                    int preferredIndex = -1;
                    // Combo items are numbered from 1 and cut to 20 characters, but the preferred
                    // allele is matched against the full allele text. If several alleles match,
                    // the last one wins.
                    for(int n=0; n<poly.Alleles.Count; n++)
                    {
                        int displayN = n+1;
                        if(poly.Alleles[n].ToString().Length>20)
                        {
                            cbAlleles.Items.Add(displayN.ToString()+ ". "+ poly.Alleles[n].ToString().Substring(0, 20));
                        }
                        else
                        {
                            cbAlleles.Items.Add(displayN.ToString()+ ". "+ poly.Alleles[n].ToString());
                        }
                        if(poly.Alleles[n].ToString() == poly.PreferredAllele)
                        {
                            preferredIndex = n;
                        }
                    }
                    // When no allele matches, the combo keeps the empty selection that Items.Clear
                    // left.
                    if (preferredIndex > -1)
                    {
                        cbAlleles.SelectedIndex = preferredIndex;
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Maps the polymorphism's type code to the label shown in tbType. A "Y" SNP in a CPG-type
        /// assay is labelled as a CpG site, and DIP and STR share labels with InDel and Repeat.
        /// </summary>
        private void ShowType(FrameworkAssayDesign.CPolymorphism polymorphism)
        {
            switch (polymorphism.Type)
            {
                case "SNP":
                    if (activeAssay.ApplicationType == Telvonix.SequenceFramework.Analysis.AssayType.CPG && polymorphism.Representation == "Y")
                    {
                        tbType.Text = "CpG Site";
                    }
                    else
                    {
                        tbType.Text = "SNP/Point Mutation";
                    }
                    break;
                case "DIP":
                case "InDel":
                    tbType.Text = "InDel";
                    break;
                case "STR":
                case "Repeat":
                    tbType.Text = "Repeat";
                    break;
                case "Unknown Sequence":
                    tbType.Text = "Unknown Sequence";
                    break;
            }
        }

        /// <summary>
        /// Writes "current of count" and widens the label by 7 pixels for each number above 9 and
        /// again above 99, starting from 34. For "12 of 150" the width is 34 + 7 + 7 + 7 = 55.
        /// </summary>
        private void ShowCount(int intCurrent, int intCount)
        {
            lbCount.Text = intCurrent.ToString() + " of " + intCount.ToString();
            lbCount.Width = 34;
            if (intCurrent > 9)
            {
                lbCount.Width = lbCount.Width + 7;
            }
            if (intCurrent > 99)
            {
                lbCount.Width = lbCount.Width + 7;
            }
            if (intCount > 9)
            {
                lbCount.Width = lbCount.Width + 7;
            }
            if (intCount > 99)
            {
                lbCount.Width = lbCount.Width + 7;
            }
            // Next is placed 5 pixels right of the label, and Last directly after Next, so the
            // buttons follow the label's new width.
            lblNext.Left = lbCount.Left + lbCount.Width + 5;
            lblLast.Left = lblNext.Left + lblNext.Width;
        }

        /// <summary>
        /// Same layout as ShowCount, but the current position is shown as "?", so only the count
        /// affects the width.
        /// </summary>
        private void ShowUncertainCount(int intCount)
        {
            lbCount.Text = "? of " + intCount.ToString();
            lbCount.Width = 34;
            if (intCount > 9)
            {
                lbCount.Width = lbCount.Width + 7;
            }
            if (intCount > 99)
            {
                lbCount.Width = lbCount.Width + 7;
            }
            lblNext.Left = lbCount.Left + lbCount.Width + 5;
            lblLast.Left = lblNext.Left + lblNext.Width;
        }

        /// <summary>
        /// Copies tbPolyName into the name of the entry at the 1-based index, without the
        /// empty-name or uniqueness checks that SetPolymorphismName performs.
        /// </summary>
        private void UpdatePolymorphism(int index)
        {
            try
            {
                FrameworkAssayDesign.CPolymorphism poly = (FrameworkAssayDesign.CPolymorphism)currentPolymorphisms[index - 1];
                poly.Name = tbPolyName.Text;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Adds a polymorphism at a displayed 1-based position. Conversion failures from
        /// Convert.ToInt32, such as non-digits or overflow, reach the catch below and are shown as
        /// their message.
        /// </summary>
        private void CreatePolymorphism(String strPosition, String strPoly, String strName)
        {
            try
            {
                if (strPosition.Length > 0 && strPoly.Length > 0)
                {
                    int position = Convert.ToInt32(strPosition, 10);
                    int alignOffset = Convert.ToInt32(activeAssay.AlignOffset,10);
                    int lengthOfSequence = activeAssay.Sequence.Preferred.ToString().Length;
                    // Only positions strictly between alignOffset and alignOffset + length are
                    // accepted. With offset 100 and length 50, the range is 101–149, and 125 is
                    // stored at sequence index 125 - 1 - 100 = 24.
                    if (position > alignOffset && position < (alignOffset + lengthOfSequence))
                    {
                        activeAssay.Sequence.AddPolymorphism((position - 1 - alignOffset), strPoly, strName); // since position is 1 based
                        // Locking position and variation ends entry mode. lblSaveToList_Click
                        // checks these flags before creating another polymorphism.
                        tbPosition.ReadOnly = true;
                        tbVariation.ReadOnly = true;
                        bNewPolymorphism = false;
                    }
                    else
                    {
                        MessageBox.Show(this, "The new polymorphism is not within the sequence.", "Polymorphism");
                        tbPosition.Focus();
                    }
                }
                else
                {
                    MessageBox.Show(this, "Position or Variation is missing.", "Polymorphism");
                }
            }
            catch(Exception ex)
            {
                MessageBox.Show(this, ex.Message, "Polymorphism");
            }
        }

        #endregion polymorphisms

        #region ActiveAssay events

        /// <summary>
        /// The polymorphism list and the overview are both rebuilt, because the preferred alleles
        /// change the displayed sequence.
        /// </summary>
        private void OnPreferredAllelesChanged(FrameworkAssayDesign.CSequence sequence, System.EventArgs args)
        {
            UpdatePolymorphisms();
            UpdateSequence(sequence);
        }

        private void OnTemplateLengthChanged(FrameworkAssayDesign.CSequence sequence, System.EventArgs args)
        {
           SetEnabledTextFields();
        }

        /// <summary>
        /// Mirrors the assay's lock state into the checkbox, so the control follows changes made
        /// elsewhere.
        /// </summary>
        private void OnActiveFwdPrimerLockedChanged(FrameworkAssayDesign.CAssay assay, System.EventArgs e)
        {
            this.pcbCompleteLockPCRPrimerF.Checked = activeAssay.ActiveFwdPrimerLocked;
        }

        private void OnActiveRevPrimerLockedChanged(FrameworkAssayDesign.CAssay assay, System.EventArgs e)
        {
            this.pcbCompleteLockPCRPrimerR.Checked = activeAssay.ActiveRevPrimerLocked;
        }

        /// <summary>
        /// The biotinylated PCR primer comes from the active primer set's sequencing primer if there
        /// is one (the forward one for a reverse sequencing primer), otherwise from BiotinylatedPrimer,
        /// and is None without an assay. Forward, reverse and None each use their own arrow images.
        /// </summary>
        private void UpdatePrimerDirectionIcons()
        {
            // With an active primer set, the sequencing primer's direction decides the answer: a
            // reverse sequencing primer picks the forward PCR primer, and any other picks the
            // reverse one. Only without a primer set is BiotinylatedPrimer used.
            Telvonix.SequenceFramework.Sequence.PrimerType actualDirection = activeAssay == null ?
                Telvonix.SequenceFramework.Sequence.PrimerType.None :
                activeAssay.ActivePrimerSet != null ? (activeAssay.ActivePrimerSet.SequencingPrimer.Reverse ? Telvonix.SequenceFramework.Sequence.PrimerType.ForwardPCRPrimer : Telvonix.SequenceFramework.Sequence.PrimerType.ReversePCRPrimer) :
                activeAssay.BiotinylatedPrimer;
            switch (actualDirection)
            {
                // PCR arrow images 2 and 3 appear only for the selected forward or reverse primer.
                // Images 0 and 1 are used otherwise.
                case Telvonix.SequenceFramework.Sequence.PrimerType.ForwardPCRPrimer:
                    this.pbCompleteForwardPCRPrimer.Image = imlLargePCRArrows.Images[2];
                    this.pbCompleteReversePCRPrimer.Image = imlLargePCRArrows.Images[1];
                    this.pbCompleteSequencePrimer.Image = imlLargeSequenceArrows.Images[0];
                    break;
                case Telvonix.SequenceFramework.Sequence.PrimerType.ReversePCRPrimer:
                    this.pbCompleteForwardPCRPrimer.Image = imlLargePCRArrows.Images[0];
                    this.pbCompleteReversePCRPrimer.Image = imlLargePCRArrows.Images[3];
                    this.pbCompleteSequencePrimer.Image = imlLargeSequenceArrows.Images[1];
                    break;
                default:
                    this.pbCompleteForwardPCRPrimer.Image = imlLargePCRArrows.Images[0];
                    this.pbCompleteReversePCRPrimer.Image = imlLargePCRArrows.Images[1];
                    this.pbCompleteSequencePrimer.Image = imlLargeSequenceArrows.Images[2];
                    break;
            }
        } 

        private void OnBiotinylatedPrimerChanged(FrameworkAssayDesign.CAssay assay, System.EventArgs e)
        {
            UpdatePrimerDirectionIcons();
            SetEnabledTextFields(); // activate fields on load project
        }

        private void OnActiveSeqPrimerLockedChanged(FrameworkAssayDesign.CAssay assay, System.EventArgs e)
        {
            this.pcbCompleteLockSequencePrimer.Checked = activeAssay.ActiveSeqPrimerLocked;
        }

        /// <summary>
        /// Re-sorts the primer set results with the current sort order and the unique flag, then
        /// stores that flag as the assay's Filter.
        /// </summary>
        private void cbUniqueSeqPrimer_CheckedChanged(object sender, System.EventArgs e)
        {
            if (activeAssay != null)
            {
                activeAssay.SortPrimerSetResults(ConvertSortOrder(cboSortOrder.SelectedItem.ToString()), cbUniqueSeqPrimer.Checked);
                activeAssay.Filter = cbUniqueSeqPrimer.Checked;
            }
        }

        /// <summary>
        /// Shows the active primer set's id and score. The score text comes from Convert.ToInt32,
        /// while the background colour is computed from the unconverted score. Without a set, both
        /// labels are emptied and made transparent.
        /// </summary>
        private void UpdatePrimerSetIdAndScore()
        {
            if (activeAssay != null && activeAssay.ActivePrimerSet != null)
            {
                lblCompleteIndex.Text = activeAssay.ActivePrimerSet.Id.ToString();
                lblCompleteScore.Text = Convert.ToInt32(activeAssay.ActivePrimerSet.Score).ToString();
                lblCompleteScore.BackColor = ScoreColor.GetScoreColor(activeAssay.ActivePrimerSet.Score);
            }
            else
            {
                lblCompleteIndex.Text = "";
                lblCompleteScore.Text = "";
                lblCompleteScore.BackColor = Color.Transparent;
            }
        }

        #endregion

        #region ActiveAssayWindow events
        /// <summary>
        /// Handlers are removed from the old window before the new one is stored and subscribed, so
        /// no window keeps firing into this form and none gets duplicate handlers.
        /// </summary>
        public void OnAssayWindowActivated(AssayWindow assayWindow, System.EventArgs e)
        {
            // Activating the window that is already stored does nothing, leaving its subscriptions
            // and the menu items as they are.
            if (activeAssayWindow != assayWindow)
            {
                if (activeAssayWindow != null)
                {
                    activeAssayWindow.VisibleRegionChanged -= new System.EventHandler(OnVisibleRegionChanged);
                    this.activeAssayWindow.PolymorphismSelected -= new Telvonix.Gui.Controls.PrimerViewControl.PolymorphismClickDelegate(this.OnPolymorphismSelected);
                    this.activeAssayWindow.PrimerViewGotFocus -= new System.EventHandler(this.OnPrimerViewGotFocus);
                    this.activeAssayWindow.PrimerViewLostFocus -= new System.EventHandler(this.OnPrimerViewLostFocus);
                    this.activeAssayWindow.CurrentEditorChanged -= new EventHandler<AssayWindow.CurrentEditorChangedEventArgs>(OnCurrentEditorChanged);
                }
                activeAssayWindow = assayWindow;
                // UpdateAssayMenu runs after the field is reassigned, so it sees the newly
                // activated window, or null.
                UpdateAssayMenu();

                // A null window means no assay window is active, so closing and saving are
                // disabled.
                if (assayWindow != null)
                {
                    this.mnCloseAssay.Enabled = true;
                    this.mnSaveAssay.Enabled = true;
                    this.mnSaveAssayAs.Enabled = true;
                    activeAssayWindow.VisibleRegionChanged += new System.EventHandler(OnVisibleRegionChanged);
                    this.activeAssayWindow.PolymorphismSelected += new Telvonix.Gui.Controls.PrimerViewControl.PolymorphismClickDelegate(this.OnPolymorphismSelected);
                    this.activeAssayWindow.PrimerViewGotFocus += new System.EventHandler(this.OnPrimerViewGotFocus);
                    this.activeAssayWindow.PrimerViewLostFocus += new System.EventHandler(this.OnPrimerViewLostFocus);
                    this.activeAssayWindow.CurrentEditorChanged += new EventHandler<AssayWindow.CurrentEditorChangedEventArgs>(OnCurrentEditorChanged);
                }
                else
                {
                    this.mnCloseAssay.Enabled = false;
                    this.mnSaveAssay.Enabled = false;
                    this.mnSaveAssayAs.Enabled = false;
                }
            }
        }
        #endregion

        /// <summary>
        /// Recomputes the displayed position of the selected polymorphism with the same Position +
        /// 1 + AlignOffset formula as ShowPolymorphism. The guard covers a null list and the -1
        /// index set when there is no assay.
        /// </summary>
        private void OnAlignOffsetChanged(FrameworkAssayDesign.CAssay a, System.EventArgs e)
        {
            if (currentPolymorphisms == null || selectedPolymorphismIndex < 1 || selectedPolymorphismIndex > currentPolymorphisms.Count)
            {
                return;
            }
            FrameworkAssayDesign.CPolymorphism poly = (FrameworkAssayDesign.CPolymorphism)currentPolymorphisms[selectedPolymorphismIndex - 1];
            int displayPosition = poly.Position + 1 + Convert.ToInt32(activeAssay.AlignOffset, 10);
            tbPosition.Text = displayPosition.ToString();
        }

        private void OnActivePrimerSetNameChanged(FrameworkAssayDesign.CAssay a, System.EventArgs e)
        {
            plPCRandSeqPrimersList.RedrawList();
        }

        /// <summary>
        /// Returns at most the first 4 characters, so "F12345" becomes "F123" and shorter names
        /// pass through unchanged.
        /// </summary>
        private static string ChopPrimerId(string fullName)
        {
            const int MaxIdLength = 4;
            if (fullName.Length > MaxIdLength)
            {
                return fullName.Substring(0, MaxIdLength);
            }
            return fullName;
        }

        /// <summary>
        /// Shows the active forward PCR primer, or clears the box and sets manualFwdPCRPrimer when
        /// there is none. The id label is emptied in both cases.
        /// </summary>
        private void OnActiveFwdPCRPrimerChanged(FrameworkAssayDesign.CAssay assay, System.EventArgs e)
        {
            try
            {
                if (assay.ActiveFwdPCRPrimer != null)
                {
                    this.tbCompleteForwardPCRPrimer.Enabled = true;
                    this.tbCompleteForwardPCRPrimer.Text = assay.ActiveFwdPCRPrimer.Representation;

                    // only update text box
                    manualFwdPCRPrimer = false;
                }
                else
                {
                    this.tbCompleteForwardPCRPrimer.Text = "";
                    manualFwdPCRPrimer = true;
                    UpdatePrimerSetIdAndScore();
                }
                this.lblForwardPCRPrimerId.Text = "";
                // SetEnabledTextFields runs last so that it sees the updated text and manual flag.
                SetEnabledTextFields();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Mirror of the forward handler for the reverse PCR primer, using manualRevPCRPrimer and
        /// lblReversePCRPrimerId.
        /// </summary>
        private void OnActiveRevPCRPrimerChanged(FrameworkAssayDesign.CAssay assay, System.EventArgs e)
        {
            try
            {
                if (assay.ActiveRevPCRPrimer != null)
                {
                    this.tbCompleteReversePCRPrimer.Enabled = true;
                    this.tbCompleteReversePCRPrimer.Text = assay.ActiveRevPCRPrimer.Representation;
                    
                    // only update text box
                    manualRevPCRPrimer = false;
                }
                else
                {
                    this.tbCompleteReversePCRPrimer.Text = "";
                    manualRevPCRPrimer = true;
                    UpdatePrimerSetIdAndScore();
                }

                this.lblReversePCRPrimerId.Text = "";
                SetEnabledTextFields();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Mirror of the PCR primer handlers for the sequencing primer, using manualSeqPrimer and
        /// lblSequencePrimerId.
        /// </summary>
        private void OnActiveSequencingPrimerChanged(FrameworkAssayDesign.CAssay assay, System.EventArgs e)
        {
            try
            {
                if (assay.ActiveSequencingPrimer != null)
                {
                    this.tbCompleteSequencePrimer.Enabled = true;
                    this.tbCompleteSequencePrimer.Text = assay.ActiveSequencingPrimer.Representation;
                    
                    // only update text box
                    manualSeqPrimer = false;
                }
                else
                {
                    this.tbCompleteSequencePrimer.Text = "";
                    manualSeqPrimer = true;
                    UpdatePrimerSetIdAndScore();
                }

                this.lblSequencePrimerId.Text = "";
                SetEnabledTextFields();
            }
            catch
            {
            }
        }

        
    }
}
