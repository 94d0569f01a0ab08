/*
 * Maps a value to a penalty, with a flat minimum around the optimum and linear ramps that rise to
 * maxPenalty at both bounds.
 */
using Telvonix.SequenceFramework.Exceptions;

namespace Telvonix.SequenceFramework.Analysis {
    /// <summary>
    /// Piecewise linear penalty function.
    /// </summary>
    public class PenaltyMaxLinLinMax : IPenaltyFunction {
        /// <summary>
        /// Half the plateau width. It is set only through Plateau and is 0 until then, which
        /// shrinks the plateau to the optimum alone.
        /// </summary>
        private double halfPlateau;

        public PenaltyMaxLinLinMax() {
        }

        #region IPenaltyFunction Members

        /// <summary>
        /// Returns the penalty for a given feature percentage.
        /// </summary>
        /// <param name="val">The current value.</param>
        /// <param name="minimum">Minimum value.</param>
        /// <param name="maximum">Maximum value.</param>
        /// <param name="optimum">Estimated optimum.</param>
        /// <returns>Penalty.</returns>
        public double CalculatePenalty(
            double val,
            double minimum,
            double maximum,
            double optimum ) {
            // The four-argument form uses penalties 0 and 100.
            return this.CalculatePenalty( val, minimum, maximum, optimum, 0, 100 );
        }

        public double CalculatePenalty(
            double val,
            double minimum, double maximum,
            double optimum,
            double minPenalty, double maxPenalty ) {
            // The bounds are checked before val, so an inverted range throws whatever val is.
            if( minimum > optimum || minimum > maximum || optimum > maximum ) {
                throw new PyroException( "The following must hold: minimum <= optimum <=  maximum" );
            }
            if( val <= minimum ) {
                return maxPenalty;
            }
            // Example with minimum 0, optimum 50, maximum 100, plateau 10 and maxPenalty 100: val
            // 20 gives 100*(1-20/45) ≈ 55.6, val 52 gives minPenalty, val 80 gives 100*25/45 ≈
            // 55.6, and val 100 or more gives 100.
            if( val <= optimum - halfPlateau ) {
                return maxPenalty *
                ( 1 - ( val - minimum ) / ( optimum - halfPlateau - minimum ) );
            }
            if( val <= optimum + halfPlateau ) {
                return minPenalty;
            }

            if( val < maximum ) {
                return maxPenalty *
                    ( val - optimum - halfPlateau ) / ( maximum - optimum - halfPlateau );
            }
            else {
                return maxPenalty;
            }
        }

        public double Plateau {
            get { return halfPlateau * 2; }
            set { halfPlateau = 0.5 * value; }
        }

        #endregion
    }
}
