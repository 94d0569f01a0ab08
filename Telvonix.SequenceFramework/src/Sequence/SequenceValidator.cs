using System;
using Telvonix.SequenceFramework.Exceptions;

namespace Telvonix.SequenceFramework.Sequence
{
    /// <summary>
    /// Base for sequence checks; an implementation returns the usable length or throws on a
    /// sequence it rejects.
    /// </summary>
    public abstract class SequenceValidator
    {
        public abstract int Validate(string seq);
    }

    /// <summary>
    /// Validates and sanitizes primer sequences.
    /// </summary>
    public class PrimerSequenceValidator : SequenceValidator
    {
        /// <summary>
        /// Plain bases accepted anywhere; characters in basesIUPAC are treated as SNP positions,
        /// and anything else is an invalid base.
        /// </summary>
        public const string bases = "ACGT";
        public const string basesIUPAC = "MRWSYKBDHVN";

        /// <summary>
        /// Primer sequence validation failure reasons.
        /// </summary>
        public enum ReasonT
        {
            /// <summary>
            /// OK.
            /// </summary>
            Success,

            /// <summary>
            /// SNPs are not allowed in the 20% 3'-end of a primer.
            /// </summary>
            SNPIn3End,

            /// <summary>
            /// SNPs must be at least a certain distance from the 5'-end.
            /// </summary>
            SNPTooCloseTo5End,

            /// <summary>
            /// There must not be more than a maximum number of SNPs in the first 50% of a primer.
            /// </summary>
            TooManySNPin5Half,

            /// <summary>
            /// Invalid base one undefined character.
            /// </summary>
            InvalidBase
        };

        /// <summary>
        /// Represents an error validating a primer sequence.
        /// </summary>
        public class ValidationException : SequenceValidationException
        {
            /// <summary>
            /// The validation failure reason.
            /// </summary>
            public ReasonT Reason
            {
                get
                {
                    return this.reason;
                }
            }
            private ReasonT reason;
            /// <summary>
            /// Constructs a PrimerSequenceVAlidator.ValidationException using a validation failure reason.
            /// </summary>
            /// <param name="r">The reason why the sequence could not be validated.</param>
            public ValidationException(ReasonT r) : base(GetMessage(r))
            {
                this.reason = r;
            }
            /// <summary>
            /// Constructs a PrimerSequenceVAlidator.ValidationException using a validation failure reason.
            /// </summary>
            /// <param name="message">A description of the error.</param>
            /// <param name="pos">The position within the sequence where the error occurred.</param>
            /// <param name="r">The reason why the sequence could not be validated.</param>
            public ValidationException(string message, int pos, ReasonT r) : base(message, pos)
            {
                this.reason = r;
            }

            /// <summary>
            /// Generates a descriptive string from an enum value.
            /// </summary>
            /// <param name="r">The reason why the sequence could not be validated.</param>
            /// <returns>Description of the error.</returns>
            private static string GetMessage(ReasonT r)
            {
                switch (r) {
                    case ReasonT.InvalidBase:
                        return "Invalid base in sequence";
                    case ReasonT.SNPIn3End:
                        return "SNP to close to 3' end.";
                    case ReasonT.SNPTooCloseTo5End:
                        return "SNP to close to the 5' end";
                    case ReasonT.TooManySNPin5Half:
                        return "Too many SNPs in 5' end";
                }
                return "Unknown Reason: " + r.ToString();
            }
        }

        /// <summary>
        /// Flag that determines whether or not to allow IUPAC bases.
        /// </summary>
        private bool allowOverSNP;

        /// <summary>
        /// Constructs a PrimerSequenceValidator.
        /// </summary>
        /// <param name="allow">Set to true to allow IUPAC bases in the primer, set to false otherwise.</param>
        /// <param name="minMatches">The minimum distance from the 5' end where SNPs are allowed.</param>
        /// <param name="maxSnps">The maximum number of SNPs in the 5' end.</param>
        public PrimerSequenceValidator(bool allow, int minMatches, int maxSnps, double snp3Margin)
        {
            this.allowOverSNP = allow;
            this.minMatchesToAllowSNP = minMatches;
            this.nSNPin5end = maxSnps;
            this.snp3Margin = snp3Margin;
        }
        private int minMatchesToAllowSNP;
        private int nSNPin5end;
        private double snp3Margin;

        public bool AllowOverSNP
        {
            get { return allowOverSNP; }
            set { allowOverSNP = value; }
        }

        /// <summary>
        /// Validates a sequence.
        /// </summary>
        /// <param name="seq">The sequence to be validated.</param>
        /// <param name="length">Returns the size of the sequence.</param>
        /// <returns>Reason.Success if the sequence could be validated, 
        /// and a PrimerSequenceValidator.Reason otherwise.</returns>
        public ReasonT Validate(string seq, out int length)
        {
            length = seq.Length;
            // With IUPAC bases disallowed the SNP budget is zero, so the first IUPAC character
            // fails with TooManySNPin5Half unless an earlier rule fires first.
            int snpInFive = allowOverSNP ? nSNPin5end : 0;
            // A margin of 1 or more is a base count from the 3' end, below 1 a fraction of the
            // length. For length 20: margin 4 gives 16, margin 0.8 also gives 16; IUPAC bases at
            // index 16 or later are rejected.
            int last3Pos = snp3Margin >= 1 ? (int)(length - snp3Margin) : (int)(snp3Margin * length);

            for (int i = 0; i < length; i++)
            {
                char c = seq[i];
                if (bases.IndexOf(c) == -1)
                {
                    if (basesIUPAC.IndexOf(c) != -1)
                    {
                        // The rules are checked in this order, so an SNP that breaks several
                        // reports only the first: 3' margin, then 5' distance, then count.
                        if (i >= last3Pos)
                        {
                            return ReasonT.SNPIn3End;
                        }
                        if (i < minMatchesToAllowSNP)
                        {
                            return ReasonT.SNPTooCloseTo5End;
                        }
                        if (snpInFive <= 0)
                        {
                            return ReasonT.TooManySNPin5Half;
                        }
                        snpInFive--;
                    }
                    else
                    {
                        // Unknown characters throw, with their position, instead of returning a
                        // reason, so callers of this overload must handle both outcomes.
                        throw new ValidationException(
                            "Invalid base in primer sequence: '" + c + "'",
                            i,
                            ReasonT.InvalidBase);
                    }
                }
            }
            return ReasonT.Success;
        }

        /// <summary>
        /// Turns any non-success reason into a ValidationException; a successful result is the
        /// sequence length.
        /// </summary>
        public override int Validate(string seq)
        {
            int length;
            ReasonT reason = this.Validate(seq, out length);
            if (reason != ReasonT.Success)
            {
                throw new ValidationException(reason);
            }
            return length;
        }
    }
}
