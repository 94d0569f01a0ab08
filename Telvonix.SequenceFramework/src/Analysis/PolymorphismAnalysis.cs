using System;
using Telvonix.SequenceFramework.Sequence;
using Telvonix.SequenceFramework.Exceptions;
using System.Xml;

namespace Telvonix.SequenceFramework.Analysis
{
    /// <summary>
    /// Penalises a sequencing primer when the A/T variants in the target region could put an
    /// unexpected base in its template.
    /// </summary>
    public class PolymorphismAnalysis : AnalysisStep
    {
        // this field holds the penalty that should be added in case of an unexpected base in the primer template
        private double _penalty;

        public PolymorphismAnalysis(XmlNode xmlAnalysis, XmlNode warnings, AssayType assayType)
            : base(xmlAnalysis, warnings, assayType)
        {
            // Defaults to 15 when the setup gives no Penalty value.
            TryParseParameter<double>(xmlAnalysis, "Penalty", out _penalty, 15);
        }

        /// <summary>
        /// Performs the analysis of the polymorphism.
        /// </summary>
        /// <param name="sp">Sequencing primer</param>
        /// <param name="targetRegion">Target region</param>
        /// <returns>Analysis step result</returns>
        public AnalysisStepResult Analyze(SequencingPrimer sp, Sequence.Sequence targetRegion)
        {
            try
            {
                int aNumber = 0;
                int tNumber = 0;
                result = new AnalysisStepResult(Type, Name, Description);
                result.ScoreWeight = ScoreWeight;
                double penalty = 0;
                foreach (Subsequence ss in targetRegion.Subsequences)
                {
                    if (ss is Polymorphism)
                    {
                        Polymorphism p = (Polymorphism)ss;
                        foreach (string s in p.Alleles)
                        {
                            if (ss is SNP)
                            {
                                if (s == "A")
                                {
                                    ++aNumber;
                                }
                                else if (s == "T")
                                {
                                    ++tNumber;
                                }
                            }
                            else if (ss is InDel)
                            {
                                // The number of split parts minus one equals the count of that
                                // base. A and T are both counted.
                                string[] partsA = s.Split(new char[] { 'A' });
                                string[] partsT = s.Split(new char[] { 'T' });
                                if (partsA.GetUpperBound(0) > 0)
                                {
                                    aNumber += partsA.GetUpperBound(0);
                                }
                                if (partsT.GetUpperBound(0) > 0)
                                {
                                    tNumber += partsT.GetUpperBound(0);
                                }
                            }
                        }
                    }
                }
                // An equal count, including no A/T variants at all, gives no penalty.
                if (tNumber != aNumber && aNumber + tNumber > 0)
                {
                    // A forward primer tolerates a T surplus, and a reverse primer tolerates an A
                    // surplus.
                    if ((tNumber >= aNumber && !sp.Reverse) || (tNumber < aNumber && sp.Reverse))
                    {
						// no unexpected base expected in the primer template
                        penalty = 0;
                    }
                    else
                    { // unexpected base could occur in primer template
                        penalty = _penalty;
                    }
                }
                AddWarning(penalty);
                // The warning uses the unrounded value, but the stored penalty is rounded.
                result.Penalty = Math.Round(penalty);
                return result;
            }
            catch (Exception e)
            {
                throw (new PyroException("Polymorphism analysis failed.", e));
            }
        }
    }
}
