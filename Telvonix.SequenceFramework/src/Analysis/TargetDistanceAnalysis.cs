/*
 * Measures the distance between a sequencing primer's allele-specific priming position and the
 * target. It gives penalty 100 and a warning when that distance lies outside the MinDistance and
 * MaxDistance limits read from the generator settings, and penalty 0 otherwise.
 */
using System;
using System.Xml;
using System.Globalization;
using Telvonix.SequenceFramework.Sequence;
using Telvonix.SequenceFramework.Exceptions;

namespace Telvonix.SequenceFramework.Analysis
{
	/// <summary>
	/// Penalizes sequencing primers whose distance to the target lies outside
	/// the configured limits.
	/// </summary>
	public class TargetDistanceAnalysis: AnalysisStep
	{
		private double maxDistance;
		private double minDistance;

		public TargetDistanceAnalysis(XmlNode xmlAnalysis, XmlNode xmlGenerator, XmlNode warnings, AssayType assayType)
			:base(xmlAnalysis, warnings, assayType)
		{
			try
			{
                CultureInfo en_US = new CultureInfo(1033);

                // Limits are parsed as whole numbers; any read or parse failure is wrapped as a
                // PyroException.
                maxDistance = int.Parse(xmlGenerator.SelectSingleNode("MaxDistance").InnerText, en_US.NumberFormat);
				minDistance = int.Parse(xmlGenerator.SelectSingleNode("MinDistance").InnerText, en_US.NumberFormat);
			}
			catch(Exception x)
			{
				throw new PyroException("Target distance analysis initialization failed.", x);
			}
		}
		public AnalysisStepResult Analyze(SequencingPrimer primer, int TargetStart, int TargetLength)
		{
			try
			{
				result = new AnalysisStepResult(this.Type, this.Name, this.Description);
				result.ScoreWeight = this.ScoreWeight;
				CultureInfo en_US = new CultureInfo(1033);
				int priming=primer.Template.AlleleSpecificPosition(primer.PrimingPosition);
				int dist;

				// Forward: target 200 and priming 150 give 49. Reverse: target 200 with length 40
				// and priming 260 give 20.
				if(!primer.Reverse)
					dist= TargetStart-priming-1;
				else
					dist= priming-TargetStart-TargetLength;

				double penalty=0;

				// Both limits are inclusive; only a distance strictly outside them is penalized.
				if(dist > maxDistance||dist < minDistance)
				{
					penalty=100;
					AddWarning(penalty);
				}
				result.Penalty = penalty;		
				return result;
			}
			catch(Exception x)
			{
				throw new PyroException("Target distance analysis failed.", x);
			}
		}
	}
}
