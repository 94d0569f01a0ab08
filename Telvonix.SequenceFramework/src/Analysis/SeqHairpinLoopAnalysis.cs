/*
 * Scores a sequencing primer's hairpin annealing: an annealing that can extend from its 3' end
 * gets end-weighted bonds, the initial penalty and an end-mismatch penalty, while any other
 * annealing uses the non-extendable weights and penalties and stays below 50.
 */
using System.Xml;
using Telvonix.SequenceFramework.Sequence;

namespace Telvonix.SequenceFramework.Analysis
{
    public class SeqHairpinLoopAnalysis : GeneralHairpinLoopAnalysis
    {
        public SeqHairpinLoopAnalysis()
            : base()
        {
        }

        public SeqHairpinLoopAnalysis(XmlNode setup, XmlNode warnings, AssayType assayType)
            : base(setup, warnings, assayType, PrimerReactionType.Sequencing)
        {
        }

        protected override double CalculateAnnealingPenalty(Annealing annealing)
        {
            double penalty = 0.0;

            // Annealings without positive length skip scoring and yield 0.
            if (annealing.Length > 0)
            {
                bool startsWith3End = true;

                // Extendable only when the shift is positive and at least minEndMatches 3' bases
                // pair.
                if (annealing.PositionShift <= 0 || annealing.ThreeEndMatches < minEndMatches)
                {
                    startsWith3End = false;
                }

                double addedComplementarity;
                double[] weights;

                if (startsWith3End)
                {   // use Sequencing 3' end penalty
                    weights = Weight(annealing.Bonds.Length, weightEndCount, weightEnd, minWeightPercentage, slopeSpan, AnnealingAnalysis.SlopeMaximum.Left);
                    penalty = initialPenalty;
                    // The local shadows the field of the same name, so this. reads the field.
                    addedComplementarity = this.addedComplementarity;
                    penalty += CalculateEndMismatchPenalty(annealing, startsWith3End);
                }
                else
                {   // no -> normal or reversed normal
                    weights = Weight(annealing.Bonds.Length, weightEndNonExtendable);
                    penalty = initialPenaltyNonExtendable;
                    addedComplementarity = addedComplementarityNonExtendable;
                }
                penalty += CalculateAnnealing(annealing, weights, addedComplementarity, true);
                // Non-extendable sums of 50 or more become 49, e.g. 62 returns 49 while 49.5
                // passes through unchanged.
                if (!startsWith3End && penalty >= 50)
                {   // make hairpins with 3' penalty
                    return 49.0;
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
