/*
 * Scores a primer pair by amplicon length: the constructor reads optimal, minimum and maximum
 * lengths from the generator XML, and Analyze passes the amplicon length and those limits to the
 * injected penalty function. Failures in either phase are rethrown as PyroException wrapping the
 * original exception.
 */
namespace Telvonix.SequenceFramework.Analysis
{
	using System;
	using System.Globalization;
	using System.Xml;
	
	using Telvonix.SequenceFramework.Exceptions;
	using Telvonix.SequenceFramework.Sequence;

	/// <summary>
	/// Penalizes amplicon lengths relative to the configured minimum, maximum and optimal length.
	/// </summary>
	public class AmpliconLengthAnalysis : AnalysisStep
	{
		private const double penaltyWeight = 1.0;

		private double optLength;
		private double minLength;
		private double maxLength;
		private IPenaltyFunction penaltyFunction;

		public AmpliconLengthAnalysis(XmlNode xmlAnalysis, XmlNode xmlGenerator, XmlNode warnings, AssayType assayType, IPenaltyFunction penaltyfunc) : base (xmlAnalysis, warnings, assayType)
		{
			try
			{
				this.penaltyFunction = penaltyfunc;

				// Parsing with en-US (LCID 1033) number formatting makes the result independent of
				// the current culture.
				NumberFormatInfo nfi = new CultureInfo(1033, false).NumberFormat;
				
				// A missing element throws NullReferenceException and non-integer text throws
				// FormatException; both are wrapped below.
				optLength = int.Parse(xmlGenerator.SelectSingleNode("OptimalAmpliconLength").InnerText, nfi);
				minLength = int.Parse(xmlGenerator.SelectSingleNode("MinAmpliconLength").InnerText, nfi);
				maxLength = int.Parse(xmlGenerator.SelectSingleNode("MaxAmpliconLength").InnerText, nfi);
			}
			catch (Exception inner)
			{
				throw new PyroException("Amplicon length analysis initialization failed.", inner);
			}
		}

		public AnalysisStepResult Analyze(PCRPrimerPair pair)
		{
			try
			{
				double penalty = 100.0;
				
				// Each call replaces the result field with a new object, so the returned result
				// holds only this call's values.
				this.result = new AnalysisStepResult(this.Type, this.Name, this.Description);

				// The length must be within defined boundaries
				int aLength = pair.Amplicon.Length;
				// The limits are widened by one on each side: with a minimum of 80 and a maximum
				// of 120, the function receives 79 and 121.
				penalty = penaltyWeight * this.penaltyFunction.CalculatePenalty (aLength, minLength -1, maxLength +1, optLength);
				
				this.AddWarning (penalty);
				this.result.Penalty = penalty;
				this.result.ScoreWeight = this.ScoreWeight;
				return result;
			}
			catch (Exception inner)
			{
				throw new PyroException("Amplicon length analysis failed.", inner);
			}
		}										
	}
}
