using System;
using System.Collections;
using System.Globalization;
using System.Xml;
using Telvonix.SequenceFramework.Sequence;
using Telvonix.SequenceFramework.Exceptions;

namespace Telvonix.SequenceFramework.Analysis
{
	/// <summary>
	/// A general analysis to find hairpin loops in a primer.
	/// Inherits the AnnealingAnalysis class.
	/// </summary>
	public abstract class GeneralHairpinLoopAnalysis : AnnealingAnalysis, IPenalizing
	{
		#region Members

		/// <summary> Only include hairpins after this loop size (temporary "hard coded"). </summary>
		protected const int START_LOOP_SIZE_INTERVAL = 7;

		/// <summary> Only include hairpins before this loop size (temporary "hard coded"). </summary>
		protected const int END_LOOP_SIZE_INTERVAL = 15;

		protected double temperature;
		protected double largeLoopPenaltyFactor;
		#endregion

		#region Constructor

		/// <summary>
		/// Creates a general hairpin loop analysis
		/// </summary>
		public GeneralHairpinLoopAnalysis()
		{
		}

		public GeneralHairpinLoopAnalysis(XmlNode setup, XmlNode warnings, AssayType assayType, PrimerReactionType primerReactionType) : 
			base(setup, warnings, assayType, primerReactionType)
		{
			try
			{
				// Parse parameters.
				AnalysisStep.ParseParameter<double>(setup, "MethodParameters/Temperature", out temperature);
				AnalysisStep.ParseParameter<double>(setup, "MethodParameters/LargeLoopPenaltyFactor", out largeLoopPenaltyFactor);
			}
			catch (Exception e)
			{
				throw new PyroException("General hairpin loop analysis initialization failed.", e);
			}
		}

		#endregion

		#region Analysis

		/// <summary>
		/// Execute the analysis on a primer and return the result.
		/// </summary>
		/// <param name="primer">The primer to analyze</param>
		/// <returns> The analysis result</returns>
		public virtual AnalysisStepResult Analyze(Primer primer)
		{
			try
			{
				// Initialize the result.
				result = new AnalysisStepResult(Type, Name, Description);
				result.ScoreWeight = ScoreWeight;

				// Fixed culture, so penalties print with '.' as the decimal mark whatever the
				// machine locale.
				NumberFormatInfo numFormat = new CultureInfo(1033).NumberFormat;	// 1033 = U.S. English

				// Calculate all hairpins and penalties.
				ArrayList hairpins = CalcAllHairpins(primer);

				// Check if there is any hairpins.
				if (hairpins.Count > 0)
				{
					// Sort the hairpins.
					hairpins.Sort();

					int cnt = 1;
					int digits = hairpins.Count.ToString().Length;
					foreach (HairpinLoop hp in hairpins)
					{
						//Upper limit on the penalty.
						if (hp.Penalty > 100)
							hp.Penalty = 100;

						// Hairpins whose clamped penalty is 0.5 or less are not listed, but they
						// still count toward the width of the numbering digits.
						if (hp.Penalty > 0.5)
						{
							string str = hp.ToString(primer.Reverse, false) + "\n\n  Loop size: " + String.Format(numFormat, "{0:0}", hp.LoopSize) + "\n  Penalty:   " + String.Format(numFormat, "{0:0}", hp.Penalty);
							this.AddResult("Hairpin " + cnt.ToString().PadLeft(digits, '0'), str, false);
							cnt++;
						}
					}

					// Store scores in result
					double penalty = ((HairpinLoop) hairpins[0]).Penalty;
					result.Penalty = penalty;
					AddWarning(penalty);
				}

				return result;
			}
			catch (Exception e)
			{
				throw new PyroException("Hairpin loop analysis failed.", e);
			}
		}
		#endregion

		#region IPenalizing Members

		/// <summary>
		/// Penalize a primer annealing with itself (hairpin)
		/// </summary>
		public virtual void Penalize(Object obj)
		{
			HairpinLoop hairpinLoop = (HairpinLoop) obj;

			// A hairpin failing either minimum is scored 0 before any annealing penalty is
			// computed.
			if (minEndMatches > hairpinLoop.EndMatches)
			{
				hairpinLoop.Penalty = 0;
				return;
			}

			if (minMatches > hairpinLoop.Matches)
			{
				hairpinLoop.Penalty = 0;
				return;
			}

			// Set initial penalty and add penalty for annealings.
			hairpinLoop.Penalty = CalculateAnnealingPenalty(hairpinLoop.Annealing);

			// Width of the large loop range.
			double largeLoopRangeWidth = 8;

			if (hairpinLoop.LoopSize > END_LOOP_SIZE_INTERVAL)
			{	// Loop above the large loop limit.
				// A factor of 1 or more zeroes the penalty for loops above 15. Max keeps the
				// result non-negative.
				hairpinLoop.Penalty = Math.Max(0, hairpinLoop.Penalty * (1 - largeLoopPenaltyFactor));
			}
			else if (hairpinLoop.LoopSize > START_LOOP_SIZE_INTERVAL)
			{	// Loop within the large loop range.
				// Linear ramp over loop sizes 8 to 15. The integer difference is divided by the
				// double 8, so size 11 with factor 0.5 scales by 1 - 0.5*4/8 = 0.75.
				hairpinLoop.Penalty = Math.Max(0, hairpinLoop.Penalty * (1 - (largeLoopPenaltyFactor * ((hairpinLoop.LoopSize - START_LOOP_SIZE_INTERVAL) / largeLoopRangeWidth))));
			}
		}


		protected virtual double CalcDeltaG(HairpinLoop hp)
		{

			// Standard dG = dH - TdS at 1 M Na(corrected)...but one should use the bonds in the hairpin.
			string cluster = hp.Annealing.ClusterSequence(ClusterType.LEFTMOST_CLUSTER, true);
			double bondDG = Thermodynamics.deltaG(cluster, temperature) / 1000.0;

			// Loop size dG
			double loopDG = hp.LoopSizeDeltaG(hp.LoopSize);

			// Total
			return bondDG + loopDG;
		}
		#endregion

		#region CalculateAnnealingPenalty - pure virtual

		/// <summary>
		/// Calculates the penalty of the cluster.
		/// Depends on the number of bases in a cluster.
		/// </summary>
		/// <param name="annealing"> Annealing for which to calculate the penalty. </param>
		/// <returns> Penalty </returns>
		protected abstract double CalculateAnnealingPenalty(Annealing annealing);
		#endregion

		#region CalcHairpin

		/// <summary>
		/// Calculate the positional hairpin penalty.
		/// </summary>
		/// <param name="primer">Primer for calculating </param>
		/// <returns> ArrayList of HairpinLoop </returns>
		protected virtual ArrayList CalcAllHairpins(Primer primer)
		{
			ArrayList hairpins = new ArrayList();

			// Calculate max position.
			int maxPos = primer.Length - 5;

			// Calculate min position.
			int minPos = -maxPos;

			for (int i = minPos; i <= maxPos; i++)
			{
				// Calculate hairpin loop.
				HairpinLoop hairpinLoop = new HairpinLoop(primer.ToString(), i, primer.Length, this);
				
				// The HairpinLoop constructor receives this analysis and is expected to set
				// Penalty. Only positive penalties are kept.
				if (hairpinLoop.Penalty > 0)
					hairpins.Add(hairpinLoop);
			}

			return hairpins;
		}
		#endregion
	}

	public class HairpinLoopAnalysis : GeneralHairpinLoopAnalysis
	{
		#region Constructor

		/// <summary>
		/// Creates a hairpin loop analysis instance
		/// </summary>
		public HairpinLoopAnalysis(): base()
		{ 
		}

		/// <summary>
		/// Creates a hairpin loop analysis instance
		/// </summary>
		/// <param name="setup">The Analysis::Setup element</param>
		/// <param name="warnings">The Analysis::Warnings element</param>
		public HairpinLoopAnalysis(XmlNode setup, XmlNode warnings, AssayType assayType) : 
			base(setup, warnings, assayType, PrimerReactionType.PCR)
		{
		}
		#endregion

		#region CalculateAnnealingPenalty

		/// <summary>
		/// Calculates the penalty of the annealing.
		/// Depends on the number of bases in a cluster.
		/// </summary>
		/// <param name="annealing"> Annealing for which to calculate the penalty. </param>
		/// <returns> Penalty </returns>
		protected override double CalculateAnnealingPenalty(Annealing annealing)
		{
			double penalty = 0;

			if (annealing.Length > 0)
			{
				bool endExtendable = true;
				double[] weight;
				double complementarity; 

				// Make sure the end is EndExtendable: (positionShift > 0 && endMatches >= minEndMatches)
				if (annealing.PositionShift <= 0 || annealing.ThreeEndMatches < minEndMatches)
					endExtendable = false;

				if (endExtendable)
				{
					weight = Weight(annealing.Bonds.Length, weightEndCount, weightEnd, minWeightPercentage, slopeSpan, SlopeMaximum.Left);
					penalty = initialPenalty;
					complementarity = addedComplementarity;
					penalty += CalculateEndMismatchPenalty(annealing, endExtendable);
				}
				else
				{
					weight = Weight(annealing.Bonds.Length, weightEndNonExtendable);
					penalty = initialPenaltyNonExtendable;
					complementarity = addedComplementarityNonExtendable;
					penalty += endMismatchPenaltyNonExtendable(annealing.ThreeEndMatches);
				}

				penalty += CalculateAnnealing(annealing, weight, complementarity, true);

				// Clamped so that negative contributions never give a negative penalty.
				if (penalty < 0)
					penalty = 0;
			}

			return penalty;
		}
		#endregion
	}
}
