/*
 * Turns a value into a penalty: maxPenalty at or below minimum, falling linearly to zero at
 * optimum, and minPenalty above optimum. Maximum is used only in the ordering check, the short
 * overload uses the range 0 to 100, and Plateau always reads 0 and ignores writes.
 */
namespace Telvonix.SequenceFramework.Analysis
{
    //   \     
    //    \      min min: there is no symtom of too low a value
    //     \
    //      \____     plateau   
    //     
    // ^    |  ^
    // min opt max
    public class PenaltyMaxLinMinMin : IPenaltyFunction
    {
        public PenaltyMaxLinMinMin()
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
            if (val <= minimum)
                return maxPenalty;
            // This is reached only when val > minimum, so optimum > minimum and there is no
            // division by zero; e.g. minimum 10, optimum 20, val 15 gives 100 * (1 - 5/10) = 50.
            if (val <= optimum)
                return maxPenalty * (1 - (val - minimum) / (optimum - minimum));
            return minPenalty;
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
