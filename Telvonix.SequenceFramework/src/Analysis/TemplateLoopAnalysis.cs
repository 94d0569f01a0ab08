/*
 * Searches the 3' end of an amplicon strand for places where it can fold back and anneal to the
 * same strand, then scores and reports each such loop. The constructor reads settings from XML.
 * Analyze picks the strand from the biotinylated primer's direction, and CalcTemplateLoops
 * collects candidate sites and passes them to MakeHairpin, which builds HairpinLoop objects. Each
 * HairpinLoop receives this analysis, and Penalize is its scoring callback. The finished result is
 * cached on the PCR primers for that direction, so later calls for the same direction return it
 * without searching again.
 */
using System;
using System.Collections.Generic;
using Telvonix.SequenceFramework.Sequence;
using System.Collections;
using DoubleMap = System.Collections.Generic.Dictionary<double, double>;
using Telvonix.SequenceFramework.Analysis;
using Telvonix.SequenceFramework.Exceptions;
using System.Xml;
using System.Globalization;

namespace Telvonix.SequenceFramework.Analysis
{
    /// <summary>
    /// Represents an intramolecular template loop.
    /// </summary>
    public class TemplateLoopAnalysis : AnnealingAnalysis, IPenalizing
    {
        // CONSTANTS ********************************************

        private const int OPTIMAL_LOOP_SIZE = 7;
        private const int START_LOOP_SIZE_MISPRIMING = 50;
        /// <summary>
        /// This is the loop size above which Penalize caps the penalty at 20 when the first three
        /// positions are bonded but are followed by a gap of more than 3.
        /// </summary>
        private const int END_LOOP_SIZE_HAIRPIN = 15;

        /// <summary>
        /// This is the fallback for extendableMaxFirstGapSize. It is built once and shared by every
        /// instance that has no configured value.
        /// </summary>
        private static MathFunctions.Function defaultExtendableMaxFirstGapSize = CreateDefaultExtendableMaxFirstGapSize();

        // FIELDS ************************************************

        private int annealingMaxLength;
        /// <summary>
        /// This maps the number of bonded positions at the lower strand's 3' end to the largest
        /// first gap that still counts as extendable.
        /// </summary>
        private MathFunctions.Function extendableMaxFirstGapSize;
        /// <summary>
        /// This is the share of the penalty removed from very large loops. At 0 loop size has no
        /// effect, and at 1 the penalty tends to zero as loops grow.
        /// </summary>
        private double largeLoopPenaltyFactor;

        // CREATION **********************************************

        /// <summary>
        /// Creates a TemplateLoopAnalysis from a configuration.
        /// </summary>
        /// <param name="setup">The setup to get the configuration from.</param>
        /// <param name="warnings">The warnings to interpret results from.</param>
        /// <param name="assayType">The assay type to get templates for.</param>
        public TemplateLoopAnalysis(XmlNode setup, XmlNode warnings, AssayType assayType)
            : base(setup, warnings, assayType, PrimerReactionType.Sequencing)
        {
            // Every parse failure is wrapped in one PyroException, including a missing node, where
            // SelectSingleNode yields null and InnerText then throws.
            try
            {
                // The numbers are parsed with a fixed culture's format, so a decimal point reads
                // the same on any machine locale.
                NumberFormatInfo format = new CultureInfo(1033, false).NumberFormat;

                this.annealingMaxLength = 
                    int.Parse(setup.SelectSingleNode("MethodParameters/AnnealingMaxLength").InnerText, format);
                this.largeLoopPenaltyFactor =
                    double.Parse(setup.SelectSingleNode("MethodParameters/LargeLoopPenaltyFactor").InnerText, format);

                // The default table is passed as the fallback for this optional parameter.
                AnalysisStep.TryParseParameter(setup, "MethodParameters/ExtendableMaxFirstGapSize", out this.extendableMaxFirstGapSize,
                    defaultExtendableMaxFirstGapSize);
            }
            catch(Exception e)
            {
                throw new PyroException("Template loop analysis initialization failed.", e);
            }
        }

        private static MathFunctions.Function CreateDefaultExtendableMaxFirstGapSize()
        {
            // Keys are counts of bonded 3'-end positions, and values are the largest first gap
            // allowed. For example, with 2 terminal bonds a gap of up to 2 unbonded positions is
            // still extendable, and with 0 terminal bonds any gap is allowed.
            DoubleMap stackableGaps = new DoubleMap();

            stackableGaps[0.0] = double.MaxValue;
            stackableGaps[1.0] = 1.0;
            stackableGaps[2.0] = 2.0;
            stackableGaps[3.0] = 8.0;

            return MathFunctions.Table(stackableGaps, double.MinValue, double.MaxValue, 0.0);
        }

        // METHODS *********************************************

        /// <summary>
        /// Calculates possible hairpin loops and the penalty for primer and the template.
        /// </summary>
        /// <param name="primerSet">The set containing the template.</param>
        /// <returns>A result describing all the hair pin loops.</returns>
        public AnalysisStepResult Analyze(PrimerSet primerSet)
        {
            try
            {
                Template template;
                // A reverse biotinylated primer means the loops are sought on the amplicon's
                // reverse complementary strand; otherwise they are sought on the amplicon itself.
                if (primerSet.BiotinylatedPrimer.Reverse)
                {
                    // This returns the result stored for this direction by an earlier call, which
                    // is set at the end of this method.
                    if (primerSet.PCRPrimers.ReverseTemplateLoops != null)
                        return primerSet.PCRPrimers.ReverseTemplateLoops;
                    template = primerSet.PCRPrimers.Amplicon.ReverseComplementaryStrand;
                }
                else
                {
                    if (primerSet.PCRPrimers.ForwardTemplateLoops != null)
                        return primerSet.PCRPrimers.ForwardTemplateLoops;
                    template = primerSet.PCRPrimers.Amplicon;
                }

                // Loops are searched on both the template and a copy with an extra A at its 3'
                // end. Loops found on the copy are labelled as such in the report.
                Template newTemplate = new Template(template.Representation + "A");

                // A fresh result is created for each analysis. AddResult and AddWarning write into
                // this field, so it must be set before they run.
                this.result = new AnalysisStepResult(this.Type, this.Name, this.Description);
                this.result.ScoreWeight = this.ScoreWeight;

                // Calculating hairpins
                ArrayList hairpins = new ArrayList();
                hairpins.AddRange(CalcTemplateLoops(template));
                ArrayList newTemplateHairpins = new ArrayList();
                newTemplateHairpins.AddRange(CalcTemplateLoops(newTemplate));
                hairpins.AddRange(newTemplateHairpins);

                // Add warning and/or result
                if (hairpins.Count > 0)
                {
                    NumberFormatInfo format = new CultureInfo(1033, false).NumberFormat;

                    // The order comes from HairpinLoop's own comparison, and the loop at index 0
                    // after sorting decides the overall penalty below.
                    hairpins.Sort();

                    int num = 1;
                    // This is the digit count of the total loop count, used to zero-pad labels;
                    // e.g. 12 loops give labels "Template loop 01" to "12". Numbering counts only
                    // the loops that are shown.
                    int len = hairpins.Count.ToString().Length;
                    foreach (HairpinLoop hairpin in hairpins)
                    {
                        // Don't allow higher than 100 because the graph
                        // don't display them.
                        if (hairpin.Penalty > 100)
                            hairpin.Penalty = 100;

                        // Do not show the really low penalties
                        if (hairpin.Penalty > 0.5)
                        {
                            string str = hairpin.ToString(primerSet.BiotinylatedPrimer.Reverse, true) +
                                    (newTemplateHairpins.Contains(hairpin) ? "\n\n  Added A at 3' end of template"
                                    : "\n") + "\n  Loop size: " +
                                    String.Format(format, "{0:0}", hairpin.LoopSize) + "\n  Penalty:   " +
                                    String.Format(format, "{0:0}", hairpin.Penalty);

                            AddResult("Template loop " + num.ToString().PadLeft(len, '0'), str, false);
                            num++;
                        }
                    }
                    // This loop may have been hidden by the 0.5 filter, but its penalty is still
                    // used for the warning and the step penalty.
                    double penalty = ((HairpinLoop)hairpins[0]).Penalty;

                    AddWarning(penalty);

                    this.result.Penalty = penalty;
                }

                // The result is cached even when no loops were found, and then it carries whatever
                // penalty a new AnalysisStepResult starts with.
                if (primerSet.BiotinylatedPrimer.Reverse)
                    primerSet.PCRPrimers.ReverseTemplateLoops = this.result;
                else
                    primerSet.PCRPrimers.ForwardTemplateLoops = this.result;
                
                return this.result;
            }
            catch (Exception e)
            {
                throw new PyroException("Template loop analysis failed.", e);
            }
        }

        /// <summary>
        /// Calculates penalty for hairpin loop passed as parameter. Method callback from
        /// <see cref="HairpinLoop"/>.
        /// </summary>
        /// <param name="obj">HairpinLoop object.</param>
        public void Penalize(object obj)
        {
            HairpinLoop h = (HairpinLoop)obj;
            Annealing a = h.Annealing;
            // A loop with too few matches, too few end matches, no 5' overhang or a 3' end that
            // cannot be extended gets penalty 0 and is not scored further.
            if (minMatches > h.Matches)
            {
                h.Penalty = 0; //signals no penalty
                return;
            }
            if (minEndMatches > h.EndMatches)
            {
                h.Penalty = 0;
                return;
            }
            if (h.FivePrimeOverhang <= 0)
            {
                h.Penalty = 0;
                return;
            }
            if (!IsExtendable(a))
            {
                h.Penalty = 0;
                return;
            }

            h.Penalty = CalculateAnnealingPenalty(a);

            // b is ln(0.01)/43, so exp(b * (L - 7)) falls from 1 at loop size 7 to 0.01 at size
            // 50. The multiplier is therefore 1 - F * (1 - exp(...)); e.g. F 0.5 and size 50 give
            // 1 - 0.5 * 0.99 = 0.505. Loops of size 7 or less keep their full penalty.
            double b = Math.Log(0.01) / 43;
            if (h.LoopSize > OPTIMAL_LOOP_SIZE)
            {
                h.Penalty *= 1 - this.largeLoopPenaltyFactor * (1 - Math.Exp(b * (h.LoopSize - OPTIMAL_LOOP_SIZE)));
            }
            if (a.Bonds.Length > 6)
            {
                // For an annealing of more than 6 positions whose first three are bonded, a loop
                // larger than 15 with a gap of more than 3 after them is capped at 20.
                if (a.Bonds[0] && a.Bonds[1] && a.Bonds[2])
                {
                    if ((h.LoopSize > END_LOOP_SIZE_HAIRPIN) && (GapSize(3, a) > 3))
                    {
                        if (h.Penalty > 20)
                        {
                            h.Penalty = 20;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Calculated the annealing penalty for the <see cref="Annealing"/>.
        /// </summary>
        /// <param name="annealing">An <see cref="Annealing"/>.</param>
        /// <returns>The penalty of the hairpin loop.</returns>
        public double CalculateAnnealingPenalty(Annealing annealing)
        {
            double penalty = 0.0;
            // An empty annealing scores 0. Otherwise the base penalty, the end-mismatch term and
            // the weighted annealing term are added, and a negative total is raised to 0.
            if (annealing.Length > 0)
            {
                penalty = this.initialPenalty;
                // The per-position weights come from the inherited end-weighting settings, with
                // the slope maximum on the left.
                double[] weights = Weight(annealing.Bonds.Length, this.weightEndCount, this.weightEnd,
                    this.minWeightPercentage, this.slopeSpan, AnnealingAnalysis.SlopeMaximum.Left);
                penalty += CalculateEndMismatchPenalty(annealing, true);
                penalty += CalculateAnnealing(annealing, weights, this.addedComplementarity, true);

                if (penalty < 0) penalty = 0.0;
            }

            return penalty;
        }

        private bool NewIsExtendable(Annealing annealing)
        {
            // An annealing of 3 positions or fewer is always treated as extendable.
            if (annealing.Bonds.Length <= 3)
                return true;

            // The first gap is measured just after the bonded 3'-end run, and its allowed size
            // depends on that run's length.
            int start = annealing.LowerStrandThreeEndMatches;

            int gap = GapSize(start, annealing);
            return gap <= this.extendableMaxFirstGapSize(start);
        }

        private bool IsExtendable(Annealing annealing)
        {
            return NewIsExtendable(annealing);
        }

        private int GapSize(int start, Annealing annealing)
        {
            int numBonds = annealing.Bonds.Length;
            // A start past the end, or a bonded position at start, counts as no gap.
            if (start >= numBonds)
            {
                return 0;
            }

            if (annealing.Bonds[start])
            {
                return 0;
            }

            // The gap ends at the first pair of consecutive bonds, and i stops one short of the
            // end so that i + 1 stays in range. For example, with bonds T T F F T T and start 2, i
            // = 4 is the first pair, giving 2. With no such pair the whole length is returned.
            for (int i = start + 1; i < numBonds - 1; ++i)
            {
                if (annealing.Bonds[i] && annealing.Bonds[i + 1])
                {
                    return i - start;
                }
            }

            return numBonds;
        }

        /// <summary>
        /// Calculates template loops for a given template.
        /// </summary>
        /// <param name="template">Template to calculate the template loop for.</param>
        /// <returns>A list of template loops.</returns>
        private ArrayList CalcTemplateLoops(Template template)
        {
            ArrayList res = new ArrayList();

            // The last annealingMaxLength characters of the template form the 3' end that could
            // fold back. The template must be at least that long, and annealingMaxLength at least
            // 3 for the next line, or Substring throws; Analyze then wraps the exception.
            string primer = Sequence.Sequence.GetReverseSequence(template.ToString().Substring(template.Length -
                this.annealingMaxLength));
            string primerShort = primer.Substring(0, 3);
            List<AllelicSubstring> substrs = new List<AllelicSubstring>();
            // A substring is taken at every position: for each allele and character offset of a
            // polymorphism, and with allele -1 for each offset of a conserved sequence.
            foreach (Subsequence sub in template.Subsequences)
            {
                if (sub is Polymorphism)
                {
                    Polymorphism pol = (Polymorphism)sub;
                    for (int n = 0; n < pol.Alleles.Count; ++n)
                    {
                        for (int i = 0; i < pol.Alleles[n].ToString().Length; ++i)
                        {
                            substrs.AddRange(template.AllelicSubstrings(
                                new PrimingPosition(sub, i), n, this.annealingMaxLength, true));
                        }
                    }
                }
                else if (sub is ConservedSequence)
                {
                    for (int lc = 0; lc < sub.ToString().Length; ++lc)
                    {
                        substrs.AddRange(template.AllelicSubstrings(new PrimingPosition(sub,
                            lc), -1, this.annealingMaxLength, true));
                    }
                }
            }
            // This is a quick prefilter before building a HairpinLoop. The first characters of
            // both reversed strings must match, and so must the second or the third.
            foreach (AllelicSubstring substr in substrs)
            {
                string rev = Sequence.Sequence.GetReverseSequence(substr.Sequence);
                if (substr.Sequence.Length >= 3)
                {
                    if (primerShort[0] == rev[0])
                    {
                        if (primerShort[1] == rev[1] || primerShort[2] == rev[2])
                        {
                            PrimingSite ps = new PrimingSite(this, null, template, substr, true);
                            HairpinLoop h = MakeHairpin(ps, template, this.minMatches, this.annealingMaxLength);
                            if (h != null)
                                res.Add(h);
                        }
                    }
                }
            }
            return res;
        }

        private HairpinLoop MakeHairpin(PrimingSite primingSite, Template template, int minAnnealingLength,
            int maxAnnealingLength)
        {
            string templateText = template.ToString(primingSite.AlleleSpecificityProfile());
            // The position on the template strand, where the primer binds
            int position = template.AlleleSpecificPosition(primingSite.PrimingPosition,
                primingSite.AlleleSpecificityProfile());
            try
            {
                // At least 2 * minAnnealingLength + 4 characters must remain after the binding
                // position; e.g. a minimum of 4 needs 12.
                if (templateText.Length - position > 2 * minAnnealingLength + 3)
                {
                    return new HairpinLoop(templateText, position, maxAnnealingLength, this);
                }
                else
                    return null;
            }
            catch (Exception e)
            {
                // Any other failure while building the loop drops this candidate as null, but a
                // thread abort is rethrown so it is not swallowed.
                if (e is System.Threading.ThreadAbortException) // Never to be catched
                    throw e;
                return null;
            }
        }
    }
}
