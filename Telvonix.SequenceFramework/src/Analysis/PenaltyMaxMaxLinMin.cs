/*
 * Turns a value into a penalty: maxPenalty up to optimum, falling linearly toward zero between
 * optimum and maximum, and minPenalty from maximum on. Minimum is used only in the ordering check,
 * the short overload uses 0 and 100, and Plateau is fixed at 0.
 */
namespace Telvonix.SequenceFramework.Analysis
{
    //   |\
    // --  \
    //        \
    //         \______   plateau
    //     
    // ^    |  |    ^
    // min opt max
    public class PenaltyMaxMaxLinMin : IPenaltyFunction
    {
        public PenaltyMaxMaxLinMin()
        {
        }
        #region IPenaltyFunction Members

        public double CalculatePenalty(double val, double minimum, double maximum, double optimum)
        {
            return CalculatePenalty(val, minimum, maximum, optimum, 0, 100);
        }

        public double CalculatePenalty(double val, double minimum, double maximum,
            double optimum, double minPenalty, double maxPenalty)
        {
            if (minimum > optimum || minimum > maximum || optimum > maximum)
                throw new Exceptions.PyroException(
                    "The following must hold: minimum <= optimum <=  maximum");
            if (val <= optimum)
                return maxPenalty;
            if (val >= maximum)
                return minPenalty;
            // This is reached only when optimum < val < maximum, so there is no division by zero;
            // e.g. optimum 20, maximum 40, val 30 gives 100 * (1 - 10/20) = 50.
            return maxPenalty * (1 - (val - optimum) / (maximum - optimum));
        }

        public double Plateau
        {
            get
            {
                return 0;
            }
            set
            {
            }
        }
       
        #endregion
    }
}
