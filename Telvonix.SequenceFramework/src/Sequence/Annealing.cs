/*
 * Models two strands placed against each other at a signed offset. Every way of building one
 * (arguments, XML, binary buffer) cuts out the overlapping window of both strands, capped at a
 * maximum length, then marks each window position as complementary, G–T or neither, then counts
 * unbroken end matches from each side; this order matters because each step reads the previous
 * step's output. Clusters of consecutive bonds and the gaps between them are computed on first
 * access and cached. The window and bond data feed cluster sequences, free-energy values, the
 * three-line text display and truncated copies, while static helpers build pair score and
 * bond-pattern weight tables for callers.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;

namespace Telvonix.SequenceFramework.Sequence
{
    /// <summary>
    /// This class contains the annealing properties of two oligonucleotides sequences (translated into DNA).
    /// It also provides the corresponding display- and xml transformations. 
    /// Also provides a matrix to indicate which characters (nucleotides) at which position on two strands are ok for annealing. The Bonds property.
    /// </summary>
    public class Annealing : Interfaces.IXml, Interfaces.IResult
    {
        #region Constants
        /// <summary>String displaying an annealing using 5' and 3' ends</summary>
        public const string THIRD_END_LEFT = "3'- ";
        /// <summary>String displaying an annealing using 5' and 3' ends</summary>
        public const string THIRD_END_RIGHT = " -3'";
        /// <summary>String displaying an annealing using 5' and 3' ends</summary>
        public const string FIFTH_END_LEFT = "5'- ";
        /// <summary>String displaying an annealing using 5' and 3' ends</summary>
        public const string FIFTH_END_RIGHT = " -5'";
        /// <summary>String displaying an annealing using 5' and 3' ends, with biotinylation</summary>
        public const string FIFTH_BIOTIN_END_LEFT = "5'-Biotin- ";
        /// <summary>String displaying an annealing using 5' and 3' ends, with biotinylation</summary>
        public const string FIFTH_BIOTIN_END_RIGHT = " -Biotin-5'";

        /// <summary>
        /// Codes stored per window position in bondTypes: CreateBonds writes
        /// SKIP_RIGHT_SIDE_ANNOTATION for a complementary pair, SKIP_LEFT_SIDE_ANNOTATION for a G–T
        /// pair and SKIP_NOTHING otherwise; the end-match counts and FilterSingleFivePrimeBonds
        /// test these values.
        /// </summary>
        private const int SKIP_NOTHING = 0;
		private const int SKIP_LEFT_SIDE_ANNOTATION = 1;
		private const int SKIP_RIGHT_SIDE_ANNOTATION = 2;

        /// <summary>The margin left and right when truncating an annealing display</summary>
        public const int ANNEALING_MARGIN = 20;

        /// <summary>A constant for the bool constructor parameter</summary>
        public const bool BOND = true;
        /// <summary>Constant to indicate that an annealing display was truncated</summary>
        public const string ELLIPSIS = "...";

        /// <summary>
        /// Pair scores used by the static tables below, which add addedCompl to bonding entries and
        /// subtract it from mismatch entries.
        /// </summary>
        private const int MISMATCHSCORE = -1;
        private const int GT_SCORE = 0;
        private const int GC_SCORE = 6;
        private const int AT_SCORE = 4;
        private const int AT_OR_GC_SCORE = 5;
        #endregion
        #region Fields

        private string upperStrand;
        private string lowerStrand;

        /// <summary>
        /// Signed offset between the strands: when positive, lower index 0 lines up with upper
        /// index positionShift; when negative, upper index 0 lines up with lower index
        /// -positionShift.
        /// </summary>
        private int positionShift = 0;
			
        /// <summary>
        /// Upper bound on the window length; the window keeps its left part when cut.
        /// </summary>
        private int annealingMaxLength;

        /// <summary>contains a boolean indicated the orientation of this annealing</summary>
        bool reverse = false;

        /// <summary>
        /// Equal-length windows of the two strands; index i of each forms the pair tested at bond
        /// position i, and Cluster Start/Length index into these, not into the full strands.
        /// </summary>
        private string upperStrandOverlap;
        private string lowerStrandOverlap;
        private BondsArray bonds;
        /// <summary>
        /// Parallel to bonds, one code per window position.
        /// </summary>
        private List<int> bondTypes;
			
        /// <summary>
        /// Number of complementary window positions; FilterSingleFivePrimeBonds can lower it after
        /// construction.
        /// </summary>
        private int matches = 0;
        /// <summary>
        /// Unbroken match runs: the upper counts run leftwards from the window's last position, the
        /// lower counts rightwards from position 0; the InclGT variants also count G–T pairs, the
        /// others stop counting at the first G–T.
        /// </summary>
        private int upperThreeEndMatches = 0; 
        private int upperThreeEndMatchesInclGT = 0; 
        private int lowerThreeEndMatches = 0;
        private int lowerThreeEndMatchesInclGT = 0;

        /// <summary>The nucleotide alphabet</summary>
        public static string Bases = "ACGT";

        #endregion

        #region Constructor

        /// <summary>
        /// Annealing constructor.
        /// </summary>
        public Annealing(string upperStrand, string lowerStrand, int positionShift, int annealingMaxLength, bool reverse)
        {
            this.upperStrand = upperStrand;
            this.lowerStrand = lowerStrand;
            this.positionShift = positionShift;
            this.annealingMaxLength = annealingMaxLength;
            this.reverse = reverse;
            CreateOverlappingStrands();
            // CreateBonds reads the window strings and CalculateThreePrimerAnnealing reads
            // bondTypes, so these three calls must stay in this order.
            CreateBonds();
            CalculateThreePrimerAnnealing();

            // Marks the cluster cache stale so the first Clusters or ClusterDistances read builds
            // it.
            ClustersHaveBeenCalculated = false;
        }

        /// <summary>Buffer constructor</summary>
        public Annealing(byte[] data, Template template)
        {
            ReadFromStream(data, template);
        }

        /// <summary>Xml constructor</summary>
        public Annealing(XmlNode xmlAnnealing)
        {
            Xml = xmlAnnealing.OuterXml;
        }

        private List<Cluster> _clusters = null;

        public List<Cluster> Clusters 
        {
            get
            {
                // While the flag is false, a list assigned through the setter is replaced on the
                // next read, because CalculateClusters overwrites it.
                if (!ClustersHaveBeenCalculated)
                {
                    CalculateClusters();
                }

                return _clusters;
            }
            set 
            {
                _clusters = value;
            }
        }

        /// <summary>
        /// Gap between each pair of consecutive clusters (start of the next minus the exclusive end
        /// of the previous), so it holds one entry fewer than Clusters, or none when there are
        /// fewer than two clusters.
        /// </summary>
        private List<int> _clusterDistances = null;

        protected List<int> ClusterDistances
        {
            get 
            {
                if (!ClustersHaveBeenCalculated)
                {
                    CalculateClusters();
                }

                return _clusterDistances;
            }
            set 
            {
                _clusterDistances = value;
            }
        }

        private bool _clustersHaveBeenCalculated = false;

        private bool ClustersHaveBeenCalculated
        {
            get { return _clustersHaveBeenCalculated; }
            set { _clustersHaveBeenCalculated = value; }
        }

        #endregion

        #region Fields/Properties
        /// <summary>Sequence for the upper strand - 3' -> 5'.</summary>
        public string UpperStrand
        {
            get
            {
                return upperStrand;
            }
        }

        /// <summary>Sequence for the lower strand - 3' -> 5'.</summary>
        public string LowerStrand
        {
            get
            {
                return lowerStrand;
            }
        }

        /// <summary>A matrix that represents the bonds formed if the lower strand is placed on top of the upperstrand at the specified offset.</summary>
        public BondsArray Bonds { get { return bonds; } }

		/// <summary>A list of ints which represent the detailed bond types in the annealing method.</summary>
		public List<int> BondTypes { get { return bondTypes; } }

        /// <summary>The 5' offset of the lower strand with respect to the upper strand.</summary>
        public int PositionShift { get { return positionShift; } }

		/// <summary>The matches of the upper strand on the 3'-end</summary>
		public int UpperStrandThreeEndMatches { get { return upperThreeEndMatches; } }

		/// <summary>The matches of the lower strand on the 3'-end</summary>
		public int LowerStrandThreeEndMatches { get { return lowerThreeEndMatches; } }

        /// <summary>
        /// Chooses which strand's end-match count ThreeEndMatches and ThreeEndMatchesInclGT report.
        /// </summary>
        public bool Reverse { get { return reverse; } }

        /// <summary>The matches of the upper or lower strand on the 3'-end depending upon the orientation of the primer (reverse)</summary>
        public int ThreeEndMatches
        {
            get
            {
                // With reverse set, the run counted from window position 0 is reported; otherwise
                // the run counted from the last position.
                if (reverse)
                {
                    return lowerThreeEndMatches;
                }
                else
                {
                    return upperThreeEndMatches;
                }
            }
        }

        public int ThreeEndMatchesInclGT
        {
            get
            {
                if (reverse)
                {
                    return lowerThreeEndMatchesInclGT;
                }
                else
                {
                    return upperThreeEndMatchesInclGT;
                }
            }
        }

        /// <summary>Matches between upper and lower strand.</summary>
        public int Matches { get { return matches; } }

        /// <summary>Length (nt) of the annealing (length of hybridizing strand).</summary>
        public virtual int Length { get { return bonds.Length; } }

        /// <summary>
        /// Returns the bases of one cluster taken from the upper or lower window; THREE_PRIME maps
        /// to the rightmost cluster and FIVE_PRIME to the leftmost, swapped when reverse is set,
        /// and any other value falls back to the leftmost.
        /// </summary>
        public string ClusterSequence(ClusterType clusterType, bool ofUpperStrand)
        {
            if (Clusters.Count == 0)
            {
                // No bonds means no clusters, so an empty string is returned instead of indexing
                // an empty list.
                return string.Empty;
            }

            Cluster cluster;

            switch(clusterType)
            {
                case ClusterType.LEFTMOST_CLUSTER:
                    cluster = Clusters[0];
                    break;
                case ClusterType.RIGHTMOST_CLUSTER:
                    cluster = Clusters[Clusters.Count - 1];
                    break;
                case ClusterType.THREE_PRIME_CLUSTER:
                    if (reverse)
                    {
                        return ClusterSequence(ClusterType.LEFTMOST_CLUSTER, ofUpperStrand);
                    }
                    else
                    {
                        return ClusterSequence(ClusterType.RIGHTMOST_CLUSTER, ofUpperStrand);
                    }
                case ClusterType.FIVE_PRIME_CLUSTER:
                    if (reverse)
                    {
                        return ClusterSequence(ClusterType.RIGHTMOST_CLUSTER, ofUpperStrand);
                    }
                    else
                    {
                        return ClusterSequence(ClusterType.LEFTMOST_CLUSTER, ofUpperStrand);
                    }
                default:
                    cluster = Clusters[0]; 
                    break;
            }

            string overlap = ofUpperStrand ? upperStrandOverlap : lowerStrandOverlap;
            return overlap.Substring(cluster.Start, cluster.Length);
        }

        public virtual double DeltaG(ClusterType clusterType)
        {
            // Always uses the upper-strand window; with no clusters it passes an empty string to
            // Thermodynamics.deltaG. The result is that call's value divided by 1000.
            return Thermodynamics.deltaG(ClusterSequence(clusterType, true), 25) / 1000;
        }

        public virtual double DeltaG(Cluster cluster)
        {
            string overlap = upperStrandOverlap.Substring(cluster.Start, cluster.Length);
            return Thermodynamics.deltaG(overlap, 25) / 1000;
        }

        /// <summary>
        /// Returns the lowest per-cluster value; because the search starts at 1000, an annealing
        /// without clusters returns 1000.
        /// </summary>
        public virtual double DeltaG()
        {
            double minDeltaG = 1000;

            foreach (Cluster cluster in Clusters)
            {
                double value = DeltaG(cluster);

                if (value < minDeltaG)
                {
                    minDeltaG = value;
                }
            }

            return minDeltaG;
        }

        #endregion

        #region Representations

        /// <summary>Returns a ascii typographic representation with 5'- to 3' ends</summary>
        public virtual string ToAnnotatedString(bool truncate)
        {

            // Builds three lines joined by "\n": the upper strand with 5' and 3' labels, the bond
            // line, and the lower strand with 3' and 5' labels, with whichever strand starts later
            // indented so paired bases sit in the same column.
            string upperAnnotation = string.Empty;
            string lowerAnnotation = string.Empty;

            // The indent applied to the later-starting strand and to the bond line; it is 0 when
            // positionShift is 0.
            int lowerMargin = Math.Abs(positionShift);

            int lowerStart = 0, lowerEnd = lowerStrand.Length;
            int lowerLength = lowerStrand.Length;

            int upperStart = 0, upperEnd = upperStrand.Length;
            int upperLength = upperStrand.Length;


            bool upperLeftTruncated = false;
            bool upperRightTruncated = false;
            bool lowerLeftTruncated = false;
            bool lowerRightTruncated = false;

            
            if(truncate)
            {
                // Left cut: an indent wider than 23 (margin 20 plus the 3-char ellipsis) is
                // reduced to 23. Example: positionShift -30 gives shift 7, so the lower strand
                // loses its first 10 characters, 3 of which the ellipsis replaces, keeping the
                // columns aligned.
                if(lowerMargin > ANNEALING_MARGIN + ELLIPSIS.Length)
                {
                    int shift = lowerMargin - (ANNEALING_MARGIN + ELLIPSIS.Length);
                    lowerMargin -= shift;

                    // A negative shift means the lower strand sticks out on the left and is cut;
                    // otherwise the upper strand is cut.
                    if(positionShift < 0)
                    {
                        lowerLeftTruncated = true;
                        lowerStart = shift + ELLIPSIS.Length;
                        lowerLength = lowerStrand.Length - lowerStart;
                        lowerEnd = lowerLength + ELLIPSIS.Length;
                    }
                    else
                    {
                        upperLeftTruncated = true;
                        upperStart = shift + ELLIPSIS.Length;
                        upperLength = upperStrand.Length - upperStart;
                        upperEnd = upperLength + ELLIPSIS.Length;
                    }
                }

                // Right cut of the lower strand when it extends more than 46 past the upper
                // length. Example: upper 10, lower 60, no left cut: 60 − 10 = 50 > 46, so 10 + 40
                // − 3 = 47 characters are kept before the ellipsis.
                if(lowerEnd - upperStrand.Length > 2*(ANNEALING_MARGIN + ELLIPSIS.Length))
                {
                    lowerEnd += ELLIPSIS.Length;
                    lowerRightTruncated = true;

                    if(lowerLeftTruncated)
                    {
                        lowerLength = upperStrand.Length + 2*(ANNEALING_MARGIN - ELLIPSIS.Length);
                    }
                    else
                    {
                        lowerLength = upperStrand.Length + 2*ANNEALING_MARGIN - ELLIPSIS.Length;
                    }
                }
                

                // Right cut of the upper strand when it extends more than 40 past the lower
                // length; the kept length is the lower length plus 40, less one ellipsis, or less
                // two when the lower strand was cut on the left.
                if(upperEnd - lowerStrand.Length > 2*ANNEALING_MARGIN)
                {
                    upperEnd += ELLIPSIS.Length;
                    upperRightTruncated = true;

                    if(lowerLeftTruncated)
                    {
                        upperLength = lowerStrand.Length + 2*ANNEALING_MARGIN - 2*ELLIPSIS.Length;
                    }
                    else
                    {
                        upperLength = lowerStrand.Length + 2*ANNEALING_MARGIN - ELLIPSIS.Length;
                    }
                }
            }

            // A left ellipsis is placed after the end label, giving for example "5'- ..." followed
            // by the strand text.
            if (lowerLeftTruncated) lowerAnnotation = ELLIPSIS;
            if (upperLeftTruncated) upperAnnotation = ELLIPSIS;

            upperAnnotation = FIFTH_END_LEFT + upperAnnotation;
            lowerAnnotation = THIRD_END_LEFT + lowerAnnotation;

            if(lowerRightTruncated)
                lowerAnnotation += lowerStrand.Substring(lowerStart, lowerLength).ToString() + ELLIPSIS + " -5'";
            else
                lowerAnnotation += lowerStrand.Substring(lowerStart, lowerLength).ToString() + FIFTH_END_RIGHT;


            if(upperRightTruncated)
                upperAnnotation += upperStrand.Substring(upperStart, upperLength).ToString() + ELLIPSIS + " -3'";
            else
                upperAnnotation += upperStrand.Substring(upperStart, upperLength).ToString() + THIRD_END_RIGHT;

            // The shift sign decides which line is indented; at shift 0 the upper line gets zero
            // padding.
            if (positionShift > 0)
            {
                lowerAnnotation = lowerAnnotation.PadLeft(lowerMargin + lowerAnnotation.Length);
            }
            else
            {
                upperAnnotation = upperAnnotation.PadLeft(lowerMargin + upperAnnotation.Length);
            }

            // Padded to the margin plus the bond count plus the 4-character "5'- " label, so bond
            // marks start under the first paired base.
            string bondLine = bonds.ToString().PadLeft(lowerMargin + bonds.Length + FIFTH_END_LEFT.Length);
            return upperAnnotation + "\n" + bondLine + "\n" + lowerAnnotation;
        }


        /// <summary>
        /// Makes a new annealing from substrings of both strands, returning null when either range
        /// falls outside its strand.
        /// </summary>
        public Annealing GetTruncated(int upperStart, int upperLength, int lowerStart, int lowerLength)
        {
            string truncatedUpper, truncatedLower;

            int shift = 0; 

            try
            {
                truncatedUpper = upperStrand.Substring(upperStart, upperLength);
                truncatedLower = lowerStrand.Substring(lowerStart, lowerLength);
            }
            catch (System.ArgumentOutOfRangeException)
            {
                return null;
            }

            // Keeps the same bases paired. Example: shift 2 pairs upper 3 with lower 1; cutting
            // with upperStart 3 and lowerStart 0 gives shift −1, which pairs new upper 0 (old
            // upper 3) with new lower 1 (old lower 1).
            shift = positionShift - upperStart + lowerStart;
            // The maximum length becomes the truncated upper length, so the new window is never
            // cut by the old limit.
            return new Annealing(truncatedUpper, truncatedLower, shift, truncatedUpper.Length, reverse);
        }


        #endregion

        #region Public Static Methods

        /// <summary>
        /// Scores every pair as if bonded. Read with indices in Bases order (A, C, G, T): pairs of
        /// A/T only get 4, pairs of C/G only get 6, mixed pairs 5, each plus addedCompl; with
        /// addedCompl 1, [1,2] is 7 and [0,0] is 5.
        /// </summary>
        public static double[,] FullMatchScore(double addedCompl)
        {
            double[,] score = new double[4, 4];

            score[0, 0] = AT_SCORE + addedCompl;
            score[0, 1] = AT_OR_GC_SCORE + addedCompl;
            score[0, 2] = AT_OR_GC_SCORE + addedCompl;
            score[0, 3] = AT_SCORE + addedCompl;

            score[1, 0] = AT_OR_GC_SCORE + addedCompl; 
            score[1, 1] = GC_SCORE + addedCompl;
            score[1, 2] = GC_SCORE + addedCompl;
            score[1, 3] = AT_OR_GC_SCORE + addedCompl;

            score[2, 0] = AT_OR_GC_SCORE + addedCompl;
            score[2, 1] = GC_SCORE + addedCompl;
            score[2, 2] = GC_SCORE + addedCompl;
            score[2, 3] = AT_OR_GC_SCORE + addedCompl;

            score[3, 0] = AT_SCORE + addedCompl;
            score[3, 1] = AT_OR_GC_SCORE + addedCompl;
            score[3, 2] = AT_OR_GC_SCORE + addedCompl;
            score[3, 3] = AT_SCORE + addedCompl;



            return score;
        }

        /// <summary>
        /// Read in Bases order, only A–T (4) and C–G (6) score positively, plus addedCompl; every
        /// other pair gets −1 − addedCompl. Example: addedCompl 0.5 gives 4.5 for A–T and −1.5 for
        /// any mismatch.
        /// </summary>
        public static double[,] PCRComplementarityScores(double addedCompl)
        {
            double[,] scores = new double[4, 4];

            scores[0, 0] = MISMATCHSCORE - addedCompl;
            scores[0, 1] = MISMATCHSCORE - addedCompl;
            scores[0, 2] = MISMATCHSCORE - addedCompl;
            scores[0, 3] = AT_SCORE + addedCompl;

            scores[1, 0] = MISMATCHSCORE - addedCompl;
            scores[1, 1] = MISMATCHSCORE - addedCompl;
            scores[1, 2] = GC_SCORE + addedCompl;
            scores[1, 3] = MISMATCHSCORE - addedCompl;


            scores[2, 0] = MISMATCHSCORE - addedCompl;
            scores[2, 1] = GC_SCORE + addedCompl;
            scores[2, 2] = MISMATCHSCORE - addedCompl;
            scores[2, 3] = MISMATCHSCORE - addedCompl; 

            scores[3, 0] = AT_SCORE + addedCompl;
            scores[3, 1] = MISMATCHSCORE - addedCompl;
            scores[3, 2] = MISMATCHSCORE - addedCompl;
            scores[3, 3] = MISMATCHSCORE - addedCompl;


            return scores;
        }


        /// <summary>
        /// Same as the PCR table except that [2,3] and [3,2] (G–T and T–G in Bases order) are never
        /// assigned and keep the array default 0 rather than the mismatch score.
        /// </summary>
        public static double[,] SeqComplementarityScores(double addedCompl)
        {
            double[,] scores = new double[4, 4];

            scores[0, 0] = MISMATCHSCORE - addedCompl;
            scores[0, 1] = MISMATCHSCORE - addedCompl;
            scores[0, 2] = MISMATCHSCORE - addedCompl;
            scores[0, 3] = AT_SCORE + addedCompl;


            scores[1, 0] = MISMATCHSCORE - addedCompl;
            scores[1, 1] = MISMATCHSCORE - addedCompl;
            scores[1, 2] = GC_SCORE + addedCompl;
            scores[1, 3] = MISMATCHSCORE - addedCompl;

            scores[2, 0] = MISMATCHSCORE - addedCompl;
            scores[2, 1] = GC_SCORE + addedCompl;
            scores[2, 2] = MISMATCHSCORE - addedCompl;

            scores[3, 0] = AT_SCORE + addedCompl;
            scores[3, 1] = MISMATCHSCORE - addedCompl;
            scores[3, 3] = MISMATCHSCORE - addedCompl;


            return scores;

        }

        /// <summary>
        /// A 4×4×4 table of weights; every entry with middle index 2 gets 1, gapOpeningPenalty or
        /// singleBondPenalty, the only nonzero entries with middle index 1 or 0 are [2,1,2] and
        /// [2,0,2] (smallGapPenalty), and entries with middle index 3 stay 0.
        /// </summary>
        public static double[, ,] PCRBondPatternWeights(double gapOpeningPenalty, double smallGapPenalty, double singleBondPenalty) 
        {
            double[, ,] bondPatternWeights = new double[4, 4, 4];
            bondPatternWeights[2, 2, 2] = 1;
            bondPatternWeights[1, 2, 2] = gapOpeningPenalty;
            bondPatternWeights[0, 2, 2] = gapOpeningPenalty;
            bondPatternWeights[3, 2, 2] = 1;

            bondPatternWeights[2, 2, 3] = 1;
            bondPatternWeights[2, 2, 1] = gapOpeningPenalty;
            bondPatternWeights[1, 2, 1] = singleBondPenalty;
            bondPatternWeights[0, 2, 1] = singleBondPenalty;
            bondPatternWeights[3, 2, 1] = gapOpeningPenalty;

            bondPatternWeights[1, 2, 3] = gapOpeningPenalty;
            bondPatternWeights[2, 2, 0] = gapOpeningPenalty;
            bondPatternWeights[1, 2, 0] = singleBondPenalty;
            bondPatternWeights[0, 2, 0] = singleBondPenalty;
            bondPatternWeights[3, 2, 0] = gapOpeningPenalty;

            bondPatternWeights[0, 2, 3] = gapOpeningPenalty;


            bondPatternWeights[2, 1, 2] = smallGapPenalty;
            bondPatternWeights[1, 1, 2] = 0;
            bondPatternWeights[0, 1, 2] = 0;
            bondPatternWeights[3, 1, 2] = 0;

            bondPatternWeights[2, 1, 3] = 0;
            bondPatternWeights[2, 1, 1] = 0;
            bondPatternWeights[1, 1, 1] = 0;
            bondPatternWeights[0, 1, 1] = 0;
            bondPatternWeights[3, 1, 1] = 0;

            bondPatternWeights[1, 1, 3] = 0;
            bondPatternWeights[2, 1, 0] = 0;
            bondPatternWeights[1, 1, 0] = 0;
            bondPatternWeights[0, 1, 0] = 0;
            bondPatternWeights[3, 1, 0] = 0;

            bondPatternWeights[0, 1, 3] = 0;



            bondPatternWeights[2, 0, 2] = smallGapPenalty;
            bondPatternWeights[1, 0, 2] = 0;
            bondPatternWeights[0, 0, 2] = 0;
            bondPatternWeights[3, 0, 2] = 0;

            bondPatternWeights[2, 0, 3] = 0;
            bondPatternWeights[2, 0, 1] = 0;
            bondPatternWeights[1, 0, 1] = 0;
            bondPatternWeights[0, 0, 1] = 0;
            bondPatternWeights[3, 0, 1] = 0;

            bondPatternWeights[1, 0, 3] = 0;
            bondPatternWeights[2, 0, 0] = 0;
            bondPatternWeights[1, 0, 0] = 0;
            bondPatternWeights[0, 0, 0] = 0;
            bondPatternWeights[3, 0, 0] = 0;

            bondPatternWeights[0, 0, 3] = 0;

            return bondPatternWeights;

        }


        /// <summary>
        /// Compared with the PCR table, more middle-2 entries get 1; [2,1,2] is 1 with
        /// gapOpeningPenalty at [1,1,2] and [2,1,1]; smallGapPenalty goes to [2,0,2], [1,0,2],
        /// [2,0,1] and [1,0,1]; middle-3 entries stay 0.
        /// </summary>
        public static double[, ,] SeqBondPatternWeights(double gapOpeningPenalty, double smallGapPenalty, double singleBondPenalty)
        {
            double[, ,] bondPatternWeights = new double[4, 4, 4];
            bondPatternWeights[2, 2, 2] = 1;
            bondPatternWeights[1, 2, 2] = 1;
            bondPatternWeights[0, 2, 2] = gapOpeningPenalty;
            bondPatternWeights[3, 2, 2] = 1;

            bondPatternWeights[2, 2, 3] = 1;
            bondPatternWeights[2, 2, 1] = 1;
            bondPatternWeights[1, 2, 1] = 0;
            bondPatternWeights[0, 2, 1] = 0;
            bondPatternWeights[3, 2, 1] = 1;

            bondPatternWeights[1, 2, 3] = 1;
            bondPatternWeights[2, 2, 0] = gapOpeningPenalty;
            bondPatternWeights[1, 2, 0] = 0;
            bondPatternWeights[0, 2, 0] = 0;
            bondPatternWeights[3, 2, 0] = 0;

            bondPatternWeights[0, 2, 3] = 0;


            bondPatternWeights[2, 1, 2] = 1;
            bondPatternWeights[1, 1, 2] = gapOpeningPenalty;
            bondPatternWeights[0, 1, 2] = 0;
            bondPatternWeights[3, 1, 2] = 0;

            bondPatternWeights[2, 1, 3] = 0;
            bondPatternWeights[2, 1, 1] = gapOpeningPenalty;
            bondPatternWeights[1, 1, 1] = 0;
            bondPatternWeights[0, 1, 1] = 0;
            bondPatternWeights[3, 1, 1] = 0;

            bondPatternWeights[1, 1, 3] = 0;
            bondPatternWeights[2, 1, 0] = 0;
            bondPatternWeights[1, 1, 0] = 0;
            bondPatternWeights[0, 1, 0] = 0;
            bondPatternWeights[3, 1, 0] = 0;

            bondPatternWeights[0, 1, 3] = 0;


            bondPatternWeights[2, 0, 2] = smallGapPenalty;
            bondPatternWeights[1, 0, 2] = smallGapPenalty;
            bondPatternWeights[0, 0, 2] = 0;
            bondPatternWeights[3, 0, 2] = 0;

            bondPatternWeights[2, 0, 3] = 0;
            bondPatternWeights[2, 0, 1] = smallGapPenalty;
            bondPatternWeights[1, 0, 1] = smallGapPenalty;
            bondPatternWeights[0, 0, 1] = 0;
            bondPatternWeights[3, 0, 1] = 0;

            bondPatternWeights[1, 0, 3] = 0;
            bondPatternWeights[2, 0, 0] = 0;
            bondPatternWeights[1, 0, 0] = 0;
            bondPatternWeights[0, 0, 0] = 0;
            bondPatternWeights[3, 0, 0] = 0;

            bondPatternWeights[0, 0, 3] = 0;


            return bondPatternWeights;

        }


        #endregion

        #region Methods

        /// <summary>
        /// Cuts equal-length windows from the overlap. Example: upper 6 nt, lower 4 nt, shift 3
        /// gives lower[0..3) against upper[3..6). A shift equal to the upper length gives an empty
        /// window; a larger one makes the Substring length negative, and Substring throws.
        /// </summary>
        private void CreateOverlappingStrands()
        {

            if (positionShift < 0)
            {
                // Example: upper 5 nt, lower 6 nt, shift −2: Min(5, 4) = 4, so upper[0..4) is
                // paired with lower[2..6).
                upperStrandOverlap = upperStrand.Substring(0, Math.Min(upperStrand.Length, lowerStrand.Length + positionShift));
                lowerStrandOverlap = lowerStrand.Substring(-positionShift, upperStrandOverlap.Length);
            }
            else
            {
                lowerStrandOverlap = lowerStrand.Substring(0, Math.Min(lowerStrand.Length, upperStrand.Length - positionShift));
                upperStrandOverlap = upperStrand.Substring(positionShift, lowerStrandOverlap.Length);
            }

            if (upperStrandOverlap.Length > annealingMaxLength)
            {
                upperStrandOverlap = upperStrandOverlap.Substring(0, annealingMaxLength);
                lowerStrandOverlap = lowerStrandOverlap.Substring(0, annealingMaxLength);
            }
        }

        private string GetPaddedUpperStrand(string upper)
        {
            if (positionShift < 0)
            {
                return upper.PadLeft(upper.Length - positionShift);
            }
            else
            {
                return upper;
            }
        }

        private string GetPaddedLowerStrand(string lower)
        {
            if (positionShift > 0)
            {
                return lower.PadLeft(lower.Length + positionShift);
            }
            else
            {
                return lower;
            }

        }

        /// <summary>
        /// Walks from window position 0 forward, or from the last position backward when reverse is
        /// set, clearing bonds and setting codes to SKIP_NOTHING until it meets a bond whose next
        /// position in that direction is also a bond. Each lone bond cleared lowers matches by one.
        /// Example, forward over T F T T: position 0 is cleared (matches − 1), position 1 reset,
        /// and the walk stops at 2.
        /// </summary>
        public void FilterSingleFivePrimeBonds()
        {
            int max = Math.Min(bonds.Length, bondTypes.Count);

            if (max > 1)
            {
                int limit, stop, increment;

                if (reverse)
                {
                    limit = max - 1;
                    stop = 0;
                    increment = -1;
                }
                else
                {
                    limit = 0;
                    stop = max - 1;
                    increment = 1;
                }

                // The stop index itself is never visited, so if no bonded pair is found every
                // position except the last one in the walk is cleared.
                for (int i = limit; i != stop; i += increment)
                {
                    if (bonds[i])
                    {
                        if (bonds[i + increment])
                        {
                            return;
                        }
                        else
                        {
                            matches--;
                        }
                    }


                    bondTypes[i] = Annealing.SKIP_NOTHING;
                    bonds[i] = false;
                }
            }
        }

        /// <summary>
        /// Requires the two windows to be the same length. Only complementary pairs set a bond and
        /// raise matches; G–T pairs, in either orientation, are recorded in bondTypes alone and
        /// leave the bond false.
        /// </summary>
        private void CreateBonds()
        {
            int length = upperStrandOverlap.Length;

            bonds = new BondsArray(length, false);
            bondTypes = new List<int>(length);


            char upper;
            char lower;


            for (int i = 0; i < length; i++)
            {
                upper = upperStrandOverlap[i];
                lower = lowerStrandOverlap[i];

                // Complementarity is checked first, so the G–T test only sees pairs that are not
                // complementary.
                if (upper == Sequence.GetComplementaryBase(lower))
                {
                    bondTypes.Add(Annealing.SKIP_RIGHT_SIDE_ANNOTATION);
                    bonds[i] = true;
                    matches++;
                }
				else if (isGTBond(lower, upper))
				{
					bondTypes.Add(Annealing.SKIP_LEFT_SIDE_ANNOTATION);
				}
				else
                {	
					bondTypes.Add(Annealing.SKIP_NOTHING);
                }
            }
        }

		private static bool isGTBond(char lowerBase, char upperBase)
		{
			return ( (upperBase == 'G' && lowerBase == 'T') || (upperBase == 'T' && lowerBase == 'G') );
		}

        /// <summary>
        /// Counts unbroken runs of complementary or G–T codes from each end, stopping at the first
        /// SKIP_NOTHING. Example, codes from the left: bond, bond, G–T, bond, none gives
        /// lowerThreeEndMatches 2 and lowerThreeEndMatchesInclGT 4.
        /// </summary>
        private void CalculateThreePrimerAnnealing()
        {
			lowerThreeEndMatches = 0;
			lowerThreeEndMatchesInclGT = 0;

			upperThreeEndMatches = 0;
			upperThreeEndMatchesInclGT = 0;

			bool gtWobbleSeen = false;
			int bondsNumber = upperStrandOverlap.Length;

			for (int i = 0; i < bondsNumber; i++) 
			{
                int bondType = bondTypes[i];

                if (bondType == SKIP_RIGHT_SIDE_ANNOTATION)
                {
                    lowerThreeEndMatches = !gtWobbleSeen ? lowerThreeEndMatches + 1 : lowerThreeEndMatches;
                    lowerThreeEndMatchesInclGT++;
                }
                else if (bondType == SKIP_LEFT_SIDE_ANNOTATION)
                {
                    gtWobbleSeen = true;
                    lowerThreeEndMatchesInclGT++;
                }
                else
                {
                    break;
                }
			}

			// Resets the G–T flag so the run counted from the right is independent of the left
			// one.
			gtWobbleSeen = false;

			for (int i = bondsNumber - 1; i >= 0; i--) 
			{
                int bondType = bondTypes[i];

                if (bondType == SKIP_RIGHT_SIDE_ANNOTATION)
                {
                    upperThreeEndMatches = !gtWobbleSeen ? upperThreeEndMatches + 1 : upperThreeEndMatches;
                    upperThreeEndMatchesInclGT++;
                }
                else if (bondType == SKIP_LEFT_SIDE_ANNOTATION)
                {
                    gtWobbleSeen = true;
                    upperThreeEndMatchesInclGT++;
                }
                else
                {
                    break;
                }
			}
		}

        /// <summary>
        /// Splits the bond array into runs of true values and the gaps between them. Example: T T F
        /// F T T T gives clusters (0,2) and (4,3) and one distance of 4 − 2 = 2.
        /// </summary>
        private void CalculateClusters()
        {
            int length = upperStrandOverlap.Length;
            var clusters = new List<Cluster>();
            var clusterDistances = new List<int>();

            int lastClusterEnd = -1;
            int pos = 0;

            while (pos < length)
            {
                int clusterStart = bonds.IndexOf(true, pos);

                // BondsArray.IndexOf returns −1 here when no further bond exists, which ends the
                // scan.
                if (clusterStart == -1)
                {
                    break;
                }

                int clusterEnd = bonds.IndexOf(false, clusterStart);

                // A run reaching the last position has no following false, so its end is the array
                // length.
                if (clusterEnd == -1)
                {
                    clusterEnd = bonds.Length;
                }

                int clusterLength = clusterEnd - clusterStart;

                if (lastClusterEnd != -1)
                {
                    clusterDistances.Add(clusterStart - lastClusterEnd);
                }

                lastClusterEnd = clusterEnd;

                clusters.Add(new Cluster(clusterStart, clusterLength));

                // Position clusterEnd is known to be false, so the search resumes one past it.
                pos = clusterEnd + 1;
            }

            Clusters = clusters;
            ClusterDistances = clusterDistances;

            // The flag is set only after both lists are stored, so a read in between would
            // recompute.
            ClustersHaveBeenCalculated = true;
        }

        #endregion

        #region Xml / Buffer
        /// <summary>
        /// Only the five inputs are written; the window, bonds and counts are rebuilt when the XML
        /// is loaded back.
        /// </summary>
        public virtual string Xml
        {
            get
            {
                string xml = "<Annealing>";

                xml += "<UpperStrand>" + upperStrand.ToString() + "</UpperStrand>";
                xml += "<LowerStrand>" + lowerStrand.ToString() + "</LowerStrand>";
                xml += "<PositionShift>" + positionShift + "</PositionShift>";
                xml += "<AnnealingMaxLength>" + annealingMaxLength + "</AnnealingMaxLength>";
                xml += "<Reverse>" + reverse.ToString() + "</Reverse>";

                xml += "</Annealing>";

                return xml;
            }
            set
            {

                // A missing child element makes SelectSingleNode return null, and the InnerText
                // access then throws.
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(value);
                upperStrand = doc.DocumentElement.SelectSingleNode("UpperStrand").InnerText;
                lowerStrand = doc.DocumentElement.SelectSingleNode("LowerStrand").InnerText;
                positionShift = int.Parse(doc.DocumentElement.SelectSingleNode("PositionShift").InnerText);
                annealingMaxLength = int.Parse(doc.DocumentElement.SelectSingleNode("AnnealingMaxLength").InnerText);
                reverse = bool.Parse(doc.DocumentElement.SelectSingleNode("Reverse").InnerText);

                // Same rebuild order as the main constructor, and the cluster cache is marked
                // stale afterwards.
                CreateOverlappingStrands();
                CreateBonds();
                CalculateThreePrimerAnnealing();

                ClustersHaveBeenCalculated = false;
            }
        }


        /// <summary>
        /// Writes the same five inputs in a fixed order that ReadFromStream must mirror; the shift
        /// and maximum length are narrowed to Int16, so values outside its range do not round-trip.
        /// </summary>
        public byte[] WriteToStream()
        {
            MemoryStream memStream = new MemoryStream();
            PDEXBinaryWriter writer = new PDEXBinaryWriter(memStream);

            writer.Write(upperStrand);
            writer.Write(lowerStrand);
            writer.Write((Int16)positionShift);
            writer.Write((Int16)annealingMaxLength);
            writer.Write(reverse);


            // GetBuffer returns the whole internal buffer, so the capacity is trimmed to the
            // written length first to drop unused trailing bytes; this happens before the stream
            // is closed.
            memStream.Capacity = (int)memStream.Length;

            writer.Close();
            memStream.Close();

            return memStream.GetBuffer();
        }

        /// <summary>
        /// Reads the fields in the order WriteToStream wrote them, then rebuilds the window, bonds
        /// and end counts and marks the clusters stale.
        /// </summary>
        public void ReadFromStream(byte[] data, Template template)
        {
            MemoryStream memStream = new MemoryStream(data);
            PDEXBinaryReader reader = new PDEXBinaryReader(memStream);

            upperStrand = reader.ReadString();
            lowerStrand = reader.ReadString();
            positionShift = reader.ReadInt16();
            annealingMaxLength = reader.ReadInt16();
            reverse = reader.ReadBoolean();


            reader.Close();
            memStream.Close();

            CreateOverlappingStrands();
            CreateBonds();
            CalculateThreePrimerAnnealing();

            ClustersHaveBeenCalculated = false;
        }

        #endregion
    }
}
