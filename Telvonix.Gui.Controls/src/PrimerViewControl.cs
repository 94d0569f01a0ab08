/*
 * Draws a template sequence with its forward and reverse PCR primers and sequencing primer, plus
 * per-position free-energy and melting-temperature values. The two Calc methods slide a window
 * along TemplateSequence, store one value per window position, and record the extremes in
 * minDG/maxDG and minTm/maxTm. OnResize turns the control width and measured character width into
 * VISIBLE_CHARS and sizes the horizontal scroll bar. It then repaints and raises
 * VisibleRegionChanged. focusedControl links editing to plotting, since the focused PCR primer's
 * length sets the Tm window.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Text;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Telvonix.Utilities;
using Telvonix.SequenceFramework.Analysis;
using Telvonix.SequenceFramework.Sequence;
namespace Telvonix.Gui.Controls
{
	public partial class PrimerViewControl : System.Windows.Forms.UserControl
	{
		private Telvonix.SequenceFramework.Analysis.MeltingTemperatureAnalysis meltingTemperatureAnalysis;

		private const int SEQUENCE_INSET = 7;

		private System.ComponentModel.IContainer components;
		Telvonix.SequenceFramework.Sequence.Template template = null;
		private bool editedPrimer = false;
		private bool locked = false;
		MeltingTemperatureMethod meltingTemperatureMethod = MeltingTemperatureMethod.NearestNeighbor;
		MouseTarget focusedControl = MouseTarget.ForwardPCRPrimer;

		Image warningImage = global::PrimerViewAssembly.Properties.Resources.redX16;
		Image spImage = global::PrimerViewAssembly.Properties.Resources.SequencingPrimer16;
		Image fwdImage = global::PrimerViewAssembly.Properties.Resources.ForwardPrimer12;
		Image revImage = global::PrimerViewAssembly.Properties.Resources.ReversePrimer16;
		Image biotinImage = global::PrimerViewAssembly.Properties.Resources.biotinAttachment222c88;

		PCRPrimer forwardPCRPrimer = new PCRPrimer();
		PCRPrimer reversePCRPrimer = new PCRPrimer();
		SequencingPrimer sequencingPrimer = new SequencingPrimer();
		/// <summary>
		/// Cached character width; zero means not measured yet, and OnResize then measures it
		/// itself.
		/// </summary>
		float stringWidth = 0;
		int sequenceOffset = 0;
		int selectionStart = 0;
		int selectionEnd = -1;
		/// <summary>
		/// Number of bases that fit across the control, recomputed by OnResize from the width.
		/// </summary>
		int VISIBLE_CHARS = 0;
		bool showFreeEnergy = false;
		bool showMeltingTemperature = true;

		ArrayList deltaGRects = new ArrayList();
		ArrayList tmRects = new ArrayList();
		/// <summary>
		/// Free energy of every 5-base window, rounded to a whole number; a window whose deltaG
		/// call throws counts as 0. A 12-base template gives 12 - 5 + 1 = 8 values. An empty or
		/// null template leaves deltaG cleared and minDG/maxDG at their previous values. A template
		/// shorter than 5 bases leaves minDG at double.MaxValue.
		/// </summary>
		private void CalcDeltaValues()
		{
			deltaG.Clear();
			string sequence = TemplateSequence;
			int length = 5;
			if (sequence == null || sequence.Length == 0)
				return;			
			minDG = double.MaxValue;
			maxDG = double.MinValue;
			deltaG.Capacity = sequence.Length;
			for (int index = 0; index <= sequence.Length - length; index ++)
			{
				string subsequence = sequence.Substring(index, length);				
				double dG;
				try
				{
					dG = Math.Round(Telvonix.SequenceFramework.Sequence.Thermodynamics.deltaG(subsequence, 25));
				}
				catch
				{
					dG = 0;
				}
				deltaG.Add(dG);
				if(dG > maxDG)
					maxDG = dG;
				if(dG < minDG)
					minDG = dG;
			}
			// Shifts every value down by the maximum, so the largest window becomes 0 and the rest
			// are zero or negative. Example: raw values -3, -7 and -5 become 0, -4 and -2.
			for (int index = 0; index < deltaG.Count; index++)
			{					
				deltaG[index] = deltaG[index] - maxDG;
			}
		}

		/// <summary>
		/// Builds a primer from the window, applies the current method to the shared analysis
		/// object, and reads back its Tm. Any exception yields 0, which the caller then treats as a
		/// real value in its min/max tracking.
		/// </summary>
		private double CalcMeltingTemperatures(string sequence)
		{
			try
			{
				PCRPrimer primer = new PCRPrimer(sequence);
				MeltingTemperatureAnalysis.MeltingTemperatureMethod = MeltingTemperatureMethod;
				MeltingTemperatureAnalysis.Analyze(primer);
				return primer.MeltingTemperature;
			}
			catch
			{
				return 0;
			}
		}
		/// <summary>
		/// Stays null until CalcMeltingTemperatures runs; after that it is a fresh list even when
		/// the template is empty.
		/// </summary>
		List<double> meltingTemperatures = null;

		/// <summary>
		/// The window defaults to meltingTemperaturePrimerLength. It switches to the focused PCR
		/// primer's length when that primer is non-null and non-empty, so the plot matches the
		/// primer being edited.
		/// </summary>
		private void CalcMeltingTemperatures()
		{
			meltingTemperatures = new List<double>();
			string sequence = TemplateSequence;
			int length = meltingTemperaturePrimerLength;
			if (sequence == null || sequence.Length == 0)
				return;
			minTm = double.MaxValue;
			maxTm = double.MinValue;
			//If the user is still editing a primer, we want to refresh the plot with the primer's length...
			if (focusedControl == MouseTarget.ForwardPCRPrimer && ForwardPCRPrimer != null && ForwardPCRPrimer.Length > 0)
			{
				length = ForwardPCRPrimer.Length;
			}
			else if (focusedControl == MouseTarget.ReversePCRPrimer && ReversePCRPrimer != null && ReversePCRPrimer.Length > 0)
			{
				length = ReversePCRPrimer.Length;
			}

			// A 20-base template with an 18-base window gives windows at 0, 1 and 2, so three
			// values. A window longer than the template gives none and leaves minTm at
			// double.MaxValue.
			for (int index = 0; index <= sequence.Length - length; index++)
			{
				string subsequence = sequence.Substring(index, length);
				double meltingTemperature = CalcMeltingTemperatures(subsequence);
				meltingTemperatures.Add(meltingTemperature);
				if (meltingTemperature > maxTm)
					maxTm = meltingTemperature;
				if (meltingTemperature < minTm)
					minTm = meltingTemperature;
			}
			// Shifts by the minimum, so the lowest Tm becomes 0 and the others are positive
			// offsets from it.
			for (int index = 0; index < meltingTemperatures.Count; index++)
			{
				meltingTemperatures[index] = meltingTemperatures[index] - minTm;
			}
		}
		int regionOfInterestStart = 0;
		int regionOfInterestLength = 0;
		ArrayList polymorhicPositions = new ArrayList();

		ArrayList warnings = null;
		Dictionary<int, int> convertedCpGBases = null;
		MouseTarget mouseTarget = MouseTarget.None;
		float mouseDownOffsetX = 0;

		/// <summary>
		/// Colors are read from UserPreferences once, when the control's fields are initialized.
		/// </summary>
		SolidBrush highlightBackgroundColor = new SolidBrush(UserPreferences.Instance.HighlightedBackgroundColor);
		Pen freeEnergyGraphColor = new Pen(UserPreferences.Instance.FreeEnergyGraphColor,3);
		SolidBrush rulerColor = new SolidBrush(UserPreferences.Instance.RulerColor);
		SolidBrush sequenceColor = new SolidBrush(UserPreferences.Instance.DNASequenceColor);
		SolidBrush ampliconColor = new SolidBrush(UserPreferences.Instance.AmpliconColor);
		SolidBrush polymorphismColor = new SolidBrush(UserPreferences.Instance.PolymorphismColor);

		/// <summary>
		/// Fixed pixel positions and sizes for the drawn rows; the Y values set the vertical order
		/// of primers, template and reverse strand.
		/// </summary>
		PointF FORWARD_PRIMER_LOCATION = new PointF(0,30);
		SizeF  FORWARD_PRIMER_SIZE = new SizeF(45, 18);
		PointF TEMPLATE_LOCATION = new PointF(0,70);
		SizeF TEMPLATE_SIZE = new SizeF (65,20);
		SizeF REVERSE_TEMPLATE_SIZE = new SizeF(65,20);
		PointF REVERSE_TEMPLATE_LOCATION = new PointF(0, 114);
		SizeF   REVERSE_PRIMER_SIZE = new SizeF(70, 18);
		PointF SEQUENCING_PRIMER_LOCATION = new PointF(0, 50);
		SizeF   SEQUENCING_PRIMER_SIZE = new SizeF(70, 18);
		PointF FORWARD_PCR_AREA_LOCATION = new PointF(0, 75);
		SizeF	FORWARD_PCR_AREA_SIZE = new SizeF(65, 16);
		PointF	REVERSE_PCR_AREA_LOCATION = new PointF(0, 108);
		SizeF	REVERSE_PCR_AREA_SIZE = new SizeF(65, 16);
		PointF	REVERSE_PRIMER_LOCATION = new PointF(0, 116);

		Telvonix.SequenceFramework.Analysis.Region forwardPCRPrimerRegion = null;
		Telvonix.SequenceFramework.Analysis.Region reversePCRPrimerRegion = null;
		Telvonix.SequenceFramework.Analysis.Region originalRegion = null;
		Telvonix.SequenceFramework.Analysis.Region targetRegion = null;

		private System.Windows.Forms.ToolTip toolTip1;
		private System.Windows.Forms.HScrollBar hScrollBar;
		private System.Windows.Forms.Timer keyBufferTimer;
		private System.Windows.Forms.Timer animationTimer;
		private int animationStep;

		#region Events
		public event System.EventHandler SelectionChanged;
		public event System.EventHandler ForwardPrimerChanged;
		public event System.EventHandler ReversePrimerChanged;
		public event System.EventHandler SequencingPrimerChanged;
		public event System.EventHandler VisibleRegionChanged;

		public event RightMouseButtonUpOnPrimer RightMouseButtonUp;

		public event PolymorphismClickDelegate PolymorphismClick;

		public event PrimerClickDelegate PrimerClick;

		public event EventHandler ForwardPCRPrimerRegionChanged;
		public event EventHandler ReversePCRPrimerRegionChanged;
		#endregion

		/// <summary>
		/// The empty override skips the base background erase, so painting has to cover the whole
		/// client area itself.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs args) { }

		/// <summary>
		/// Example: Width 600 and stringWidth 10 give 600 / 10 - 7 + 1 = 54 visible characters.
		/// </summary>
		protected override void OnResize(EventArgs e)
		{
			float stringWidth;
			// Some graphics code might not be called before we get a Resize event
			// and so the font width might not be calculated yet
			if (this.stringWidth != 0)
				stringWidth = this.stringWidth;
			else
				stringWidth = (float)Math.Ceiling(CreateGraphics().MeasureString("G",Font).Width)-4;

			// Below five characters of width, the method returns before base.OnResize, the scroll
			// bar layout, and the VisibleRegionChanged event.
			if(this.Width < 5 * stringWidth)
				return;
			VISIBLE_CHARS = (int)(this.Width/ stringWidth  - SEQUENCE_INSET + 1);


			base.OnResize(e);

			// The scroll bar starts after six character widths, which leaves the left margin
			// clear.
			hScrollBar.Left = 6 * (int)	stringWidth + 1;
			// When the height is below AutoScrollMinSize, the bar is shortened by its own height
			// and leaves the bottom-right corner free.
			if (this.Height < AutoScrollMinSize.Height)
				hScrollBar.Width = this.Width - hScrollBar.Left - hScrollBar.Height;
			else
				hScrollBar.Width = this.Width - hScrollBar.Left;
			hScrollBar.Top = this.Height - hScrollBar.Height;
			int referenceSequenceLength = 0;
			if(TemplateSequence != null)
				referenceSequenceLength = TemplateSequence.Length + 2;
			if(referenceSequenceLength >= 0)
				hScrollBar.Maximum = referenceSequenceLength;
			else
				hScrollBar.Maximum = 0;
			hScrollBar.Minimum = 0;
			hScrollBar.SmallChange = 1;
			hScrollBar.LargeChange = VISIBLE_CHARS;
			// The bar is shown only when the range is at least one screen wide.
			if(referenceSequenceLength >= VISIBLE_CHARS)
				hScrollBar.Visible = true;
			else
				hScrollBar.Visible = false;

			Refresh();
			if(VisibleRegionChanged != null)
				VisibleRegionChanged(this, EventArgs.Empty);
		}
	}
}
