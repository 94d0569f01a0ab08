/*
 * Scores a duplex annealing for the sequencing reaction. It counts only annealings matched on the
 * left, or, with double-ended extensibility enabled, fully matched on the right past a minimum
 * overhang. For those, CalculateAnnealingPenalty adds the inherited initial and end-mismatch
 * penalties, a configured 5' overhang penalty and a weighted annealing score. The weights peak
 * according to which ends matched, and the total is floored at 0. PositionAndScoreComparer orders
 * primers by allele-specific priming position, then by score.
 */
using System.Collections.Generic;
using System.Xml;

using Telvonix.SequenceFramework.Sequence;
using Telvonix.SequenceFramework.Analysis;

namespace Telvonix.SequenceFramework.Analysis {
    public class SeqBiotinPCRDuplex : GeneralDuplexFormationAnalysis {
        private MathFunctions.Function _seq5EndOverHangPenalty;
        private int _minSeqFivePrimerOverhangLength;

        private bool _enableDoubleEndedExtensibility;
        private int _minExtendibleBiotinOverhang;

        public SeqBiotinPCRDuplex() {
        }

        public SeqBiotinPCRDuplex(
            XmlNode setup,
            XmlNode warnings,
            AssayType assayType
        )
            : base(setup, warnings, assayType, PrimerReactionType.Sequencing) {
            // The overhang penalty falls back to a constant 0 when that parameter can't be read;
            // the other three parameters are read with ParseParameter.
            TryParseParameter(setup, "MethodParameters/SequencingFivePrimeOverhangPenalty",
                out _seq5EndOverHangPenalty, MathFunctions.Constant( 0d ) );
            ParseParameter( setup, "MethodParameters/EnableDoubleEndedExtensibility",
                out _enableDoubleEndedExtensibility );
            ParseParameter( setup, "MethodParameters/MinExtendbileBiotinOverhang",
                out _minExtendibleBiotinOverhang );
            ParseParameter( setup, "MethodParameters/MinSeqFivePrimerOverhangLength",
                out _minSeqFivePrimerOverhangLength );
        }

        /// <summary>
        /// Overhangs shorter than the configured minimum cost nothing; e.g. with minimum 3, a shift
        /// of 2 gives 0 and a shift of 5 gives the function's value at 5.
        /// </summary>
        private double CalcSeqFivePrimeOverhangPenalty( Annealing annealing ) {
            double overhang = annealing.PositionShift;
            if( overhang < _minSeqFivePrimerOverhangLength ) {
                return 0d;
            }
            return _seq5EndOverHangPenalty( overhang );
        }

        /// <summary>
        /// Counts the positions after the last cluster's End; e.g. length 20 with a last End of 18
        /// gives 2, and with no clusters the whole length counts.
        /// </summary>
        private int RightEndMismatches( Annealing annealing ) {
            List<Cluster> clusters = annealing.Clusters;

            if( clusters.Count == 0 )
                return annealing.Length;
            return annealing.Length - clusters[clusters.Count - 1].End;
        }

        protected override double CalculateAnnealingPenalty( Annealing annealing ) {
            double penalty = 0;

            if( annealing.Length > 0 ) {
                bool isLeftMatching = ( annealing.PositionShift > 0 ) &&
                    ( annealing.Clusters[0].Start == 0 );
                int rightMismatches = RightEndMismatches( annealing );
                
                bool isRightMatching;
                if( _enableDoubleEndedExtensibility ) {
                    // Example: lower strand 25, shift 3 and upper strand 20 give 8, which must be
                    // strictly above the minimum, with no mismatch after the last cluster.
                    int overhang = (
                        annealing.LowerStrand.Length
                        + annealing.PositionShift
                        - annealing.UpperStrand.Length
                    );
                    isRightMatching = ( overhang > _minExtendibleBiotinOverhang )
                    && ( rightMismatches == 0 );
                }
                else {
                    isRightMatching = false;
                }

                // Annealings matched at neither end carry no penalty.
                if( ( isLeftMatching || isRightMatching ) == false ) {
                    return 0;
                }

                penalty = initialPenalty;

                // With double-ended extensibility, the upper strand's 3' end matches add a second
                // end-mismatch penalty.
                penalty += CalculateEndMismatchPenalty( annealing, true );
                if( _enableDoubleEndedExtensibility ) {
                    penalty += CalculateEndMismatchPenalty(
                        annealing.UpperStrandThreeEndMatches,
                        true
                    );
                }

                AnnealingAnalysis.SlopeMaximum slopeMaximum;
                // The matched ends choose where the position weights peak: both ends, the left
                // only, or otherwise the right.
                if( isLeftMatching && (isRightMatching == true) ) {
                    slopeMaximum = AnnealingAnalysis.SlopeMaximum.Both;
                }
                else if( isLeftMatching == true ) {
                    slopeMaximum = AnnealingAnalysis.SlopeMaximum.Left;
                }
                else {
                    slopeMaximum = AnnealingAnalysis.SlopeMaximum.Right;
                }

                double[] weight = Weight(
                        annealing.Bonds.Length, weightEndCount,
                        weightEnd, minWeightPercentage,
                        slopeSpan,
                        slopeMaximum
                    );

                penalty += CalcSeqFivePrimeOverhangPenalty( annealing );
                penalty += CalculateAnnealing( annealing,
                    weight, addedComplementarity,
                    false );

                // The sum is clamped so this step never returns a negative penalty.
                if( penalty < 0 ) {
                    penalty = 0;
                }
            }
            return penalty;
        }
    }
    /// <summary>
    /// Comparer of Telvonix.SequenceFramework.Sequence.Primer objects according to their annealing position.
    /// </summary>
    public class PositionAndScoreComparer : System.Collections.IComparer {
        public PositionAndScoreComparer() {
        }

        public int Compare( object left, object right ) {
            return Compare( (Primer)left, (Primer)right );
        }

        public int Compare( Primer left, Primer right ) {
            Template t = left.Template;
            // Both positions are mapped through the left primer's template, and lower positions
            // sort first. On a tie the higher score sorts first; e.g. a left score of 80 against
            // 60 gives -1.
            double res = t.AlleleSpecificPosition( left.PrimingPosition ) - t.AlleleSpecificPosition( right.PrimingPosition );

            if( res > 0 ) {
                return 1;
            }
            else if( res < 0 ) {
                return -1;
            }
            else {
                res = right.Score - left.Score;
                if( res > 0 ) {
                    return 1;
                }
                else if( res < 0 ) {
                    return -1;
                }
                else {
                    return 0;
                }
            }
        }
    }
}
