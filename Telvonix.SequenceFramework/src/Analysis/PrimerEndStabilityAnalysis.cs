using System;
using System.Globalization;
using System.Xml;
using Telvonix.SequenceFramework.Sequence;
using Telvonix.SequenceFramework.Exceptions;

namespace Telvonix.SequenceFramework.Analysis
{
	/// <summary>
	/// Rates the stability of a primer's 3' end: the free energy of its last bases bound to
	/// their complement. A very stable 3' end primes also where only the end anneals.
	/// </summary>
	public class PrimerEndStabilityAnalysis : AnalysisStep
	{
		/// <summary>The number of 3'-terminal bases whose stability is measured.</summary>
		private int endLength;
		/// <summary>The temperature (°C) of the free energy.</summary>
		private double temperature;
		/// <summary>Penalty by the free energy in kcal/mol (negative is more stable).</summary>
		private MathFunctions.Function deltaGPenalty;

		public PrimerEndStabilityAnalysis(XmlNode setup, XmlNode warnings, AssayType assayType)
			: base(setup, warnings, assayType)
		{
			try
			{
				ParseParameter<int>(setup, "MethodParameters/EndLength", out endLength);
				ParseParameter<double>(setup, "MethodParameters/Temperature", out temperature);
				ParseParameter(setup, "MethodParameters/DeltaGPenalty", out deltaGPenalty);
			}
			catch (Exception e)
			{
				throw new PyroException("Primer end stability analysis initialization failed.", e);
			}
		}

		public AnalysisStepResult Analyze(Primer primer)
		{
			try
			{
				result = new AnalysisStepResult(Type, Name, Description);
				result.ScoreWeight = ScoreWeight;
				NumberFormatInfo nf = new CultureInfo(1033, false).NumberFormat;

				// The sequence reads 5' to 3', so the 3' end is its tail.
				string seq = primer.ToString();
				string end = seq.Substring(Math.Max(0, seq.Length - endLength));
				double deltaG = Thermodynamics.deltaG(end, temperature) / 1000.0;

				double penalty = deltaGPenalty(deltaG);
				if (penalty > 100) penalty = 100;
				else if (penalty < 0) penalty = 0;

				AddResult("3' end", end, false);
				AddResult("Delta G, kcal/mol", deltaG.ToString("0.00", nf), true);
				result.Penalty = penalty;
				AddWarning(penalty);
				return result;
			}
			catch (Exception e)
			{
				throw new PyroException("Primer end stability analysis failed.", e);
			}
		}
	}
}
