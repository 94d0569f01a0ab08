using System;
using System.Xml;
using System.Globalization;

using Telvonix.SequenceFramework.Sequence;
using Telvonix.SequenceFramework.Exceptions;

namespace Telvonix.SequenceFramework.Analysis {
    /// <summary>
    /// Analysis step that analyzes the GC content <i>difference</i> between
    /// the primers and the amplicons.
    /// </summary>
    public class GCContentAnalysis : AnalysisStep {
        /// <summary>
        /// Maximum difference in GC content between<ul>
        /// <li>forward primer and reverse primer;</li>
        /// <li>%GC between forward primer and the amplicon;</li>
        /// <li>%GC between reverse primer and the amplicon.</li></ul>
        /// If exceeded, 100 is returned as penalty.
        /// </summary>
        private double maxDiffGC;
        /// <summary>
        /// The maximum difference penalty between GC content is reached from the GC
        /// content difference PlateauXoverlap to MaxDiffGCXoverlap of teh maximum values
        /// of forward versus reverse primer, forward primer versus amplicon and
        /// reverse primer versus amplicon.
        /// </summary>
        private double diffGCPlateau;
        /// <summary>
        /// Penalty function.
        /// </summary>
        private IPenaltyFunction penaltyFunction;

        public GCContentAnalysis( XmlNode setup, XmlNode warnings, AssayType assayType, IPenaltyFunction penaltyfunc )
            : base( setup, warnings, assayType ) {
            try {
                penaltyFunction = penaltyfunc;
                CultureInfo ci = new CultureInfo( 1033 );
                maxDiffGC = double.Parse( setup.SelectSingleNode( "MethodParameters/MaxGCDifference" ).InnerText, ci.NumberFormat );
                diffGCPlateau = double.Parse( setup.SelectSingleNode( "MethodParameters/DiffGCPlateau" ).InnerText, ci.NumberFormat );
            } catch( Exception e ) {
                throw new PyroException( "GC content analysis initialization failed.", e );
            }
        }

        /// <summary>
        /// Applies this analysis to a given PCR primer pair.
        /// </summary>
        /// <param name="primerPair">The PCR primer pair under review.</param>
        /// <returns>Result of this analysis.</returns>
        public AnalysisStepResult Analyze( PCRPrimerPair primerPair ) {
            try {
                result = new AnalysisStepResult( Type, Name, Description );
                result.ScoreWeight = ScoreWeight;
                CultureInfo ci = new CultureInfo( 1033 );

                double forwardGC = primerPair.ForwardPrimer.GCContent;
                double reverseGC = primerPair.ReversePrimer.GCContent;
                // The spread is the max minus the min of the three GC contents, so one value far
                // from the other two sets the penalty.
                double ampliconGC = primerPair.Amplicon.GCContent;

                double minGC = System.Math.Min( System.Math.Min( forwardGC, reverseGC ), ampliconGC );
                double maxGC = System.Math.Max( System.Math.Max( forwardGC, reverseGC ), ampliconGC );

                double diffGC = maxGC - minGC;
                // The plateau is clamped to maxDiffGC so the penalty function's optimum <= maximum
                // check holds; penalties run from 0 to 99.
                double penalty = penaltyFunction.CalculatePenalty(
                    diffGC, 0, maxDiffGC,
                    diffGCPlateau <= maxDiffGC ? diffGCPlateau : maxDiffGC, 0, 99 );
                result.Penalty = penalty;

                AddWarning( penalty );
                return result;
            } catch( Exception e ) {
                throw new PyroException( "GC content analysis failed.", e );
            }
        }
    }
}
