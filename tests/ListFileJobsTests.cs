using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using FrameworkAssayDesign;
using GUIAssayDesign;
using Telvonix.SequenceFramework.Analysis;
using Telvonix.SequenceFramework.Sequence;
using Xunit;
using SortOrder = Telvonix.SequenceFramework.Analysis.SortOrder;
using static Tests.Shared;

namespace Tests
{
	/// <summary>
	/// The primer set list, save/save as/open, the report and the polymorphism navigator, driven as
	/// the main window's handlers drive them (the main window itself stays behind the licence check).
	/// </summary>
	public class ListFileJobsTests
	{
		static void Call(object o, string method)
		{
			o.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(o, new object[] { null, EventArgs.Empty });
		}

		// A complete design, sorted afterwards as the assay window does.
		static CAssay DesignedAssay(ProjectWindow project)
		{
			CAssay assay = project.AddNewAssay(AssayType.Genotyping);
			assay.Sequence.SetSequence(Left + "A/G" + Right);
			assay.RunComplete();
			assay.SortPrimerSetResults((SortOrder)assay.SortOrder, assay.Filter);
			return assay;
		}

		static AssayWindow ShowWindow(CAssay assay, ProjectWindow project)
		{
			AssayWindow window = new AssayWindow(assay, project);
			window.Show();
			Application.DoEvents();
			return window;
		}

		static string TempDir()
		{
			string dir = Path.Combine(Path.GetTempPath(), "ListFileJobs-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			return dir;
		}

		static string AllText(Control c)
		{
			StringBuilder sb = new StringBuilder(c.Text).Append('\n');
			foreach (Control child in c.Controls)
				sb.Append(AllText(child));
			return sb.ToString();
		}

		// The main window's list, with its handlers: list events go to the assay, assay events back
		// to the list (MainWindow.cs:307-310, MainWindow.ActiveAssay.cs OnCombinationItem*, ShowPrimerSets,
		// OnFinalPrimerSetChanged, OnActivePrimerSetChanged).
		static PrimerListPanel ListFor(CAssay assay, Form form)
		{
			PrimerListPanel list = new PrimerListPanel();
			list.Dock = DockStyle.Fill;
			form.Size = new System.Drawing.Size(300, 400);
			form.Controls.Add(list);
			list.Selected += delegate(PrimerSet ps, EventArgs e) { assay.SetActivePrimerSet(ps); };
			list.Delete += delegate(PrimerSet ps, EventArgs e) { assay.RemoveActivePrimerSetFromList((SortOrder)assay.SortOrder, assay.Filter); };
			list.Final += delegate(PrimerSet ps, EventArgs e) { assay.SetFinalPrimerSet(ps); };
			list.DoubleClicked += delegate(PrimerSet ps, EventArgs e) { };
			assay.Results.CombinationResultsChanged += delegate(CResults r, EventArgs e) { list.SetPrimerSet(r.CombinationResults, assay.ActivePrimerSet, r.FinalPrimerSet); };
			assay.Results.FinalPrimerSetChanged += delegate(CResults r, EventArgs e) { list.FinalPrimer = r.FinalPrimerSet; };
			assay.ActivePrimerSetChanged += delegate(CAssay a, EventArgs e) { list.SetSelectedPrimerNoEvent(a.ActivePrimerSet); };
			form.Show();
			list.SetPrimerSet(assay.Results.CombinationResults, assay.ActivePrimerSet, assay.Results.FinalPrimerSet);
			Application.DoEvents();
			return list;
		}

		// As cboSortOrder_SelectedIndexChanged and cbUniqueSeqPrimer_CheckedChanged do it.
		static void SortAndFilter(CAssay assay, SortOrder order, bool unique)
		{
			assay.SortPrimerSetResults(order, unique);
			assay.SortOrder = (int)order;
			assay.Filter = unique;
		}

		[Fact]
		public void PrimerSetListSortsFiltersSetsFinalDeletesAndCopies()
		{
			CAssay assay = DesignedAssay(new ProjectWindow(new CProject()));
			PrimerCollection sets = assay.Results.CombinationResults;
			using (Form form = new Form())
			{
				PrimerListPanel list = ListFor(assay, form);
				Assert.Same(sets[0], list.SelectedPrimer);
				Assert.Same(assay.Results.FinalPrimerSet, list.FinalPrimer);
				int all = sets.Count;

				SortAndFilter(assay, SortOrder.SequencingPrimerScore, false);
				for (int i = 1; i < sets.Count; i++)
					Assert.True(((PrimerSet)sets[i - 1]).SequencingPrimer.Score >= ((PrimerSet)sets[i]).SequencingPrimer.Score);
				SortAndFilter(assay, SortOrder.PrimerSetId, true);
				// One set per sequencing primer and position, in Id order.
				Assert.InRange(sets.Count, 2, all - 1);
				for (int i = 1; i < sets.Count; i++)
				{
					Assert.True(((PrimerSet)sets[i - 1]).Id < ((PrimerSet)sets[i]).Id);
					Assert.False(((PrimerSet)sets[i - 1]).SequencingPrimer.Representation == ((PrimerSet)sets[i]).SequencingPrimer.Representation
						&& ((PrimerSet)sets[i - 1]).SequencingPrimer.GlobalPrimingPosition == ((PrimerSet)sets[i]).SequencingPrimer.GlobalPrimingPosition);
				}
				SortAndFilter(assay, SortOrder.PrimerSetScore, false);
				Assert.Equal(all, sets.Count);

				// Clicking a row makes its set the active one; the menu's Set As Final marks it.
				list.SelectedIndex = 2;
				PrimerSet chosen = (PrimerSet)sets[2];
				Assert.Same(chosen, assay.ActivePrimerSet);
				Call(list, "OnMenuItemFinalClicked");
				Assert.Same(chosen, assay.Results.FinalPrimerSet);
				Assert.Same(chosen, list.FinalPrimer);

				// Delete removes the selected set; the row that takes its place is selected.
				list.SelectedIndex = 3;
				PrimerSet doomed = assay.ActivePrimerSet;
				Call(list, "OnMenuItemDeleteClicked");
				Assert.Equal(all - 1, sets.Count);
				Assert.DoesNotContain(doomed, sets.ToArray());
				Assert.Same(sets[3], list.SelectedPrimer);
				Assert.Same(sets[3], assay.ActivePrimerSet);

				Call(list, "OnMenuItemCopyClicked");
				PrimerSet copied = (PrimerSet)sets[3];
				string clip = Clipboard.GetText();
				Assert.StartsWith("ID:\t" + copied.Id + "\t", clip);
				Assert.Contains("PCR Forward:\t" + copied.PCRPrimers.ForwardPrimer.Name, clip);
				Assert.EndsWith("\t" + copied.SequencingPrimer.ToString(), clip);
				Call(list, "OnMenuItemCopyAllClicked");
				Assert.Equal(sets.Count, Clipboard.GetText().Split(new string[] { "ID:\t" }, StringSplitOptions.RemoveEmptyEntries).Length);
			}
		}

		[Fact]
		public void HandMadeSetIsSavedToTheListOnce()
		{
			CAssay assay = DesignedAssay(new ProjectWindow(new CProject()));
			PrimerCollection sets = assay.Results.CombinationResults;
			int count = sets.Count;
			// As SetCompleteForwardPCRPrimer after typing: a shorter forward primer, placed by the assay.
			PCRPrimer typed = new PCRPrimer(assay.ActiveFwdPCRPrimer.Representation.Substring(1));
			typed.Template = assay.Sequence.TemplateSequence;
			typed.Reverse = false;
			assay.SetActiveFwdPCRPrimer(typed, true);
			PrimerSet handMade = assay.ActivePrimerSet;
			Assert.Same(typed, handMade.PCRPrimers.ForwardPrimer);
			Assert.DoesNotContain(handMade, sets.ToArray());

			// lblSave_Click: a new set comes back as -1 - its index ...
			int result = assay.AddActivePrimerSetToList(SortOrder.PrimerSetScore, false);
			Assert.True(result < 0);
			Assert.Same(handMade, sets[-1 - result]);
			Assert.Equal(count + 1, sets.Count);
			Assert.True(handMade.ManualEdited);
			Assert.Equal(count + 1, handMade.Id);
			// ... and the same set again as the index of the one already there.
			Assert.Equal(-1 - result, assay.AddActivePrimerSetToList(SortOrder.PrimerSetScore, false));
			Assert.Equal(count + 1, sets.Count);
		}

		[Fact]
		public void DeletingTheFinalSetLeavesNoFinalSet()
		{
			CAssay assay = DesignedAssay(new ProjectWindow(new CProject()));
			PrimerSet final = assay.Results.FinalPrimerSet;
			assay.SetActivePrimerSet(final);
			assay.RemoveActivePrimerSetFromList(SortOrder.PrimerSetScore, false);
			Assert.Null(assay.Results.FinalPrimerSet);
			Assert.DoesNotContain(final, assay.Results.CombinationResults.ToArray());
		}

		[Fact]
		public void SaveSaveAsAndOpenThroughTheWindowsKeepTheAssayAndItsResults()
		{
			string path = Path.Combine(TempDir(), "Saved.xml");
			ProjectWindow project = new ProjectWindow(new CProject());
			CAssay assay = DesignedAssay(project);
			AssayWindow window = ShowWindow(assay, project);
			Get<TextBox>(window, "tbDescription").Text = "made-up SNP";
			Get<TextBox>(window, "txtFinalForwardPrimerComment").Text = "MyFwd";

			// FlushAndSaveAssay: the window's fields go to the assay; a new assay has no file yet, so
			// Save falls through to Save As.
			Assert.Equal("", window.WriteSequenceInfoToAssay());
			Assert.NotNull(assay.Results.FinalPrimerSet);
			Assert.False(assay.SaveAssay());
			Assert.True(assay.SaveAssayAs(path));
			Assert.Equal("Saved - Position1 (SNP)", window.Text);
			Get<TextBox>(window, "tbNotes").Text = "saved twice";
			Assert.Equal("", window.WriteSequenceInfoToAssay());
			Assert.True(assay.SaveAssay());
			Assert.False(assay.AssayEdited);

			// OpenAssay and CreateWindowForAssay, in a fresh main window's project.
			ProjectWindow free = new ProjectWindow(new CProject());
			CAssay opened = free.AddExistingAssay(path);
			AssayWindow reopened = new AssayWindow(opened, free);
			reopened.OnSelectedPrimerSetChanged(opened, null);
			reopened.Show();
			reopened.SequenceEditTextBox.TargetRegion = opened.Sequence.TargetRegion;
			Application.DoEvents();
			try
			{
				Assert.Equal(window.Text, reopened.Text);
				Assert.Equal("made-up SNP", Get<TextBox>(reopened, "tbDescription").Text);
				Assert.Equal("saved twice", Get<TextBox>(reopened, "tbNotes").Text);
				Assert.Equal("MyFwd", Get<TextBox>(reopened, "txtFinalForwardPrimerComment").Text);
				Assert.Equal(assay.Results.FinalPrimerSet.SequencingPrimer.ToString(), Get<TextBox>(reopened, "lblFinalSequencingPrimerSequence").Text);
				Assert.Equal(window.SequenceEditTextBox.Text, reopened.SequenceEditTextBox.Text);
				Assert.Equal(assay.Results.CombinationResults.Count, opened.Results.CombinationResults.Count);
				// The same file is not opened twice in one project.
				Assert.Null(free.ProjectObject.AddExistingAssay(path));
			}
			finally
			{
				reopened.CloseWithoutSaving();
				window.CloseWithoutSaving();
			}
		}

		[Fact]
		public void ReportButtonShowsTheAssayAndItsActivePrimerSet()
		{
			ProjectWindow project = new ProjectWindow(new CProject());
			CAssay assay = DesignedAssay(project);
			AssayWindow window = ShowWindow(assay, project);
			Call(window, "OnReportClick");
			Report report = Get<Report>(window, "report");
			Application.DoEvents();
			try
			{
				Assert.True(report.Visible);
				string text = AllText(report);
				Assert.Contains(assay.AssayName, text);
				Assert.Contains(assay.ActivePrimerSet.SequencingPrimer.ToString(), text);
				Assert.Contains(assay.ActivePrimerSet.PCRPrimers.ForwardPrimer.ToString(), text);
				Assert.Contains(assay.ActivePrimerSet.PCRPrimers.ReversePrimer.ToString(), text);
			}
			finally
			{
				report.Close();
				window.CloseWithoutSaving();
			}
		}

		[Fact]
		public void PolymorphismNavigatorMovesTheSelectionAndItsEditsChangeTheAssay()
		{
			ProjectWindow project = new ProjectWindow(new CProject());
			CAssay assay = project.AddNewAssay(AssayType.Genotyping);
			AssayWindow window = ShowWindow(assay, project);
			// Entered as the window's import enters it: parsed, the editor shows the preferred alleles.
			window.SetInitialSequence(Left.Substring(0, 60) + "Y" + Left.Substring(60) + "A/G" + Right.Substring(0, 80) + "[GA]" + Right.Substring(80));
			Application.DoEvents();
			try
			{
				// The navigator's list, in position order; the target is the first polymorphism.
				CPolymorphismCollection polys = assay.Sequence.GetPolymorphisms();
				Assert.Equal(new int[] { 60, 151, 232 }, polys.ConvertAll(p => p.Position).ToArray());
				Assert.Equal("Assay1 - Position1 (SNP)", window.Text);

				// First/previous/next/last centre the window on the polymorphism (OnChangeOverviewCenter):
				// the view shows it and the editor's caret is put at it in the text the editor shows.
				foreach (int i in new int[] { 2, 0, 1 })
				{
					window.CenterPosition(polys[i].Position);
					Application.DoEvents();
					Assert.True(window.VisibleSequenceRegion.Start <= polys[i].Position && polys[i].Position < window.VisibleSequenceRegion.End);
					Assert.Equal(polys[i].Position, window.SequenceEditTextBox.SelectionStart);
				}

				// Rename (tbPolyName_Leave): the target's name shows in the title.
				polys[0].Name = "rs42";
				Assert.Equal("rs42", assay.Sequence.PolyNames);
				Assert.Equal("Assay1 - rs42 (SNP)", window.Text);

				// Preferred allele (cbAlleles): the sequence designed on and the view follow.
				polys[1].PreferredAllele = "G";
				Assert.Equal('G', assay.Sequence.Preferred[151]);
				int length = assay.Sequence.Preferred.Length;
				polys[2].PreferredAllele = polys[2].Alleles[0];
				Assert.Equal(length - 2, assay.Sequence.Preferred.Length);
				Assert.Equal(assay.Sequence.Preferred, window.PrimerView.Template.ToString());

				// Remove (lblRemove_Click): the polymorphism leaves the sequence and the list.
				string typed = assay.Sequence.Representation;
				assay.Sequence.RemovePolymorphism(polys[0]);
				Application.DoEvents();
				polys = assay.Sequence.GetPolymorphisms();
				Assert.Equal(2, polys.Count);
				Assert.Equal(typed.Remove(60, 1), assay.Sequence.Representation);
				Assert.Equal(150, polys[0].Position);
				Assert.Equal("G", polys[0].PreferredAllele);
			}
			finally
			{
				window.CloseWithoutSaving();
			}
		}

		[Fact]
		public void PreferredAlleleOutsideThePolymorphismIsRefused()
		{
			CAssay assay = new CProject().AddNewAssay(AssayType.Genotyping);
			assay.Sequence.SetSequence(Left + "A/G" + Right);
			CPolymorphism snp = assay.Sequence.GetPolymorphisms()[0];
			Assert.ThrowsAny<Exception>(() => snp.PreferredAllele = "T");
			Assert.Equal("A", snp.PreferredAllele);
			Assert.Equal(Left + "A" + Right, assay.Sequence.Preferred);
		}
	}
}
