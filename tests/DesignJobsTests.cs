/*
 * Drives an assay window through its design jobs without the main window: tests build windows on a
 * new project, feed them a sequence by typed keys, import or SetInitialSequence, and check the
 * assay and the window's controls. Non-public members are reached by reflection through Call, and
 * keystrokes go in through the edit box's own key handlers. A design runs on a background thread
 * while the test thread pumps Windows messages in Pump until that thread ends, so the window keeps
 * handling messages while the test waits. Every test closes its windows without saving and
 * disposes them.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using FrameworkAssayDesign;
using GUIAssayDesign;
using Telvonix.Gui.Controls;
using Telvonix.SequenceFramework.Analysis;
using Telvonix.SequenceFramework.Exceptions;
using Telvonix.SequenceFramework.Sequence;
using Xunit;
using static Tests.Shared;

namespace Tests
{
	/// <summary>
	/// The design jobs of an assay window, shown under Xvfb and driven as its handlers drive it:
	/// a new assay of each type, a typed or imported sequence, regions, the design and its Stop,
	/// primers set by hand. The main window stays behind its licence check, so the tests do what
	/// its menu handlers do with the free-assays project window it makes.
	/// </summary>
	public class DesignJobsTests
	{
		// A made-up template with one SNP at position 150.
		const string SnpTemplate = Left + "A/G" + Right;

		/// <summary>
		/// Invokes a non-public instance method declared on t; a wrong name makes GetMethod return
		/// null and so throws a NullReferenceException, and an exception thrown inside the method
		/// arrives wrapped in a TargetInvocationException.
		/// </summary>
		static object Call(object o, Type t, string method, params object[] args)
		{
			return t.GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(o, args);
		}

		/// <summary>
		/// Turns text into a reader as an import file would supply it; with ASCII encoding, any
		/// character outside ASCII would arrive as a question mark.
		/// </summary>
		static StreamReader Reader(string text)
		{
			return new StreamReader(new MemoryStream(Encoding.ASCII.GetBytes(text)));
		}

		// MainWindow.NewAssay / ImportAssay: an assay of the type in the free-assays project, and its window.
		static AssayWindow NewWindow(ProjectWindow project, AssayType type)
		{
			CAssay assay = project.AddNewAssay(type);
			assay.ApplicationType = type;
			// Cleared after the type is written, so the new window starts unedited, as
			// NewAssayWindowOfEachTypeShowsItsTypeAndSettings asserts.
			assay.AssayEdited = false;
			AssayWindow window = new AssayWindow(assay, project);
			window.RefreshAssayBackground();
			window.Show();
			// One pass of the message loop after Show lets the form handle its pending messages
			// before a test reads its controls.
			Application.DoEvents();
			return window;
		}

		static AssayWindow WindowWithTemplate()
		{
			// Each call makes its own project, so windows from different tests share no assay.
			AssayWindow window = NewWindow(new ProjectWindow(new CProject()), AssayType.Genotyping);
			window.SetInitialSequence(SnpTemplate);
			return window;
		}

		static void Close(AssayWindow window)
		{
			window.CloseWithoutSaving();
			window.Dispose();
		}

		// StartCompleteDesign past MainWindow.PrepareToRunAssay (it only empties the main window's
		// primer boxes): the sequence written to the assay, RunCompleteDesign on its own thread.
		static Thread StartDesign(AssayWindow window)
		{
			// An empty string back is taken as the sequence written with no error message; any
			// other text fails the test before a thread starts.
			Assert.Equal("", window.WriteSequenceInfoToAssay());
			Thread t = new Thread(delegate() { Call(window, typeof(AssayWindow), "RunCompleteDesign", false); });
			// Set in the window's analysisThread field before Start, where the window would hold a
			// design thread it started itself, so the window's own code sees this design as its
			// running one.
			typeof(AssayWindow).GetField("analysisThread", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(window, t);
			t.Start();
			return t;
		}

		static void Pump(Func<bool> until)
		{
			// Gives up after 90 seconds; the Assert after the loop checks the condition once more,
			// so a timeout fails the test instead of hanging it.
			DateTime giveUp = DateTime.Now.AddSeconds(90);
			while (!until() && DateTime.Now < giveUp)
			{
				// Messages are handled on this UI thread while waiting, so the window stays
				// responsive during the design; the 5 ms sleep keeps the loop from spinning.
				Application.DoEvents();
				Thread.Sleep(5);
			}
			Assert.True(until());
		}

		static void Design(AssayWindow window)
		{
			Thread t = StartDesign(window);
			Pump(() => !t.IsAlive);
			// One more pass handles messages posted just before the thread ended.
			Application.DoEvents();
		}

		static void TypeKeys(ExtendedRichTextBox box, string keys)
		{
			// Each character goes through the box's own OnKeyPress, as a key typed by a user
			// would.
			foreach (char c in keys)
				Call(box, typeof(ExtendedRichTextBox), "OnKeyPress", new KeyPressEventArgs(c));
			// 0x100 is WM_KEYDOWN and 13 the Return key; passing it to ProcessCmdKey with
			// Keys.Return is what TypedSequenceIsParsedOnReturn relies on to have the typed text
			// parsed.
			Message m = Message.Create(box.Handle, 0x100, (IntPtr)13, IntPtr.Zero);
			Call(box, typeof(ExtendedRichTextBox), "ProcessCmdKey", m, Keys.Return);
		}

		static ArrayList Warnings(PrimerSet set)
		{
			ArrayList all = new ArrayList();
			// Collects the warnings of the sequencing primer and both PCR primers; each primer's
			// Warnings holds lists as its values, flattened here into one list.
			foreach (Primer p in new Primer[] { set.SequencingPrimer, set.PCRPrimers.ForwardPrimer, set.PCRPrimers.ReversePrimer })
				foreach (ArrayList w in p.AnalysisResult.Warnings.Values)
					all.AddRange(w);
			return all;
		}

		[Fact]
		public void NewAssayWindowOfEachTypeShowsItsTypeAndSettings()
		{
			ProjectWindow project = new ProjectWindow(new CProject());
			// Parallel arrays: index i pairs an assay type with the text its combo box must show.
			string[] names = { "Genotyping (SNP)", "Allele Quantification (AQ)", "Sequence Analysis (SQA)", "Methylation Analysis (CpG)" };
			AssayType[] types = { AssayType.Genotyping, AssayType.AQ, AssayType.SQA, AssayType.CPG };
			for (int i = 0; i < types.Length; i++)
			{
				AssayWindow window = NewWindow(project, types[i]);
				CAssay assay = window.AssayObject;
				Assert.Equal(types[i], assay.ApplicationType);
				Assert.Equal(names[i], Get<ComboBox>(window, "cbAssayType").Text);
				// The primer view's melting-temperature method, as text, must match the algorithm
				// kept in the assay's PCR primer settings.
				Assert.Equal(assay.PCRPrimerDesign.TmAlgorithm, Get<PrimerViewControl>(window, "primerView").MeltingTemperatureAnalysis.MeltingTemperatureMethod.ToString());
				// A CpG assay is entered on its original sequence; the editor shows the converted one.
				TabControl tabs = Get<TabControl>(window, "tcSequence");
				Assert.Equal(types[i] == AssayType.CPG ? "tpOriginalTextEdit" : "tpTextEdit", tabs.SelectedTab.Name);
				Assert.Equal(types[i] == AssayType.CPG ? "Converted Sequence" : "Sequence Editor", Get<TabPage>(window, "tpTextEdit").Text);
				Assert.False(assay.AssayEdited);
				Close(window);
			}
		}

		[Fact]
		public void TypedSequenceIsParsedOnReturn()
		{
			AssayWindow window = NewWindow(new ProjectWindow(new CProject()), AssayType.Genotyping);
			CAssay assay = window.AssayObject;
			// Lowercase input; the assertion below expects it stored in uppercase.
			TypeKeys(window.SequenceEditTextBox, "acgtacgtacgtacA/Ggtacgtacgtacgt");

			Assert.Equal("ACGTACGTACGTACA/GGTACGTACGTACGT", assay.Sequence.Representation);
			CPolymorphism snp = Assert.Single(assay.Sequence.GetPolymorphisms().ToArray());
			Assert.IsType<SNP>(snp.Polymorphism);
			// Position is the 0-based index of the first allele: fourteen bases come before the A.
			Assert.Equal(14, snp.Position);
			// The SNP becomes the target, three bases on each side, and the graphic view gets the template.
			Assert.Equal(11, assay.Sequence.TargetRegion.Start);
			Assert.Equal(7, assay.Sequence.TargetRegion.Length);
			Assert.Equal(assay.Sequence.Preferred, Get<PrimerViewControl>(window, "primerView").Template.ToString());
			Close(window);
		}

		[Fact]
		public void TypingErrorIsShownAndNothingIsParsed()
		{
			AssayWindow window = NewWindow(new ProjectWindow(new CProject()), AssayType.Genotyping);
			TypeKeys(window.SequenceEditTextBox, "ACGTACGT/");

			Assert.Equal("", window.AssayObject.Sequence.Representation);
			Assert.Equal("Illegal input. Slash found at sequence termination.", Get<StatusBarPanel>(window, "sbpErrorText").Text);
			// The slash is the ninth character, so the error region starts at index 8.
			Assert.Equal(8, window.SequenceEditTextBox.ErrorRegion.Start);
			Close(window);
		}

		[Fact]
		public void ImportedRecordsEachGetAnAssayWindow()
		{
			// MainWindow.ImportSequence: one new assay and window per record until the file ends.
			ProjectWindow project = new ProjectWindow(new CProject());
			// Two FASTA records; the first splits its sequence over two lines, the second marks
			// its polymorphism with the ambiguity code R.
			StreamReader sr = Reader(">first\nACGTACGTAC\nGTA/GCGTACGT\n>second\nGGGGCCCCRAAAA\n");
			ArrayList imported = new ArrayList();
			// Each ImportSequence call reads one record, so the loop makes one window per record
			// until the reader reaches the end.
			while (sr.EndOfStream == false)
			{
				AssayWindow window = NewWindow(project, AssayType.Genotyping);
				window.ImportSequence(sr, true);
				// The assay is kept in the list while its window is closed; only assay data is
				// checked afterwards.
				imported.Add(window.AssayObject);
				Close(window);
			}
			Assert.Equal(2, imported.Count);
			CAssay first = (CAssay)imported[0], second = (CAssay)imported[1];
			Assert.Equal("first", first.AssayName);
			// The two lines are joined; twelve bases, ACGTACGTAC and GT, come before the A of A/G,
			// hence position 12 below.
			Assert.Equal("ACGTACGTACGTA/GCGTACGT", first.Sequence.Representation);
			Assert.Equal(12, Assert.Single(first.Sequence.GetPolymorphisms().ToArray()).Position);
			Assert.Equal("second", second.AssayName);
			// R stands at index 8, after GGGGCCCC.
			Assert.Equal(8, Assert.Single(second.Sequence.GetPolymorphisms().ToArray()).Position);

			// The same sequence as EMBL and as GenBank text; the counts and spaces in the sequence
			// lines are dropped, leaving ACGTAC/GGTACGT with the C at index 5 as the polymorphism.
			foreach (string text in new string[] {
				"ID   X1; SV 1; linear\nDE   made-up\nSQ   Sequence 14 BP;\n     acgtac/ggta cgt        12\n//\n",
				"LOCUS       X1  12 bp\nDEFINITION  made-up.\nORIGIN\n        1 acgta c/g gt acgt\n//\n" })
			{
				AssayWindow window = NewWindow(project, AssayType.Genotyping);
				window.ImportSequence(Reader(text), true);
				Assert.Equal("ACGTAC/GGTACGT", window.AssayObject.Sequence.Representation);
				Assert.Equal(5, Assert.Single(window.AssayObject.Sequence.GetPolymorphisms().ToArray()).Position);
				Close(window);
			}
		}

		[Fact]
		public void ImportRefusesUnknownFormatsAndLongSequences()
		{
			AssayWindow window = NewWindow(new ProjectWindow(new CProject()), AssayType.Genotyping);
			// Text with no header line is refused as an unknown format.
			PyroException x = Assert.Throws<PyroException>(() => window.ImportSequence(Reader("ACGT\n"), true));
			Assert.Equal("Unknown or unsupported sequence format.", x.Message);
			// 10001 bases, one over the 10000 the message names.
			x = Assert.Throws<PyroException>(() => window.ImportSequence(Reader(">long\n" + new string('A', 10001) + "\n"), true));
			Assert.Equal("Could not import sequence: \r\nSequence is too long; more than 10000 bases.", x.Message);
			// After both refusals the assay's sequence is still empty.
			Assert.Equal("", window.AssayObject.Sequence.Representation);
			Close(window);
		}

		[Fact]
		public void RegionsAreShownAndKept()
		{
			AssayWindow window = WindowWithTemplate();
			CSequence seq = window.AssayObject.Sequence;
			PrimerViewControl view = Get<PrimerViewControl>(window, "primerView");
			ExtendedRichTextBox box = window.SequenceEditTextBox;

			// Select(start, length) on the edit box marks the stretch the next menu handler takes
			// as its region.
			box.Select(10, 40);
			window.mnSetForwardPCRRegion_Click(null, EventArgs.Empty);
			box.Select(250, 30);
			window.mnSetReversePCRRegion_Click(null, EventArgs.Empty);
			box.Select(140, 20);
			window.mnSetTarget_Click(null, EventArgs.Empty);
			// Each row lists the sequence's region first and the two views' copies after it; every
			// entry must match the first in start and length.
			foreach (Region[] r in new Region[][] {
				new Region[] { seq.ForwardPCRPrimerRegion, view.ForwardPCRPrimerRegion, box.ForwardPCRPrimerRegion },
				new Region[] { seq.ReversePCRPrimerRegion, view.ReversePCRPrimerRegion, box.ReversePCRPrimerRegion },
				new Region[] { seq.TargetRegion, view.TargetRegion, box.TargetRegion } })
				foreach (Region shown in r)
					Assert.Equal(r[0].Start + "," + r[0].Length, shown.Start + "," + shown.Length);
			Assert.Equal("10,40 250,30 140,20", seq.ForwardPCRPrimerRegion.Start + "," + seq.ForwardPCRPrimerRegion.Length + " "
				+ seq.ReversePCRPrimerRegion.Start + "," + seq.ReversePCRPrimerRegion.Length + " " + seq.TargetRegion.Start + "," + seq.TargetRegion.Length);
			Assert.True(window.AssayObject.PCRRegionsChecked);

			window.mnClearTargetRegion_Click(null, EventArgs.Empty);
			window.mnClearPCRRegions_Click(null, EventArgs.Empty);
			Assert.True(seq.TargetRegion.IsEmpty && seq.ForwardPCRPrimerRegion.IsEmpty && seq.ReversePCRPrimerRegion.IsEmpty);
			Assert.True(view.TargetRegion.IsEmpty && box.ForwardPCRPrimerRegion.IsEmpty && box.ReversePCRPrimerRegion.IsEmpty);

			// While the edited text fails to parse, no region is set on the old template.
			box.Select(box.TextLength, 0);
			// A slash at the end leaves the text unparsable, as in
			// TypingErrorIsShownAndNothingIsParsed.
			TypeKeys(box, "/");
			box.Select(10, 40);
			window.mnSetForwardPCRRegion_Click(null, EventArgs.Empty);
			Assert.True(seq.ForwardPCRPrimerRegion.IsEmpty);
			Close(window);
		}

		[Fact]
		public void DesignScoresSetsAndActivatesTheBest()
		{
			AssayWindow window = WindowWithTemplate();
			CAssay assay = window.AssayObject;
			Design(window);

			Assert.NotEmpty(assay.Results.CombinationResults);
			PrimerSet best = assay.ActivePrimerSet;
			// Every score lies between 0 and the active set's score, so the active set holds the
			// highest score of the run.
			foreach (PrimerSet set in assay.Results.CombinationResults)
				Assert.InRange(set.Score, 0, best.Score);
			// The window shows the best set and the final set, and its controls are back.
			Assert.Same(best.SequencingPrimer, Get<PrimerViewControl>(window, "primerView").SequencingPrimer);
			Assert.Equal(assay.Results.FinalPrimerSet.SequencingPrimer.ToString(), Get<TextBox>(window, "lblFinalSequencingPrimerSequence").Text);
			Assert.True(window.EnableReportButton);
			// After the run, Stop is disabled again and the assay no longer reports that it is
			// analysing.
			Assert.False(Get<Control>(window, "imgBtnStop").Enabled);
			Assert.False(assay.Analyzing);
			Close(window);
		}

		[Fact]
		public void StopAbortsTheDesign()
		{
			AssayWindow window = WindowWithTemplate();
			CAssay assay = window.AssayObject;
			bool started = false, failed = false;
			// The design is held at its start until Stop is pressed.
			AssayHandler hold = delegate { started = true; DateTime giveUp = DateTime.Now.AddSeconds(30); while (DateTime.Now < giveUp) Thread.Sleep(10); };
			assay.PrimerDesignStarted += hold;
			assay.PrimerDesignFailed += delegate { failed = true; };
			Thread t = StartDesign(window);
			// Waits until the hold has begun, so Stop comes while the design is under way.
			Pump(() => started);
			Assert.True(assay.Analyzing);
			Assert.True(Get<Control>(window, "imgBtnStop").Enabled);

			window.OnStopClick(null, EventArgs.Empty);
			Pump(() => !t.IsAlive);
			Application.DoEvents();
			Assert.True(failed);
			Assert.False(assay.Analyzing);
			// The stopped run leaves no result sets.
			Assert.Empty(assay.Results.CombinationResults);
			Assert.True(Get<Control>(window, "imgBtnAnalyse").Enabled);
			Assert.False(Get<Control>(window, "imgBtnStop").Enabled);

			// The abort let go of the analysis lock: the next design runs.
			assay.PrimerDesignStarted -= hold;
			Design(window);
			Assert.NotEmpty(assay.Results.CombinationResults);
			Close(window);
		}

		[Fact]
		public void PrimerSetByHandIsLockedAndRescored()
		{
			AssayWindow window = WindowWithTemplate();
			CAssay assay = window.AssayObject;
			Design(window);
			PrimerSet best = assay.ActivePrimerSet;

			// A forward sequencing primer marked in the graphic view, ending at the target.
			PrimerViewControl view = Get<PrimerViewControl>(window, "primerView");
			// Bases 128 to 146, a 19-base primer.
			view.Select(128, 19);
			window.SetSequencingPrimer();
			PrimerSet hand = assay.ActivePrimerSet;
			Assert.NotSame(best, hand);
			Assert.Equal("TTATTACACTCAGAAACAG", hand.SequencingPrimer.ToString());
			// The same forward PCR primer object as in the best set: only the sequencing primer is
			// replaced.
			Assert.Same(best.PCRPrimers.ForwardPrimer, hand.PCRPrimers.ForwardPrimer);
			Assert.True(assay.ActiveSeqPrimerLocked);
			Assert.Same(hand.SequencingPrimer, view.SequencingPrimer);
			// The upper bound best.Score - 1 requires the hand-set score to be at least one below
			// the designed best.
			Assert.InRange(hand.Score, 0, best.Score - 1);
			Assert.Contains("The melting temperature of the sequencing primer is outside the recommended range.", Warnings(hand).ToArray());

			// The next design keeps the locked primer in every set.
			Design(window);
			Assert.NotEmpty(assay.Results.CombinationResults);
			// Every set of the new run carries the locked primer's sequence.
			foreach (PrimerSet set in assay.Results.CombinationResults)
				Assert.Equal("TTATTACACTCAGAAACAG", set.SequencingPrimer.ToString());
			Close(window);
		}

		[Fact]
		public void PrimerAcrossTheTargetIsRefused()
		{
			AssayWindow window = WindowWithTemplate();
			// Bases 140 to 158 cover the SNP at 150, so the primer would lie across the target.
			Get<PrimerViewControl>(window, "primerView").Select(140, 19);
			PyroException x = Assert.Throws<PyroException>(() => window.SetSequencingPrimer());
			Assert.Equal("Could not set sequencing primer: Could not set sequencing primer", x.Message);
			// The refusal leaves the assay with no sequencing primer.
			Assert.Null(window.AssayObject.ActiveSequencingPrimer);
			Close(window);
		}
	}
}
