using System;
using System.Collections;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Telvonix.Gui.Controls;
using Telvonix.SequenceFramework.Analysis;
using Telvonix.SequenceFramework.Sequence;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The sequence editor box and the primer view (002) on a made-up template, shown in a form
	/// under Xvfb as the assay window shows them.
	/// </summary>
	public class GuiControlsTests
	{
		// A made-up template: a G/C-rich stretch, an A/T-rich stretch and one SNP.
		const string Typed = "GCGGCCGCGGGCCCGCGGCGCCGGCATTATAAATTATTTAATATTAAATAT[A/G]TGCAGTCAGGATCCAAGCTTGACTGCAT";

		const string TmSetup = "<MeltingTemperatureAnalysis><Name>Tm</Name><Description>Tm</Description><ScoreWeight>1</ScoreWeight>"
			+ "<MethodParameters><SaltConcentration>50</SaltConcentration><PrimerConcentration>0.2</PrimerConcentration>"
			+ "<MinimumTemperature>50</MinimumTemperature><OptimumTemperature>60</OptimumTemperature>"
			+ "<Algorithm><Selected>NearestNeighbor</Selected></Algorithm></MethodParameters></MeltingTemperatureAnalysis>";

		// Reaches the view's private drawing state (hit areas, tooltip), which has no public accessor.
		static T Field<T>(object o, string name)
		{
			return (T)typeof(PrimerViewControl).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
		}

		class View : PrimerViewControl
		{
			public void Mouse(MouseButtons button, bool down, PointF p)
			{
				MouseEventArgs args = new MouseEventArgs(button, 1, (int)p.X, (int)p.Y, 0);
				if (down) OnMouseDown(args); else OnMouseUp(args);
			}

			public int Painted;

			protected override void OnPaint(PaintEventArgs args)
			{
				Painted++;
				base.OnPaint(args);
			}

			public void Key(Keys keys)
			{
				OnKeyUp(new KeyEventArgs(keys));
			}

			public string Hover(PointF p)
			{
				OnMouseMove(new MouseEventArgs(MouseButtons.None, 0, (int)p.X, (int)p.Y, 0));
				return Field<ToolTip>(this, "toolTip1").GetToolTip(this);
			}
		}

		static View ShowView(Form form, Template template)
		{
			View view = new View();
			view.Size = new Size(1000, 400);
			form.Size = new Size(1040, 460);
			form.Controls.Add(view);
			MeltingTemperatureAnalysis tm = new MeltingTemperatureAnalysis(Xml(TmSetup), null, AssayType.Genotyping, new PenaltyMaxLinLinMax());
			view.MeltingTemperatureAnalysis = tm;
			view.ForwardPCRPrimer = null;
			view.ReversePCRPrimer = null;
			view.SequencingPrimer = null;
			// The assay window always hands the view a target region: here the SNP.
			view.TargetRegion = new Telvonix.SequenceFramework.Analysis.Region(51, 1);
			form.Show();
			view.Template = template;
			Application.DoEvents();
			return view;
		}

		static XmlNode Xml(string xml)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(xml);
			return doc.DocumentElement;
		}

		// A whole-pixel point inside r, as a mouse event gives one.
		static PointF Inside(RectangleF r)
		{
			return new PointF(r.X + r.Width / 2, (float)Math.Ceiling(r.Y));
		}

		[Fact]
		public void SequenceEditorShowsTheTemplateInTheChosenNotation()
		{
			Template template = new Template(Typed);
			using (Form form = new Form())
			{
				ExtendedRichTextBox box = new ExtendedRichTextBox();
				box.Size = new Size(900, 300);
				form.Size = new Size(940, 360);
				form.Controls.Add(box);
				form.Show();
				box.SetSequence(template);
				RichTextBox shown = box;

				// As typed: the SNP keeps its brackets.
				Assert.Equal(Typed, shown.Text.Replace("\n", ""));

				// Preferred allele: the SNP's first allele, in blocks of ten bases.
				box.Notation = SequenceOutputNotation.PreferredAllele;
				string preferred = template.ToString();
				Assert.Equal(Typed.Replace("[A/G]", "A"), preferred);
				Assert.StartsWith(preferred.Substring(0, 10) + " " + preferred.Substring(10, 10) + " ", shown.Text);
				Assert.Equal(preferred, shown.Text.Replace(" ", "").Replace("\n", ""));
			}
		}

		[Fact]
		public void PrimerViewSelectsAndReportsTheClickedPrimer()
		{
			Template template = new Template(Typed);
			using (Form form = new Form())
			{
				View view = ShowView(form, template);
				// A forward primer on bases 10..29: its 3' end, the priming position, is base 29.
				PCRPrimer primer = new PCRPrimer(template.ToString().Substring(10, 20), 29, template, false);
				view.ForwardPCRPrimer = primer;
				Application.DoEvents();

				MouseTarget clicked = MouseTarget.None;
				view.PrimerClick += delegate(MouseTarget t, EventArgs e) { clicked = t; };
				Primer reported = null;
				view.RightMouseButtonUp += delegate(MouseTarget t, Primer p) { reported = p; };

				PointF location = Field<PointF>(view, "FORWARD_PRIMER_LOCATION");
				SizeF size = Field<SizeF>(view, "FORWARD_PRIMER_SIZE");
				PointF middle = new PointF(location.X + size.Width / 2, location.Y + size.Height / 2);

				view.Mouse(MouseButtons.Left, true, middle);
				view.Mouse(MouseButtons.Left, false, middle);
				Assert.Equal(MouseTarget.ForwardPCRPrimer, clicked);

				view.Mouse(MouseButtons.Right, true, middle);
				Assert.Same(primer, reported);

				// A right press after a left press elsewhere is hit-tested where it lands.
				PointF elsewhere = new PointF(location.X + size.Width + 40, location.Y + size.Height / 2);
				view.Mouse(MouseButtons.Left, true, elsewhere);
				view.Mouse(MouseButtons.Left, false, elsewhere);
				reported = null;
				view.Mouse(MouseButtons.Right, true, middle);
				Assert.Same(primer, reported);
			}
		}

		[Fact]
		public void PrimerViewKeysMoveTheShownSelectionAndEscapeClearsIt()
		{
			Template template = new Template(Typed);
			string sequence = template.ToString();
			using (Form form = new Form())
			{
				View view = ShowView(form, template);
				view.Select(10, 1);
				foreach (Keys key in new Keys[] { Keys.Right, Keys.Right | Keys.Shift, Keys.Left })
				{
					view.Painted = 0;
					view.Key(key);
					Assert.True(view.Painted > 0, key + " did not repaint");
				}
				Assert.Equal(sequence.Substring(10, 1), view.SelectedText);

				// Escape leaves no selection for Shift+Right to extend.
				view.Key(Keys.Escape);
				view.Key(Keys.Right | Keys.Shift);
				Assert.Equal("", view.SelectedText);
			}
		}

		[Fact]
		public void PrimerViewGraphsShowValuesComputedFromTheSequence()
		{
			Template template = new Template(Typed);
			string sequence = template.ToString();
			MeltingTemperatureAnalysis tm = new MeltingTemperatureAnalysis(Xml(TmSetup), null, AssayType.Genotyping, new PenaltyMaxLinLinMax());
			using (Form form = new Form())
			{
				View view = ShowView(form, template);
				view.MeltingTemperatureGraph = true;
				Application.DoEvents();

				// Melting temperature bars: the window of 20 bases starting at the bar's column.
				ArrayList bars = Field<ArrayList>(view, "tmRects");
				Assert.True(bars.Count > 30);
				float column = Field<float>(view, "stringWidth");
				int first = (int)(((RectangleF)bars[0]).X / column) + Field<HScrollBar>(view, "hScrollBar").Value - 7;
				double[] shown = new double[2];
				foreach (int k in new int[] { 2, 30 })
				{
					string tip = view.Hover(Inside((RectangleF)bars[k - first]));
					PCRPrimer window = new PCRPrimer(sequence.Substring(k, 20));
					tm.Analyze(window);
					Assert.Equal("Tm = " + Math.Round(window.MeltingTemperature, 2).ToString(System.Globalization.CultureInfo.InvariantCulture), tip);
					shown[k == 2 ? 0 : 1] = window.MeltingTemperature;
				}
				// The G/C-rich window melts well above the A/T-rich one.
				Assert.True(shown[0] > shown[1] + 20);

				// Free energy points: the dG of the five bases starting at the point, at 25 degrees.
				view.MeltingTemperatureGraph = false;
				view.FreeEnergyGraph = true;
				Application.DoEvents();
				ArrayList points = Field<ArrayList>(view, "deltaGRects");
				foreach (int i in new int[] { 3, 33 })
				{
					string tip = view.Hover(Inside((RectangleF)points[i]));
					double dG = Math.Round(Math.Round(Thermodynamics.deltaG(sequence.Substring(i, 5), 25)) / 1000, 2);
					Assert.Equal("dG = " + dG.ToString(System.Globalization.CultureInfo.InvariantCulture), tip);
				}
			}
		}
	}
}
