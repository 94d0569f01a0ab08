using System;

namespace Telvonix.SequenceFramework.Analysis
{
    /// <summary>
    /// Methods for scoring quality bounds.
    /// </summary>
    public class Scoring
    {
        /// <summary>
        /// Maximum bound for high quality.
        /// </summary>
        public const int QHighMax = 101;
        /// <summary>
        /// Lower bound for high quality.
        /// </summary>
        public const int QHighMin = 88;
        /// <summary>
        /// The name of high quality.
        /// </summary>
        public const string QHighName = "High";
        /// <summary>
        /// Upper bound for medium quality.
        /// </summary>
        public const int QMediumMax = 88;
        /// <summary>
        /// Lower bound for medium quality.
        /// </summary>
        public const int QMediumMin = 60;
        /// <summary>
        /// The name of medium quality.
        /// </summary>
        public const string QMediumName = "Medium";
        /// <summary>
        /// Upper bound for low quality.
        /// </summary>
        public const int QLowMax = 60;
        /// <summary>
        /// Lower bound for low quality.
        /// </summary>
        public const int QLowMin = 40;
        /// <summary>
        /// The name of low quality.
        /// </summary>
        public const string QLowName = "Low";
        /// <summary>
        /// Upper bound for discard quality.
        /// </summary>
        public const int QDiscardMax = 40;
        /// <summary>
        /// Lower bound of discard quality.
        /// </summary>
        public const int QDiscardMin = 0;
        /// <summary>
        /// The name of discard quality.
        /// </summary>
        public const string QDiscardName = "Discard";

        /// <summary>
        /// The constructor is private and every member is static, so the class is never
        /// instantiated; it only groups the band constants and lookups.
        /// </summary>
        private Scoring() { }

        /// <summary>
        /// Returns the lower quality bound of a named quality.
        /// </summary>
        /// <param name="quality">The name of the quality.</param>
        /// <returns>The lower bound of the quality range.</returns>
        public static int LowerQualityBound(string quality)
        {
            // -1 marks "no match", which works because no band bound is negative.
            int res = -1;
            // ToLower makes the name match case-insensitive; a null name throws before the switch
            // is reached.
            switch (quality.ToLower())
            {
                case "high":
                    {
                        res = QHighMin;
                        break;
                    }
                case "medium":
                    {
                        res = QMediumMin;
                        break;
                    }
                case "low":
                    {
                        res = QLowMin;
                        break;
                    }
                case "discard":
                    {
                        res = QDiscardMin;
                        break;
                    }
            }
            // Unknown names fall through the switch with res still -1 and end here as a plain
            // Exception.
            if (res == -1)
            {
                throw new Exception("No matching quality: " + quality);
            }
            return res;
        }

        /// <summary>
        /// Returns the upper quality bound of a named quality.
        /// </summary>
        /// <param name="quality">The name of the quality.</param>
        /// <returns>The upper bound of the quality range.</returns>
        public static int UpperQualityBound(string quality)
        {
            // Same sentinel scheme as LowerQualityBound; each band's upper bound equals the next
            // band's lower bound, except High, whose maximum is 101.
            int res = -1;
            switch (quality.ToLower())
            {
                case "high":
                    {
                        res = QHighMax;
                        break;
                    }
                case "medium":
                    {
                        res = QMediumMax;
                        break;
                    }
                case "low":
                    {
                        res = QLowMax;
                        break;
                    }
                case "discard":
                    {
                        res = QDiscardMax;
                        break;
                    }
            }
            if (res == -1)
            {
                throw new Exception("No matching quality: " + quality);
            }
            return res;
        }

        /// <summary>
        /// Returns the name of the quality the score fits in.
        /// </summary>
        /// <param name="score">The score a quality range should be found for.</param>
        /// <returns>The name of a quality.</returns>
        public static string GetQualityName(int score)
        {
            // Checks run from the highest band down, so a score on a shared bound goes to the
            // upper band: 88 is High and 60 is Medium. Scores below 0 are Discard and scores above
            // 101 are High, since neither bound is checked.
            if (score >= QHighMin)
                return QHighName;
            else if (score >= QMediumMin)
                return QMediumName;
            else if (score >= QLowMin)
                return QLowName;
            else
                return QDiscardName;
        }

        /// <summary>
        /// Return if the score is in range of the specified quality.
        /// </summary>
        /// <param name="quality">The name of a quality.</param>
        /// <param name="score">The score to compare with the given quality.</param>
        /// <returns>-1 if score is lower than the quality clas, 0 if the score is in the quality class and
        /// 1 if the score is higher than the quality class.</returns>
        public static int IsInRange(string quality, int score)
        {
            // High has no upper limit here, so this branch never returns 1.
            if (quality.ToLower() == QHighName.ToLower())
            {
                if (score >= QHighMin)
                    return 0;
                else
                    return -1;
            }

            if (quality.ToLower() == QMediumName.ToLower())
            {
                if (score >= QHighMin)
                    return 1;
                else if (score >= QMediumMin)
                    return 0;
                else
                    return -1;
            }

            if (quality.ToLower() == QLowName.ToLower())
            {
                if (score >= QMediumMin)
                    return 1;
                else if (score >= QLowMin)
                    return 0;
                else
                    return -1;
            }

            // Discard has no lower limit here, so negative scores return 0 and this branch never
            // returns -1.
            if (quality.ToLower() == QDiscardName.ToLower())
            {
                if (score >= QLowMin)
                    return 1;
                else
                    return 0;
            }

            // Unlike the bound lookups, this one throws with "Invalid quality name" instead of "No
            // matching quality".
            throw new Exception("Invalid quality name: " + quality);
        }
    }
}
