using System;
using System.Windows.Forms;
using FrameworkAssayDesign;
using GUIAssayDesign;
using Sellezo.PyroSmart.Exceptions;
using Telvonix.SequenceFramework.Analysis;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The program's own windows (003) under Xvfb, reached as the main window reaches them once its
	/// licence check has passed: a free project window, a new assay and its assay window, the report,
	/// the align dialog and the error dialog.
	/// </summary>
	public class ProgramTests
	{
		// A made-up template with one SNP at position 150.
		const string Left = "GCTAAAGACAATTACATAACATACACGTCAGCACGAAACTTGTTGGCCCAGTGTGAATCGCTTAAGGGTTAAGTAAGTGTGATGCATACGCCTTTACTTGCTGTGTCCACCCCATCGGACTGGCATTTTTATTACACTCAGAAACAGAAC";
		const string Right = "TCGGGTAATTTTGACAGGTCACGCAGAGGCGCGCCCTCCTGAAGTGCGTGGACACTCGCTATGAATCTCTGATTTACCCACTCTGCCAAACTCCAGCGCGGTCAGTTCCATCACCCTAAGTAACCGAATAATGCGTTCGCTCTATTGACT";

		static CAssay NewAssayInWindow(out AssayWindow window)
		{
			ProjectWindow project = new ProjectWindow(new CProject());
			CAssay assay = project.AddNewAssay(AssayType.Genotyping);
			assay.AssayEdited = false;
			window = new AssayWindow(assay, project);
			window.Show();
			Application.DoEvents();
			return assay;
		}

		// Clicks the named button of the first open form of type T once the message loop is idle.
		static void ClickWhenShown<T>(string button, Action<T> before = null) where T : Form
		{
			EventHandler idle = null;
			idle = delegate
			{
				foreach (Form f in Application.OpenForms)
				{
					if (f is T && f.Visible)
					{
						Application.Idle -= idle;
						if (before != null)
							before((T)f);
						((Button)f.Controls.Find(button, true)[0]).PerformClick();
						return;
					}
				}
			};
			Application.Idle += idle;
		}

		[Fact]
		public void DesignedAssayInItsWindowGivesAReportWithTheActivePrimerSet()
		{
			AssayWindow window;
			CAssay assay = NewAssayInWindow(out window);
			assay.Sequence.SetSequence(Left + "[A/G]" + Right);
			// The window shows the new active set (its info pane included) before this returns.
			assay.RunComplete();
			Application.DoEvents();
			Assert.NotNull(assay.ActivePrimerSet);

			Report report = new Report(assay);
			report.Show();
			string set = report.Controls.Find("tbPrimerSet", true)[0].Text;
			Assert.Contains("<ReportSequence>", set);
			Assert.Contains(assay.ActivePrimerSet.SequencingPrimer.ToString(), set);
			Assert.Contains("<Setup>", report.Controls.Find("tbAssay", true)[0].Text);
			report.Close();
			assay.AssayEdited = false;
			window.Close();
		}

		[Fact]
		public void AlignPositionShiftsTheOffsetSoTheBaseGetsTheNumberTyped()
		{
			AssayWindow window;
			CAssay assay = NewAssayInWindow(out window);
			AlignPosition dialog = new AlignPosition(assay, 9);
			ClickWhenShown<AlignPosition>("cmdOK", f => ((NumericUpDown)f.Controls.Find("nudPosition", true)[0]).Value = 110);
			Assert.Equal(DialogResult.OK, dialog.ShowDialog());
			Assert.Equal("100", assay.AlignOffset);
			assay.AssayEdited = false;
			window.Close();
		}

		[Fact]
		public void HandledExceptionIsLoggedAndShownWithItsReceipt()
		{
			ErrorLog.Path = System.IO.Path.GetTempFileName();
			string receipt = null;
			ClickWhenShown<ExceptionDialog>("cmdContinue", f => receipt = f.Controls.Find("tbReceipt", true)[0].Text);
			DialogResult result = DialogResult.None;
			try
			{
				throw new InvalidOperationException("no template");
			}
			catch (Exception ex)
			{
				result = HandledExceptionManager.HandleException("Error during analysis", "Assay", ex);
			}
			Assert.Equal(DialogResult.OK, result);
			Assert.Contains("no template", receipt);
			Assert.Contains("no template", System.IO.File.ReadAllText(ErrorLog.Path));
		}
	}
}
