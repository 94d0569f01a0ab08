/*
 * Links the assay window's controls to its assay in both directions. Selections in the graphic
 * primer view or the text editor become PCR regions, target regions and primers on the assay.
 * Changes made in the primer view are pushed into the assay, and are rolled back when the assay
 * rejects them or the user declines to clear results. Change events from the assay and its
 * sequence are mirrored back into the primer view, the editor, the menus and the title bar. All
 * handlers share the assay, primerView, sequenceEditor, mode and tab fields, and the menu-enable
 * properties are read from the same state.
 */
using System;
using System.Collections.Generic;
using FrameworkAssayDesign;
using Telvonix.Gui;
using Telvonix.SequenceFramework;
using Telvonix.SequenceFramework.Analysis;
using Telvonix.SequenceFramework.Sequence;
using Telvonix.SequenceFramework.Exceptions;
using Telvonix.Gui.Controls;

namespace GUIAssayDesign
{
    public partial class AssayWindow : System.Windows.Forms.Form
    {
        /// <summary>
        /// Backing delegate for VisibleRegionChanged; VisibleSequenceRegionChanged invokes it with
        /// this window as sender, so subscribers get the window rather than the primer view.
        /// </summary>
        private EventHandler visibleRegionChanged;
        /// <summary>
        /// Backing delegate for PolymorphismSelected; primerView_PolymorphismClick passes the
        /// clicked polymorphism and its args through unchanged.
        /// </summary>
        private PrimerViewControl.PolymorphismClickDelegate polymorphismSelected;
        /// <summary>
        /// Backing delegate for CurrentEditorChanged, kept private and reached only through the
        /// explicit add and remove accessors below.
        /// </summary>
        private EventHandler<CurrentEditorChangedEventArgs> currentEditorChanged;

        /// <summary>
        /// Explicit accessors keep the delegate in a private field, so the window can test it for
        /// null and invoke it itself.
        /// </summary>
        public event EventHandler VisibleRegionChanged
        {
            add { visibleRegionChanged += value; }
            remove { visibleRegionChanged -= value; }
        }

        public event PrimerViewControl.PolymorphismClickDelegate PolymorphismSelected
        {
            add { polymorphismSelected += value; }
            remove { polymorphismSelected -= value; }
        }

		public event EventHandler<CurrentEditorChangedEventArgs> CurrentEditorChanged
		{
			add { currentEditorChanged += value; }
			remove { currentEditorChanged -= value; }
		}

		#region Accessor methods
		
        /// <summary>
        /// Exposes the rich text box inside the sequence editor, so callers can read or change its
        /// selection directly.
        /// </summary>
        public Telvonix.Gui.Controls.ExtendedRichTextBox SequenceEditTextBox
        {
            get { return sequenceEditor.SequenceEdit; }
        }

		public ProjectWindow ParentProject
        {
            get { return parentProject; }
        }
		
		public FrameworkAssayDesign.CAssay AssayObject
		{
			get { return assay; }
            set { assay = value; }
		}

        /// <summary>
        /// Scrolls the graphic view to the position and puts a zero-length caret at the same base
        /// in the text editor. In Edit mode the editor shows the sequence as typed, so the position
        /// is first mapped from preferred-allele to typed coordinates; in other modes it is used as
        /// is. Any exception is swallowed, so a failing call reports nothing to the caller.
        /// </summary>
        public void CenterPosition(int position)
        {
            try
            {
                primerView.CenterPosition(position);              
                sequenceEditor.SequenceEdit.Select(mode == Mode.Edit ? assay.Sequence.TemplateSequence.PositionMapper(position, SequenceOutputNotation.PreferredAllele, SequenceOutputNotation.AsTyped) : position, 0);
            }
            catch{}
        }

		/// <summary>
		/// Region currently visible in the graphic primer view; the text editor's scroll state
		/// plays no part.
		/// </summary>
		public Region VisibleSequenceRegion
		{
			get 
			
			{
				return primerView.VisibleRegion;
			}
		}
		
		

		public PrimerViewControl PrimerView
		{
			get { return this.primerView; }
		}


		/// <summary>
		/// Each of the four primer-menu properties calls ShouldEnablePrimerSetting, which fills all
		/// four flags at once, and returns only its own flag, so reading all four evaluates the
		/// rule four times.
		/// </summary>
		public bool PCRPrimerMenuEnabled
		{
			get
			{
                bool shouldEnableSetNoBiotinPrimer,
				     shouldEnableSetBiotinPrimer,
				     shouldEnableSetSeqPrimer,
					 shouldEnablePCRPrimerMenu;

                ShouldEnablePrimerSetting(out shouldEnablePCRPrimerMenu, out shouldEnableSetBiotinPrimer, out shouldEnableSetNoBiotinPrimer, out shouldEnableSetSeqPrimer);
                return shouldEnablePCRPrimerMenu;  
			}
		}


		public bool SetNoBiotinPCRPrimerEnabled
		{
			get
			{
                bool shouldEnableSetNoBiotinPrimer,
				     shouldEnableSetBiotinPrimer,
				     shouldEnableSetSeqPrimer,
					 shouldEnablePCRPrimerMenu;

                ShouldEnablePrimerSetting(out shouldEnablePCRPrimerMenu, out shouldEnableSetBiotinPrimer, out shouldEnableSetNoBiotinPrimer, out shouldEnableSetSeqPrimer);
                return shouldEnableSetNoBiotinPrimer;  
			}
		}


		public bool SetBiotinPCRPrimerEnabled
		{
			get
			{
                bool shouldEnableSetNoBiotinPrimer,
				     shouldEnableSetBiotinPrimer,
				     shouldEnableSetSeqPrimer,
					 shouldEnablePCRPrimerMenu;

                ShouldEnablePrimerSetting(out shouldEnablePCRPrimerMenu, out shouldEnableSetBiotinPrimer, out shouldEnableSetNoBiotinPrimer, out shouldEnableSetSeqPrimer);
                return shouldEnableSetBiotinPrimer;  
			}
		}


		public bool SetSeqPrimerEnabled
		{
			get
			{
                bool shouldEnableSetNoBiotinPrimer,
				     shouldEnableSetBiotinPrimer,
				     shouldEnableSetSeqPrimer,
					 shouldEnablePCRPrimerMenu;

                ShouldEnablePrimerSetting(out shouldEnablePCRPrimerMenu, out shouldEnableSetBiotinPrimer, out shouldEnableSetNoBiotinPrimer, out shouldEnableSetSeqPrimer);
                return shouldEnableSetSeqPrimer;  
			}
		}

        /// <summary>
        /// The region flags each delegate to their own predicate method, so the enabling rules live
        /// in those methods.
        /// </summary>
        public bool SetForwardPCRRegionEnabled
		{
			get
			{
	            return ShouldEnableSetForwardPCRRegion();
			}
		}

		public bool SetReversePCRRegionEnabled
		{
			get
			{
	            return ShouldEnableSetReversePCRRegion();
			}
		}

		public bool ClearPCRRegionsEnabled
		{
			get
			{
				return ShouldEnableClearPCRRegions();
			}
		}

		/// <summary>
		/// Uses the same predicate as ClearPCRRegionsEnabled, so the two menu items are always
		/// enabled together.
		/// </summary>
		public bool ViewPCRRegionsEnabled
		{
			get
			{
				return ShouldEnableClearPCRRegions();
			}
		}

		public bool ClearTargetRegionEnabled
		{
			get
			{
				return ShouldEnableClearTargetRegion();
			}
		}

		public bool SetTargetRegionEnabled
		{
			get
			{
				return ShouldEnableSetTargetRegion();
			}
		}

		/// <summary>
		/// Primer view options and zoom are enabled only while the graphic tab tpSequence is
		/// selected.
		/// </summary>
		public bool PrimerViewOptionsMenuEnabled
		{
			get
			{
		        return (tcSequence.SelectedTab == tpSequence);
			}
		}

		public bool ZoomMenuEnabled
		{
			get
			{
		       return (tcSequence.SelectedTab == tpSequence);
			}
		}

		#endregion

		/// <summary>
		/// Reads the selection from the graphic view when window is exactly "primerView", otherwise
		/// from the text editor. Returns true only if neither end of the selection falls strictly
		/// inside a polymorphism. Example: a polymorphism at 10 with a 3-character preferred allele
		/// spans 10..13; a start of 11 gives false, while 10 or 13 count as outside. With no
		/// polymorphisms the loop never runs and the result stays false.
		/// </summary>
		private bool regionNotInsidePoly(string window)
		{
			int ss, sl;
			if(window=="primerView")
			{
				ss = primerView.SelectionStart;
				sl = primerView.SelectionLength;
			}
			else
			{
				ss = sequenceEditor.SequenceEdit.SelectionStart;
				sl = sequenceEditor.SequenceEdit.SelectionLength;
			}
			bool result = false;
			// Each clear polymorphism sets result to true, but the first one that cuts the
			// selection sets false and ends the loop, so a single overlap decides the answer.
			System.Collections.ICollection ic = assay.Sequence.GetPolymorphisms();
		
			foreach ( CPolymorphism snp in ic )
			{
				int pos = snp.Position;
				int len = snp.PreferredAllele.Length;
				if ( ss > pos && ss < pos + len || ss + sl > pos && ss + sl < pos + len )
				{
					result = false;
					break;
				}
				else
				{
					result = true;
				}
			}
			
			return result;
		}

        /// <summary>
        /// Widens the text editor selection so it does not cut through a polymorphism; Select is
        /// called only when AdjustSelection reports a change.
        /// </summary>
        void AdjustTextEditSelection()
        {
            int ts = sequenceEditor.SequenceEdit.SelectionStart;
            int tl = sequenceEditor.SequenceEdit.SelectionLength;

            if (AdjustSelection(ref ts, ref tl))
            {
                sequenceEditor.SequenceEdit.Select(ts, tl);
            }        
        }

        /// <summary>
        /// Takes the selection from the tab in front. The graphic view needs a positive length and
        /// the text editor selection is taken as is; any other tab shows a message naming the tabs
        /// to use, worded differently for CpG assays, and stops. The selection then becomes the
        /// forward or reverse PCR region, or the target region after a validity check against the
        /// active primers.
        /// </summary>
        private void SetRegions(SequenceRegion region)
        {
            int selectionStart = 0;
            int selectionLength = 0;

            if ( tcSequence.SelectedTab == tpSequence )
            {
                selectionStart = this.primerView.SelectionStart;
                selectionLength = this.primerView.SelectionLength;

                // In the graphic view a negative length is rejected here too, since the later
                // check only catches zero.
                if ( this.primerView.SelectionLength <= 0 )
                {
                    System.Windows.Forms.MessageBox.Show(this, "Please, mark a region", AssayWindow.POPUPCAPTION,
                        System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                    return;
                }
            }
            else if ( tcSequence.SelectedTab == tpTextEdit )
            {
                selectionStart = sequenceEditor.SequenceEdit.SelectionStart;
                selectionLength = sequenceEditor.SequenceEdit.SelectionLength;
            }
            else
            {
                string caption;
                switch ( this.AssayObject.ApplicationType )
                {
                    case Telvonix.SequenceFramework.Analysis.AssayType.CPG:
                        caption = "Please switch to Graphic View or Converted Sequence tab to mark a region";
                        break;
                    default:
                        caption = "Please switch to Graphic View or Sequence Editor tab to mark a region";
                        break;
                }
                System.Windows.Forms.MessageBox.Show(this, caption, AssayWindow.POPUPCAPTION, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
                return;
            }


            // Catches an empty text editor selection and a negative start from either view.
            if ( selectionLength == 0 || selectionStart < 0 )
            {
                System.Windows.Forms.MessageBox.Show(this, "Please mark a region", AssayWindow.POPUPCAPTION,
                    System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                return;
            }

            if ( region == SequenceRegion.ForwardPCRRegion )
            {
                assay.Sequence.ForwardPCRPrimerRegion = new Region(selectionStart, selectionLength);
            }
            else if ( region == SequenceRegion.ReversePCRRegion )
            {
                assay.Sequence.ReversePCRPrimerRegion = new Region(selectionStart, selectionLength);
            }
            else if ( region == SequenceRegion.Target )
            {

				Region r = new Region(selectionStart, selectionLength);

				// The target is checked against the current sequencing and PCR primers before it
				// is stored; a non-empty error text throws PyroException, so neither the sequence
				// nor the view is touched.
				string error = assay.CheckPrimerValidity(assay.ActiveSequencingPrimer, assay.ActiveFwdPCRPrimer, assay.ActiveRevPCRPrimer, r);

				if(error.Length > 0)
				{
                    throw new PyroException(error);
				}
				
				// if validity check succeeds, then carry on
				
				this.assay.Sequence.TargetRegion = r;

				// The sequence and the graphic view receive the same Region instance.
				this.primerView.TargetRegion = r;
            }
        }

        /// <summary>
        /// Grows a selection so that neither end lands strictly inside a polymorphism, whose span
        /// runs from Position over the length of its string form. A start inside moves back to the
        /// polymorphism start and keeps the original stop; a stop inside moves forward to the
        /// polymorphism stop. Example: a 5-character polymorphism at 20 spans 20..25, so the
        /// selection 22..30 becomes start 20, length 10. Zero or negative lengths are left alone
        /// and return false.
        /// </summary>
        private bool AdjustSelection(ref int sStart, ref int sLength)
        {
            bool adjusted = false;

            if (sLength > 0)
            {
                // These keep the original ends, so every polymorphism is tested against the
                // unadjusted selection even after sStart has moved.
                int selectionStart = sStart;
                int selectionStop = sStart + sLength;

                System.Collections.ICollection ic = this.assay.Sequence.GetPolymorphisms();

                foreach (CPolymorphism snp in ic)
                {
                    int polyStart = snp.Position;
                    int polyStop = polyStart + snp.ToString().Length;


                    if (selectionStart > polyStart && selectionStart < polyStop)
                    {
                        sStart = polyStart;
                        sLength = selectionStop - sStart;
                        adjusted = true;
                    }

                    if (selectionStop > polyStart && selectionStop < polyStop)
                    {
                        // The new length is measured from sStart, which an earlier polymorphism in
                        // this loop may already have moved back.
                        sLength = polyStop - sStart;
                        adjusted = true;
                    }
                }
            }

            return adjusted;
        }

        /// <summary>
        /// Progress events can come from any assay; only those for this window's assay update the
        /// bar and status text. Maximum is set before Value, so the index is checked against the
        /// new count rather than the old one.
        /// </summary>
        private void OnAnalysisProgress(CAssay assay, Telvonix.SequenceFramework.Analysis.ProgressObject po, string currentAnalysis, EventArgs e)
        {
            if (assay == this.assay)
            {
                pbAnalys.Maximum = po.Count;
                pbAnalys.Value = po.Index;
                sbpErrorText.Text = currentAnalysis;
            }
        }


		/// <summary>
		/// Analysis results are always cleared. The flags add the active primer set and the unlocked
		/// primers. Returns false when the assay declines, for instance when the user cancels.
		/// </summary>
		public bool ClearAnalysisResults(string message, bool forceRemovalOfActivePrimerSet, bool clearUnlockedPrimers)
        {
            // The flags combine with bitwise OR; both switches true gives AnalysisResults |
            // ActivePrimerSet | UnlockedPrimers.
            CAssay.WhatToClear clear = CAssay.WhatToClear.AnalysisResults;
            if (forceRemovalOfActivePrimerSet)
            {
                clear |= CAssay.WhatToClear.ActivePrimerSet;
            }
            if (clearUnlockedPrimers)
            {
                clear |= CAssay.WhatToClear.UnlockedPrimers;
            }

            return assay.ClearAnalysisResults(message, clear);
		}


		/// <summary>
		/// True when pos is at or before the target start. With an empty target, no position counts
		/// as upstream or downstream.
		/// </summary>
		private bool IsUpstream(int pos)
		{
			if (assay.Sequence.TargetRegion.IsEmpty)
			{
				return false;
			}

			if (pos <= assay.Sequence.TargetRegion.Start)
			{
				return true;
			}

			return false;
		}
		
		/// <summary>
		/// True when pos is at or after the target end; always false while the target is empty.
		/// </summary>
		private bool IsDownstream(int pos)
		{
			if (assay.Sequence.TargetRegion.IsEmpty)
			{
				return false;
			}

			if (pos >= assay.Sequence.TargetRegion.End)
			{
				return true;
			}
		
			return false;
		}
		
		/// <summary>
		/// A graphic-view selection ending at or before the target becomes a forward sequencing
		/// primer and marks the reverse PCR primer as biotinylated. One starting at or after the
		/// target end becomes a reverse sequencing primer and marks the forward PCR primer. The
		/// primer is set and locked only when the extracted bases and the preferred sequence are
		/// non-empty, but the biotin choice changes either way. Any other selection, including
		/// every selection when there is no target, throws.
		/// </summary>
		public void SetSequencingPrimer()
		{
			PrimingPosition pp = new PrimingPosition();

			try
			{
				if (IsUpstream(primerView.SelectionStart + primerView.SelectionLength))
				{
					// The forward extraction starts at the selection start; the priming position
					// comes back through the ref argument and is copied onto the primer.
					string bases = PrimerCandidateGenerator.ConvertSNPToBase(assay.Sequence.TemplateSequence.ForwardPrimerSequence(primerView.SelectionStart, primerView.SelectionLength, ref pp));
				
					if (bases.Length > 0 && assay.Sequence.Preferred.Length > 0)
					{
						SequencingPrimer sp = new SequencingPrimer(bases, assay.Sequence.TemplateSequence, false);
						sp.PrimingPosition = pp;

						assay.SetActiveSequencingPrimer(sp);
                        assay.ActiveSeqPrimerLocked = true;
					}				
	
					assay.BiotinylatedPrimer = PrimerType.ReversePCRPrimer;
				}
				else if (IsDownstream(primerView.SelectionStart))
				{
					// The reverse extraction is given the selection end rather than its start,
					// together with the length.
					string bases = PrimerCandidateGenerator.ConvertSNPToBase(assay.Sequence.TemplateSequence.ReversePrimerSequence(primerView.SelectionStart + primerView.SelectionLength, primerView.SelectionLength, ref pp));
									
					if (bases.Length > 0 && assay.Sequence.Preferred.Length > 0)
					{
						SequencingPrimer sp = new SequencingPrimer(bases, assay.Sequence.TemplateSequence, true);
						sp.PrimingPosition = pp;

						assay.SetActiveSequencingPrimer(sp);
                        assay.ActiveSeqPrimerLocked = true;
					}				

					assay.BiotinylatedPrimer = PrimerType.ForwardPCRPrimer;
					
				}
				else
				{
					throw new PyroException("Could not set sequencing primer");
				}
			}
			catch(Exception e)
			{
				// Every failure, including the one thrown just above, is rewrapped as
				// PyroException with the original kept as inner exception.
				throw new PyroException("Could not set sequencing primer: " + e.Message, e);
			}
		}

		/// <summary>
		/// Picks the direction from where the graphic-view selection lies: ending at or before the
		/// target gives forward, starting at or after the target end gives reverse. With no target,
		/// the selection must lie wholly inside the forward or, failing that, the reverse PCR
		/// region. Anything else leaves PrimerType.None and throws.
		/// </summary>
		public void SetPCRPrimer(bool biotin)
		{
			PrimingPosition pp = new PrimingPosition();
			int selectionStart = primerView.SelectionStart;
			int selectionLength = primerView.SelectionLength;

			int endPosition = selectionStart + selectionLength;
			// Clamps the end to the template length. Example: template length 100, start 95,
			// length 10 gives end 100 and length 5.
			if (endPosition > assay.Sequence.TemplateSequence.Length)
			{
				//adjust the last click position to fall just past the end of template
				endPosition = assay.Sequence.TemplateSequence.Length;
				selectionLength = endPosition - selectionStart;
			}
			
			PrimerType primerType = PrimerType.None;

			if (IsUpstream(endPosition))
			{
				primerType = PrimerType.ForwardPCRPrimer;
			}
			else if (IsDownstream(selectionStart))
			{
				primerType = PrimerType.ReversePCRPrimer;
			}
			else if ( assay.Sequence.TargetRegion.IsEmpty )
			{
				if ( selectionStart >= assay.Sequence.ForwardPCRPrimerRegion.Start && endPosition <= assay.Sequence.ForwardPCRPrimerRegion.End )
				{
					primerType = PrimerType.ForwardPCRPrimer;
				}
				else if ( selectionStart >= assay.Sequence.ReversePCRPrimerRegion.Start && endPosition <= assay.Sequence.ReversePCRPrimerRegion.End )
				{
					primerType = PrimerType.ReversePCRPrimer;
				}
			}

			switch (primerType)
			{
				case PrimerType.ForwardPCRPrimer:

					try
					{
						string bases = PrimerCandidateGenerator.ConvertSNPToBase(assay.Sequence.TemplateSequence.ForwardPrimerSequence(selectionStart, selectionLength, ref pp));
					
						if (bases.Length > 0 && assay.Sequence.Preferred.Length > 0)
						{
							PCRPrimer fp = new PCRPrimer(bases, assay.Sequence.TemplateSequence, false);
							fp.PrimingPosition = pp;
							assay.SetActiveFwdPCRPrimer(fp);
							assay.ActiveFwdPrimerLocked = true;
						}	

						// Turning biotin off clears the mark only when it sits on this primer, so
						// a biotinylated reverse primer stays marked when a non-biotin forward
						// primer is set.
						if (biotin)
						{
							assay.BiotinylatedPrimer = PrimerType.ForwardPCRPrimer;
						}
						else if (!biotin && assay.BiotinylatedPrimer == PrimerType.ForwardPCRPrimer)
						{
							assay.BiotinylatedPrimer = PrimerType.None;
						}
					}
					catch(Exception e)
					{
						throw new PyroException("Could not set PCR primer: " + e.Message);
					}

					break;
				
				case PrimerType.ReversePCRPrimer:
					try
					{
					    // The reverse extraction is given the clamped end and length, matching the
					    // call in SetSequencingPrimer.
					    string bases = PrimerCandidateGenerator.ConvertSNPToBase(assay.Sequence.TemplateSequence.ReversePrimerSequence(endPosition, selectionLength, ref pp));
					
						if (bases.Length > 0 && assay.Sequence.Preferred.Length > 0)
						{
							PCRPrimer rp = new PCRPrimer(bases, assay.Sequence.TemplateSequence, true);
							rp.PrimingPosition = pp;
							assay.SetActiveRevPCRPrimer(rp);
							assay.ActiveRevPrimerLocked = true;
						}				

						if (biotin)
						{
							assay.BiotinylatedPrimer = PrimerType.ReversePCRPrimer;
						}
						else if (!biotin && assay.BiotinylatedPrimer == PrimerType.ReversePCRPrimer)
						{
							assay.BiotinylatedPrimer = PrimerType.None;
						}
					}
					catch(Exception e)
					{
						throw new PyroException("Could not set PCR primer: " + e.Message);
					}
					break;
				
				default :
					throw new PyroException("Could not set PCR primer");								
			}
		}

		/// <summary>
		/// Builds the title from the assay name, adds the polymorphism names while the target
		/// region has non-zero length, and appends the application type in parentheses, with
		/// Genotyping shown as SNP. Example: assay A with a target over rs1 gives "A - rs1 (SNP)".
		/// </summary>
		private void  UpdateWindowTitle()
        {
            string sequenceTitle;
            if ( assay.Sequence.TargetRegion.Length != 0 )
            {
                sequenceTitle = assay.AssayName + " - " + assay.Sequence.PolyNames;
            }
            else
            {
                sequenceTitle = assay.AssayName;
            }

            string applicationType = (AssayObject.ApplicationType == Telvonix.SequenceFramework.Analysis.AssayType.Genotyping) ? "SNP" : AssayObject.ApplicationType.ToString();

            this.Text = string.Format("{0} ({1})", sequenceTitle, applicationType);
        }
		
		/// <summary>
		/// Name, path, target-region and polymorphism-name changes all rebuild the whole title
		/// through UpdateWindowTitle.
		/// </summary>
		private void OnAssayNameChange(CAssay assay, System.EventArgs e) 
		{
			UpdateWindowTitle();
		}
		
		/// <summary>
		/// Shows the exception message in an exclamation box owned by this window; the primer-view
		/// handlers call it after rolling a change back.
		/// </summary>
		void ShowEventErrorMessage(Exception ex)
		{
			System.Windows.Forms.MessageBox.Show(this, ex.Message, POPUPCAPTION, 
				System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
			
		}


		/// <summary>
		/// Asks to clear analysis results only when combination results exist; otherwise returns
		/// true at once. False means the assay declined the clear.
		/// </summary>
		bool ClearBeforePrimerView_PrimerChange()
		{
			bool result;
			if ((assay.Results.CombinationResults != null) && (assay.Results.CombinationResults.Count > 0))
			{
				result = ClearAnalysisResults("Assay results will be lost if primer is changed.\nDo you want to proceed?", false, false);
			}
			else
			{
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Pushes the primer edited in the graphic view into the assay and locks it. If the assay
		/// rejects it, the view is reset to the assay's current forward primer before the error is
		/// shown, so the view and the assay agree again.
		/// </summary>
		private void primerView_FwdPCRPrimerChanged(object o, EventArgs e)
		{
		    try
            {
		        PCRPrimer updatedFwdPrimer = primerView.ForwardPCRPrimer;
                assay.SetActiveFwdPCRPrimer( updatedFwdPrimer );
                assay.ActiveFwdPrimerLocked = true;
            }
            catch ( Exception ex )
            {
                primerView.ForwardPCRPrimer = assay.ActiveFwdPCRPrimer;
                ShowEventErrorMessage( ex );
            }
		}

		/// <summary>
		/// Same push-and-rollback pattern as the forward handler, for the reverse PCR primer.
		/// </summary>
		private void primerView_RevPCRPrimerChanged(object o, EventArgs e)
		{
            try
            {	
                PCRPrimer updatedRevPCRPrimer = primerView.ReversePCRPrimer;
                assay.SetActiveRevPCRPrimer( updatedRevPCRPrimer );
                assay.ActiveRevPrimerLocked = true;
            }
            catch ( Exception ex)
            {
                primerView.ReversePCRPrimer = assay.ActiveRevPCRPrimer;
                ShowEventErrorMessage( ex );
            }
        }

		/// <summary>
		/// Same push-and-rollback pattern, for the sequencing primer.
		/// </summary>
		private void primerView_SequencingPrimerChanged(object o, EventArgs e)
		{
            try
            {
                // Sets the currently locked primer or primer set to the primer view value
                SequencingPrimer updatedSeqPrimer = primerView.SequencingPrimer;
                assay.SetActiveSequencingPrimer( updatedSeqPrimer );
                assay.ActiveSeqPrimerLocked = true;
			}
            catch ( Exception ex )
            {
                primerView.SequencingPrimer = assay.ActiveSequencingPrimer;
                ShowEventErrorMessage( ex );
            }
		}

        /// <summary>
        /// Completion and failure both re-enable the controls and clear the status text; the
        /// progress bar keeps the values OnAnalysisProgress last set.
        /// </summary>
        private void OnPrimerDesignComplete(CAssay assay, EventArgs e)
        {
            EnableControls();
            sbpErrorText.Text = string.Empty;
        }

        private void OnPrimerDesignFailed(CAssay assay, EventArgs e)
        {
            EnableControls();
            sbpErrorText.Text = string.Empty;  
        }


        /// <summary>
        /// Caches the preferred and representation strings and refreshes the parse button in Parse
        /// mode. The graphic view then gets the template with the CpG-converted bases, or has its
        /// template cleared when the preferred sequence is empty. The text editor is reloaded with
        /// the template either way, and the bisulfite controls are highlighted again.
        /// </summary>
        private void OnSequenceChanged(CSequence sequence, EventArgs e)
        {
            parsedSequence = sequence.Preferred;
            representationSequence = sequence.Representation;
            if (mode == Mode.Parse) // Sets the picture on the Parse Sequences button according to whether or not the sequence has been parsed.
            {
                setParseAppearance();
            }


            if (parsedSequence.Length > 0)
            {
                this.primerView.SetTemplate(assay.Sequence.TemplateSequence, assay.CpGConvertedBases );
            }
            else
            {
                this.primerView.Template = null;
            }
            
            this.primerView.Refresh();
            this.sequenceEditor.SequenceEdit.SetSequence(sequence.TemplateSequence);
            HiglightBisulfiteControlsInConvertedEditor();
        }

        /// <summary>
        /// Re-raises the primer view's change with this window as sender; the null test skips the
        /// call when nobody has subscribed.
        /// </summary>
        private void VisibleSequenceRegionChanged(object o, System.EventArgs e)
		{
			if ( this.visibleRegionChanged != null )
			{
			    visibleRegionChanged(this, e);
            }
		}

        /// <summary>
        /// A region dragged in the graphic view is kept only if clearing analysis results and
        /// unlocked primers is accepted. Otherwise, or on a PyroException, the view is reset to the
        /// region stored on the sequence. Other exception types are not caught here.
        /// </summary>
        private void primerView_ForwardPCRPrimerRegionChanged(object o, EventArgs args)
		{
			try 
            {
                if (ClearAnalysisResults("Assay results will be lost if forward PCR region is changed.\nDo you want to proceed?", false, true))
			    {
			        assay.Sequence.ForwardPCRPrimerRegion = this.primerView.ForwardPCRPrimerRegion;
				}
			    else
			    {
			        this.primerView.ForwardPCRPrimerRegion = assay.Sequence.ForwardPCRPrimerRegion;
			    }
			}
			catch(PyroException e)
			{
			    primerView.ForwardPCRPrimerRegion = assay.Sequence.ForwardPCRPrimerRegion;
				ShowEventErrorMessage(e);
			}
		}

		/// <summary>
		/// Same accept-or-rollback pattern, for the reverse PCR region.
		/// </summary>
		private void primerView_ReversePCRPrimerRegionChanged(object o, EventArgs args)
		{
			try 
            {
                if (ClearAnalysisResults("Unlocked primers and assay results will be lost if reverse PCR region is changed.\nDo you want to proceed?", false, true))
                {
                    assay.Sequence.ReversePCRPrimerRegion = this.primerView.ReversePCRPrimerRegion;
                }
                else
                {
                    this.primerView.ReversePCRPrimerRegion = assay.Sequence.ReversePCRPrimerRegion;
                }
            }
			catch(PyroException e)
			{
			    primerView.ReversePCRPrimerRegion = assay.Sequence.ReversePCRPrimerRegion;
				ShowEventErrorMessage(e);
			}
        }

        /// <summary>
        /// Forwards a polymorphism click to PolymorphismSelected subscribers; any exception they
        /// throw is swallowed here.
        /// </summary>
        private void primerView_PolymorphismClick(Polymorphism poly, EventArgs args)
        {   
            try 
            {
                if (this.polymorphismSelected != null)
                {
                    this.polymorphismSelected(poly, args);
                }
            }
            catch{}
        }


        /// <summary>
        /// Uses the general assay menu when no primer was hit and the primer menu otherwise, and
        /// stores the hit target in activeMouseTarget; exceptions are swallowed.
        /// </summary>
        private void primerView_RightMouseButtonUp(MouseTarget t, Primer p)
        {
            try
            {
                if (p == null)
                {
                   primerView.ContextMenu = this.cmAssayMenu;
                }
                else
                {
                    primerView.ContextMenu = this.cmPrimerViewPrimerClick;
                }

                this.activeMouseTarget = t;
            }
            catch{}
        }
		
		/// <summary>
		/// Region changes on the sequence are copied into both the graphic view and the text
		/// editor, so the two views show the same regions.
		/// </summary>
		private void OnForwardPCRRegionChanged(CSequence csequence, EventArgs e)
		{
            this.primerView.ForwardPCRPrimerRegion = csequence.ForwardPCRPrimerRegion;
            this.sequenceEditor.SequenceEdit.ForwardPCRPrimerRegion = csequence.ForwardPCRPrimerRegion;
		}
		
		private void OnReversePCRRegionChanged(CSequence csequence, EventArgs e)
		{
            this.primerView.ReversePCRPrimerRegion = csequence.ReversePCRPrimerRegion;
            this.sequenceEditor.SequenceEdit.ReversePCRPrimerRegion = csequence.ReversePCRPrimerRegion;
		}

		/// <summary>
		/// The title is rebuilt as well because it shows polymorphism names only while a target
		/// region is set.
		/// </summary>
		private void OnTargetRegionChanged(CSequence sequence, EventArgs e)
		{
			this.sequenceEditor.SequenceEdit.TargetRegion = sequence.TargetRegion;
			this.primerView.TargetRegion = sequence.TargetRegion;

			UpdateWindowTitle();
		}

		private void OnPolymorphismNameChanged(CSequence sequence, EventArgs e)
		{
			UpdateWindowTitle();
		}
		
		private void OnAssayDescriptionChanged(CAssay cassay, EventArgs e)
		{
			tbDescription.Text = assay.Description;
		}

		private void OnNotesChanged(CAssay cassay, EventArgs e)
		{
			tbNotes.Text = assay.Notes;
		}

		private void OnAssayPathChanged(CAssay cassay, EventArgs e)
		{
			UpdateWindowTitle();
		}
		
		/// <summary>
		/// The menu check mark and the graph visibility both follow
		/// this.assay.MeltTempGraphChecked; the assay argument is not read.
		/// </summary>
		public void OnMeltingTempChanged(CAssay assay, EventArgs e)
        {
            mnuViewMeltingTemperature.Checked = this.assay.MeltTempGraphChecked;
            this.primerView.MeltingTemperatureGraph = this.assay.MeltTempGraphChecked;
		}

		/// <summary>
		/// Builds a new melting-temperature analysis from the candidate generator's
		/// MeltingTemperatureAnalysis node with a PenaltyMaxLinLinMax penalty, then sets the method
		/// and redraws the view.
		/// </summary>
		public void OnTmAlgorithmChanged(Object o, MeltingTemperatureMethod method)
		{
			primerView.MeltingTemperatureAnalysis = new Telvonix.SequenceFramework.Analysis.MeltingTemperatureAnalysis(this.assay.PCRPrimerDesign.PrimerCandidateGenerator.SelectSingleNode("MeltingTemperatureAnalysis"), null, assay.ApplicationType, new Telvonix.SequenceFramework.Analysis.PenaltyMaxLinLinMax());
			primerView.MeltingTemperatureMethod = method;
			primerView.Refresh();
		}


		public void OnFreeEnergyChanged(CAssay assay, EventArgs e)
		{
			mnuViewGibbsFreeEnergy.Checked = this.assay.GibbsGraphChecked;
			this.primerView.FreeEnergyGraph = this.assay.GibbsGraphChecked;			
		}

		/// <summary>
		/// PCR region visibility follows the assay flag through the menu check mark; any exception
		/// is swallowed.
		/// </summary>
		public void OnPCRRegionChanged(CAssay assay, EventArgs e)
		{
            try
            {
	       	    this.mnuViewPCRRegions.Checked = this.assay.PCRRegionsChecked;
                if (mnuViewPCRRegions.Checked)
                {
                    primerView.PrimerRegionState = PrimerRegionState.Visible;
                }
                else
                {
                    primerView.PrimerRegionState = PrimerRegionState.Hidden;
                }
		    }
            catch{}
		}
		
		/// <summary>
		/// AlignOffset is a string parsed once for each view; a non-numeric value makes int.Parse
		/// throw FormatException. The editor text is refreshed only while the first tab is
		/// selected.
		/// </summary>
		public void OnAlignOffsetChanged(CAssay assay, EventArgs e)
		{
			this.primerView.SequenceOffset = int.Parse(assay.AlignOffset);
			sequenceEditor.SequenceEdit.SequenceOffset = int.Parse(assay.AlignOffset);

			if ( this.tcSequence.SelectedIndex == 0 )
			{
				sequenceEditor.SequenceEdit.RefreshText();
			}
		}
                
        
        /// <summary>
        /// The view is updated only for this window's own assay. If this window's forward primer is
        /// null, the browser pane navigates to info.html in the user application data folder.
        /// Errors are swallowed.
        /// </summary>
        public void assay_ActiveFwdPCRPrimerChanged(CAssay a, EventArgs e)
        {
            try
            {
                if (a == this.assay)
                {
                    this.primerView.ForwardPCRPrimer = this.assay.ActiveFwdPCRPrimer;
                }

                if (assay.ActiveFwdPCRPrimer == null)
                {
                    this.Navigate(System.Windows.Forms.Application.UserAppDataPath+ "\\info.html");
                }
            }
            catch{}
        }
        
        /// <summary>
        /// Same pattern as the forward handler, for the reverse PCR primer.
        /// </summary>
        public void assay_ActiveRevPCRPrimerChanged(CAssay a, EventArgs e)
        {
            try
            {
                if (a == this.assay)
                {
                    this.primerView.ReversePCRPrimer = this.assay.ActiveRevPCRPrimer;
                }

                if (assay.ActiveRevPCRPrimer == null)
                {
                    this.Navigate(System.Windows.Forms.Application.UserAppDataPath + "\\info.html");
                }
            }
            catch{}
        }

        /// <summary>
        /// Same pattern, for the sequencing primer.
        /// </summary>
        public void assay_ActiveSequencingPrimerChanged(CAssay a, EventArgs e)
        {
            try
            {
                if (a == this.assay )
                {
                    this.primerView.SequencingPrimer = this.assay.ActiveSequencingPrimer;
                }

                if (assay.ActiveSequencingPrimer == null)
                {
                    this.Navigate(System.Windows.Forms.Application.UserAppDataPath + "\\info.html");
                }
            }
            catch{}
        }

        /// <summary>
        /// Shows the changed date and time in short formats, and only for this window's own assay.
        /// </summary>
        public void updateChangedDateLabel(CAssay a, EventArgs e)
        {
            if (a == this.assay)
            {
                lblModifiedDate.Text = a.ChangedDate.ToShortDateString() + " " + a.ChangedDate.ToShortTimeString();
            }
        }
    }
}
