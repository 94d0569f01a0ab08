using System;
using System.Collections;
using System.Globalization;
using System.Text;
using System.Xml;
using Telvonix.SequenceFramework.Sequence;
using Telvonix.SequenceFramework.Exceptions;

namespace Telvonix.SequenceFramework.Analysis
{
	/// <summary>
	/// Checks how well a primer complements the template at its own priming site, for every
	/// allele there. A primer laid over a polymorphism carries one base of it, so it mismatches
	/// the other alleles; each mismatch is penalized by its distance from the primer's 3' end.
	/// </summary>
	public class ComplementarityAnalysis : AnalysisStep, IPenalizing
	{
		/// <summary>Penalty of one mismatch, by its distance from the 3' end (0 = the 3' base).</summary>
		private MathFunctions.Function mismatchPenalty;

		public ComplementarityAnalysis(XmlNode setup, XmlNode generalSettings, XmlNode warnings, AssayType assayType)
			: base(setup, warnings, assayType)
		{
			try
			{
				ParseParameter(setup, "MethodParameters/MismatchPenalty", out mismatchPenalty);
			}
			catch (Exception e)
			{
				throw new PyroException("Complementarity analysis initialization failed.", e);
			}
		}

		public AnalysisStepResult Analyze(Primer primer, Template template)
		{
			try
			{
				result = new AnalysisStepResult(Type, Name, Description);
				result.ScoreWeight = ScoreWeight;
				NumberFormatInfo nf = new CultureInfo(1033, false).NumberFormat;

				// The priming sites found by the mispriming analysis are used; without them they
				// are built here from the template, one per allele, as that analysis does.
				ArrayList sites = new ArrayList(primer.PrimingSites);
				if (sites.Count == 0)
				{
					foreach (AllelicSubstring aSubString in MisprimingAnalysis.OwnAllelicSubstrings(primer, template))
					{
						try
						{
							sites.Add(new PrimingSite(this, primer, template, aSubString, primer.Reverse));
						}
						catch (IndexOutOfRangeException) { }
					}
				}
				else
				{
					foreach (PrimingSite ps in sites)
						Penalize(ps);
				}

				double worst = 0;
				int index = 1;
				int digits = sites.Count.ToString().Length;
				foreach (PrimingSite ps in sites)
				{
					if (ps.ComplementarityPenalty > 100) ps.ComplementarityPenalty = 100;
					if (ps.ComplementarityPenalty > worst) worst = ps.ComplementarityPenalty;
					// Sites the primer fully complements are not listed.
					if (ps.ComplementarityPenalty > 0.5)
					{
						StringBuilder res = new StringBuilder(ps.Annealing.ToAnnotatedString(true));
						res.Append("\n\n   Mismatches: ");
						res.Append(ps.Annealing.Length - ps.Annealing.Matches);
						res.Append("\n   Penalty:    ");
						res.AppendFormat(nf, "{0:0}", ps.ComplementarityPenalty);
						AddResult("Complementarity " + index.ToString().PadLeft(digits, '0'), res.ToString(), false);
						index++;
					}
				}
				result.Penalty = worst;
				AddWarning(worst);
				return result;
			}
			catch (Exception e)
			{
				throw new PyroException("Complementarity analysis failed.", e);
			}
		}

		/// <summary>
		/// Sets the complementarity penalty of a priming site: the sum of the mismatch penalties
		/// over the primer bases that do not pair with the template.
		/// </summary>
		public void Penalize(object obj)
		{
			PrimingSite ps = (PrimingSite)obj;
			Annealing annealing = ps.Annealing;
			double penalty = 0;
			int length = annealing.Length;
			for (int i = 0; i < length; i++)
			{
				if (!annealing.Bonds[i])
				{
					// A reverse annealing has the primer's 3' end at index 0, a forward one at
					// the last index.
					int distance = annealing.Reverse ? i : length - 1 - i;
					penalty += mismatchPenalty(distance);
				}
			}
			ps.ComplementarityPenalty = penalty;
		}
	}
}
