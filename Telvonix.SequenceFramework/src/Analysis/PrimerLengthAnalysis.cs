using System;
using System.Xml;
using System.Globalization;

using Telvonix.SequenceFramework.Sequence;
using Telvonix.SequenceFramework.Exceptions;

namespace Telvonix.SequenceFramework.Analysis {
    /// <summary>
    /// Analyzes the length of a primer.
    /// If the length is adaquate, no penalty is assigned. Otherwise,
    /// the maximum penalty is given.
    /// </summary>
    public class PrimerLengthAnalysis : AnalysisStep {
        private int minPrimerLength;

        public PrimerLengthAnalysis( XmlNode xmlAnalysis, XmlNode xmlGenerator, XmlNode warnings, AssayType assayType )
            : base( xmlAnalysis, warnings, assayType ) {
            try {
                CultureInfo ci = new CultureInfo( 1033 );
                // The minimum comes from the generator settings, not the analysis node.
                this.minPrimerLength = int.Parse( xmlGenerator.SelectSingleNode( "MinPrimerLength" ).InnerText, ci.NumberFormat );
            } catch( Exception e ) {
                throw new PyroException( "Primer length analysis initialization failed.", e );
            }
        }

        /// <summary>
        /// Analyzes a primer.
        /// </summary>
        /// <param name="primer">Object to analyze.</param>
        /// <returns>Result of the primer length analysis.</returns>
        public AnalysisStepResult Analyze( Primer primer ) {
            try {
                result = new AnalysisStepResult( Type, Name, Description );
                result.ScoreWeight = ScoreWeight;
                double penalty = 0;

                // Only a lower limit applies: any shorter primer gets the full penalty of 100,
                // everything else 0.
                if( primer.Length < minPrimerLength ) {
                    penalty = 100;
                }

                result.Penalty = penalty;
                AddWarning( penalty );
                return result;
            } catch( Exception e ) {
                throw new PyroException( "Primer length analysis failed.", e );
            }
        }
    }
}
