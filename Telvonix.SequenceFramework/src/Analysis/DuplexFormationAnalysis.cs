/*
 * Scores how strongly an annealing would hold in a sequencing reaction by overriding the penalty
 * calculation of GeneralDuplexFormationAnalysis. The constructor reads one extra setting, a
 * mismatch limit, which decides whether the annealing counts as shifted down and so extendable.
 * Extendable annealings get end-sloped weights, the extendable start penalty and an end mismatch
 * term. Other annealings get non-extendable weights and start penalty and are capped below 50.
 * Both paths add the inherited CalculateAnnealing score and floor the total at zero.
 */
using Telvonix.SequenceFramework.Exceptions;
using Telvonix.SequenceFramework.Sequence;
using System.Xml;

namespace Telvonix.SequenceFramework.Analysis
{
    /// <summary>
    /// Analysis tha estimates the stability of primer annealings.
    /// </summary>
    public class DuplexFormationAnalysis : GeneralDuplexFormationAnalysis
    {
        //parameters
        private int _extendableThreeEndMismatchLimit = 1;

        /// <summary>
        /// This constructor shouldn't be called.
        /// A parameterless Analysis constructor is needed by some parts of the Gui.
        /// </summary>
        public DuplexFormationAnalysis()
            : base()
        { }

        public DuplexFormationAnalysis(XmlNode setup, XmlNode warnings, AssayType assayType)
            : base(setup, warnings, assayType, PrimerReactionType.Sequencing)
        {
            // The last argument, 1, is used when the node is absent, matching the field
            // initializer.
            AnalysisStep.TryParseParameter(setup, "MethodParameters/ExtendableThreeEndMismatchLimit", out _extendableThreeEndMismatchLimit, 1);
        }

        protected override double CalculateAnnealingPenalty(Annealing annealing)
        {
            double penalty = 0.0;
            if (annealing.Length > 0)
            {
                // An annealing counts as shifted down only when the shift is positive and the
                // first cluster starts at or before the limit; with limit 1, a first cluster at 0
                // or 1 qualifies and one at 2 does not. Clusters[0] is read only when the shift is
                // positive, so at least one cluster is needed then.
                bool shiftedDown = annealing.PositionShift > 0 && annealing.Clusters[0].Start <= _extendableThreeEndMismatchLimit;
                double[] weights;
                double addedComplementarity;
                if (shiftedDown)
                { // The hybridization is shifted down
                    weights = Weight(annealing.Bonds.Length, weightEndCount, weightEnd, minWeightPercentage, slopeSpan, AnnealingAnalysis.SlopeMaximum.Both);
                    penalty = initialPenalty;
                    addedComplementarity = this.addedComplementarity;
                    penalty += CalculateEndMismatchPenalty(annealing, shiftedDown);
                }
                else
                {
                    weights = Weight(annealing.Bonds.Length, weightEndNonExtendable);
                    penalty = initialPenaltyNonExtendable;
                    addedComplementarity = addedComplementarityNonExtendable;
                }

                penalty += CalculateAnnealing(annealing, weights, addedComplementarity, false);

                // A non-extendable annealing at 50 or more is set to 49, so only extendable ones
                // can reach 50; for example, 63.2 becomes 49.0.
                if (!shiftedDown && penalty >= 50.0)
                {
                    penalty = 49.0;
                }
                // An empty annealing skips all of this and returns 0.0.
                if (penalty < 0.0)
                {
                    penalty = 0.0;
                }
            }
            return penalty;
        }
    }


}
