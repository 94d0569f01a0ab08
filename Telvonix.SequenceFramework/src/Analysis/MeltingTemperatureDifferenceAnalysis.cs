/*
 * Computes a penalty for the melting temperature gap between the forward and reverse primers of a
 * pair. The constructor reads the maximum allowed gap and a plateau value from the step's XML.
 * Analyze measures the gap and passes it to the injected penalty function. Any failure in either
 * method is rethrown as a PyroException that wraps the cause.
 */
using System;
using System.Globalization;

using System.Xml;
using Telvonix.SequenceFramework.Exceptions;
using Telvonix.SequenceFramework.Sequence;

namespace Telvonix.SequenceFramework.Analysis
{
    public class MeltingTemperatureDifferenceAnalysis : AnalysisStep
    {
        private double allowedTmDifference;
        private double tmDifferencePlateau;

        private IPenaltyFunction penaltyFunction;

        public MeltingTemperatureDifferenceAnalysis(XmlNode xml, XmlNode warnings, AssayType assayType, IPenaltyFunction penaltyfunc)
            : base(xml, warnings, assayType)
        {
            try
            {
                penaltyFunction = penaltyfunc;

                // The second argument turns off user overrides, so "1.5" parses as one and a half
                // under any machine culture.
                CultureInfo en_US = new CultureInfo("en-US", false);

                allowedTmDifference = Double.Parse(xml.SelectSingleNode("MethodParameters/MaxAllowedTmDifference").InnerText, en_US.NumberFormat);
                tmDifferencePlateau = Double.Parse(xml.SelectSingleNode("MethodParameters/TmDifferencePlateau").InnerText, en_US.NumberFormat);
            }
            catch (Exception e)
            {
                throw new PyroException("Melting temperature difference analysis initialization failed.", e);
            }
        }

        public AnalysisStepResult Analyze(PCRPrimerPair pair)
        {
            try
            {
                result = new AnalysisStepResult(Type, Name, Description);
                result.ScoreWeight = ScoreWeight;

                // The gap is taken as an absolute value, so it doesn't matter which primer is
                // warmer: 60.2 and 58.7 give 1.5.
                double deltaTm = Math.Abs(pair.ForwardPrimer.MeltingTemperature - pair.ReversePrimer.MeltingTemperature);

                // The plateau is capped at the maximum, so a plateau of 7 with a maximum of 5
                // passes 5.
                double p = penaltyFunction.CalculatePenalty(deltaTm, 0, allowedTmDifference, tmDifferencePlateau <= allowedTmDifference ? tmDifferencePlateau : allowedTmDifference);

                result.Penalty = p;

                AddWarning(p);

                return result;
            }
            catch (Exception e)
            {
                throw new PyroException("Melting temperature difference analysis failed.", e);
            }
        }
    }
}
