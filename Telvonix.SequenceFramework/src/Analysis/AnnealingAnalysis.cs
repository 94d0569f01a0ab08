using System;
using System.Collections.Generic;
using System.Xml;
using Telvonix.SequenceFramework.Sequence;
using Telvonix.SequenceFramework.Exceptions;

namespace Telvonix.SequenceFramework.Analysis
{
	/// <summary>
	/// Base of the analyses that score an annealing (a primer on another primer, on itself or on
	/// a template): the bonds are weighed along the strands, heavier towards an extendable 3' end,
	/// and mismatches at that end lower the penalty.
	/// </summary>
	public abstract class AnnealingAnalysis : AnalysisStep
	{
		/// <summary>
		/// The end of the annealing where the weights are highest: Left is overlap index 0 (the
		/// lower strand's 3' end), Right the last index (the upper strand's 3' end).
		/// </summary>
		public enum SlopeMaximum
		{
			Left,
			Right,
			Both
		}

		protected int minMatches;
		protected int minEndMatches;
		protected int weightEndCount;
		protected double initialPenalty;
		protected double initialPenaltyNonExtendable;
		protected double addedComplementarity;
		protected double addedComplementarityNonExtendable;
		protected double weightEnd;
		protected double weightEndNonExtendable;
		protected double minWeightPercentage;
		protected double slopeSpan;
		protected PrimerReactionType primerReactionType;
		/// <summary>Penalty added for the number of matching bases at an extendable 3' end.</summary>
		protected MathFunctions.Function endMismatchPenalty;
		/// <summary>Penalty added for the number of matching bases at a 3' end that cannot extend.</summary>
		protected MathFunctions.Function endMismatchPenaltyNonExtendable;
		/// <summary>Weights of a bond by the bond types of its left neighbour, itself and its right neighbour.</summary>
		protected double[, ,] bondPatternWeights;

		protected AnnealingAnalysis()
		{
		}

		public AnnealingAnalysis(XmlNode setup, XmlNode warnings, AssayType assayType, PrimerReactionType primerReactionType)
			: base(setup, warnings, assayType)
		{
			this.primerReactionType = primerReactionType;
			try
			{
				ParseParameter<int>(setup, "MethodParameters/MinMatches", out minMatches);
				ParseParameter<int>(setup, "MethodParameters/MinEndMatches", out minEndMatches);
				ParseParameter<int>(setup, "MethodParameters/WeightEndCount", out weightEndCount);
				ParseParameter<double>(setup, "MethodParameters/InitialPenalty", out initialPenalty);
				ParseParameter<double>(setup, "MethodParameters/InitialPenaltyNonExtendable", out initialPenaltyNonExtendable);
				ParseParameter<double>(setup, "MethodParameters/AddedComplementarity", out addedComplementarity);
				ParseParameter<double>(setup, "MethodParameters/AddedComplementarityNonExtendable", out addedComplementarityNonExtendable);
				ParseParameter<double>(setup, "MethodParameters/WeightEnd", out weightEnd);
				ParseParameter<double>(setup, "MethodParameters/WeightEndNonExtendable", out weightEndNonExtendable);
				ParseParameter<double>(setup, "MethodParameters/MinWeightPercentage", out minWeightPercentage);
				ParseParameter<double>(setup, "MethodParameters/SlopeSpan", out slopeSpan);
				ParseParameter(setup, "MethodParameters/EndMismatchPenalty", out endMismatchPenalty);
				ParseParameter(setup, "MethodParameters/EndMismatchPenaltyNonExtendable", out endMismatchPenaltyNonExtendable);

				double gapOpeningPenalty, smallGapPenalty, singleBondPenalty;
				ParseParameter<double>(setup, "MethodParameters/GapOpeningPenalty", out gapOpeningPenalty);
				ParseParameter<double>(setup, "MethodParameters/SmallGapPenalty", out smallGapPenalty);
				ParseParameter<double>(setup, "MethodParameters/SingleBondPenalty", out singleBondPenalty);
				// Sequencing reactions count a G-T wobble next to a match as a weak bond.
				if (primerReactionType == PrimerReactionType.PCR)
					bondPatternWeights = Annealing.PCRBondPatternWeights(gapOpeningPenalty, smallGapPenalty, singleBondPenalty);
				else
					bondPatternWeights = Annealing.SeqBondPatternWeights(gapOpeningPenalty, smallGapPenalty, singleBondPenalty);
			}
			catch (Exception e)
			{
				throw new PyroException("Annealing analysis initialization failed.", e);
			}
		}

		/// <summary>
		/// Weights along an annealing of len bonds. The endCount bonds at the maximum end weigh
		/// weightEnd; from there the weight falls linearly from 1 to minPct percent over slopeSpan
		/// bonds and stays at that minimum. For example len 10, endCount 2, weightEnd 2, minPct 50,
		/// slopeSpan 4 and Left give 2, 2, 1, 0.875, 0.75, 0.625, 0.5, 0.5, 0.5, 0.5.
		/// </summary>
		protected double[] Weight(int len, int endCount, double weightEnd, double minPct, double slopeSpan, SlopeMaximum slopeMaximum)
		{
			double[] weights = new double[len];
			double minWeight = minPct / 100.0;
			for (int i = 0; i < len; i++)
			{
				// Distance from the end(s) where the weight peaks.
				int distance;
				if (slopeMaximum == SlopeMaximum.Left)
					distance = i;
				else if (slopeMaximum == SlopeMaximum.Right)
					distance = len - 1 - i;
				else
					distance = Math.Min(i, len - 1 - i);

				if (distance < endCount)
					weights[i] = weightEnd;
				else if (distance - endCount >= slopeSpan)
					weights[i] = minWeight;
				else
					weights[i] = 1.0 - (1.0 - minWeight) * (distance - endCount) / slopeSpan;
			}
			return weights;
		}

		/// <summary>
		/// Weights for an annealing that no end can extend: the two terminal bonds weigh weightEnd
		/// and all others 1.
		/// </summary>
		protected double[] Weight(int len, double weightEnd)
		{
			double[] weights = new double[len];
			for (int i = 0; i < len; i++)
				weights[i] = 1.0;
			if (len > 0)
			{
				weights[0] = weightEnd;
				weights[len - 1] = weightEnd;
			}
			return weights;
		}

		/// <summary>
		/// The penalty for the 3' end of the annealing (the primer's end, see
		/// Annealing.ThreeEndMatches).
		/// </summary>
		protected double CalculateEndMismatchPenalty(Annealing annealing, bool extendable)
		{
			return CalculateEndMismatchPenalty(annealing.ThreeEndMatches, extendable);
		}

		/// <summary>
		/// The penalty for a 3' end with threeEndMatches paired bases before its first mismatch.
		/// </summary>
		protected double CalculateEndMismatchPenalty(int threeEndMatches, bool extendable)
		{
			if (extendable)
				return endMismatchPenalty(threeEndMatches);
			return endMismatchPenaltyNonExtendable(threeEndMatches);
		}

		/// <summary>
		/// Sums, over the overlap, the complementarity score of each base pair times its position
		/// weight and its bond pattern weight. Matches add, mismatches subtract. With
		/// stopAtLastBond (hairpins) the positions after the last bond belong to the loop and are
		/// not counted.
		/// </summary>
		protected double CalculateAnnealing(Annealing annealing, double[] weights, double addedComplementarity, bool stopAtLastBond)
		{
			int upperStart = 0;
			int lowerStart = 0;

			// The overlap starts PositionShift bases into the upper strand, or -PositionShift
			// bases into the lower one.
			if (annealing.PositionShift > 0)
				upperStart = annealing.PositionShift;
			else
				lowerStart = -annealing.PositionShift;

			double[,] complementarityScores;
			if (primerReactionType == PrimerReactionType.PCR)
				complementarityScores = Annealing.PCRComplementarityScores(addedComplementarity);
			else
				complementarityScores = Annealing.SeqComplementarityScores(addedComplementarity);

			// Type-3 sentinels at both ends give every position a left and a right neighbour.
			List<int> bondPat = new List<int>(annealing.BondTypes);
			bondPat.Insert(0, 3);
			bondPat.Add(3);

			int length = annealing.Length;
			if (stopAtLastBond)
				length = annealing.Bonds.LastIndexOf(true) + 1;

			double score = 0.0;
			for (int i = 0; i < length; i++)
			{
				int up = Annealing.Bases.IndexOf(annealing.UpperStrand[i + upperStart]);
				int lp = Annealing.Bases.IndexOf(annealing.LowerStrand[i + lowerStart]);
				// Bases outside ACGT add nothing.
				if (up >= 0 && lp >= 0)
					score += complementarityScores[up, lp] * weights[i] * bondPatternWeights[bondPat[i], bondPat[i + 1], bondPat[i + 2]];
			}
			return score;
		}
	}
}
