/*
 * Scores duplexes between PCR primers by choosing one of two scoring modes per annealing. If the
 * lower strand is shifted to the right and the first bonded cluster starts at overlap index 0 or
 * 1, the annealing gets the extendable initial penalty and complementarity, two-sided slope
 * weights and an end-mismatch term. Otherwise it gets the non-extendable weights, initial penalty
 * and complementarity, and the result is capped at 99. Negative results are raised to 0.
 */
using System.Xml;

using Telvonix.SequenceFramework.Sequence;
using Telvonix.SequenceFramework.Exceptions;

namespace Telvonix.SequenceFramework.Analysis
{
    public class PCRPrimerDuplexAnalysis : GeneralDuplexFormationAnalysis
    {
        public PCRPrimerDuplexAnalysis() { }

        public PCRPrimerDuplexAnalysis(XmlNode setup, XmlNode warnings, AssayType assayType)
            : base(setup, warnings, assayType, PrimerReactionType.PCR) { }

        protected override double CalculateAnnealingPenalty(Annealing annealing)
        {
            double penalty = 0;
            double[] weights;

            if (annealing.Length > 0)
            {
                double addedComplementarity;

                // The && short-circuits, so Clusters (and its lazy calculation) is only touched
                // when PositionShift is positive. Example: shift 2 with first cluster at 1 gives
                // true; shift 0 gives false whatever the clusters are.
                bool hasFivePrimeOverhangs = annealing.PositionShift > 0 && annealing.Clusters[0].Start <= 1;

                if (hasFivePrimeOverhangs)
                {
                    weights = base.Weight(annealing.Bonds.Length, weightEndCount, weightEnd, minWeightPercentage, slopeSpan, SlopeMaximum.Both);
                    penalty = initialPenalty;
                    // The local variable shadows the field of the same name, so this. is needed to
                    // read the field.
                    addedComplementarity = this.addedComplementarity;

                    penalty += CalculateEndMismatchPenalty(annealing, hasFivePrimeOverhangs);
                }
                else
                {
                    weights = base.Weight(annealing.Bonds.Length, weightEndNonExtendable);
                    penalty = initialPenaltyNonExtendable;
                    addedComplementarity = this.addedComplementarityNonExtendable;
                }

                // Unlike the hairpin analysis, false is passed here for both modes.
                penalty += CalculateAnnealing(annealing, weights, addedComplementarity, false);

                // Only the non-extendable mode is capped: 130 becomes 99, while an extendable
                // annealing may stay at 100 or more.
                if (!hasFivePrimeOverhangs && penalty >= 100)
                {
                    penalty = 99;
                }

                if (penalty < 0)
                {
                    penalty = 0;
                }
            }

            return penalty;
        }
    }
}
