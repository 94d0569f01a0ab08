/*
 * Maps a numeric quality score to one of four fixed background colors by comparing the rounded
 * score against the high, medium and low minimums defined in Scoring, checked from highest down.
 */
using System;
using System.Drawing;

namespace GUIAssayDesign
{
    public class ScoreColor
    {
        public static readonly Color HighQualityColor = Color.FromArgb(189, 208, 245);
        public static Color MediumQualityColor = Color.FromArgb(252, 232, 171);
        public static Color LowQualityColor = Color.FromArgb(255, 198, 140);
        public static Color DiscardQualityColor = Color.FromArgb(204, 51, 51);

        public static Color GetScoreColor(double score)
        {
            // Math.Round with no mode rounds halves to even, so 2.5 becomes 2 and 3.5 becomes 4
            // before the thresholds are compared.
            score = Math.Round(score, 0);

            if (score >= Telvonix.SequenceFramework.Analysis.Scoring.QHighMin)
            {
                return HighQualityColor;
            }
            if (score >= Telvonix.SequenceFramework.Analysis.Scoring.QMediumMin)
            {
                return MediumQualityColor;
            }
            if (score >= Telvonix.SequenceFramework.Analysis.Scoring.QLowMin)
            {
                return LowQualityColor;
            }
            // Reached when the rounded score is below QLowMin.
            return DiscardQualityColor;
        }
    }
}
