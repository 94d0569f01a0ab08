/*
 * Checks whether a sequencing primer's mispriming sites fall inside the PCR amplicon, and turns
 * the first of them, after sorting, into this step's penalty. Analyze maps each site and both
 * amplicon ends into allele-specific positions and keeps the sites inside the amplicon. Sites
 * reaching past an amplicon end are truncated and re-scored with the supplied MisprimingAnalysis.
 * The kept sites are sorted, capped at 100 and written out as numbered text results. Optionally
 * the primer's own priming site is replaced by an included one, and finally the primer's
 * PrimingPosition is set from its first priming site.
 */
using System;
using System.Collections;
using System.Xml;
using System.Diagnostics;
using System.Globalization;

using Telvonix.SequenceFramework.Sequence;
using Telvonix.SequenceFramework.Exceptions;

namespace Telvonix.SequenceFramework.Analysis {
    /// <summary>
    /// Analysis step that check for the included mispriming of a sequencing or PCR primer.
    /// </summary>
    public class MisprimingInclusionAnalysis : AnalysisStep {
        public MisprimingInclusionAnalysis(XmlNode setup, XmlNode warnings, AssayType assayType) : base(setup, warnings, assayType) {
        }

        /// <summary>
        /// Apply this analysis to a given primer set and template.
        /// </summary>
        /// <param name="primerSet">The primers to be analysed.</param>
        /// <param name="template">The corresponding template for this assay.</param>
        /// <param name="mpa">A ready-made MisPriming analysis (performance optimization).</param>
        /// <returns>Result of the analysis.</returns>
        public AnalysisStepResult Analyze(PrimerSet primerSet, Template template, MisprimingAnalysis mpa, bool autoPosSeqPrimer) {
            AnalysisStepResult result = new AnalysisStepResult(Type, Name, Description);

            try {
                result.ScoreWeight = ScoreWeight;

                // Debug.Assert is checked only in debug builds; in release a null sequencing
                // primer fails at the next member access and is wrapped in PyroException.
                Debug.Assert(primerSet.SequencingPrimer != null);

                ArrayList includedMisprimings = new ArrayList();

                // A null site list skips the scan, leaving the list empty and the penalty at 0.
                if (primerSet.SequencingPrimer.AllMisprimingSites != null) {
                    // The amplicon runs from the forward primer's left priming position to the
                    // reverse primer's right one, both taken under the template's own allele
                    // profile.
                    PrimingPosition forwardPos3Prime = primerSet.PCRPrimers.ForwardPrimer.PrimingSite(template.AlleleSpecificityProfile).LeftPrimingPosition;
                    PrimingPosition reversePos3Prime = primerSet.PCRPrimers.ReversePrimer.PrimingSite(template.AlleleSpecificityProfile).RightPrimingPosition;

                    foreach (PrimingSite misprimingSite in primerSet.SequencingPrimer.AllMisprimingSites) {
                        AlleleSpecificityProfile misprimingProfile = misprimingSite.AlleleSpecificityProfile();
                        // The site and both amplicon ends are remapped with that site's allele
                        // profile, so the comparisons below use the same coordinates.
                        int misprimingPos3Prime = template.AlleleSpecificPosition(misprimingSite.PrimingPosition, misprimingProfile);

                        int forward = template.AlleleSpecificPosition(forwardPos3Prime, misprimingProfile);
                        int reverse = template.AlleleSpecificPosition(reversePos3Prime, misprimingProfile);

                        // Only sites whose 3' end lies inside the amplicon, ends included, are
                        // counted.
                        if ((misprimingPos3Prime >= forward) && (misprimingPos3Prime <= reverse)) {
                            PrimingSite s = null;
                            // For a reverse sequencing primer, truncation happens when the 3'
                            // position plus the primer length reaches the reverse end; e.g.
                            // reverse 300, length 20 and 3' at 285 gives 305 >= 300.
                            if (primerSet.SequencingPrimer.Reverse == true) {
                                if ((misprimingPos3Prime + primerSet.SequencingPrimer.Length) >= reverse) {
                                    s = misprimingSite.GetTruncated(
                                        forward,
                                        reverse - forward + 1,
                                        0,
                                        primerSet.SequencingPrimer.Length);
                                }
                            }
                            else if ((misprimingPos3Prime - primerSet.SequencingPrimer.Length) < forward) {
                                // For a forward primer the test runs the other way: with forward
                                // 100 and length 20, a 3' end at 110 gives 90 < 100 and is
                                // truncated, while one at 150 gives 130 and is kept whole.
                                s = misprimingSite.GetTruncated(
                                    0,
                                    primerSet.SequencingPrimer.Length,
                                    forward,
                                    reverse - forward + 1);
                            }

                            // A truncated site is re-scored and kept only if its new penalty is
                            // positive; an untruncated site keeps its existing penalty and is
                            // always kept.
                            if (s != null) {
                                mpa.Penalize(s);
                                if (s.Penalty > 0) {
                                    includedMisprimings.Add(s);
                                }
                            }
                            else {
                                includedMisprimings.Add(misprimingSite);
                            }
                        }
                    }
                }

                double penalty = 0;

                // Must run before CheckIfPrimerInsideAmplicon. It sorts the list and caps
                // penalties at 100, and the text lists every included site, even ones later moved
                // into the primer's priming sites.
                GenerateTextualResultForAllMisPrimings(includedMisprimings, template, result);

                if (autoPosSeqPrimer) {
                    //verify if the primer are inside the amplicon
                    //if not, empty it and, if some included misprimings exist, take the first as sequencing primer
                    CheckIfPrimerInsideAmplicon(includedMisprimings, primerSet, template);
                }

                // The penalty is read from the first entry of the sorted list, after any sites
                // were moved out; with no entries it stays 0.
                if (includedMisprimings.Count > 0) {
                    penalty = ((PrimingSite)includedMisprimings[0]).Penalty;
                }
                result.Penalty = penalty;
                // AddWarning is called while the inherited result field holds this result; the
                // field is cleared again afterwards.
                this.result = result;
                AddWarning(penalty);
                this.result = null;
            } catch (Exception e) {
                throw new PyroException("Mispriming inclusion analysis failed.", e);
            }

            // Runs outside the try, so a failure here is not wrapped in PyroException. With no
            // priming sites the whole result is dropped by returning null.
            if (primerSet.SequencingPrimer.PrimingSites.Count > 0) {
                primerSet.SequencingPrimer.PrimingPosition =
                ((PrimingSite)primerSet.SequencingPrimer.PrimingSites[0]).PrimingPosition;
            }
            else {
                return null; // ignore that result if no priming sites found
            }
            return result;
        }

        private static void GenerateTextualResultForAllMisPrimings(ArrayList includedMisprimings,
            Template template, AnalysisStepResult newResult) {
            if (includedMisprimings.Count > 0) {
                // Sorts the caller's list in place with PrimingSite's own comparison, which
                // decides the entry Analyze reads as the penalty.
                includedMisprimings.Sort();
                int misprimingIdx = 1;
                NumberFormatInfo nf = new CultureInfo(1033, false).NumberFormat;

                // The digit count of the total pads each index; e.g. 12 sites give "Mispriming 01"
                // to "Mispriming 12".
                int misprimingCountDigits = includedMisprimings.Count.ToString().Length;

                foreach (PrimingSite mispriming in includedMisprimings) {
                    // limit penalties to 100 for textual results because it is presume, it was strong enough as
                    // sequencing primer, NGS will have a higher penalty, this is just for displaying reasons
                    if (mispriming.Penalty > 100D)
                        mispriming.Penalty = 100D;

                    // The cap above changes the site object itself, so the capped value is also
                    // what Analyze later reads as the penalty.
                    GenerateTextualResultForSingleMisPrimingPos(mispriming, template, misprimingIdx, nf, misprimingCountDigits, newResult);

                    misprimingIdx++;
                }
            }
        }

        private static void GenerateTextualResultForSingleMisPrimingPos(
            PrimingSite mispriming, Template template, int misPrimingIdx, NumberFormatInfo nf,
            int misprimingCountDigits, AnalysisStepResult newResult) {

            int specPos = template.AlleleSpecificPosition(
                mispriming.PrimingPosition,
                mispriming.AlleleSpecificityProfile());
            string tag = "Mispriming " + misPrimingIdx.ToString().PadLeft(misprimingCountDigits, '0');

            double dg3p = mispriming.Annealing.DeltaG(ClusterType.THREE_PRIME_CLUSTER);
            double dg = mispriming.Annealing.DeltaG();

            // The 3' position is shown 1-based, and the penalty is rounded to a whole number with
            // en-US formatting; e.g. 42.6 shows as 43.
            string resultText = mispriming.Annealing.ToAnnotatedString(true)
                + "\n\n"
                + "   Mispriming 3' Position: " + (specPos + 1).ToString()
                + "\n"
                + "   Penalty:                " + string.Format(nf, "{0:0}", mispriming.Penalty);

            newResult.AddResult(tag, resultText, true);
        }

        /// <summary>
        /// This applies when the sequencing primer's first priming site reaches past either
        /// amplicon end. Its priming sites are cleared and refilled from included misprimings of
        /// the same direction. The first one lying fully inside the amplicon becomes the new site,
        /// and later ones at the same priming position are added too. Each moved site is removed
        /// from includedMisprimings.
        /// </summary>
        private void CheckIfPrimerInsideAmplicon(ArrayList includedMisprimings, PrimerSet primerSet, Template template) {
            if (primerSet.SequencingPrimer.PrimingSites != null) {
                if (primerSet.SequencingPrimer.PrimingSites.Count > 0) {
                    bool assigned = false;
                    PrimingSite misSite = (PrimingSite)primerSet.SequencingPrimer.PrimingSites[0];
                    int endAmplicon = template.AlleleSpecificPosition(primerSet.PCRPrimers.ReversePrimer.PrimingSite(
                        template.AlleleSpecificityProfile).RightPrimingPosition, misSite.AlleleSpecificityProfile());
                    int begAmplicon = template.AlleleSpecificPosition(primerSet.PCRPrimers.ForwardPrimer.PrimingSite(
                        template.AlleleSpecificityProfile).LeftPrimingPosition, misSite.AlleleSpecificityProfile());
                    //check if position of seqprimer is not inside amplicon
                    if (template.AlleleSpecificPosition(misSite.RightPrimingPosition) > endAmplicon
                        || template.AlleleSpecificPosition(misSite.LeftPrimingPosition) < begAmplicon) {
                        //empty sequencing primer misprimings and re-assign it with an included mispriming if exists
                        primerSet.SequencingPrimer.PrimingSites.Clear();
                        if (includedMisprimings.Count > 0) {
                            for (int i = 0; i < includedMisprimings.Count; i++) {
                                PrimingSite ps = (PrimingSite)includedMisprimings[i];
                                //check if reverse priming is the one that we want
                                if (ps.ReversePriming == primerSet.SequencingPrimer.Reverse) {
                                    if (!assigned) {
                                        // Check if mispriming site is within the amplicon
                                        if ( (template.AlleleSpecificPosition(ps.RightPrimingPosition) <=
                                                endAmplicon) &&
                                            (template.AlleleSpecificPosition(ps.LeftPrimingPosition) >=
                                                  begAmplicon) ) {
                                            // After the first assignment misSite refers to the new
                                            // site, so the else branch collects further sites at
                                            // its priming position.
                                            misSite = ps; // needed for following compare test in else if
                                            primerSet.SequencingPrimer.PrimingSites.Add(ps);
                                            includedMisprimings.Remove(ps);
                                            assigned = true;
                                            // Remove shifts later entries down by one, and
                                            // stepping i back makes the loop visit the entry that
                                            // moved into this index.
                                            i--;
                                        }
                                    }
                                    else
                                        if (misSite.PrimingPosition == ps.PrimingPosition) {
                                            primerSet.SequencingPrimer.PrimingSites.Add(ps);
                                            includedMisprimings.Remove(ps);
                                            i--;
                                        }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
