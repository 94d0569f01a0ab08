/*
 * Scores hairpin loops for a sequencing reaction, using a minimum 5' overhang read from the setup
 * XML at construction. Penalize gives a zero penalty to any hairpin whose 5' overhang is below
 * that minimum and sends every other hairpin to the base scoring. The annealing penalty override
 * always weights with the left-sided slope and passes true to both the end-mismatch and the
 * annealing terms.
 */
using System;
using System.Xml;

using Telvonix.SequenceFramework.Sequence;
using Telvonix.SequenceFramework.Exceptions;

namespace Telvonix.SequenceFramework.Analysis
{
    public class BiotinylatedHairpinAnalysis : GeneralHairpinLoopAnalysis
    {
        private int minFivePrimeOverhang;

        public BiotinylatedHairpinAnalysis(XmlNode setup, XmlNode warnings, AssayType assayType)
            : base(setup, warnings, assayType, PrimerReactionType.Sequencing)
        {
            try
            {
                // Any failure while reading the parameter is rethrown as a PyroException that
                // wraps the original exception, so setup errors surface as one exception type.
                AnalysisStep.ParseParameter<int>(setup, "MethodParameters/MinFivePrimeOverhang", out minFivePrimeOverhang);
            }
            catch (Exception x)
            {
                throw new PyroException("Hairpin loop analysis initialization failed.", x);
            }
        }

        public override void Penalize(object obj)
        {
            HairpinLoop hairpin = (HairpinLoop)obj;

            // Example: with a minimum of 3, a hairpin with a 2-nt overhang gets penalty 0 and base
            // scoring is skipped; one with exactly 3 goes on to base.Penalize.
            if (minFivePrimeOverhang > hairpin.FivePrimeOverhang)
            {
                hairpin.Penalty = 0;
                return;
            }

            base.Penalize(obj);
        }

        protected override double CalculateAnnealingPenalty(Annealing annealing)
        {
            double penalty = 0;

            // An annealing of length zero returns 0 and none of the weighting runs.
            if (annealing.Length > 0)
            {
                penalty = initialPenalty;
                penalty += CalculateEndMismatchPenalty(annealing, true);
                double[] weights = Weight(annealing.Bonds.Length, weightEndCount, weightEnd, minWeightPercentage, slopeSpan, SlopeMaximum.Left);
                penalty += CalculateAnnealing(annealing, weights, addedComplementarity, true);

                // The sum can go negative, so it is clamped to 0.
                if (penalty < 0)
                {
                    penalty = 0;
                }
            }

            return penalty;
        }
    }
}
