using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Threading;
using System.Windows.Forms;
using FrameworkAssayDesign;
using GUIAssayDesign;
using Sellezo.PyroSmart.Exceptions;
using Telvonix.Gui.Controls;
using Telvonix.SequenceFramework.Analysis;
using Xunit;
using Timer = System.Windows.Forms.Timer;
using static Tests.Shared;

namespace Tests
{
	/// <summary>
	/// The licence refusal at the start, and the jobs of the assay window's Edit, View and Help
	/// menus: clone, assay type, CpG strand, align positions, cut/copy/paste/select all, find,
	/// about, the error dialogs and the graph toggles. Modal dialogs are answered from a timer, as
	/// a user would answer them.
	/// </summary>
	public class EditJobsTests
	{
		// A made-up template with one SNP at position 150.
		const string Template = Left + "[A/G]" + Right;

		static readonly Type EventManager = typeof(MainWindow).Assembly.GetType("GUIAssayDesign.SingletonEventManager");

		static object Call(object o, string name, params object[] args)
		{
			for (Type t = o.GetType(); ; t = t.BaseType)
			{
				MethodInfo m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
				if (m != null)
					return m.Invoke(o, args);
			}
		}

		// Answers the next dialog of the given form type (MessageBoxForm for a MessageBox) once it is
		// up; a modal dialog would otherwise block the test.
		static Timer OnDialog(string formType, Action<Form> answer)
		{
			Timer timer = new Timer();
			timer.Interval = 50;
			timer.Tick += delegate
			{
				foreach (Form f in new ArrayList(Application.OpenForms))
					if (f.GetType().Name == formType && f.Visible)
					{
						timer.Dispose();
						answer(f);
						return;
					}
			};
			timer.Start();
			return timer;
		}

		// The main window can't be built past the licence check. Its menu handlers used here read
		// only the event manager, so they run on a main window object that skipped its constructor,
		// registered as the program's main window for the duration of the action.
		static void WithMainWindow(Action<MainWindow> action)
		{
			MainWindow main = (MainWindow)FormatterServices.GetUninitializedObject(typeof(MainWindow));
			GC.SuppressFinalize(main);
			FieldInfo field = EventManager.GetField("mainWindowInstance", BindingFlags.Instance | BindingFlags.NonPublic);
			object manager = EventManager.GetField("Instance").GetValue(null);
			field.SetValue(manager, main);
			try { action(main); }
			finally { field.SetValue(manager, null); }
		}

		// As MainWindow.CreateWindowForAssay does it.
		static AssayWindow Open(ProjectWindow project, CAssay assay)
		{
			AssayWindow window = new AssayWindow(assay, project);
			window.OnSelectedPrimerSetChanged(assay, null);
			window.Show();
			window.SequenceEditTextBox.TargetRegion = assay.Sequence.TargetRegion;
			Application.DoEvents();
			return window;
		}

		static AssayWindow Open(AssayType type, string sequence, bool design, out CAssay assay)
		{
			ProjectWindow project = new ProjectWindow(new CProject());
			assay = project.AddNewAssay(type);
			assay.Sequence.SetSequence(sequence);
			if (design)
			{
				// As the window's design thread does it.
				assay.RunComplete();
				assay.SortPrimerSetResults((Telvonix.SequenceFramework.Analysis.SortOrder)assay.SortOrder, assay.Filter);
			}
			return Open(project, assay);
		}

		static void Close(AssayWindow window)
		{
			// Closing may ask whether to save the assay.
			using (OnDialog("MessageBoxForm", f => f.DialogResult = DialogResult.No))
				window.Close();
			window.Dispose();
		}

		static void SelectTab(AssayWindow window, string page)
		{
			Get<TabControl>(window, "tcSequence").SelectedTab = Get<TabPage>(window, page);
			Application.DoEvents();
		}

		static string Status(AssayWindow window)
		{
			return Get<StatusBarPanel>(window, "sbpErrorText").Text;
		}

		static int Pixels(Control control, Color color)
		{
			int n = 0;
			using (Bitmap b = new Bitmap(control.Width, control.Height))
			{
				control.DrawToBitmap(b, new Rectangle(0, 0, control.Width, control.Height));
				for (int x = 0; x < b.Width; x++)
					for (int y = 0; y < b.Height; y++)
						if (b.GetPixel(x, y).ToArgb() == color.ToArgb())
							n++;
			}
			return n;
		}

		static string TempLog()
		{
			return Path.Combine(Path.GetTempPath(), "EditJobsTests-" + Guid.NewGuid().ToString("N") + ".txt");
		}

		[Fact]
		public void LicenceCheckRefusesAMissingAndAMalformedLicenceFile()
		{
			// LoadLicenses reads assay.pcf from the user's folder, else from the program's folder.
			string file = Path.Combine(Application.StartupPath, "assay.pcf");
			Assert.False(File.Exists(Path.Combine(Application.UserAppDataPath, "assay.pcf")));
			string log = ErrorLog.Path;
			ErrorLog.Path = TempLog();
			// The main window's check logs the failure, says so, and counts no licence.
			Action refused = () =>
			{
				string said = null;
				OnDialog("MessageBoxForm", f => { said = Get<string>(f, "msgbox_text"); f.Close(); });
				WithMainWindow(main => Assert.False((bool)Call(main, "readDecryptAndCheck")));
				Assert.Equal("Failed to load license-file", said);
			};
			try
			{
				Assert.False(File.Exists(file));
				Assert.Throws<FileNotFoundException>(() => LicenseWindow.LoadLicenses());
				refused();

				File.WriteAllText(file, "not a licence");
				Assert.Throws<CryptographicException>(() => LicenseWindow.LoadLicenses());
				refused();
				Assert.Contains("Failed to load licenese file", File.ReadAllText(ErrorLog.Path));
			}
			finally
			{
				File.Delete(file);
				ErrorLog.Path = log;
			}
		}

		[Fact]
		public void CloneIsAnIndependentCopyInItsOwnWindow()
		{
			CAssay assay;
			AssayWindow first = Open(AssayType.AQ, Template, true, out assay);
			assay.AlignOffset = "7";

			// As MainWindow.CloneAssay(assay, project) does it.
			ProjectWindow project = first.ParentProject;
			CAssay clone = project.ProjectObject.CloneAssay(assay);
			AssayWindow window = Open(project, clone);

			Assert.Equal("Assay2", clone.AssayName);
			Assert.Same(clone, project.ProjectObject.ActiveAssay);
			Assert.StartsWith("Assay2", window.Text);
			Assert.Equal(AssayType.AQ, clone.ApplicationType);
			Assert.Equal("7", clone.AlignOffset);
			Assert.Equal(assay.Results.CombinationResults.Count, clone.Results.CombinationResults.Count);
			Assert.NotSame(assay.ActivePrimerSet, clone.ActivePrimerSet);
			Assert.Equal(assay.ActivePrimerSet.SequencingPrimer.Representation, clone.ActivePrimerSet.SequencingPrimer.Representation);
			Assert.Same(clone.ActiveSequencingPrimer, window.PrimerView.SequencingPrimer);

			clone.Sequence.SetSequence("ACGTACGT");
			Assert.Equal(Template, assay.Sequence.Representation);
			Close(window);
			Close(first);
		}

		[Fact]
		public void ChangingTheAssayTypeClearsTheResultsAndDerivesTheNewTypesTarget()
		{
			// An unknown stretch of ten bases after the SNP: the target of a sequence analysis.
			CAssay assay;
			AssayWindow window = Open(AssayType.Genotyping, Template.Replace("GACAGG", "GACAGG...10..."), true, out assay);
			Assert.Equal(150, assay.Sequence.TargetRegion.Start);
			object tm = window.PrimerView.MeltingTemperatureAnalysis;

			string asked = null;
			OnDialog("MessageBoxForm", f => { asked = Get<string>(f, "msgbox_text"); f.DialogResult = DialogResult.Yes; });
			WithMainWindow(main => Get<ComboBox>(window, "cbAssayType").SelectedItem = "Sequence Analysis (SQA)");

			Assert.StartsWith("Primers and assay results will be lost", asked);
			Assert.Equal(AssayType.SQA, assay.ApplicationType);
			Assert.Equal("SQA", assay.CurrentApplicationSettings.Name);
			Assert.Empty(assay.Results.CombinationResults);
			Assert.Null(assay.ActivePrimerSet);
			Assert.Equal(169, assay.Sequence.TargetRegion.Start);
			Assert.Equal(10, assay.Sequence.TargetRegion.Length);
			Assert.Equal(169, window.PrimerView.TargetRegion.Start);
			Assert.NotSame(tm, window.PrimerView.MeltingTemperatureAnalysis);
			Close(window);
		}

		[Fact]
		public void DecliningTheTypeChangeKeepsTypeAndResults()
		{
			CAssay assay;
			AssayWindow window = Open(AssayType.Genotyping, Template, true, out assay);
			int results = assay.Results.CombinationResults.Count;
			ComboBox type = Get<ComboBox>(window, "cbAssayType");

			OnDialog("MessageBoxForm", f => f.DialogResult = DialogResult.No);
			WithMainWindow(main => type.SelectedItem = "Allele Quantification (AQ)");

			Assert.Equal("Genotyping (SNP)", type.Text);
			Assert.Equal(AssayType.Genotyping, assay.ApplicationType);
			Assert.Equal(results, assay.Results.CombinationResults.Count);
			Assert.NotNull(assay.ActivePrimerSet);
			Close(window);
		}

		[Fact]
		public void CpGStrandChoiceConvertsTheChosenStrand()
		{
			CAssay assay;
			AssayWindow window = Open(AssayType.CPG, "", false, out assay);
			SequenceEditControl original = Get<SequenceEditControl>(window, "seqEdOriginalSequence");
			Assert.Same(Get<TabPage>(window, "tpOriginalTextEdit"), Get<TabControl>(window, "tcSequence").SelectedTab);

			// Typed into the original sequence's editor, key by key.
			foreach (char c in "acgttcaagcgt")
				Call(original.SequenceEdit, "OnKeyPress", new KeyPressEventArgs(c));
			// The strand is chosen by its picture; the conversion is made on leaving the tab.
			Call(Get<Control>(window, "selectLowerChkBox"), "OnClick", EventArgs.Empty);
			SelectTab(window, "tpTextEdit");

			// Lower strand: the reverse complement ACGCTTGAACGT, with CG kept as YG and other C as T.
			Assert.Equal("ACGTTCAAGCGT", assay.CpGOriginalSequence.Representation);
			Assert.Equal(CAssay.CpGSequence.ConvertedLower, assay.CpGCurrentSequence);
			Assert.Equal("AYGTTTGAAYGT", assay.Sequence.Representation);
			Assert.Equal("AYGTTTGAAYGT", window.SequenceEditTextBox.Text);
			Assert.Equal(new int[] { 3 }, assay.CpGConvertedBases.ToArray());

			SelectTab(window, "tpOriginalTextEdit");
			Call(Get<Control>(window, "selectUpperChkBox"), "OnClick", EventArgs.Empty);
			SelectTab(window, "tpTextEdit");
			Assert.Equal(CAssay.CpGSequence.ConvertedUpper, assay.CpGCurrentSequence);
			Assert.Equal("AYGTTTAAGYGT", assay.Sequence.Representation);
			Close(window);
		}

		// A left click on base p of the primer view's sequence, where the view draws it.
		static void ClickBase(PrimerViewControl view, int p)
		{
			float x = (p - Get<HScrollBar>(view, "hScrollBar").Value + 7.5f) * Get<float>(view, "stringWidth");
			MouseEventArgs args = new MouseEventArgs(MouseButtons.Left, 1, (int)x, 1, 0);
			Call(view, "OnMouseDown", args);
			Call(view, "OnMouseUp", args);
			Application.DoEvents();
		}

		// Shows the number the align dialog offers, then answers it with the given number and button.
		static decimal Align(AssayWindow window, int number, string button)
		{
			decimal shown = 0;
			OnDialog("AlignPosition", f =>
			{
				NumericUpDown box = Get<NumericUpDown>(f, "nudPosition");
				shown = box.Value;
				box.Value = number;
				Get<Button>(f, button).PerformClick();
			});
			window.ShowAlignDialog();
			return shown;
		}

		[Fact]
		public void AlignPositionRenumbersTheSelectedBaseInBothViewsAndKeepsTheOffset()
		{
			// A new assay whose sequence is entered as the window's import enters it.
			ProjectWindow project = new ProjectWindow(new CProject());
			CAssay assay = project.AddNewAssay(AssayType.AQ);
			AssayWindow window = Open(project, assay);
			window.SetInitialSequence(Template);
			SelectTab(window, "tpTextEdit");
			window.SequenceEditTextBox.Select(150, 1);

			// The SNP, base 151, is to be numbered 500.
			Assert.Equal(151, Align(window, 500, "cmdOK"));
			Assert.Equal("349", assay.AlignOffset);
			Assert.Equal(349, window.PrimerView.SequenceOffset);
			Assert.Equal(349, window.SequenceEditTextBox.SequenceOffset);

			// A base picked in either view is the same base in the other, and has its aligned number;
			// Cancel leaves the offset as it is.
			window.SequenceEditTextBox.Select(140, 1);
			Assert.Equal(140, window.PrimerView.SelectionStart);
			int picked = window.VisibleSequenceRegion.Start + 5;
			ClickBase(window.PrimerView, picked);
			Assert.Equal(picked, window.PrimerView.SelectionStart);
			Assert.Equal(picked, window.SequenceEditTextBox.SelectionStart);
			Assert.Equal(picked + 350, Align(window, 40, "cmdCancel"));
			Assert.Equal("349", assay.AlignOffset);

			// Opened again, the editor numbers its lines from the offset, as the view does.
			string file = TempLog() + ".xml";
			assay.SaveAssayAs(file);
			Close(window);
			ProjectWindow reopened = new ProjectWindow(new CProject());
			window = Open(reopened, reopened.AddExistingAssay(file));
			Assert.Equal("350", Get<List<string>>(window.SequenceEditTextBox, "lineAnnotations")[0]);
			Close(window);
			File.Delete(file);
		}

		[Fact]
		public void NewPolymorphismIsStoredAtTheBaseItsAlignedNumberNames()
		{
			ProjectWindow project = new ProjectWindow(new CProject());
			CAssay assay = project.AddNewAssay(AssayType.AQ);
			assay.Sequence.SetSequence(Template);
			assay.AlignOffset = "10";
			AssayWindow window = Open(project, assay);
			WithMainWindow(main =>
			{
				BindingFlags f = BindingFlags.Instance | BindingFlags.NonPublic;
				foreach (string box in new[] { "tbPosition", "tbVariation", "tbPolyName" })
					typeof(MainWindow).GetField(box, f).SetValue(main, new TextBox());
				typeof(MainWindow).GetField("activeAssay", f).SetValue(main, assay);
				typeof(MainWindow).GetField("activeAssayWindow", f).SetValue(main, window);
				// Base 50 (0-based) is numbered 61 with the offset.
				Get<TextBox>(main, "tbPosition").Text = "61";
				Get<TextBox>(main, "tbVariation").Text = "[C/T]";
				Call(main, "lblSaveToList_Click", null, EventArgs.Empty);
			});

			Assert.Contains(assay.Sequence.GetPolymorphisms().ToArray(), p => p.Representation == "[C/T]" && p.Position == 50);
			Close(window);
		}

		[Fact]
		public void CutCopyPasteAndSelectAllInTheSequenceEditor()
		{
			CAssay assay;
			AssayWindow window = Open(AssayType.Genotyping, Template, false, out assay);
			SelectTab(window, "tpTextEdit");
			ExtendedRichTextBox box = window.SequenceEditTextBox;
			object manager = EventManager.GetField("Instance").GetValue(null);
			Assert.Same(box, EventManager.GetProperty("LastFocusedObject").GetValue(manager));

			// The Edit menu's handlers act on the control that had the focus last.
			WithMainWindow(main =>
			{
				box.Select(10, 5);
				Call(main, "mnCopy_Click", null, EventArgs.Empty);
				Assert.Equal("ATTAC", Clipboard.GetText());
				Assert.Equal(Template, box.Text);

				box.Select(20, 4);
				Call(main, "mnCut_Click", null, EventArgs.Empty);
				Assert.Equal("ATAC", Clipboard.GetText());
				Assert.Equal(Template.Remove(20, 4), box.Text);

				box.Select(0, 0);
				Call(main, "mnPaste_Click", null, EventArgs.Empty);
				Assert.Equal("ATAC" + Template.Remove(20, 4), box.Text);

				// All of a sequence over several lines, replaced by what is pasted.
				Call(main, "mnSelectAll_Click", null, EventArgs.Empty);
				Assert.Equal(0, box.SelectionStart);
				Assert.Equal(box.Text.Length, box.SelectionLength);
				Call(main, "mnPaste_Click", null, EventArgs.Empty);
				Assert.Equal("ATAC", box.Text);
			});
			Close(window);
		}

		[Fact]
		public void FindNextAndPreviousWrapAroundTheSequence()
		{
			CAssay assay;
			AssayWindow window = Open(AssayType.Genotyping, Template, false, out assay);
			ExtendedRichTextBox box = window.SequenceEditTextBox;
			window.ShowFind();
			Assert.True(Get<Panel>(window, "pnlFind").Visible);
			Get<TextBox>(window, "txtFind").Text = "cgg";

			// CGG stands at 115, 152 and 249.
			foreach (int expected in new int[] { 115, 152, 249, 115 })
			{
				Get<Button>(window, "btnNext").PerformClick();
				Assert.Equal(expected, box.SelectionStart);
				Assert.Equal(3, box.SelectionLength);
			}
			Get<Button>(window, "btnPrevious").PerformClick();
			Assert.Equal(249, box.SelectionStart);
			Assert.Equal("", Status(window));

			Get<TextBox>(window, "txtFind").Text = "GGGGG";
			Get<Button>(window, "btnNext").PerformClick();
			Assert.Equal("Not found.", Status(window));
			Close(window);
		}

		[Fact]
		public void AboutShowsTheProgramVersionAndClosesOnOK()
		{
			string version = null;
			OnDialog("About", f =>
			{
				version = Get<Label>(f, "lblVersion").Text;
				Get<Button>(f, "cmdOK").PerformClick();
			});
			// As the Help menu's About does it.
			About about = new About();
			about.ShowDialog();
			Assert.Equal("PyroMark Assay Design version " + Application.ProductVersion, version);
			Assert.True(about.IsDisposed);
		}

		[Fact]
		public void HandledErrorIsLoggedAndShownInTheErrorDialog()
		{
			string log = ErrorLog.Path;
			ErrorLog.Path = TempLog();
			try
			{
				Exception error;
				try { throw new InvalidOperationException("no primers"); }
				catch (Exception e) { error = e; }

				string caption = null, message = null, receipt = null;
				bool screenShot = false;
				OnDialog("ExceptionDialog", f =>
				{
					caption = f.Text;
					message = Get<Label>(f, "lblMessage").Text;
					receipt = Get<TextBox>(f, "tbReceipt").Text;
					screenShot = ((ExceptionDialog)f).ScreenShot != null;
					Get<Button>(f, "cmdContinue").PerformClick();
				});
				DialogResult result = HandledExceptionManager.HandleException("Error during analysis", "Assay1", error);

				Assert.Equal(DialogResult.OK, result);
				Assert.Equal("Assay1", caption);
				Assert.Equal("Error during analysis", message);
				Assert.True(screenShot);
				Assert.Contains("no primers", receipt);
				Assert.Contains(receipt, File.ReadAllText(ErrorLog.Path));
			}
			finally
			{
				ErrorLog.Path = log;
			}
		}

		[Fact]
		public void UnhandledErrorInTheWindowsIsLoggedAndShown()
		{
			string log = ErrorLog.Path;
			ErrorLog.Path = TempLog();
			UnhandledExceptionManager.AddHandler();
			try
			{
				string message = null;
				OnDialog("ExceptionDialog", f =>
				{
					message = Get<Label>(f, "lblMessage").Text;
					Get<Button>(f, "cmdContinue").PerformClick();
				});
				using (Form form = new Form())
				{
					bool thrown = false;
					form.Paint += delegate
					{
						if (!thrown)
						{
							thrown = true;
							throw new InvalidOperationException("paint failed");
						}
					};
					form.Show();
					for (int i = 0; i < 50 && message == null; i++)
					{
						Application.DoEvents();
						Thread.Sleep(20);
					}
				}
				Assert.StartsWith("An unhandled exception occurred in your application.", message);
				Assert.Contains("paint failed", message);
				string logged = File.ReadAllText(ErrorLog.Path);
				Assert.Contains("Unhandled exception", logged);
				Assert.Contains("paint failed", logged);
			}
			finally
			{
				// The handlers stay out of the other tests' way.
				Application.ThreadException -= (ThreadExceptionEventHandler)Delegate.CreateDelegate(typeof(ThreadExceptionEventHandler),
					typeof(UnhandledExceptionManager).GetMethod("ThreadExceptionHandler", BindingFlags.Static | BindingFlags.NonPublic));
				AppDomain.CurrentDomain.UnhandledException -= (UnhandledExceptionEventHandler)Delegate.CreateDelegate(typeof(UnhandledExceptionEventHandler),
					typeof(UnhandledExceptionManager).GetMethod("AppDomainUnhandledException", BindingFlags.Static | BindingFlags.NonPublic));
				ErrorLog.Path = log;
			}
		}

		[Fact]
		public void GraphTogglesShowAndHideTheMeltingTemperatureAndFreeEnergyGraphs()
		{
			CAssay assay;
			AssayWindow window = Open(AssayType.Genotyping, Template, false, out assay);
			SelectTab(window, "tpSequence");
			PrimerViewControl view = window.PrimerView;
			MenuItem tmMenu = Get<MenuItem>(window, "mnuViewMeltingTemperature");
			MenuItem dGMenu = Get<MenuItem>(window, "mnuViewGibbsFreeEnergy");

			// Both graphs are on in a new window: Tm as wheat bars, dG as a red line.
			Assert.True(tmMenu.Checked && dGMenu.Checked);
			Assert.True(Pixels(view, Color.Wheat) > 1000);
			Assert.True(Pixels(view, Color.Red) > 100);

			Call(window, "mnMeltTemp_Click", null, EventArgs.Empty);
			Assert.False(tmMenu.Checked || assay.MeltTempGraphChecked);
			Assert.Equal(0, Pixels(view, Color.Wheat));
			Assert.True(Pixels(view, Color.Red) > 100);

			Call(window, "mnFreeEnergy_Click", null, EventArgs.Empty);
			Assert.False(dGMenu.Checked || assay.GibbsGraphChecked);
			Assert.Equal(0, Pixels(view, Color.Red));

			Call(window, "mnMeltTemp_Click", null, EventArgs.Empty);
			Call(window, "mnFreeEnergy_Click", null, EventArgs.Empty);
			Assert.True(tmMenu.Checked && dGMenu.Checked);
			Assert.True(Pixels(view, Color.Wheat) > 1000);
			Assert.True(Pixels(view, Color.Red) > 100);
			Close(window);
		}
	}
}
