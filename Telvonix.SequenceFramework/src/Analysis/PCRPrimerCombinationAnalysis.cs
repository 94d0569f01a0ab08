using System;
using System.Xml;
using System.Globalization;

using Telvonix.SequenceFramework.Sequence;
using Telvonix.SequenceFramework.Exceptions;

namespace Telvonix.SequenceFramework.Analysis {
    /// <summary>
    /// Determines valid combinations (pairs) of PCR primers.
    /// </summary>
    public class PCRPrimerCombinationAnalysis : AnalysisStep {
        /// <summary>
        /// Minimum alllowed size of any amplicon.
        /// </summary>
        private int minAmpliconLength;
        /// <summary>
        /// Maximum allowed size of any amplicon.
        /// </summary>
        private int maxAmpliconLength;

        public PCRPrimerCombinationAnalysis(XmlNode xml, XmlNode general, XmlNode warnings, AssayType assayType) : base(xml, warnings, assayType) {
            try {
                CultureInfo ci = new CultureInfo(1033);
                // The node names end in a space, so the XML element must be named exactly that way
                // or SelectSingleNode returns null and the constructor throws.
                this.minAmpliconLength = int.Parse(general.SelectSingleNode("MinAmpliconLength ").InnerText, ci.NumberFormat);
                this.maxAmpliconLength = int.Parse(general.SelectSingleNode("MaxAmpliconLength ").InnerText, ci.NumberFormat);
            } catch (Exception e) {
                throw new PyroException("PCR Combination analysis initialization failed.", e);
            }
        }

        /// <summary>
        /// Combines forward and reverse primers.
        /// </summary>
        /// <param name="forward">Forward primers.</param>
        /// <param name="reverse">Reverse primers.</param>
        /// <returns>A collection of valid PCR primer pairs.</returns>
        public PrimerCollection CombinePrimers(PrimerCollection forward, PrimerCollection reverse) {
            // Every forward primer is paired with every reverse primer, so the result has forward
            // count times reverse count pairs; amplicon length limits are not applied here.
            PrimerCollection primerPairs = new PrimerCollection();

            forward.Sort();
            reverse.Sort();

            foreach (PCRPrimer f in forward) {
                foreach (PCRPrimer r in reverse) {
                    PCRPrimerPair pair = new PCRPrimerPair(f, r);
                    primerPairs.Add(pair);
                }
            }


            primerPairs.Sort();
            return primerPairs;
        }
    }
}
