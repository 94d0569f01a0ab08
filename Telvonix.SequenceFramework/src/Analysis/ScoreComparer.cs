using System;
using Telvonix.SequenceFramework.Sequence;
using System.Collections;
using Telvonix.SequenceFramework.Exceptions;

namespace Telvonix.SequenceFramework.Analysis
{
    /// <summary>
    /// Orders items best first: a higher score sorts before a lower one.
    /// </summary>
    public class ScoreComparer : IComparer
    {
        private SortOrder primerSetSortOrder;
        /// <summary>
        /// Represents the target region to be evaluated. This is needed in cases where an additional sorting is necessary such as the case
        /// where PrimerSetSortOrder is equal to SequencingPrimerPosition. This value is only necessary when sorting PrimerSets.
        /// </summary>
        private Region targetRegion;

        public ScoreComparer()
        {
        }

        public ScoreComparer(SortOrder sortOrder, Region targetRegion)
        {
            primerSetSortOrder = sortOrder;
            this.targetRegion = targetRegion;
        }

        #region IComparer Members

        /// <summary>
        /// Implementation of the IComparer interface. Will redirect the comparer to the corresponding implementation.
        /// </summary>
        /// <param name="left">The left item (primer or primer set).</param>
        /// <param name="right">The right item (primer or primer set).</param>
        /// <returns>Left &lt; Right =&gt; -1; Left &gt; Right =&gt; 1; Left == Right =&gt; 0; if items have different type =&gt; 0</returns>
        public int Compare(object left, object right)
        {
            // PCRPrimerPair is tested before Primer, which keeps pairs on the amplicon-length
            // tiebreak if PCRPrimerPair also derives from Primer.
            if (left is PCRPrimerPair && right is PCRPrimerPair)
            {	// compare pcr primer pairs only
                return this.Compare((PCRPrimerPair)left, (PCRPrimerPair)right);
            }
            else if (left is Primer && right is Primer)
            {
                return this.Compare((Primer)left, (Primer)right);
            }
            else if (left is PrimerSet && right is PrimerSet)
            {
                return this.Compare((PrimerSet)left, (PrimerSet)right);
            }
            else
            {
                // Items of different or unsupported types compare as equal, so their relative
                // order depends on the sort algorithm.
                return 0;
            }
        }

        public int Compare(Primer left, Primer right)
        {
            // right minus left makes a higher score sort first.
            double diff = right.Score - left.Score;

            // Differences above 0.5 are rounded to a magnitude. Smaller nonzero differences still
            // give ±1, so the sign is kept.
            if (Math.Abs(diff) > 0.5)
            {   // Rounding issues. ceil and floor are gone with windows. 
                return (int)Math.Round(diff);
            }
            else if (diff > 0)
            {
                return 1;
            }
            else if (diff < 0)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }

        public int Compare(PCRPrimerPair left, PCRPrimerPair right)
        {
            double diff = right.Score - left.Score;

            if (diff != 0)
            {
                if (Math.Abs(diff) > 0.5)
                {   // Rounding issues. ceil and floor are gone with windows. 
                    return (int)Math.Round(diff);
                }
                else if (diff > 0)
                {
                    return 1;
                }
                else
                {
                    return -1;
                }
            }
            else
            {	// favour shorter PCR sequence by unweighted second score
                // On equal scores, the shorter amplicon comes first.
                return left.Amplicon.Length - right.Amplicon.Length;
            }
        }

        public int Compare(PrimerSet left, PrimerSet right)
        {
            double diff;
            if (primerSetSortOrder == SortOrder.PCRPairScore)
            {
                diff = this.DiffByPCRPrimerPairScore(left, right);
                if (diff == 0)
                {
                    // The set Id is the final tiebreak, so equal scores get a stable order.
                    diff = left.Id - right.Id;
                }
            }
            else if (primerSetSortOrder == SortOrder.SequencingPrimerScore)
            {
                diff = this.DiffBySequencingPrimerScore(left, right);
                if (diff == 0)
                {
                    diff = left.Id - right.Id;
                }
            }
            else if (primerSetSortOrder == SortOrder.SequencingPrimerPosition)
            {
                // Sorting by position needs targetRegion. With the parameterless constructor it is
                // null and this branch throws.
                diff = this.DiffBySequencingPrimerPosition(left, right);
                if (diff == 0)
                {
                    diff = this.DiffByPrimerSetScore(left, right);
                    if (diff == 0)
                    {
                        diff = left.Id - right.Id;
                    }
                }
            }
            else if (primerSetSortOrder == SortOrder.PrimerSetId)
            {
                diff = left.Id - right.Id;
            }
            else   // sort by primer set score
            {
                diff = this.DiffByPrimerSetScore(left, right);
                if (diff == 0)
                {
                    diff = left.Id - right.Id;
                }
            }

            if (diff > 0)
            {
                return 1;
            }
            else if (diff < 0)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }
        #endregion

        private double DiffByPrimerSetScore(PrimerSet left, PrimerSet right)
        {
            return right.Score - left.Score;
        }

        private double DiffByPCRPrimerPairScore(PrimerSet left, PrimerSet right)
        {
            return right.PCRPrimers.Score - left.PCRPrimers.Score;
        }

        private double DiffBySequencingPrimerScore(PrimerSet left, PrimerSet right)
        {
            return right.SequencingPrimer.Score - left.SequencingPrimer.Score;
        }

        private double DiffBySequencingPrimerPosition(PrimerSet left, PrimerSet right)
        {   // PrimerSet with left-most or right-most sequencing primer is right-most PrimerSet

            // measure from target region towards outside of sequencing primers
            double leftDistance = left.SequencingPrimer.Reverse ? left.SequencingPrimer.GlobalPrimingPosition - targetRegion.End : targetRegion.Start - left.SequencingPrimer.GlobalPrimingPosition - left.SequencingPrimer.Length;
            double rightDistance = right.SequencingPrimer.Reverse ? right.SequencingPrimer.GlobalPrimingPosition - targetRegion.End : targetRegion.Start - right.SequencingPrimer.GlobalPrimingPosition - right.SequencingPrimer.Length;
            return leftDistance - rightDistance;
        }

        public SortOrder PrimerSetSortOrder
        {
            get { return primerSetSortOrder; }
            set { primerSetSortOrder = value; }
        }
    }
}
