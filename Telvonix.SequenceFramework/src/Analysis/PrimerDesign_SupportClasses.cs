/*
 * Holds two penalty functions that score a value against a minimum, optimum and maximum window, a
 * PCR duplex analysis, and a comparer that orders candidate primer sets. Both penalty functions
 * check that minimum <= optimum <= maximum, ramp linearly from the optimum to the maximum, and
 * ignore Plateau; they differ only below the optimum. The duplex analysis classifies each
 * annealing by which ends could extend, then picks its weights and penalty terms, scoring both
 * directions when both ends qualify. The comparer sorts best-first through a chain of
 * tie-breakers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Telvonix.SequenceFramework.Exceptions;
using System.Xml;
using Telvonix.SequenceFramework.Sequence;

namespace Telvonix.SequenceFramework.Analysis
{
    /// <summary>
    /// Gives minPenalty at or below the optimum, even below the minimum, and maxPenalty at or above
    /// the maximum. In between, it ramps from 0 to maxPenalty. Example: opt 60, max 70 and val 65
    /// give 50.
    /// </summary>
    public class PenaltyMinMinLinMax : IPenaltyFunction
    {
        public PenaltyMinMinLinMax()
        {}

        public double CalculatePenalty(double val, double minimum, double maximum, double optimum)
        {
            return CalculatePenalty(val, minimum, maximum, optimum, 0.0, 100.0);
        }

        public double CalculatePenalty(double val, double minimum, double maximum, double optimum, double minPenalty, double maxPenalty)
        {
            // When the optimum equals the maximum, the ramp branch cannot run, because any val
            // above the optimum is then at or above the maximum; so the division never sees zero.
            if (minimum > optimum || minimum > maximum || optimum > maximum)
            {
                throw new PyroException("The following must hold: minimum <= optimum <=  maximum");
            }
            double score;
            if (val <= optimum)
            {
                score = minPenalty;
            }
            else if (val >= maximum)
            {
                score = maxPenalty;
            }
            else
            {
                score = maxPenalty * (val - optimum) / (maximum - optimum);
            }
            return score;
        }

        /// <summary>
        /// there is no plateau penalty
        /// </summary>
        public double Plateau
        {
            get { return 0.0; }
            // Assignments are discarded, including the one MeltingTemperatureAnalysis makes from
            // OptTemperaturePlateau.
            set {  }
        }
    }

    /// <summary>
    /// Works like PenaltyMinMinLinMax except that a value at or below the minimum also gets
    /// maxPenalty. Example with min 50, opt 60, max 70: val 50 gives 100, 55 gives 0, 65 gives 50
    /// and 70 gives 100.
    /// </summary>
    public class PenaltyMaxMinLinMax : IPenaltyFunction
    {
        public PenaltyMaxMinLinMax()
        { }

        public double CalculatePenalty(double val, double minimum, double maximum, double optimum)
        {
            return CalculatePenalty(val, minimum, maximum, optimum, 0.0, 100.0);
        }

        public double CalculatePenalty(double val, double minimum, double maximum, double optimum, double minPenalty, double maxPenalty)
        {
            if (minimum > optimum || minimum > maximum || optimum > maximum)
            {
                throw new PyroException("The following must hold: minimum <= optimum <=  maximum");
            }
            double score;
            // The outer bounds are checked first, so when minimum equals optimum, a val at that
            // point gets maxPenalty, not minPenalty.
            if (val <= minimum || val >= maximum)
            {
                score = maxPenalty;
            }
            else if (val <= optimum)
            {
                score = minPenalty;
            }
            else
            {
                score = maxPenalty * (val - optimum) / (maximum - optimum);
            }
            return score;
        }

        /// <summary>
        /// there is no plateau penalty
        /// </summary>
        public double Plateau
        {
            get { return 0.0; }
            // Assignments are discarded, so a configured plateau has no effect.
            set { }
        }
    }

    /// <summary>
    /// Analysis tha estimates the stability of primer annealings.
    /// </summary>
    public class PCRPrimerPairDuplexAnalysis : GeneralDuplexFormationAnalysis
    {

        public PCRPrimerPairDuplexAnalysis()
            : base()
        { }

        public PCRPrimerPairDuplexAnalysis(XmlNode setup, XmlNode warnings, AssayType assayType)
            : base(setup, warnings, assayType, PrimerReactionType.PCR)
        {}

        /// <summary>
        /// The annealing is shifted down when the shift is positive and the first cluster starts at
        /// 0 or 1. It is shifted up when the lower strand plus the shift overhangs the upper strand
        /// and the last cluster ends near that end. Down uses left-sloped weights, up uses
        /// right-sloped weights, both uses a mirrored pair, and neither uses the non-extendable
        /// weights.
        /// </summary>
        protected override double CalculateAnnealingPenalty(Annealing annealing)
        {
            double penalty = 0.0;
            if (annealing.Length > 0)
            {
                bool shiftedDown;
                bool shiftedUp;
                // A start of 1,000,000 can never pass the < 2 test, so an annealing without
                // clusters is never shifted down. The end of -1 fails the shifted-up test unless
                // the shift is at least the upper strand length.
                int fromUpperStrand = 1000000;
                int toUpperStrand = -1;
                if (annealing.Clusters.Count > 0)
                {
                    fromUpperStrand = annealing.Clusters[0].Start;
                    Cluster last = annealing.Clusters[annealing.Clusters.Count - 1];
                    toUpperStrand = last.Start + last.Length;
                }
                if (annealing.PositionShift > 0 && fromUpperStrand < 2)
                {
                    shiftedDown = true;
                }
                else
                {
                    shiftedDown = false;
                }
                // Example: an upper strand of 20, a lower strand of 20 and shift 3 give 23 > 20,
                // so the last cluster must end after 15.
                if (annealing.LowerStrand.Length + annealing.PositionShift > annealing.UpperStrand.Length &&
                    toUpperStrand > annealing.UpperStrand.Length - annealing.PositionShift - 2)
                {
                    shiftedUp = true;
                }
                else
                {
                    shiftedUp = false;
                }

                // The extendable cases start from initialPenalty; the non-extendable branch below
                // replaces it with initialPenaltyNonExtendable.
                penalty = initialPenalty;
                double[] weights;
                double[] weightsReverse;
                double[] nonExtendableWeights;
                double addedComplementarity = this.addedComplementarity;
                if (shiftedDown && shiftedUp)
                {
                    weights = Weight(annealing.Bonds.Length, weightEndCount, weightEnd, minWeightPercentage, slopeSpan, AnnealingAnalysis.SlopeMaximum.Left);
                    // The array is cloned before reversing so that weights keeps its left slope
                    // while weightsReverse slopes to the right.
                    weightsReverse = (double[])weights.Clone();
                    Array.Reverse(weightsReverse);
                    penalty += CalculateAnnealing(annealing, weights, weightsReverse, addedComplementarity);
                }
                else if (shiftedDown)
                {
                    weights = Weight(annealing.Bonds.Length, weightEndCount, weightEnd, minWeightPercentage, slopeSpan, AnnealingAnalysis.SlopeMaximum.Left);
                    penalty += CalculateEndMismatchPenalty(annealing, shiftedDown); 
                    penalty += CalculateAnnealing(annealing, weights, addedComplementarity, false);
                }
                else if (shiftedUp)
                {
                    weights = Weight(annealing.Bonds.Length, weightEndCount, weightEnd, minWeightPercentage, slopeSpan, AnnealingAnalysis.SlopeMaximum.Right);
                    // The term is added only when the upper strand has no three-end matches, so
                    // endMismatchPenalty always receives 0 here.
                    if (annealing.UpperStrandThreeEndMatches == 0)
                    {
                        penalty += endMismatchPenalty(annealing.UpperStrandThreeEndMatches);
                    }
                    penalty += CalculateAnnealing(annealing, weights, addedComplementarity, false);
                }
                else
                {
                    nonExtendableWeights = Weight(annealing.Bonds.Length, weightEndNonExtendable);
                    penalty = initialPenaltyNonExtendable;
                    penalty += CalculateAnnealing(annealing, nonExtendableWeights, addedComplementarityNonExtendable, false);
                }

                // Non-extendable annealings are capped at 99 so only extendable ones reach 100.
                // The sequencing analysis uses 50 for the same cap.
                if (!shiftedDown && !shiftedUp && penalty >= 100.0)
                {
                    penalty = 99.0;
                }
                if (penalty < 0.0)
                {
                    penalty = 0.0;
                }
            }
            return penalty;
        }

        /// <summary>
        /// Scores the overlap twice with the same complementarity and bond-pattern weights, once
        /// with weightLeft and once with weightRight. A zero-match end penalty goes to the matching
        /// side, and the larger of the two sums is returned.
        /// </summary>
        private double CalculateAnnealing(Annealing annealing, double[] weightLeft, double[] weightRight, double addedComplementarity)
        {
          
            int upperStart = 0;
            int lowerStart = 0;

            // A positive shift offsets the upper strand, otherwise the lower one; with shift 3,
            // upper index 3 pairs with lower index 0.
            if (annealing.PositionShift > 0)
            {
                upperStart = annealing.PositionShift;
            }
            else
            {
                lowerStart = -annealing.PositionShift;
            }
            
            double[,] complementarityScores;
            if (primerReactionType == PrimerReactionType.PCR)
            {
                complementarityScores = Annealing.PCRComplementarityScores(addedComplementarity);
            }
            else
            {
                complementarityScores = Annealing.SeqComplementarityScores(addedComplementarity);
            }
            double scoreLeft = 0.0;
            double scoreRight = 0.0;

            if (annealing.LowerStrandThreeEndMatches == 0)
            {
                scoreLeft += endMismatchPenalty(annealing.LowerStrandThreeEndMatches);
            }
            if (annealing.UpperStrandThreeEndMatches == 0)
            {
                scoreRight += endMismatchPenalty(annealing.UpperStrandThreeEndMatches);
            }

            // Padding with 3 at both ends lets position i read its neighbours at bondPat[i] and
            // bondPat[i + 2] and its own bond at bondPat[i + 1]. The first and last positions see
            // 3 as the missing neighbour.
            List<int> bondPat = new List<int>(annealing.BondTypes);
            bondPat.Insert(0, 3);
            bondPat.Add(3);

            for (int i = 0; i < annealing.Length; i++)
            {
                char ub = annealing.UpperStrand[i + upperStart];
                char lb = annealing.LowerStrand[i + lowerStart];
                int up = Annealing.Bases.IndexOf(ub);
                int lp = Annealing.Bases.IndexOf(lb);
                // A character not found in Annealing.Bases adds nothing to either score.
                if (up >= 0 && lp >= 0)
                {
                    double w = bondPatternWeights[bondPat[i], bondPat[i + 1], bondPat[i + 2]];
                    scoreLeft += complementarityScores[up, lp] * weightLeft[i] * w;
                    scoreRight += complementarityScores[up, lp] * weightRight[i] * w;
                }
            }

            if (scoreLeft > scoreRight)
            {
                return scoreLeft;
            }
            return scoreRight;
        }
    }

    /// <summary>
    /// Returns equality if all relevant fields are equal, -1 if left is less than right and 1 if left is greater than right.
    /// </summary>
    public class ScorePosLenghtComparer : IComparer
    {
        /// <summary>
        /// The region that primer distances are measured against; only the public constructor sets
        /// it.
        /// </summary>
        Region targetRegion;

        private ScorePosLenghtComparer()
        {}

        public ScorePosLenghtComparer(Region targetRegion)
        {
            this.targetRegion = targetRegion;
        }

        /// <summary>
        /// The non-generic IComparer entry point; anything other than two PrimerSets compares as
        /// equal.
        /// </summary>
        public int  Compare(object left, object right)
	    {
            if (left is PrimerSet && right is PrimerSet)
            {
                return Compare((PrimerSet)left, (PrimerSet)right);
            }
            return 0;
	    }

        /// <summary>
        /// Each tie-breaker runs only when every earlier one gives exactly 0, and the final double
        /// difference is reduced to its sign.
        /// </summary>
        public int Compare(PrimerSet left, PrimerSet right)
        {
            double diff;
            diff = DiffByPrimerSetScore(left, right);
            if (0 == diff)
            {
                diff = DiffBySequencingPrimerScore(left, right);
                if (0 == diff)
                {
                    diff = DiffBySequencingPrimerPosition(left, right);
                    if (0 == diff)
                    {
                        diff = DiffBySequencingPrimerLength(left, right);
                        if (0 == diff)
                        {
                            diff = DiffBySequencingPrimerString(left, right);
                            if (0 == diff)
                            {
                                diff = DiffByPcrPrimerPairTargetDistance(left, right);
                                if (0 == diff)
                                {
                                    diff = DiffByPcrPrimerPairPosLength(left, right);
                                }
                            }
                        }
                    }
                }
            }

            if (diff > 0)
                return 1;
            if (diff < 0)
                return -1;

            return 0;
        }

        private double DiffByPrimerSetScore(PrimerSet left, PrimerSet right)
        {
            // A higher score sorts first: left 80 and right 90 give 10, so left goes after right.
            return right.Score - left.Score;
        }

        private double DiffBySequencingPrimerScore(PrimerSet left, PrimerSet right)
        {
            return right.SequencingPrimer.Score - left.SequencingPrimer.Score;
        }

        private double DiffBySequencingPrimerPosition(PrimerSet left, PrimerSet right)
        {
            // Measures each sequencing primer's distance to the target. A reverse primer uses its
            // global position minus the region end; any other uses the region start minus the
            // position and length. The smaller distance sorts first; a primer at 100 with length
            // 20 and a region start of 130 gives 10.
            return ((left.SequencingPrimer.Reverse) ?
                left.SequencingPrimer.GlobalPrimingPosition - targetRegion.End :
                targetRegion.Start - left.SequencingPrimer.GlobalPrimingPosition - left.SequencingPrimer.Length)
                - ((right.SequencingPrimer.Reverse) ?
                right.SequencingPrimer.GlobalPrimingPosition - targetRegion.End :
                targetRegion.Start - right.SequencingPrimer.GlobalPrimingPosition - right.SequencingPrimer.Length);
        }

        private double DiffBySequencingPrimerLength(PrimerSet left, PrimerSet right)
        {
            // The longer sequencing primer sorts first.
            return right.SequencingPrimer.Length - left.SequencingPrimer.Length;
        }

        private double DiffBySequencingPrimerString(PrimerSet left, PrimerSet right)
        {
            // String.CompareTo is culture-sensitive; with the order swapped, the larger expanded
            // sequence sorts first.
            return right.SequencingPrimer.ExpandedSequence.CompareTo(
                left.SequencingPrimer.ExpandedSequence);
        }

        private double DiffByPcrPrimerPairTargetDistance(PrimerSet left, PrimerSet right)
        {
            // The pair with the smaller summed gap, before the region on the forward side and
            // after it on the reverse side, sorts first.
            return DistancePrimerPairToTargetRegion(left.PCRPrimers) -
                DistancePrimerPairToTargetRegion(right.PCRPrimers);
        }

        private double DistancePrimerPairToTargetRegion(PCRPrimerPair pair)
        {
            double leftDistance = targetRegion.Start - 
                (pair.ForwardPrimer.GlobalPrimingPosition + pair.ForwardPrimer.Length);
            double rightDistance = pair.ReversePrimer.GlobalPrimingPosition - targetRegion.End;
            return leftDistance + rightDistance;
        }

        private double DiffByPcrPrimerPairPosLength(PrimerSet left, PrimerSet right)
        {
            // The forward primers are compared first; the reverse primers decide only on a tie.
            PosLengthComparer comparer = new PosLengthComparer();
            double diff = comparer.Compare(left.PCRPrimers.ForwardPrimer, right.PCRPrimers.ForwardPrimer);
            if (0 == diff)
            {
                diff = comparer.Compare(left.PCRPrimers.ReversePrimer, right.PCRPrimers.ReversePrimer);
            }
            return diff;
        }

    }
}
