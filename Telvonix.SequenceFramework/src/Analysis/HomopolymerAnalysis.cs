using System;
using System.Xml;
using Telvonix.SequenceFramework.Exceptions;
using Telvonix.SequenceFramework.Sequence;

namespace Telvonix.SequenceFramework.Analysis
{
    /// <summary>
    /// Scores how hard a variant is to read when it sits next to a homopolymer run of the same
    /// base, as a penalty from 0 to 100.
    /// </summary>
    public class HomopolymerAnalysis : AnalysisStep
    {
        /// <summary>
        /// The penalty factor for InDels. The homopolymer score of an InDel is multiplied by 100 * indelDiscriminationPenaltyFactor.
        /// </summary>
        private double indelDiscriminationPenaltyFactor;
        /// <summary>
        /// The penalty factor for SNPs with a low peak height ratio between the two alleles. The penalty is 100 * snpDiscriminationPenaltyFactor for ratios very near 1 and very close to zero for ratios near 0 or 1.
        /// </summary>
        private double snpDiscriminationPenaltyFactor;
        /// <summary>
        /// The initial SNP penalty.
        /// </summary>
        private double initialSnpPenalty;
        /// <summary>
        /// The initial insertion/deletion penalty.
        /// </summary>
        private double initialIndelPenalty;
        /// <summary>
        /// The homopolymer penalty factor dependent on the sum of the lengths of the homopolymers.
        /// </summary>
        private double peakHeightPenaltyFactor;
        /// <summary>
        /// The out of phase penalty factor to be applied with it is not clear to which homopolymer to assign the SNP to.
        /// </summary>
        private double outOfPhasePenaltyFactor;
        /// <summary>
        /// The maximum homopolymer length that the machine can support. Any homopolymer longer than this generates an ambigous peak height.
        /// </summary>
        private double maxSupportedHomopolymerHeight;
        /// <summary>
        /// The maximum homopolymer penalty, default 99 (100 for AQ assays)
        /// </summary>
        private double maxPenalty;
        /// <summary>
        /// Defines whether to include the incorporated nucleotides in the preceding and succeeding conserved sequences in the homopolymer calculation
        /// </summary>
        private bool homopolymersThroughSNP;

        public HomopolymerAnalysis(XmlNode setup, XmlNode warnings, AssayType assayType)
            : base(setup, warnings, assayType)
        {
            try
            {
                XmlNode xmlMethodParameters = setup.SelectSingleNode("MethodParameters");

                ParseParameter(xmlMethodParameters, "IndelDiscriminationPenaltyFactor", out indelDiscriminationPenaltyFactor);
                ParseParameter(xmlMethodParameters, "SnpDiscriminationPenaltyFactor", out snpDiscriminationPenaltyFactor);
                ParseParameter(xmlMethodParameters, "InitialSnpPenalty", out initialSnpPenalty);
                ParseParameter(xmlMethodParameters, "InitialIndelPenalty", out initialIndelPenalty);
                ParseParameter(xmlMethodParameters, "PeakHeightPenaltyFactor", out peakHeightPenaltyFactor);
                ParseParameter(xmlMethodParameters, "OutOfPhasePenaltyFactor", out outOfPhasePenaltyFactor);
                ParseParameter(xmlMethodParameters, "MaxSupportedHomopolymerHeight", out maxSupportedHomopolymerHeight);
                // The default cap depends on assay type: 100 for AQ assays and 99 for all others,
                // unless MaxPenalty is given in the setup.
                double defaultMaxPenalty = assayType == AssayType.AQ ? 100 : 99;
                TryParseParameter<double>(xmlMethodParameters, "MaxPenalty", out maxPenalty, defaultMaxPenalty);
                // Defaults to true, so runs are counted through the alleles of neighbouring
                // polymorphisms unless the setup turns this off.
                TryParseParameter<bool>(xmlMethodParameters, "HomopolymersThroughSNP", out homopolymersThroughSNP, true);
            }
            catch (Exception e)
            {
                // Any parse failure, including a missing MethodParameters node, is wrapped so
                // callers only see PyroException.
                throw (new PyroException("Homopolymer analysis initialization failed.", e));
            }
        }

        public AnalysisStepResult Analyze(SequenceToAnalyze s2a)
        {
            try
            {
                result = new AnalysisStepResult(Type, Name, Description);
                result.ScoreWeight = ScoreWeight;
                // Penalize writes its result into s2a.Penalty, so the result penalty must be read
                // after this call.
                Penalize(s2a);
                result.Penalty = s2a.Penalty;
                // The warning is based on the clamped penalty stored on s2a, not on the
                // per-variant values.
                AddWarning(s2a.Penalty);
                return result;
            }
            catch (Exception e)
            {
                throw (new PyroException("Homopolymer analysis failed.", e));
            }
        }

        /// <summary>
        /// Performs the homopolymer analysis and penalizes the object passed in.
        /// </summary>
        /// <param name="s2a">
        /// A <see cref="SequenceToAnalyze"/>
        /// </param>
        public void Penalize(SequenceToAnalyze s2a)
        {
            double penalty = 0;
            var polymorphisms = new System.Collections.Generic.List<Subsequence>(2);

            // no penalty if target region is not defined
            if (s2a.FirstOfTarget == null || s2a.LastOfTarget == null)
            {
                // Without a complete target region, any penalty left on s2a from an earlier run is
                // reset to zero.
                s2a.Penalty = 0.0;
                return;
            }

            // start at beginning of target region. We assume it's SNP - InDel - SNP
            int startIndex = s2a.Subsequences.IndexOf(s2a.FirstOfTarget);
            int endIndex = s2a.Subsequences.IndexOf(s2a.LastOfTarget);
            // If a target boundary is not in the subsequence list, IndexOf returns -1 and the scan
            // widens to the start or end of the whole sequence.
            startIndex = startIndex >= 0 && startIndex < s2a.Subsequences.Count ? startIndex : 0;
            endIndex = endIndex >= 0 && endIndex < s2a.Subsequences.Count ? endIndex : s2a.Subsequences.Count - 1;
            Subsequence ss;
            bool hasSNP = false;

            // At most two polymorphisms are kept: the first one found and the latest one after it.
            // For example, with variants P1, P2, P3 the list ends as P1, P3.
            for (int i = startIndex; i <= endIndex; i++)
            {
                ss = s2a.Subsequences[i];
                if (ss is Polymorphism)
                {
                    if (!hasSNP)
                    {
                        polymorphisms.Add(ss);
                        hasSNP = true;
                    }
                    else
                    {
                        if (polymorphisms.Count == 2)
                        {
                            // replace InDel
                            polymorphisms.RemoveAt(1);
                        }
                        polymorphisms.Add(ss);
                    }
                }
            }

            double highestPenalty = 0;
            foreach (Polymorphism p in polymorphisms)
            {
                if (p is SNP)
                {
                    switch (assayType)
                    {
                        case AssayType.AQ:
                        case AssayType.CPG:
                            penalty = initialSnpPenalty + CalculateHomopolymerAQ((SNP)p) * 100.0 * snpDiscriminationPenaltyFactor;
                            break;
                        default:	// SNP
                            penalty = initialSnpPenalty + CalculateHomopolymer((SNP)p) * 100.0 * snpDiscriminationPenaltyFactor;
                            break;
                    }
                    // Only SNP penalties are capped by maxPenalty here. InDel penalties are
                    // limited only by the clamp to 0..100 at the end.
                    penalty = Math.Min(maxPenalty, penalty);
                }
                else if (p is InDel)
                {
                    switch (assayType)
                    {
                        case AssayType.AQ:
                        case AssayType.CPG:
                            penalty = initialIndelPenalty + CalculateHomopolymerAQ((InDel)p) * 100.0 * indelDiscriminationPenaltyFactor;
                            break;
                        default:	// SNP
                            penalty = initialIndelPenalty + CalculateHomopolymer((InDel)p) * 100.0 * indelDiscriminationPenaltyFactor;
                            break;
                    }
                }
                // The result is the worst single variant, not a sum. A polymorphism that is
                // neither SNP nor InDel reuses the penalty from the previous loop pass.
                highestPenalty = penalty > highestPenalty ? penalty : highestPenalty;
            }
            s2a.Penalty = highestPenalty < 0 ? 0 : highestPenalty > 100 ? 100 : highestPenalty;
        }

        /// <summary>
        /// Takes the largest combined neighbouring run over all alleles and scales it by 0.1. For
        /// example, runs of 2 before and 3 after give 0.5.
        /// </summary>
        private double CalculateHomopolymerAQ(SNP snp)
        {
            double ret = 0.0;
            for (int i = 0; i < snp.Alleles.Count; i++)
            {
                char backgroundBase = snp.Alleles[i][0];
                double precedingPeakHeight = CalculatePrecedingPeakHeight(backgroundBase, snp.PreviousSubsequence);
                double succeedingPeakHeight = CalculateSucceedingPeakHeight(backgroundBase, snp.NextSubsequence);
                double peakHeight = precedingPeakHeight + succeedingPeakHeight;
                ret = Math.Max(ret, peakHeight * 0.1);
            }
            return ret;
        }

        private double CalculateHomopolymer(SNP snp)
        {
            double ret = 0.0;
            for (int i = 0; i < snp.Alleles.Count; i++)
            {
                char backgroundBase = snp.Alleles[i].ToString()[0];
                double precedingPeakHeight = CalculatePrecedingPeakHeight(backgroundBase, snp.PreviousSubsequence);
                double succeedingPeakHeight = CalculateSucceedingPeakHeight(backgroundBase, snp.NextSubsequence);
                double peakHeight = precedingPeakHeight + succeedingPeakHeight;
                // For example, with maxSupportedHomopolymerHeight 5, a combined run of 5 or more
                // returns the full score of 1.
                if (peakHeight > maxSupportedHomopolymerHeight - 1.0)
                {   // homopolymer too high. Set penalty to maximum
                    return 1.0;
                }
                double outOfPhase = 1.0;
                // Applies when the run lies only after the variant, which makes it harder to tell
                // which run the signal belongs to.
                if (precedingPeakHeight == 0.0 && succeedingPeakHeight > 0.0)
                {	// SNP occurs before first base of homopolymer. Harder to tell it is the second homopolymer
                    outOfPhase = outOfPhasePenaltyFactor;
                }
                // Longer combined runs inflate both heights. With peakHeightPenaltyFactor 0, the
                // heights stay as they are.
                precedingPeakHeight *= 1.0 + (peakHeight - 1.0) * peakHeightPenaltyFactor;
                succeedingPeakHeight *= 1.0 + (peakHeight - 1.0) * peakHeightPenaltyFactor;
                // With neighbour heights a and b, this term is (a+b)/(a+b+1), scaled by outOfPhase
                // and squared. With no run it is 0; with a+b=1 and outOfPhase 1 it is 0.25.
                ret += Math.Pow(2 * ((precedingPeakHeight + 0.5 + succeedingPeakHeight) / (precedingPeakHeight + succeedingPeakHeight + 1) - 0.5) * outOfPhase, 2);
            }
            // Root mean square over the alleles. An empty allele list divides by zero and gives
            // NaN.
            return Math.Sqrt(ret / snp.Alleles.Count);
        }

        private double CalculateHomopolymerAQ(InDel indel)
        {
            double ret = 0.0;
            // Allele 0 is skipped, so only the alternative alleles after it are scored.
            for (int i = 1; i < indel.Alleles.Count; i++)
            {	// AQ only different alleles of InDel are evaluated
                string allele = indel.Alleles[i];

                int homopolymers = 1;
                // Counts base changes plus one. For example, "AAT" gives 2 runs. An empty allele
                // would throw when the first or last base is read.
                for (int k = 0; k < allele.Length - 1; k++)
                {	// count number of homopolymers
                    if (allele[k] != allele[k + 1])
                    {
                        homopolymers++;
                    }
                }
                double peakHeight;
                double precedingPeakHeight = CalculatePrecedingPeakHeight(allele[0], indel.PreviousSubsequence);
                double succeedingPeakHeight = CalculateSucceedingPeakHeight(allele[allele.Length - 1], indel.NextSubsequence);
                // A single-base allele merges with the runs on both sides, so both are added. A
                // mixed allele only touches one run at each end, so the larger one is used.
                if (homopolymers == 1)
                {   // no complex InDel
                    peakHeight = (precedingPeakHeight + succeedingPeakHeight) * 0.1;
                }
                else
                {   // get highest background peak
                    peakHeight = Math.Max(succeedingPeakHeight, precedingPeakHeight) * 0.1;
                }
                ret = Math.Max(ret, peakHeight);
            }
            return ret;
        }

        private double CalculateHomopolymer(InDel indel)
        {
            double ret = 0.0;
            // n counts only the alleles that are scored. With a single allele, n is 0 and the
            // result is NaN.
            int n = indel.Alleles.Count - 1;

            for (int i = 1; i < indel.Alleles.Count; i++)
            {	// only different alleles of InDel are evaluated
                string allele = indel.Alleles[i].ToString();

                int homopolymers = 1;
                if (allele.Length > 1)
                {
                    for (int k = 0; k < allele.Length - 1; k++)
                    {	// count number of homopolymers
                        if (allele[k] != allele[k + 1])
                        {
                            homopolymers++;
                        }
                    }
                }
                double alleleScore;
                char firstBase = allele[0];
                double precedingPeakHeight = CalculatePrecedingPeakHeight(firstBase, indel.PreviousSubsequence);
                char lastBase = allele[allele.Length - 1];
                double succeedingPeakHeight = CalculateSucceedingPeakHeight(lastBase, indel.NextSubsequence);
                if (homopolymers == 1)
                {	// homopolymers resolvable
                    double ideal = precedingPeakHeight + (double)allele.Length + succeedingPeakHeight;
                    double resolved = precedingPeakHeight + (double)allele.Length / 2.0 + succeedingPeakHeight;
                    // The score rises with the run length. For example, with no neighbouring runs
                    // it is 0; with neighbours summing to 2 and allele length 2, it is
                    // 2*(3/4-0.5)=0.5.
                    alleleScore = 2.0 * (resolved / ideal - 0.5);
                }
                else
                {   // ambiguous
                    // compute the preceding peak penalty
                    int start = 1;
                    // This stops within the allele because homopolymers>1 guarantees a different
                    // base exists. start is the length of the leading run.
                    while (allele[start] == firstBase)
                    {
                        start++;
                    }
                    double precedingPenalty = 2.0 * ((precedingPeakHeight + start / 2.0) / (precedingPeakHeight + start) - 0.5);

                    // compute the succeeding peak penalty
                    int end = 1;
                    // end is the length of the trailing run of lastBase. It also stops within the
                    // allele for the same reason.
                    while (allele[allele.Length - end - 1] == lastBase)
                    {
                        end++;
                    }
                    double succeedingPenalty = 2.0 * ((succeedingPeakHeight + end / 2.0) / (succeedingPeakHeight + end) - 0.5);

                    // compute the root mean square of the two peaks
                    alleleScore = Math.Sqrt(0.5 * (Math.Pow(precedingPenalty, 2) + Math.Pow(succeedingPenalty, 2)));
                }

                ret += Math.Pow(alleleScore, 2);
            }
            return Math.Sqrt(ret / n);
        }

        /// <summary>
        /// Gets the length of the homopolymer preceding the occurence of the SNP. The precedingBase is the
        /// base to count within the preceding subsequence. If homopolymers are counted through SNPs, the alleles of
        /// preceding polymorphisms are included; otherwise only a preceding conserved sequence is evaluated.
        /// </summary>
        /// <param name="precedingBase"></param>
        /// <param name="precedingSubseq"></param>
        /// <returns>Length of homopolymer preceding occurrernce of SNP</returns>
        private int CalculatePrecedingPeakHeight(char precedingBase, Subsequence precedingSubseq)
        {
            int ret = 0;
            if (homopolymersThroughSNP)
            {
                return CalculatePrecedingPeakHeightThroughSNP(precedingBase, precedingSubseq);
            }
            if (precedingSubseq is ConservedSequence)
            {
                // ReverseSequence puts the bases nearest the variant first, so counting from index
                // 0 measures the run that ends at the variant.
                var s = precedingSubseq.ReverseSequence;
                while (ret < s.Length && s[ret] == precedingBase)
                {	// get length of homopolymer at end of sequence given
                    ret++;
                }
            }
            return ret;
        }

        /// <summary>
        /// Gets the length of the homopolymer starting directly after the occurence of the SNP. The succeedingBase is the
        /// base to count within the succeeding subsequence. If homopolymers are counted through SNPs, the alleles of
        /// succeeding polymorphisms are included; otherwise only a succeeding conserved sequence is evaluated.
        /// </summary>
        /// <param name="succeedingBase"></param>
        /// <param name="succeedingSubseq"></param>
        /// <returns></returns>
        private int CalculateSucceedingPeakHeight(char succeedingBase, Subsequence succeedingSubseq)
        {
            if (homopolymersThroughSNP)
            {
                return CalculateSucceedingPeakHeightThroughSNP(succeedingBase, succeedingSubseq);
            }
            int ret = 0;
            if (succeedingSubseq is ConservedSequence)
            {
                var s = succeedingSubseq.ToString();
                while (ret < s.Length && s[ret] == succeedingBase)
                {	// get length of homopolymer at beginning of sequence given
                    ret++;
                }
            }
            return ret;
        }

        /// <summary>
        /// A conserved sequence is treated as a single allele, so both kinds of subsequence can be
        /// walked the same way.
        /// </summary>
        private static System.Collections.Generic.List<string> GetAlleles(Subsequence s)
        {
            Polymorphism p = s as Polymorphism;
            if (p != null)
            {
                return p.Alleles;
            }
            return new System.Collections.Generic.List<string>(1) { s.ToString() };
        }

        private static int HomopolymerStartLength(char c, string s)
        {
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != c)
                {
                    return i;
                }
            }
            return s.Length;
        }

        private static int HomopolymerEndLength(char c, string s)
        {
            for (int i = s.Length - 1; i >= 0; i--)
            {
                if (s[i] != c)
                {
                    // Returns the number of trailing characters equal to c. For example, c 'A' in
                    // "GAA" gives 2.
                    return s.Length - 1 - i;
                }
            }
            return s.Length;
        }

        private int CalculatePrecedingPeakHeightThroughSNP(char precedingBase, Subsequence precedingSubseq)
        {
            if (precedingSubseq == null)
            {
                return 0;
            }
            var alleles = GetAlleles(precedingSubseq);
            int ret = 0, recursiveRunLength = -1;
            for (int i = 0; i < alleles.Count; i++)
            {
                int l = HomopolymerEndLength(precedingBase, alleles[i]);
                // When a whole allele is the run base, the run can continue into the next
                // subsequence out, so that one is added recursively. The recursion is done at most
                // once per level and its result is shared by the other alleles.
                if (l == alleles[i].Length)
                {
                    if (recursiveRunLength == -1)
                    {
                        if (precedingSubseq.PreviousSubsequence != null)
                        {
                            recursiveRunLength = CalculatePrecedingPeakHeightThroughSNP(precedingBase, precedingSubseq.PreviousSubsequence);
                        }
                        else
                        {
                            recursiveRunLength = 0;
                        }
                    }
                    l = alleles[i].Length + recursiveRunLength;
                }
                // The longest run over all alleles is used, so the worst case counts.
                ret = Math.Max(ret, l);
            }
            return ret;
        }

        private int CalculateSucceedingPeakHeightThroughSNP(char succeedingBase, Subsequence succeedingSubseq)
        {
            if (succeedingSubseq == null)
            {
                return 0;
            }
            var alleles = GetAlleles(succeedingSubseq);
            int ret = 0, recursiveRunLength = -1;
            for (int i = 0; i < alleles.Count; i++)
            {
                int l = HomopolymerStartLength(succeedingBase, alleles[i]);
                if (l == alleles[i].Length)
                {
                    if (recursiveRunLength == -1)
                    {
                        if (succeedingSubseq.NextSubsequence != null)
                        {
                            recursiveRunLength = CalculateSucceedingPeakHeightThroughSNP(succeedingBase, succeedingSubseq.NextSubsequence);
                        }
                        else
                        {
                            recursiveRunLength = 0;
                        }
                    }
                    l = alleles[i].Length + recursiveRunLength;
                }
                ret = Math.Max(ret, l);
            }
            return ret;
        }
    }
}
