/*
 * Scores how strongly a primer anneals at template sites other than its intended one, and reports
 * each such site. Analyze scans template substrings of primer length in each direction the primer
 * can prime, and keeps those passing a quick 3'-aligned match count as PrimingSites. It then
 * either takes the highest-scoring same-direction site as the primer's own position or keeps the
 * position already set. Sites elsewhere scoring above 0.5 become misprimings, and their worst
 * clamped penalty is the step penalty. CopyPrimingSites rescores truncated sites for a shorter
 * primer through Penalize.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Xml;
using Telvonix.SequenceFramework.Exceptions;
using Telvonix.SequenceFramework.Sequence;

namespace Telvonix.SequenceFramework.Analysis {

	public class MisprimingAnalysis : AnnealingAnalysis, IPenalizing {

		private const int PRESENTATION_LENGTH = 80;
		/// <summary>
		/// Sentinel from Penalize for sites below the minimum match counts. In Analyze such sites
		/// fail the 0.5 cut-offs. In CopyPrimingSites a rescored site can receive it and is then
		/// clamped to 0.
		/// </summary>
		private const int MINIMUM_PENALY = -100000;

		public MisprimingAnalysis(XmlNode xml, XmlNode warnings, AssayType assayType, PrimerReactionType primerReactionType)
			: base(xml, warnings, assayType, primerReactionType) {}

    /// <summary>
    /// With autoPosition the primer's own site is chosen from the scan; otherwise
    /// primer.PrimingPosition must already be set. alignOffset only shifts reported positions. Each
    /// call replaces this.result and the primer's mispriming list. Any failure, including the
    /// no-site cases, is rethrown as PyroException with the original as inner exception.
    /// </summary>
    public AnalysisStepResult Analyze(Primer primer, Template template, bool autoPosition, int alignOffset) {
      try {
        this.result = new AnalysisStepResult(Type, Name, Description);
        List<PrimingSite> allPrimingSites = CalcAllPrimingSites(primer, template, minEndMatches, minMatches);
        this.result.ScoreWeight = ScoreWeight;
        double worstMispriming = 0;
        // Sorting fixes which site survives per position in AddMisprimingsAutoposition, where
        // later entries overwrite earlier ones. It also sets the order misprimings are reported
        // in.
        allPrimingSites.Sort();
        if (autoPosition)
          AddMisprimingsAutoposition(primer, template, allPrimingSites);
        else AddMisprimings(primer, template, allPrimingSites);
        int misprimingIndex = 1;
        // LCID 1033 is en-US; a fixed number format keeps the report text the same whatever the
        // machine's culture.
        NumberFormatInfo nf = new CultureInfo(1033, false).NumberFormat;
        // Width for zero-padded labels: 12 misprimings give 2 digits, so labels run from
        // Mispriming 01 to Mispriming 12.
        int indexDigits = primer.AllMisprimingSites.Count.ToString().Length;
        foreach (PrimingSite ps in primer.AllMisprimingSites) {
          // Clamps to 0–100 in place, so the site held by the primer keeps the clamped value.
          if (ps.Penalty > 100) ps.Penalty = 100; else if (ps.Penalty < 0) ps.Penalty = 0;
          int pos = template.AlleleSpecificPosition(ps.PrimingPosition, ps.AlleleSpecificityProfile());
          ps.Annealing.DeltaG(ClusterType.THREE_PRIME_CLUSTER);
          ps.Annealing.DeltaG();
          StringBuilder res = new StringBuilder(ps.Annealing.ToAnnotatedString(true));
          res.Append("\n\n   Mispriming 3' Position: ");
          // Shifted by alignOffset and made 1-based: position 0 with offset 0 prints as 1.
          res.Append(pos + alignOffset + 1);
          res.Append("\n   Penalty:                ");
          res.AppendFormat(nf, "{0:0}", ps.Penalty);
          // worstMispriming starts at 0, so a primer with no misprimings gets a step penalty of 0.
          if (ps.Penalty > worstMispriming) worstMispriming = ps.Penalty;
          AddResult("Mispriming " + misprimingIndex.ToString().PadLeft(indexDigits, '0'), res, true);
          ++misprimingIndex;
        }
        AddWarning(worstMispriming);
        result.Penalty = worstMispriming;
        return this.result;
			} catch (Exception e) { throw new PyroException("Mispriming analysis failed. " + e.Message, e); }
		}

		/// <summary>
		/// Clears both of the primer's site lists. Keeps one same-direction candidate per priming
		/// position, the last in sorted order, and takes the highest penalty as the primer's own
		/// position. Throws when no site has the primer's direction. Also throws when the chosen
		/// site fails the template's validity check; PrimingPosition is already updated by then.
		/// </summary>
		private void AddMisprimingsAutoposition(Primer primer, Template template, List<PrimingSite> allPrimingSites) {
			primer.PrimingSites.Clear();
			primer.AllMisprimingSites.Clear();
			Hashtable sitePosEnds = new Hashtable();
			foreach (PrimingSite ps in allPrimingSites) {
				if (ps.ReversePriming == primer.Reverse) {
					if (sitePosEnds[ps.PrimingPosition] == null) {
						sitePosEnds.Add(ps.PrimingPosition, ps);
					} else sitePosEnds[ps.PrimingPosition] = ps;
				}
			}
			PrimingSite best_site = null;
			double best = Double.MinValue;
			foreach (DictionaryEntry de in sitePosEnds) {
				PrimingSite ps = (PrimingSite) de.Value;
				// Strict comparison: on equal penalties the first site met wins, and Hashtable
				// enumeration order is not defined.
				if (ps.Penalty > best) {
					best = ps.Penalty;
					best_site = ps;
				}
			}
			if (best_site == null) throw new Exception("\nNo valid priming site was detected.");
			primer.PrimingPosition = best_site.PrimingPosition;
			if (!template.ValidPrimingSite(best_site)) throw new Exception("\nThe best priming site was found over an InDel or Unknown sequence.");
			// Every scanned site at the chosen position and direction becomes a priming site,
			// which may be several since the hashtable kept only one per position; any other site
			// scoring above 0.5 is a mispriming.
			foreach (PrimingSite ps in allPrimingSites) {
				if ((ps.PrimingPosition == best_site.PrimingPosition) && (ps.ReversePriming == primer.Reverse)) {
					primer.PrimingSites.Add(ps);
				} else if (ps.Penalty > 0.5) 
          primer.AllMisprimingSites.Add(ps);
			}
		}

    /// <summary>
    /// Keeps the primer's existing position. A site is a mispriming when its position or direction
    /// differs and its penalty exceeds 0.5. Existing priming sites are left alone; only when there
    /// are none are they built from the substrings at the primer's own position, independent of the
    /// scan.
    /// </summary>
    private void AddMisprimings(Primer primer, Template template, List<PrimingSite> allPrimingSites) {
      // An empty scan ends the analysis even though the priming position is already given.
      if (allPrimingSites.Count == 0) throw new Exception("No stable priming site was detected.");
      primer.AllMisprimingSites.Clear();
      foreach (PrimingSite ps in allPrimingSites) {
        if (ps.PrimingPosition != primer.PrimingPosition || ps.ReversePriming != primer.Reverse) {
          if (ps.Penalty > 0.5) 
            primer.AllMisprimingSites.Add(ps);
        }
      }
      if (primer.PrimingSites.Count == 0) {
        foreach (AllelicSubstring aSubString in OwnAllelicSubstrings(primer, template))
          primer.PrimingSites.Add(new PrimingSite(this, primer, template, aSubString, primer.Reverse));
      }
    }

    /// <summary>
    /// The template's substrings at the primer's own priming position: one per allele for a
    /// polymorphism, a single allele-independent one (index -1) for conserved sequence.
    /// </summary>
    internal static List<AllelicSubstring> OwnAllelicSubstrings(Primer primer, Template template) {
      Subsequence target = primer.PrimingPosition.Target;
      List<AllelicSubstring> aSubStrings = new List<AllelicSubstring>();
      if (target is Polymorphism) {
        Polymorphism p = (Polymorphism) target;
        for (int aIdx = 0; aIdx < p.Alleles.Count; aIdx++)
          aSubStrings.AddRange(template.AllelicSubstrings(primer.PrimingPosition, aIdx, primer.Length, primer.Reverse));
      } else if (target is ConservedSequence) {
        aSubStrings.AddRange(template.AllelicSubstrings(primer.PrimingPosition, -1, primer.Length, primer.Reverse));
      }
      // Targets that are neither a polymorphism nor conserved sequence fall through to an empty
      // list.
      return aSubStrings;
    }

    /// <summary>
    /// PCR primers are scanned in both directions, reverse sites first; other primers only in their
    /// own direction.
    /// </summary>
    private List<PrimingSite> CalcAllPrimingSites(Primer primer, Template template, int minEndMatches, int minMatches) {
      List<PrimingSite> primingSites = new List<PrimingSite>();
      if (primer.Reverse || primer is PCRPrimer)
        primingSites.AddRange(CalcReversePrimingSites(primer, template, minEndMatches, minMatches));
      if (!primer.Reverse || primer is PCRPrimer)
        primingSites.AddRange(CalcForwardPrimingSites(primer, template, minEndMatches, minMatches));
      return primingSites;
    }

    /// <summary>
		/// Create all of the potential priming sites for this <see cref="Primer"/> instance on the <see cref="Template"/>.
		/// </summary>
    private List<PrimingSite> CalcReversePrimingSites(Primer primer, Template template, int minEndMatches, int minMatches) {
      List<PrimingSite> primingSites = new List<PrimingSite>();
      List<AllelicSubstring> aSubStrings = template.ReverseAllelicSubstrings(primer.Length);
      foreach (AllelicSubstring aSubString in aSubStrings) {
        // QualifiedAnnealing is a cheap prefilter, so only substrings reaching the match count pay
        // for building a PrimingSite.
        if (QualifiedAnnealing(aSubString.Sequence, primer.ToString(), this.minMatches)) {
          // A substring whose PrimingSite construction throws IndexOutOfRangeException is skipped;
          // any other exception is rethrown and ends the analysis.
          try {
            PrimingSite primingSite = new PrimingSite(this, primer, template, aSubString, true);
            primingSites.Add(primingSite);
          } catch (Exception e) { if (!(e is IndexOutOfRangeException)) throw e; }
        }
      }
      return primingSites;
    }
    
    /// <summary>
    /// Returns true if the <paramref name="upper"/> and <paramref name="lower"/> sequences have annealing onto the <paramref name="lower"/>
    /// sequence reaching <paramref name="minMatches"/>.
    /// </summary>
    /// <param name="upper">the sequence to be annealed upon</param>
    /// <param name="lower">the sequence to be annealed</param>
    /// <param name="minMatches">minimum number of matches required for pair-wise comparison</param>
    /// <returns><b>true</b> for any qualified annealing, <b>false</b> otherwise</returns>
    private bool QualifiedAnnealing(string upper, string lower, int minMatches) {
      // pair-wise comparison

      int upperLength = upper.Length;
      int lowerLength = lower.Length;
      // Strings are aligned at their last characters, the 3' ends, and only the overlap is
      // compared.
      int overlapLength = Math.Min(upperLength, lowerLength);
      if (overlapLength < minMatches) return false;

      int match = 0;
      // A mismatch at the last character raises the bar: by 2 if the second-last characters match,
      // else by 3. For example, minMatches 5 with "ACGTA" against "ACGTT" needs 7 matches, more
      // than the overlap of 5, so the result is false.
      if (upper[upperLength - 1] != lower[lowerLength - 1]) {
        if (upper[upperLength - 2] == lower[lowerLength - 2]) minMatches += 2; else minMatches += 3;
      }

      // Matches need not be contiguous; the walk stops as soon as the count reaches the threshold.
      for (int m = upperLength - 1, s = lowerLength - 1; m >= 0 && s >= 0; m--, s--) {
        if (upper[m] == lower[s]) {
          match++;
          if (match == minMatches) return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Create all of the potential priming sites for this <see cref="Primer"/> instance on the <see cref="Template"/>.
    /// </summary>
    private List<PrimingSite> CalcForwardPrimingSites(Primer primer, Template template, int minEndMatches, int minMatches) {
			List<PrimingSite> primingSites = new List<PrimingSite>();
      List<AllelicSubstring> aSubStrings = template.ForwardAllelicSubstrings(primer.Length);
      foreach (AllelicSubstring aSubString in aSubStrings) {
        // Same prefilter and skip rule as the reverse scan, building forward sites.
        if (QualifiedAnnealing(aSubString.Sequence, primer.ToString(), this.minMatches)) {
          try {
            PrimingSite primingSite = new PrimingSite(this, primer, template, aSubString, false);
            primingSites.Add(primingSite);
          } catch (Exception e) { if (!(e is IndexOutOfRangeException)) throw e; }
        }
      }
			return primingSites;
		}

    /// <summary>
    /// Carries sourcePrimer's sites over to destPrimer by truncating each one with windows derived
    /// from both primer lengths. Misprimings are rescored and reported as a new analysis result
    /// added to destPrimer; this.result is not touched.
    /// </summary>
    public void CopyPrimingSites(Primer sourcePrimer, Primer destPrimer, int alignOffset) {
      NumberFormatInfo nf = new CultureInfo(1033, false).NumberFormat;

      { // copy priming sites
        int start, end, templateStart, templateEnd;
        foreach (PrimingSite primingSite in sourcePrimer.PrimingSites) {
          if (primingSite.ReversePriming) {
            start = 0; end = sourcePrimer.Template.Length; templateStart = 0; templateEnd = destPrimer.Length;
          } else {
            // Forward windows drop the leading part of the source: a 25-base source and a 20-base
            // destination give start 5 and end 20.
            start = sourcePrimer.Length - destPrimer.Length; end = destPrimer.Length; templateStart = 0; templateEnd = sourcePrimer.Template.Length;
          }
          destPrimer.PrimingSites.Add(primingSite.GetTruncated(start, end, templateStart, templateEnd));
        }
      }

      { // copy mispriming sites
        int start, end, templateStart, templateEnd;
        AnalysisStepResult result = new AnalysisStepResult(Type, Name, Description);
        result.ScoreWeight = ScoreWeight;
        int misprimingIndex = 1;
        // Padding width counts all source misprimings, including the ones skipped below.
        int indexDigits = sourcePrimer.AllMisprimingSites.Count.ToString().Length;
        double worstMispriming = 0;
        foreach (PrimingSite primingSite in sourcePrimer.AllMisprimingSites) {
          // Sites not above 0 are skipped, including NaN, because the test is negated.
          if (!(primingSite.Penalty > 0)) continue;
          if (primingSite.ReversePriming) {
            start = 0; end = sourcePrimer.Template.Length; templateStart = 0; templateEnd = destPrimer.Length;
          } else {
            start = sourcePrimer.Length - destPrimer.Length; end = destPrimer.Length; templateStart = 0; templateEnd = sourcePrimer.Template.Length;
          }
          PrimingSite ps = primingSite.GetTruncated(start, end, templateStart, templateEnd);
          // The truncated annealing is rescored. The site is kept even if it gets the sentinel,
          // which the clamp then turns into 0.
          Penalize(ps);
          destPrimer.AllMisprimingSites.Add(ps);
          // Clamping after the Add still changes the stored site, since the list holds the same
          // PrimingSite object.
          if (ps.Penalty > 100) ps.Penalty = 100; else if (ps.Penalty < 0) ps.Penalty = 0;
          if (ps.Penalty > worstMispriming) worstMispriming = ps.Penalty;
          int pos = sourcePrimer.Template.AlleleSpecificPosition(ps.PrimingPosition, ps.AlleleSpecificityProfile());
          double deltaGEnd = ps.Annealing.DeltaG(ClusterType.THREE_PRIME_CLUSTER);
          double deltaGStable = ps.Annealing.DeltaG();
          StringBuilder res = new StringBuilder(ps.Annealing.ToAnnotatedString(true));
          res.Append("\n\n   Mispriming 3' Position:         ");
          res.Append(pos + alignOffset + 1);
          res.Append("\n   Delta G of 3' End Cluster:      ");
          res.AppendFormat(nf, "{0:0.00}", deltaGEnd);
          res.Append(" kcal/mol");
          res.Append("\n   Delta G of Most Stable Cluster: ");
          res.AppendFormat(nf, "{0:0.00}", deltaGStable);
          res.Append(" kcal/mol");
          res.Append("\n   Penalty:                        ");
          res.AppendFormat(nf, "{0:0}", ps.Penalty);
          result.AddResult("Mispriming " + misprimingIndex.ToString().PadLeft(indexDigits, '0'), res, true);
          ++misprimingIndex;
        }
        AddWarning(result, worstMispriming);
        result.Penalty = worstMispriming;
        destPrimer.AddAnalysisResult(result);
      }
    }

    /// <summary>
		/// Implementation of the <see cref="IPenalizing"/> interface.
		/// </summary>
		/// <param name="obj">A PrimingSite instance.</param>
    public void Penalize(object obj) {
      // A non-PrimingSite argument throws InvalidCastException here. Sites under either minimum
      // get the sentinel before any scoring, and an annealing of length 0 scores 0.
      PrimingSite ps = (PrimingSite)obj;
      Annealing annealing = ps.Annealing;
      double penalty = 0;
      bool extendable;
      double[] weights;
      double complementarity;
      // minimum 3' end matches exceptions
      if (minEndMatches > annealing.ThreeEndMatches) { ps.Penalty = MINIMUM_PENALY; return; }
      // minimum matches exceptions
      if (minMatches > annealing.Matches) { ps.Penalty = MINIMUM_PENALY; return; }
      // the annealing which is also not seen as a mispriming will be assigned a penalty of 0
      if (annealing.Length > 0) {
        // The extendability test depends on reaction type; the PCR test only needs one of two 3'
        // bonds, the sequencing test also limits gaps.
        if (primerReactionType == PrimerReactionType.PCR)
          extendable = IsExtendablePCR(annealing, ps.ReversePriming);
        else extendable = IsExtendableSeq(annealing, ps.ReversePriming);
        if (extendable) {
          // The slope maximum sits on the side holding the 3' end: left for reverse priming and
          // right for forward, the same ends the extendability tests inspect.
          if (ps.ReversePriming) {
            weights = Weight(annealing.Length, weightEndCount, weightEnd, minWeightPercentage, slopeSpan, SlopeMaximum.Left);
          } else weights = Weight(annealing.Length, weightEndCount, weightEnd, minWeightPercentage, slopeSpan, SlopeMaximum.Right);
          penalty = initialPenalty;
          complementarity = addedComplementarity;
        } else {
          // used for non-extendable annealing
          weights = Weight(annealing.Bonds.Length, weightEndNonExtendable);
          penalty = initialPenaltyNonExtendable;
          complementarity = addedComplementarityNonExtendable;
        }
        // Total is the initial penalty plus the 3' mismatch and weighted annealing terms. Nothing
        // here bounds it, so callers clamp to 0–100.
        penalty += CalculateEndMismatchPenalty(annealing, extendable);
        penalty += CalculateAnnealing(annealing, weights, complementarity, false);
        // If a sequencing primer has a penalty of 50 or above, then we know that it will be a mispriming site.
        // However, if we assign all misprimings a penalty of 50, then worst case mispriming will be 50,
        // correct?  Not necessary, since there could be some misprimings that have a higher penalty.
        // To make the reporting of the mispriming score accurate, we will assign a penalty of 49 to any
        // sequencing mispriming with a score of 50 or above.
        if (!extendable && penalty >= 50 && primerReactionType == PrimerReactionType.Sequencing)
          penalty = 49;
      }
      ps.Penalty = penalty;
    }

    /// <summary>
    /// Extendable when either of the two 3'-end bonds is paired: indices 0 and 1 for reverse, the
    /// last two for forward. A single bond decides alone, and no bonds give false.
    /// </summary>
    private bool IsExtendablePCR(Annealing annealing, bool is_reverse) {
      bool extendable = false;
      int bondsLength = annealing.Bonds.Length;
      if (bondsLength > 1) {
        if (is_reverse) {
          extendable = annealing.Bonds[0] || annealing.Bonds[1];
        } else {
          extendable = annealing.Bonds[bondsLength - 1] || annealing.Bonds[bondsLength - 2];
        }
      } else if (bondsLength == 1) {
        extendable = annealing.Bonds[0];
      }
      return extendable;
    }

    /// <summary>
    /// Three bonds or fewer always count as extendable. Otherwise the 3'-end bond must be paired,
    /// and the unpaired gap after the paired run at that end (run counted up to 3) may be no longer
    /// than the run. For example, reverse bonds T,T,F,F,F,T,T give a run of 2 and a gap of 3, so
    /// the annealing is not extendable.
    /// </summary>
    private bool IsExtendableSeq(Annealing annealing, bool is_reverse) {
      int bondsLength = annealing.BondTypes.Count;
      if (bondsLength > 3) {
        if (is_reverse) {
          if (annealing.Bonds[0]) {
            if (annealing.Bonds[1] && annealing.Bonds[2]) {
              if (ReverseGapSize(3, annealing) > 3) return false;
            } else if (annealing.Bonds[1]) {
              if (ReverseGapSize(2, annealing) > 2) return false;
            } else {
              if (ReverseGapSize(1, annealing) > 1) return false;
            }
          } else {
            return false;
          }
        } else {
          // look for stability and overall continuity of base pairing near the 3' end
          if (annealing.Bonds[bondsLength - 1]) {
            if (annealing.Bonds[bondsLength - 2] && annealing.Bonds[bondsLength - 3]) {
              if (ForwardGapSize(bondsLength - 4, annealing) > 3) return false;
            } else if (annealing.Bonds[bondsLength - 2]) {
              if (ForwardGapSize(bondsLength - 3, annealing) > 2) return false;
            } else {
              if (ForwardGapSize(bondsLength - 2, annealing) > 1) return false;
            }
          } else {
            return false;
          }
        }
      }
      return true;
    }

    /// <summary>
    /// Counts unpaired bonds from start up to the next two adjacent paired bonds, or 0 if start is
    /// paired. For example, start 2 with bonds 2–4 unpaired and 5–6 paired returns 3. With no such
    /// pair it returns the full bond count, above any allowed gap.
    /// </summary>
    private int ReverseGapSize(int start, Annealing annealing) {
      int bondsLength = annealing.Bonds.Length;
      if (annealing.Bonds[start]) return 0;
      for (int i = start + 1; i < bondsLength - 1; i++) {
        if (annealing.Bonds[i] && annealing.Bonds[i + 1]) return i - start;
      }
      return bondsLength;
    }

    /// <summary>
    /// Mirror of ReverseGapSize walking toward index 0: forward run of 2 ending at 9 of 10 bonds,
    /// unpaired 7–5 and paired 4–3, returns 3.
    /// </summary>
    private int ForwardGapSize(int start, Annealing annealing) {
      int bondsLength = annealing.Bonds.Length;
      if (annealing.Bonds[start]) return 0;
      for (int i = start - 1; i > 0; i--) {
        if (annealing.Bonds[i] && annealing.Bonds[i - 1])
          return start - i;
      }
      return bondsLength;
    }
  }
}
