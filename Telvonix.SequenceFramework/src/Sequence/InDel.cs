/*
 * Models a bracketed insertion/deletion inside a parsed sequence string. CreateInDel cuts the
 * bracket contents out of the input text. SetSequence turns that text into an allele list whose
 * first entry is the empty (deleted) allele; the other entries are the inserted variants. Output
 * properties and MapPosition read from that list through selectedAllele and from the raw text kept
 * in sequence. Any change to the raw text, from ConcatenateSubsequences or InsertBases, goes back
 * through SetSequence so the alleles and length are rebuilt.
 */
using System;
using System.Collections.Generic;

using Telvonix.SequenceFramework.Exceptions;

namespace Telvonix.SequenceFramework.Sequence
{
    /// <summary>
    /// Class representing an InDel subsequence.
    /// </summary>
    public class InDel : Polymorphism
    {
        #region Constants

        private static string typeName = "DIP";

        protected static char BASE_MASK = 'i';

        #endregion

        #region construction

        public InDel()
            :
            this("")
        { }

        public InDel(string seq)
            :
            this(seq, 0)
        { }

        public InDel(string seq, int pos)
            :
            base(seq, pos)
        {
            // Index 1 is the first inserted variant in the list SetSequence builds, so a new InDel
            // shows its insertion rather than the empty allele at index 0.
            this.SelectedAllele = 1;
        }

        #endregion

        #region InDel Methods

        /// <summary>
        /// idx must point at the opening '['. Returns the index of the matching ']' so the caller
        /// can resume after it. For example, "AC[TG]A" with idx 2 finds ']' at 5, adds an InDel for
        /// "TG" at position 2 and returns 5.
        /// </summary>
        public static int CreateInDel(List<Subsequence> subsequences, string seq, int idx)
        {
            int indelStart = idx;

            int indelEnd = seq.IndexOf(']', indelStart);

            // IndexOf returns -1 when no ']' follows, which is always less than idx.
            if (indelEnd < indelStart)
            {
                throw new InvalidInDelException("Missing terminating parenthesis in InDel\n", idx);
            }
            else if (indelEnd == indelStart + 1)
            {
                // "[]" gives ']' right after '[', so nothing lies between them.
                throw new InvalidInDelException("Empty InDel.\n", idx, 2);
            }

            InDel indel = new InDel(seq.Substring(indelStart + 1, indelEnd - indelStart - 1), indelStart);

            subsequences.Add(indel);

            return indelEnd;
        }

        #endregion

        #region Subsequence methods

        public override void SetSequence(string seq)
        {
            List<string> elements = new List<string>();

            try
            {
                ConservedSequenceValidator preValidator = new ConservedSequenceValidator();

                // Plain conserved text becomes a single inserted allele. Text the validator
                // rejects is parsed as an SNP pattern, which can give several inserted variants.
                try
                {
                    // try parsing conserved sequence
                    preValidator.Validate(seq);
                    elements.Add(seq);
                }
                catch
                {
                    // if not pure conserved sequence, try parsing as IUPAC sequence containing SNP
                    elements = SNP.ParseSNP(seq, this.Position);
                    SNP.ToIUPAC(seq);
                }

            }
            catch (Exception e)
            {
                // The SNP error is thrown again with this InDel's Position; any other exception
                // passes through unchanged.
                if (e is InvalidSNPException)
                {
                    throw new InvalidSNPException(e.Message, this.Position);
                }
                else
                    throw e;
            }

            // The resulting list is ["", variant1, ...]. Because ExpandedSequence takes the last
            // entry, it is an inserted variant whenever elements is non-empty.
            this.alleles = new List<string>(2);
            this.alleles.Add("");
            foreach (string element in elements)
            {
                this.alleles.Add(element);
            }

            this.sequence = seq;

            // Length follows the selected allele, so it is 0 while the empty allele is selected.
            length = (ToString()).Length;
        }

        /// <summary>
        /// Maps position passed from base-numbering scheme pertaining to Notation to a range
        /// of 0 to length of current subsequence notation
        /// </summary>
        /// <param name="pos"></param>
        /// <param name="notation"></param>
        /// <returns></returns>
        public override int MapPosition(int pos, SequenceOutputNotation notation)
        {
            if (pos == 0)
                return 0;       // pos 0 is always mapped to 0

            if (notation == SequenceOutputNotation.Mixed)
                notation = sequenceNotation;

            // Positions are shifted by one for the leading '['. With allele "TG" and
            // Representation "[TG]", AsTyped pos 2 maps to 1, and pos 3 (the ']') maps to the
            // allele length 2.
            switch (notation)
            {
                case SequenceOutputNotation.PreferredAllele:
                    if (pos == (this.ToString()).Length)
                        return (this.ToString()).Length;

                    else
                        return pos + 1;

                case SequenceOutputNotation.Expanded:
                    if (pos == this.ExpandedSequence.Length)
                        return this.ExpandedSequence.Length;
                    else
                        return pos + 1;

                // if notation matches, technically could break or return pos.
                // for polymorphism, pos is typically checked for mapping depending on current notation
                // to another notation type.  So if notations are the same, typcially this method is not
                // involved.
                case SequenceOutputNotation.AsTyped:
                    if (this.ToString().Length == 0 || pos < 2) // also take care of '['
                        return 0;

                    // This covers the closing ']' and anything past it, clamping the result to the
                    // end of the allele.
                    if (pos >= this.Representation.Length - 1)
                        return this.ToString().Length;

                    return pos - 1;
                default:
                    throw new Exception("MapPosition only works for PreferredAllele, AsTyped or ExpandedSequence");
            }
        }

        public override void ConcatenateSubsequences(Subsequence s2)
        {
            // The other subsequence's current text is appended to the raw notation and reparsed,
            // so the allele list is rebuilt rather than extended.
            SetSequence(this.sequence + s2.ToString());
        }

        public override void InsertBases(string bases, int start, int length, SequenceOutputNotation notation)
        {
            // start indexes the raw bracket-free notation, not the selected allele.
            this.sequence = this.sequence.Insert(start, bases);
            SetSequence(this.sequence);
        }

        /// <summary>
        /// Gets the representation of the current InDel, based on the currently selected allele.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Returns "" when the deletion allele (index 0) is selected.
            return alleles[selectedAllele];
        }

        #endregion

        #region Representation Methods

        public override string Representation
        {
            get
            {
                return "[" + this.sequence + "]";
            }
        }

        public override string ExpandedSequence
        {
            get { return this.alleles[this.alleles.Count - 1]; }
        }

        public override string ComplementaryRepresentation
        {
            get
            {
                string result = "[";
                // The complement is taken from the raw notation and does not depend on the
                // selected allele, unlike ComplementarySequence below.
                result += GetComplementarySequence(this.sequence);
                result += "]";
                return result;
            }
        }

        public override string ReverseComplementaryRepresentation
        {
            get
            {
                string result = "[";
                result += GetReverseComplementarySequence(this.sequence);
                result += "]";
                return result;

            }
        }

        public override string ComplementarySequence
        {
            get
            {
                return GetComplementarySequence(this.ToString());
            }
        }

        public override string ReverseComplementarySequence
        {
            get
            {
                return GetReverseComplementarySequence(this.ToString());
            }
        }

        public override string ReverseSequence
        {
            get
            {
                return this.ToString();
            }
        }

        #endregion

        #region Properties

        public override SubsequenceType Type
        {
            get { return SubsequenceType.InDel; }
        }

        public override string TypeName
        {
            get { return typeName; }
        }


        #endregion
    }
}
