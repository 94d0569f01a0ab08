using System;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using System.Xml;
using System.Reflection;
using System.Text.RegularExpressions;
using FrameworkAssayDesign;
using Telvonix.SequenceFramework.Analysis;
using Telvonix.Gui.Controls;
using Telvonix.SequenceFramework.Sequence;
using System.ComponentModel;
namespace GUIAssayDesign
{
	public partial class MainWindow : Form
	{
		#region Event Handlers For Edit Popup Menu
		/// <summary>
		/// Will call the Copy() function for the textbox that is currently in focus.
		/// </summary>
		private void mnCopy_Click(object sender, System.EventArgs e)
		{
			try
			{
				object obj = SingletonEventManager.Instance.LastFocusedObject;
				if (obj is TextBox)
				{
					((TextBox)obj).Copy();
				}
				else if(obj is ExtendedRichTextBox)
				{
					((ExtendedRichTextBox)obj).Copy();
				}
                else if (obj is PrimerViewControl)
                {
                    ((PrimerViewControl)obj).Copy();
                }
			}
			catch
			{
			}
		}

		/// <summary>
		/// Will call the Paste() function for the textbox that is currently in focus.
		/// </summary>
		private void mnPaste_Click(object sender, System.EventArgs e)
		{
			try
			{
				object obj = SingletonEventManager.Instance.LastFocusedObject;
				if (obj is TextBox)
				{
					// The three primer boxes are recognised by their control names. Renaming a
					// control stops multi-primer paste for that box.
					if(((TextBox)obj).Name == "tbCompleteForwardPCRPrimer" || ((TextBox)obj).Name == "tbCompleteReversePCRPrimer" || ((TextBox)obj).Name == "tbCompleteSequencePrimer")
					{
						//Clipboard information is in variable strPaste
						string strPaste;
						strPaste = (string)Clipboard.GetDataObject().GetData(DataFormats.Text);
						//Check if clipboard contained any text
						if (strPaste != "")			
						{
							pastePrimers(strPaste,obj);						
						}	
					}	
					else		
						((TextBox)obj).Paste();	
				}
				else if(obj is ExtendedRichTextBox)
				{
					((ExtendedRichTextBox)obj).Paste();
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Paste primers from clipboard to the textboxes.
		/// </summary>
		/// <param name="strPaste"> The clipboard text. </param>
		/// <param name="sender"> The textbox that the mouse cursor is on and you've clicked with the mouse pointer.</param>
		private void pastePrimers(string strPaste, object sender)
		{
			string sTBname;

			//If the text contains an "ID:" marker, check for sequences following the markers
			Regex r = new Regex("(ID:)", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Compiled );
			// The length of the first match, not a count of markers. An "ID:" marker is three
			// characters, so this is 3 when a marker appears anywhere and 0 when none does.
			int idMarkerLength=r.Match(strPaste).Length;
			// When markers are present the trailing word boundary is dropped, so a base run
			// followed directly by other letters still matches.
			if (idMarkerLength == 3)
				r = new Regex(@".*\b(?<1>[ACGT]+)", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Compiled );
				//Otherwise 
			else
				r = new Regex(@".*\b(?<1>[ACGT]+)\b", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Compiled );

			//	Start where you clicked with the mouse
			sTBname = ((TextBox)sender).Name;

			//Get no of matches
			int numberOfMatches = 0;
			// This first pass only counts matches. The second pass below runs the regex again from
			// the start.
			for (Match m = r.Match(strPaste); m.Success; m = m.NextMatch())
			{
				numberOfMatches++;
			}

			// With zero or one sequence found, the clipboard goes into the box unchanged, through
			// the normal TextBox paste.
			if (numberOfMatches <= 1)
			{
				//Only one primer sequence - paste and exit
				((TextBox)sender).Paste();	
				return;
			}
			
			//If there are more than one primer sequence in the clipboard, paste them into the textbox.
			for (Match m = r.Match(strPaste); m.Success; m = m.NextMatch())
			{
				// This walks forward, reverse, sequencing, then "None", starting at the clicked
				// box. Pasting into the reverse box fills reverse and then sequencing. Once "None"
				// is reached, any further matches fall through and are ignored.
				switch (sTBname)
				{
					case "tbCompleteForwardPCRPrimer":
						// A disabled box keeps its text but still uses up one match, so the next
						// match goes to the next box.
						if (tbCompleteForwardPCRPrimer.Enabled)
						{
							tbCompleteForwardPCRPrimer.Text = m.Groups[1].ToString();
							// This commits the new text to the assay. The setter acts only when
							// the text differs from the active primer.
							SetCompleteForwardPCRPrimer();
						}
						sTBname = "tbCompleteReversePCRPrimer";
						break;
					case "tbCompleteReversePCRPrimer":
						if (tbCompleteReversePCRPrimer.Enabled)
						{
							tbCompleteReversePCRPrimer.Text = m.Groups[1].ToString();
							SetCompleteReversePCRPrimer();
						}
						sTBname = "tbCompleteSequencePrimer";
						break;
					case "tbCompleteSequencePrimer":
						if (tbCompleteSequencePrimer.Enabled)
						{
							tbCompleteSequencePrimer.Text = m.Groups[1].ToString();
							SetCompleteSequencingPrimer();
						}
						sTBname = "None";
						break;
				}


			}
		}

		/// <summary>
		/// Will call the SelectAll() function for the textbox that is currently in focus.
		/// </summary>
		private void mnSelectAll_Click(object sender, System.EventArgs e)
		{
			try
			{
				object obj = SingletonEventManager.Instance.LastFocusedObject;
				if (obj is TextBox)
				{
					((TextBox)obj).SelectAll();
				}
				else if(obj is ExtendedRichTextBox)
				{
					((ExtendedRichTextBox)obj).SelectAll();
				}
                else if (obj is PrimerViewControl)
                {
                    ((PrimerViewControl)obj).SelectAll();
                }
            }
			catch
			{
			}
		}

		private void mnuFind_Click(object sender, EventArgs e)
		{
			try
			{
				if(activeAssayWindow != null) 
				{
					activeAssayWindow.ShowFind();
				}
			}
			catch{}
		}
		#endregion Event Handlers

		/// <summary>
		/// Is called when the edit menu is being popped up.
		/// Will check so that the copy, paste and cut functions are enabled/disabled correctly.
		/// </summary>
		private void mnEdit_Popup(object sender, System.EventArgs e)
		{
			try
			{
				// Find is offered only when an assay window is active and reports that it can
				// search.
				mnuFind.Enabled = activeAssayWindow != null ? activeAssayWindow.CanDoFind : false;
				object obj = SingletonEventManager.Instance.LastFocusedObject;
				if (obj is TextBox)
				{
					TextBox tb = (TextBox)obj;
					mnPaste.Enabled = true;
					// Copy and cut need a selection. Select All is offered only while some text is
					// still unselected.
					if (tb.SelectionLength > 0)
					{
						mnCopy.Enabled = true;
						mnCut.Enabled = true;
					}
					else
					{
						mnCopy.Enabled = false;
						mnCut.Enabled = false;
					}
					if (tb.SelectionLength == tb.Text.Length)
					{
						mnSelectAll.Enabled=false;
					}
					else
					{
						mnSelectAll.Enabled=true;
					}
				}
				else if(obj is ExtendedRichTextBox)
				{
					ExtendedRichTextBox tb = (ExtendedRichTextBox)obj;
					mnPaste.Enabled = true;
					if (tb.SelectionLength > 0)
					{
						mnCopy.Enabled = true;
						mnCut.Enabled = true;
					}
					else
					{
						mnCopy.Enabled = false;
						mnCut.Enabled = false;
					}
					if (tb.SelectionLength == tb.Text.Length)
					{
						mnSelectAll.Enabled=false;
					}
					else
					{
						mnSelectAll.Enabled=true;
					}
					// A rich text box painted in the control colour gets no cut or paste, only
					// copy and select.
					if (tb.BackColor == SystemColors.Control)
					{
						mnCut.Enabled = false;
						mnPaste.Enabled = false;
					}
                }
                else if (obj is PrimerViewControl)
                {
                    PrimerViewControl pv = (PrimerViewControl)obj;
                    // The primer view is only read here, so paste and cut are always off.
                    mnPaste.Enabled = false;
                    mnCut.Enabled = false;

                    if (pv.SelectionLength > 0)
                    {
                        mnCopy.Enabled = true;
                    }
                    else
                    {
                        mnCopy.Enabled = false;
                    }
                    if (pv.SelectionLength == pv.Text.Length)
                    {
                        mnSelectAll.Enabled = false;
                    }
                    else
                    {
                        mnSelectAll.Enabled = true;
                    }
                }
                else if (obj is ComboBox)
				{
					ComboBox tb = (ComboBox)obj;
					mnPaste.Enabled = true;
					if (tb.SelectionLength > 0)
					{
						mnCopy.Enabled = true;
						mnCut.Enabled = true;
					}
					else
					{
						mnCopy.Enabled = false;
						mnCut.Enabled = false;
					}
					if (tb.SelectionLength == tb.Text.Length)
					{
						mnSelectAll.Enabled=false;
					}
					else
					{
						mnSelectAll.Enabled=true;
					}				
				}
				else
				{
					// Any other focused object turns off every edit item.
					mnPaste.Enabled = false;
					mnCut.Enabled = false;
					mnCopy.Enabled = false;
					mnSelectAll.Enabled=false;
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Shows the Assay-Report-Window when you click on lblDetails.
		/// </summary>
		private void lblDetails_Click(object sender, System.EventArgs e)
		{
			try
			{
				ShowReport();
			}
			catch 
			{}
		}

		/// <summary>
		/// Will set the active primer set as final if you click on lblFinal.
		/// </summary>
		private void lblFinal_Click(object sender, System.EventArgs e)
		{
			// Marks the currently active primer set as the final one. Any failure, such as no
			// active assay, is swallowed.
			try
			{
				activeAssay.SetFinalPrimerSet(activeAssay.ActivePrimerSet);
			}
			catch{}
		}

		private string FlushInfoToAssay()
		{
			string strRetMess = string.Empty;

			string strMess;
			if(activeAssayWindow != null)
			{
				// The assay window is written first, then this window. Each non-empty message ends
				// with a newline, and the result is empty when both succeed.
				strMess = activeAssayWindow.WriteSequenceInfoToAssay();
				if (strMess != string.Empty)
					strRetMess += strMess + "\n";
			}

			strMess = this.WriteSequenceInfoToAssay();
			if (strMess != string.Empty)
				strRetMess += strMess + "\n";

			return strRetMess;
		}
		
		/// <summary>
		/// Opens up an Load-Assay-Dialog and returns the chosen file-path. Returns an empty string if the dialog was cancelled.
		/// </summary>
		private string SaveOpenXMLPopup(string dialogTitle)
		{
			string[] retVal = SaveOpenXMLPopup(dialogTitle, false);
			// This returns the first chosen path, or an empty string when the dialog was
			// cancelled.
			return retVal.Length == 0 ? string.Empty : retVal[0];
		}
		/// <summary>
		/// Opens up an Load-Assay-Dialog and returns the chosen file-paths. Returns an empty array if the dialog was cancelled.
		/// </summary>
		private string[] SaveOpenXMLPopup(string dialogTitle, bool allowMultiple)
		{
			// The dialog is disposed when the block ends, so the file names are copied out before
			// it closes.
			using (OpenFileDialog sd = new OpenFileDialog())
			{
				sd.Filter = "xml files (*.xml)|*.xml|All files (*.*)|*.*";
				sd.FilterIndex = 1;
				sd.Title = dialogTitle;
				sd.CheckFileExists = true;
				sd.Multiselect = allowMultiple;
				
				if(sd.ShowDialog() == DialogResult.OK)
					return sd.FileNames;
				else
					return new string[0];
			}
		}

		/// <summary>
		/// Opens up an open/save-Dialog and returns the chosen result. 
		/// Returns an empty string if the dialog was cancelled.
		/// </summary>
		private string OpenTextPopup(FileDialog dialog, string dialogTitle)
		{
			// The caller creates the dialog and owns its disposal. Only the filter and title are
			// set here.
			string retVal = "";

			dialog.Filter = "txt files (*.txt)|*.txt|All files (*.*)|*.*";
			dialog.FilterIndex = 1;
			dialog.Title = dialogTitle;
			if (dialog.ShowDialog() == DialogResult.OK)
				retVal = dialog.FileName;
			return retVal;
		}

		private bool UniqueProjectPath(string filePath)
		{
			return true;
		}

		public Form[] CurrentWindows
		{
			get { return MdiChildren; }
		}

		private Telvonix.SequenceFramework.Analysis.SortOrder ConvertSortOrder(string sortOrder)
		{
			// Any text not listed here, including null, sorts by the primer set score.
			if(sortOrder == "PCR Score")
				return Telvonix.SequenceFramework.Analysis.SortOrder.PCRPairScore;
			else if (sortOrder == "Seq Score")
				return Telvonix.SequenceFramework.Analysis.SortOrder.SequencingPrimerScore;
			else if(sortOrder == "Seq Position")
				return Telvonix.SequenceFramework.Analysis.SortOrder.SequencingPrimerPosition;
			else if(sortOrder == "Id")
				return Telvonix.SequenceFramework.Analysis.SortOrder.PrimerSetId;
			else
				return Telvonix.SequenceFramework.Analysis.SortOrder.PrimerSetScore;
		}

		/// <summary>
		/// Writes the user-made changes to the sequence-information-textboxes.
		/// </summary>
		public string WriteSequenceInfoToAssay()
		{
			string retVal = string.Empty;
			// The first setter that throws stops the rest, and its message becomes the return
			// value.
			try
			{
				this.SetCompleteForwardPCRPrimer();
				this.SetCompleteReversePCRPrimer();
				this.SetCompleteSequencingPrimer();
				this.SetPolymorphismName();
			}
			catch(Exception exc)
			{
				retVal = exc.Message;
			}
			return retVal;
		}

		public void PrepareToRunAssay()
		{
			// Modified primers are locked first, so the emptying below only clears primers the
			// design engine will replace.
			if(IsFwdPrimerModified)
				activeAssay.ActiveFwdPrimerLocked = true;
			if(IsRevPrimerModified)
				activeAssay.ActiveRevPrimerLocked = true;
			if(IsSeqPrimerModified)
				activeAssay.ActiveSeqPrimerLocked = true;

			//Empty all unlocked sequences (since they will be replaced by the design-engine)
			if(!activeAssay.ActiveFwdPrimerLocked)
			{
				tbCompleteForwardPCRPrimer.Text = "";
				SetCompleteForwardPCRPrimer();
			}
			if(!activeAssay.ActiveRevPrimerLocked)
			{
				tbCompleteReversePCRPrimer.Text = "";
				SetCompleteReversePCRPrimer();
			}
			if(!activeAssay.ActiveSeqPrimerLocked)
			{
				tbCompleteSequencePrimer.Text = "";
				SetCompleteSequencingPrimer();
			}

			//make locked sequences enabled for using in Primer3 calculations
			if(activeAssay.ActiveFwdPrimerLocked)
				SetCompleteForwardPCRPrimer();
			if(activeAssay.ActiveRevPrimerLocked)
				SetCompleteReversePCRPrimer();
			if(activeAssay.ActiveSeqPrimerLocked)
				SetCompleteSequencingPrimer();
		}

		public AssayType DefaultAssayType
		{
			get
			{
				// A missing, empty or unparsable option falls back to Genotyping. Parsing ignores case.
				try
				{
					string assayType = ProgramOptions.GetOption("DefaultAssayType", "");
					return (AssayType)Enum.Parse(typeof(AssayType), assayType, true);
				}
				catch
				{
					return AssayType.Genotyping;
				}
			}
			set
			{
				ProgramOptions.SetOption("DefaultAssayType", value.ToString());
			}
		}

		public void OperationsEnabled(bool enable)
		{
			try
			{
				//Menus
				this.mnDefaultSettings.Enabled = enable; // not saved with activeAssay, applies to all
				this.mnImportSequence.Enabled = enable;	// overall operation, not specific to an assay		
				this.tbPolyName.Enabled = enable;
				this.tbPosition.Enabled = enable;
				this.tbVariation.Enabled = enable;
				this.cbAlleles.Enabled = enable;

				this.mnSaveAssay.Enabled = enable;
				this.mnSaveAssayAs.Enabled = enable;
				this.mnCloseAssay.Enabled = enable;
				this.mnCloseAll.Enabled = enable;
				this.plPCRandSeqPrimersList.Available = enable;

				this.lblTarget.Enabled = enable;
			}
			catch
			{
			}
		}

		/// <summary>
		/// This appends a separator and an item to the box's existing strip. Calling it twice on
		/// one box adds them twice.
		/// </summary>
		private void AddCopyPrimerSetToContextMenu(PrimerTextBox tb)
		{
			ContextMenuStrip cms = tb.ContextMenuStrip;
			cms.Items.Add(new ToolStripSeparator());
			ToolStripMenuItem tms = new ToolStripMenuItem("Copy Primer Set");
			tms.Click+=new EventHandler(tbPrimersCopyPrimers_Click);
			cms.Items.Add(tms);

			// Every paste into this box is routed through the menu handler so multi-primer
			// clipboards are split. The default paste is then cancelled so the text is not
			// inserted twice.
			tb.Pasting+=new CancelEventHandler((object sender, CancelEventArgs cea)=>
			{
				this.mnPaste_Click(sender, EventArgs.Empty);
				cea.Cancel = true;
			});
		}
		private void tbPrimersCopyPrimers_Click(object sender, EventArgs e)
		{
			// The three primers go out one per line, joined with CRLF, in the same forward,
			// reverse, sequencing order that pastePrimers fills.
			string s = 
				tbCompleteForwardPCRPrimer.Text + "\r\n" + 
				tbCompleteReversePCRPrimer.Text + "\r\n" + 
				tbCompleteSequencePrimer.Text;
			Clipboard.SetDataObject(s);
		}

		public bool PrimerListAccess
		{
			set
			{
				plPCRandSeqPrimersList.Available = value;
			}
		}

		private void SetCompleteForwardPCRPrimer()
		{
			//Only set if the sequence has been modified
			if(this.IsFwdPrimerModified)
			{
				try
				{
					//If empty sequence - simply remove the primer.
					if(tbCompleteForwardPCRPrimer.Text == "")
					{
						// Passing null clears the active forward primer. The lock below is then
						// released because the box is empty.
						activeAssay.SetActiveFwdPCRPrimer(null);
					}
					//Otherwise create a new primer and set as active.
					else
					{
						PCRPrimer primer = new PCRPrimer(tbCompleteForwardPCRPrimer.Text);
						primer.Template = activeAssay.Sequence.TemplateSequence;
						primer.Reverse = false;
						// An automatically designed primer keeps the priming position of the
						// primer it replaces. A manual primer is left for the assay to place.
						if (manualFwdPCRPrimer == false && activeAssay.ActiveFwdPCRPrimer != null)
						{
							primer.PrimingPosition = activeAssay.ActiveFwdPCRPrimer.PrimingPosition;
						}
						activeAssay.SetActiveFwdPCRPrimer(primer, manualFwdPCRPrimer);
					}

					//lock the sequence if it has been entered manually
					activeAssay.ActiveFwdPrimerLocked = (tbCompleteForwardPCRPrimer.Text != "")? true : false;
				}
				catch (Exception exc)
				{
					//Make textbox contain the primer-string of the currently saved Primer (if any).
					if(activeAssay != null && activeAssay.ActiveFwdPCRPrimer != null)
						tbCompleteForwardPCRPrimer.Text = activeAssay.ActiveFwdPCRPrimer.Representation;
					else
						tbCompleteForwardPCRPrimer.Text = "";

					//Inform user about the primer-error.
					MessageBox.Show(exc.Message, POPUPCAPTION, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
			}
		}
		private void SetCompleteReversePCRPrimer()
		{
			//Only set if the sequence has been modified
			if(this.IsRevPrimerModified)
			{
				try
				{
					//If empty sequence - simply remove the primer.
					if(tbCompleteReversePCRPrimer.Text == "")
					{
						activeAssay.SetActiveRevPCRPrimer(null);
					}
					//Otherwise create a new primer and set as active.
					else
					{
						PCRPrimer primer = new PCRPrimer(tbCompleteReversePCRPrimer.Text);
						primer.Template = activeAssay.Sequence.TemplateSequence;
						primer.Reverse = true;
						if (manualRevPCRPrimer == false && activeAssay.ActiveRevPCRPrimer != null)
						{
							primer.PrimingPosition = activeAssay.ActiveRevPCRPrimer.PrimingPosition;
						}
						activeAssay.SetActiveRevPCRPrimer(primer, manualRevPCRPrimer);
					}

					//lock the sequence if it has been entered manually
					activeAssay.ActiveRevPrimerLocked = (tbCompleteReversePCRPrimer.Text != "")? true : false;
				}

				catch (Exception exc)
				{
					//Make textbox contain the primer-string of the currently saved Primer (if any).
					if(activeAssay != null && activeAssay.ActiveRevPCRPrimer != null)
						tbCompleteReversePCRPrimer.Text = activeAssay.ActiveRevPCRPrimer.Representation;
					else
						tbCompleteReversePCRPrimer.Text = "";

					//Inform user about the primer-error.
					MessageBox.Show(exc.Message, POPUPCAPTION, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
			}
		}
		private void SetCompleteSequencingPrimer()
		{
			//Only set if the sequence has been modified
			if(this.IsSeqPrimerModified)
			{
				try
				{
					//If empty sequence - simply remove the primer.
					if(tbCompleteSequencePrimer.Text == "")
					{
						activeAssay.SetActiveSequencingPrimer(null);
					}
					//Otherwise create a new primer and set as active.
					else
					{
						SequencingPrimer primer = new SequencingPrimer(tbCompleteSequencePrimer.Text);
						primer.Template = activeAssay.Sequence.TemplateSequence;
						// The sequencing primer runs in reverse only when the biotinylated primer
						// is the forward PCR primer.
						primer.Reverse = activeAssay.BiotinylatedPrimer == PrimerType.ForwardPCRPrimer;
						if (manualSeqPrimer == false && activeAssay.ActiveSequencingPrimer != null)
						{
							primer.PrimingPosition = activeAssay.ActiveSequencingPrimer.PrimingPosition;
							// The analysed sequence depends on the priming position, so it is
							// recalculated after the position is copied over.
							primer.CalculateSequenceToAnalyze(true);
						}
						activeAssay.SetActiveSequencingPrimer(primer, manualSeqPrimer);
					}

					//lock the sequence if it has been entered manually
					activeAssay.ActiveSeqPrimerLocked = (tbCompleteSequencePrimer.Text != "")? true : false;
				}
				catch (Exception exc)
				{
					//Make textbox contain the primer-string of the currently saved Primer (if any).
					if(activeAssay != null && activeAssay.ActiveSequencingPrimer != null)
						tbCompleteSequencePrimer.Text = activeAssay.ActiveSequencingPrimer.Representation;
					else
						tbCompleteSequencePrimer.Text = "";

					//Inform user about the primer-error.
					MessageBox.Show(exc.Message, POPUPCAPTION, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
			}
		}

		public string BatchDirectory
		{
			// The default is the user's Documents folder when no option has been saved.
			get { return ProgramOptions.GetOption("BatchDirectory", Environment.GetFolderPath(Environment.SpecialFolder.Personal)); }
			set { ProgramOptions.SetOption("BatchDirectory", value); }
		}

		private bool ProjectEnabled
		{
			set
			{
				this.mnProject.Enabled = value;
				this.mnSaveProject.Enabled = value;
				this.mnSaveProjectAs.Enabled = value;
				this.mnCloseProject.Enabled = value;
			}
		}
		private bool AssayEnabled
		{
			set
			{
				//manage assays
				mnAssay.Enabled = value;
				mnSaveAssay.Enabled = value;
				mnSaveAssayAs.Enabled = value;
				mnCloseAssay.Enabled = value;
				mnCloseAll.Enabled = value;
				mnRunBatch.Enabled = value;
				mnEdit.Enabled = value;
			}
		}

		public bool IsFwdPrimerModified
		{
			get
			{
				// With no active assay this is never modified. With no primer, an empty box counts
				// as unchanged and any text counts as modified.
				return (activeAssay == null ? false : 
					tbCompleteForwardPCRPrimer.Text != (activeAssay.ActiveFwdPCRPrimer == null ? "" : activeAssay.ActiveFwdPCRPrimer.ToString()));
			}
		}
		public bool IsRevPrimerModified
		{
			get
			{
				return (activeAssay == null? false : 
					tbCompleteReversePCRPrimer.Text != (activeAssay.ActiveRevPCRPrimer == null ? "" : activeAssay.ActiveRevPCRPrimer.ToString()));
			}
		}
		public bool IsSeqPrimerModified
		{
			get
			{
				return (activeAssay == null ? false :
					tbCompleteSequencePrimer.Text != (activeAssay.ActiveSequencingPrimer == null ? "" : activeAssay.ActiveSequencingPrimer.ToString()));
			}
		}

		public TextBox CompleteForwardPCRPrimerTextBox
		{
			get { return this.tbCompleteForwardPCRPrimer; }
		}
		public TextBox CompleteReversePCRPrimerTextBox
		{
			get { return this.tbCompleteReversePCRPrimer; }
		}
		public TextBox CompleteSequencePrimerTextBox
		{
			get { return this.tbCompleteSequencePrimer; }
		}
		public TextBox PolyNameTextBox
		{
			get { return this.tbPolyName; }
		}
		public TextBox PolyPositionTextBox
		{
			get { return this.tbPosition; }
		}
		public TextBox VariationTextBox
		{
			get { return this.tbVariation; }
		}

		#region Import stuff
		private void ImportSequence(AssayType assayType)
		{
			string importFilePath = AssayWindow.OpenImportFile();

			if(importFilePath != "")
			{
				try
				{
					using (StreamReader sr = new StreamReader(importFilePath))
					{
						//Imports an undefined number of assays from the file (1-n assays)
						//Will throw any non-fatal exception...
						while (sr.EndOfStream == false)
							ImportAssay(sr, assayType);
					}
				}
				catch (Exception exc)
				{
					MessageBox.Show(exc.Message, POPUPCAPTION, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
			}
		}

		private void ImportAssay(StreamReader sr, AssayType assayType)
		{
			//1 After the reader is positioned at start of assay - 
			//create a new assay, create a new window
			CAssay assay = freeAssays.AddNewAssay(assayType);
			// The application type is set to the requested assay type before the window is built.
			assay.ApplicationType = assayType;

			try
			{
				AssayWindow win = new AssayWindow(assay, freeAssays);
				win.MdiParent = this;
				win.Show();
				try
				{
					//The win.ImportSequence will throw if anything within the import-process fails.
					win.ImportSequence(sr, true);
				}
				catch
				{
					//If we failed - hide the new assay-window
					try { win.Hide(); } catch { }
					
					//rethrow the exception
					throw;
				}
				// Assay menus are enabled only after a successful import.
				this.AssayEnabled = true;
			}
			catch(Exception e)
			{
				// The edited flag is cleared before removal, so the half-imported assay is dropped
				// without being counted as edited.
				assay.AssayEdited = false;
				freeAssays.RemoveAssay(assay);
				throw e;
			}
		}
		#endregion Import stuff

		#region License Logic
		private bool checkLicenses()
		{
			try
			{
				if(readDecryptAndCheck())
				{
					return true;
				}
				else
				{
					if(splashScreen != null)
					{
						// The splash screen is hidden so it does not cover the modal licence
						// dialog. DoEvents lets the hide repaint before the dialog blocks.
						this.splashScreen.Hide();
						Application.DoEvents();
					}
					bool retVal = showLicenseWindow();
					if(splashScreen != null)
					{
						this.splashScreen.Show();
						Application.DoEvents();
					}

					return retVal;
				}
			}
			catch
			{
				return false;
			}
		}
		private bool showLicenseWindow()
		{
			licenseWindow = new LicenseWindow();
			DialogResult res = licenseWindow.ShowDialog(this);
			if(res == DialogResult.Abort)
			{
				// Abort in the licence dialog closes the main window and reports failure.
				this.Close();
				return false;
			}
			return true;
		}

		private bool readDecryptAndCheck()
		{
			XmlDocument doc;

			try
			{
				doc = LicenseWindow.LoadLicenses();
			}
			catch(Exception exc)
			{
				// A load failure is logged and shown, and counts as no valid licence.
				ErrorLog.LogException("Failed to load licenese file", exc);
				MessageBox.Show("Failed to load license-file", POPUPCAPTION, MessageBoxButtons.OK, MessageBoxIcon.Error);

				return false;
			}
			XmlNodeList nl = doc.SelectNodes("pyroconfig/installed-products/product");

			bool allLicenseOk = false;
			// The check passes as soon as any product is marked installed with a code other than
			// "ALL".
			for(int i = 0; i < nl.Count; i++)
			{
				XmlNode n = nl.Item(i);
				string installed = n.SelectSingleNode("@installed").InnerText;
				string code = n.SelectSingleNode("@code").InnerText;
				if (installed == "yes" && code != "ALL")
				{
					allLicenseOk = true;
				}
			}
			return allLicenseOk;
		}
		#endregion License Logic

		#region Primer and Polymorphism setting routines
		public void ShowPrimerSets(PrimerCollection primers)
		{
			// Calls from other threads are marshalled to the UI thread. Invoke blocks until the
			// list has been updated.
			if (this.InvokeRequired)
			{
				MethodInvoker mi = new MethodInvoker(delegate()
				{
					this.ShowPrimerSets(primers);
				});

				this.Invoke(mi);
				return;
			}

			PrimerSet cur, fin;
			// Without an active assay the list is shown with no current or final set marked.
			if (activeAssay != null)
			{
				cur = activeAssay.ActivePrimerSet;
				fin = activeAssay.Results.FinalPrimerSet;
			}
			else
			{
				cur = null;
				fin = null;
			}
			this.plPCRandSeqPrimersList.SetPrimerSet(primers, cur, fin);
		}
		#endregion Primer and Polymorphism setting routines

		#region view for the assay report
		private void ShowReport()
		{		
			try
			{
				// Reports are refused while the assay is being analysed. Without an active primer
				// set nothing opens.
				if (activeAssay.Analyzing)
				{
					MessageBox.Show("Can not show reports while the assay is being analyzed", "Can not show report", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return;
				}

				if(activeAssay.ActivePrimerSet != null)
				{	
					Report reportWindow= new Report(activeAssay);
					reportWindow.Show();
				}
			}
			catch
			{}
			
		}
		#endregion

		#region Designer routines
		private void OnDesignStarted(CAssay assay, EventArgs e)
		{
		}

		private void OnDesignComplete(CAssay assay, EventArgs e)
		{
			this.UpdateAssayMenu();
			this.OperationsEnabled(true);
		}
		private void OnDesignFailed(CAssay assay, EventArgs e)
		{
			this.UpdateAssayMenu();
			this.OperationsEnabled(true);
			// After a failed design the primer display is refreshed as if the active set had
			// changed.
			this.OnActivePrimerSetChanged(assay, EventArgs.Empty);
		}

		private void ClearAnalysisResult()
		{
			tbCompleteForwardPCRPrimer.Text = "";
			tbCompleteReversePCRPrimer.Text = "";
			tbCompleteSequencePrimer.Text = "";
			lblForwardPCRPrimerId.Text = "";
			lblReversePCRPrimerId.Text = "";
			lblSequencePrimerId.Text = "";
			lblCompleteScore.Text = "";
			lblCompleteScore.BackColor = Color.Transparent;
			lblCompleteIndex.Text = "";
		}
		#endregion Designer routines



		#region Textbox filters
		/// <summary>
		/// A filter for textboxes that only enter letters A, C, G, T
		/// By keeping track of size increase/decrease in the textbox we can reset the cursor position so that it is still in the same position in the textbox
		/// after the filter has been applied.
		/// </summary>
		private string Filter(string strIn)
		{
			string sRejects="";
			int i;
			string sOKbase="";
			strIn.Trim();
			for(i = 0; i < strIn.Length; i++)
			{
				// Only uppercase A, C, G and T are kept, so lowercase bases are rejected as well.
				if(strIn.Substring(i, 1).Equals("A") || strIn.Substring(i, 1).Equals("C") || strIn.Substring(i, 1).Equals("G") || strIn.Substring(i, 1).Equals("T"))
				{
					sOKbase+=strIn.Substring(i, 1);
				}
				else	
				{
					sRejects = sRejects + strIn.Substring(i, 1) + ", ";
				}
			}
			
			//Remove last comma from sRejects
			if (sRejects.Length > 1)
				sRejects = sRejects.Substring(0, sRejects.Length - 2);
			
			// A length of 1 means exactly one rejected character. Several rejected characters
			// become "x, y", which is longer and takes the plural message.
			switch (sRejects.Length)
			{
				case 1:
					MessageBox.Show(this, "Remove letter " + sRejects + ". Only letters A, C, G or T are allowed.", POPUPCAPTION);
					break;
				default:
					if (sRejects.Length > 1)
						MessageBox.Show(this, "Remove letters " + sRejects + ". Only letters A, C, G or T are allowed.", POPUPCAPTION);
					break;
			}
			return sOKbase;
		}

		/// <summary>
		/// A filter for textboxes that only enter numbers, 0 to 9 and also the "-" sign which is located first in the string.
		/// </summary>
		private string NumberFilter(string strIn)
		{
			int i;
			string sOKnumbers="0123456789";
			string sNumberString="";
			for(i = 0; i < strIn.Length; i++)
			{
				if(sOKnumbers.IndexOf(strIn.Substring(i, 1)) >= 0)
				{
					sNumberString+=strIn.Substring(i, 1);				
				}
			}
			// A leading minus sign survives even though minus signs are dropped elsewhere, so
			// "-1a2" becomes "-12".
			if (strIn.Length > 0)
				if (strIn.Substring(0,1) == "-") sNumberString = "-" + sNumberString;
			return sNumberString;
		}
		#endregion Textbox filters

		#region Sequence Textbox routines

		private void tbCompleteForwardPCRPrimer_TextChanged(object sender, System.EventArgs e)
		{
			try
			{
				int leftLength;
				int size = tbCompleteForwardPCRPrimer.Text.Length;
				leftLength = tbCompleteForwardPCRPrimer.SelectionStart;
				// Assigning Text raises TextChanged again. The second pass finds only A, C, G and
				// T, so it leaves the text unchanged and the recursion stops.
				tbCompleteForwardPCRPrimer.Text = Filter(tbCompleteForwardPCRPrimer.Text);
				// This moves the caret back by the number of characters removed. For example,
				// typing x into "ACG" gives "ACxG" with the caret at 3; the filter returns "ACG",
				// so 3 + (3 - 4) = 2.
				tbCompleteForwardPCRPrimer.SelectionStart = leftLength + (tbCompleteForwardPCRPrimer.Text.Length - size);
				this.UpdateReportChoice(); //this final primerset might be modified, sa we have to update the choice-list
			}
			catch
			{
			}
		}

		private void tbCompleteReversePCRPrimer_TextChanged(object sender, System.EventArgs e)
		{
			try
			{
				int leftLength;
				int size = tbCompleteReversePCRPrimer.Text.Length;
				leftLength = tbCompleteReversePCRPrimer.SelectionStart;
				tbCompleteReversePCRPrimer.Text = Filter(tbCompleteReversePCRPrimer.Text);
				tbCompleteReversePCRPrimer.SelectionStart = leftLength + (tbCompleteReversePCRPrimer.Text.Length - size);
				this.UpdateReportChoice(); //this final primerset might be modified, sa we have to update the choice-list
			}
			catch
			{}
		}
		#endregion primer editing boxes behavoir

	}
}
