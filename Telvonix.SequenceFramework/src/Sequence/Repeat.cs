using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;

using Telvonix.SequenceFramework.Exceptions;

namespace Telvonix.SequenceFramework.Sequence
{
    #region Repeat

    /// <summary>
    /// Concrete class representing a sequence repeat in the form: (<repetetive sub string>)<list of repeat counts>.
    /// </summary>
    public class Repeat : Polymorphism
    {
        #region Constants

        /// <summary>
        /// Type label reported by TypeName for every repeat.
        /// </summary>
        private static string typeName = "STR";

        protected static char BASE_MASK = 'r';

        #endregion

        #region Member variables

        /// <summary>
        /// Collection of repeat counts that was used to create the repeat string.
        /// </summary>
        private List<int> repeatCounts;

        #endregion

        #region Construction

        public Repeat() : this("") { }

        public Repeat(string seq) : this(seq,0) { }

        public Repeat(string seq, int pos) : base(seq,pos) { }

        #endregion

        #region Properties

        public override SubsequenceType Type
        {
            get { return SubsequenceType.Repeat; }
        }

        public override string TypeName
        {
            get { return typeName; }
        }

        public string RepeatString
        {
            get { return sequence; }
        }

        public List<int> RepeatCounts
        {
            get { return repeatCounts; }
        }

        #endregion

        #region Repeat Methods

        /// <summary>
        /// Scans one repeat starting at idx, which points at its '('. The notation ends at the last
        /// digit, ',' or '-' after the ')'. Adds the parsed Repeat to subsequences and returns the
        /// index of its last character, so the caller resumes after it. For example, at
        /// "(TG)12,14A" it returns the index of the final '4'.
        /// </summary>
        public static int CreateRepeat(List<Subsequence> subsequences, string seq, int idx)
        {
            int repeatStart = idx;
            // When there is no ')', IndexOf gives -1 and scanning restarts at 0; the check below
            // catches the resulting end that falls before the start.
            idx = seq.IndexOf(')', repeatStart) + 1;
            while (idx < seq.Length)
            {
                if (IsRepeatChar(seq[idx]))
                    idx++;
                else
                    break;
            }

            int repeatEnd = idx - 1;

            if (repeatEnd < 0 || repeatEnd < repeatStart)
            {
                throw new InvalidRepeatException(
                    "Missing terminating parenthesis in repeat.", repeatStart);
            }

            try
            {
                subsequences.Add(
                    new Repeat(seq.Substring(repeatStart, repeatEnd + 1 - repeatStart), repeatStart));
                return repeatEnd;
            }
            catch (SequenceException e)
            {
                // Keeps the inner error's position and length, so the reported span still points
                // into the input.
                throw new InvalidRepeatException("Could not create Repeat: " + e.Message, e, e.Position, e.Length);
            }
            catch (Exception e)
            {
                // Errors without a position are reported at the opening '('.
                throw new InvalidRepeatException("Could not create Repeat: " + seq, e, repeatStart);
            }
        }

        /// <summary>
        /// Returns the reference notation for the current repeat allele, in InDel notation
        /// </summary>
        /// <param name="reverse"></param>
        /// <param name="complementary"></param>
        /// <returns></returns>
        public string InDelNotation(bool reverse, bool complementary)
        {
            // Return a reference allele, in InDel notation format
            // Example: A/C[TGA] => ....TCGA[TGA]TGA....
            // The below procedure does not take into account the alleles of previous members.
            string refAllele = alleles[0].ToString();
            string repeatString = sequence;

            // The reference allele and the unit must be transformed the same way, so the bracketed
            // runs match the leading allele.
            if (reverse)
            {
                refAllele = GetReverseSequence(refAllele);
                repeatString = GetReverseSequence(repeatString);
            }

            if (complementary)
            {
                refAllele = GetComplementarySequence(refAllele);
                repeatString = GetComplementarySequence(repeatString);
            }

            for (int i = 1; i < this.repeatCounts.Count; i++)
            {
                string str = "";
                for (int ii = repeatCounts[i - 1]; ii < repeatCounts[i]; ii++)
                {
                    str += repeatString;
                }
                refAllele += "[" + str + "]";
            }

            return refAllele;
        }

        #endregion

        #region Subsequence methods

        /// <summary>
        /// Parses repeat information in string representation.
        /// </summary>
        public override void SetSequence(string seq)
        {
            try
            {
                // LCID 1033 is en-US. This makes count parsing independent of the thread culture.
                CultureInfo culture = new CultureInfo(1033);

                // With no '(' this gives 0, so the unit is taken from the start of the text.
                int start = seq.IndexOf('(') + 1;       // get beginning of the repeat sequence
                int length = seq.IndexOf(')') - start;  // get the length of the repeat sequence

                sequence = seq.Substring(start, length);

                // Everything after ')' is the comma-separated count list. For "(TG)12,14" it is
                // "12,14", which gives two alleles of 12 and 14 "TG" units.
                string fieldString = seq.Substring(start + length + 1);  // field field between ')' and '];
                // At least one field is required here. Representation relies on there being a
                // first count.
                if (fieldString.Length < 1)
                {
                    throw new InvalidRepeatException("Missing repeat counts:\n" + seq, Position, length + 2);
                }

                // An empty field, such as after a trailing comma, fails Int32.Parse below and is
                // reported at that field.
                System.Collections.ArrayList fields = new System.Collections.ArrayList(fieldString.Split(new char[] { ',' }));
                repeatCounts = new List<int>(fields.Count);
                alleles = new List<string>(fields.Count);

                ConservedSequenceValidator preValidator = new ConservedSequenceValidator();
                preValidator.Validate(sequence);

                // This starts at the index of ')'. Each field then moves it past its digits and
                // the following ','.
                int currentRepeatIndex = start + length; // skip beginning parenthesis (') + repeat sequence + ')' 

                foreach (string str in fields)
                {
                    int repeatCount = 0;

                    try
                    {
                        repeatCount = Int32.Parse(str, culture);
                    }
                    catch (Exception e)
                    {
                        // reported error position = 
                        //     current position in allele spec + position of repeat + 1 to count for skipped open paren in spec
                        throw new InvalidRepeatException(
                            "Could not parse Repeat notation from input sequence: " + seq, e, currentRepeatIndex + this.Position + 1);
                    }

                    repeatCounts.Add(repeatCount);

                    StringBuilder seqSB = new StringBuilder();
                    // A zero or negative count yields an empty allele.
                    for (int j = 0; j < repeatCount; j++)
                        seqSB.Append(this.sequence);

                    alleles.Add(seqSB.ToString());   // generated sequence 

                    currentRepeatIndex += str.Length + 1;    // repeat count + ','
                }


                length = (ToString()).Length;
            }
            catch (SequenceValidationException e)
            {
                // The validator only saw the unit, which starts one character after '(' in the
                // full notation.
                e.Position += Position + 1;
                throw e;
            }
            catch (SequenceException e)
            {
                throw e;
            }
            catch (Exception e)
            {
                throw new InvalidRepeatException("Cannot create repeat from input sequence: " + seq, e, Position);
            }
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
            // Maps a position in the expanded or allele text back to the typed notation, and the
            // reverse for AsTyped.
            if (pos == 0)
                return 0;       // pos 0 is always mapped to 0

            if (notation == SequenceOutputNotation.Mixed)
                notation = sequenceNotation;

            switch (notation)
            {
                // The end of the allele maps to the end of the notation. Inside the allele only
                // the offset within one unit matters. With unit "TG", pos 3 maps to 3 % 2 + 1 = 2,
                // and pos 4 maps to 0.
                case SequenceOutputNotation.PreferredAllele:
                    if (pos == (this.ToString()).Length)
                        return this.Representation.Length;

                    if (pos % this.sequence.Length == 0)
                        return 0;        // pos 0 (any multiple of repeat length is mapped to 0))), pos 1 is 
                    else
                        return pos % this.sequence.Length + 1;      // mod repeat length to get position w/i current allele

                case SequenceOutputNotation.Expanded:
                    if (pos == ExpandedSequence.Length)
                        return this.Representation.Length;

                    if (pos % this.sequence.Length == 0)
                        return 0;        // pos 0 (any multiple of repeat length is mapped to 0))), pos 1 is 
                    else
                        return pos % this.sequence.Length + 1;      // mod repeat length to get position w/i current allele

                // if notation matches, technically could break or return pos.
                // for polymorphism, pos is typically checked for mapping depending on current notation
                // to another notation type.  So if notations are the same, typcially this method is not
                // involved.
                case SequenceOutputNotation.AsTyped:
                    // Position 1 is the '(' itself, so it maps to the start like 0.
                    if (this.ToString().Length == 0 || pos < 2) // also take care of '('
                        return 0;

                    // For "(TG)12", any pos past the unit (3 and on) lies on ')' or the counts, so
                    // it maps to the end of the allele text.
                    if (pos == this.Representation.Length || pos > this.sequence.Length)   // '(xx)31', if pos = 4, then return length of repeat string in current output form
                        return this.ToString().Length;

                    // Drops the leading '(': for "(TG)12", pos 2 maps to 1.
                    return pos - 1;     // only positions before first ')' are valid for ID.  
                default:
                    throw new Exception("MapPosition only works for PreferredAllele or AsTyped");
            }
        }

        public override void ConcatenateSubsequences(Subsequence s2)
        {
            this.SetSequence(ToString() + s2.ToString());
        }

        public override void InsertBases(string bases, int start, int length, SequenceOutputNotation notation)
        {
            this.sequence = this.sequence.Insert(start, bases);
            SetSequence(CreateRepeatString(this.sequence, this.repeatCounts));
        }

        /// <summary>
        /// Gets the representation of the current repeat, based on the currently selected allele.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return alleles[this.selectedAllele];
        }

        #endregion

        #region Representation Methods

        /// <summary>
        /// Gets the repeat string that corresponds to the input sequence, according to the
        /// repeat counts that were given as input.
        /// Note that this is the simplified output format for repeats and is independent of
        /// the current allele selection.
        /// </summary>
        /// <returns></returns>
        public override string Representation
        {
            get
            {
                return CreateRepeatString(this.sequence, this.repeatCounts);
            }
        }

        public override string ExpandedSequence
        {
            // This is the allele from the last count in the list, not necessarily the longest one.
            get { return alleles[alleles.Count - 1]; }
        }

        /// <summary>
        /// Creates a string from the input repeat string and counts to conform with repeat
        /// notation spec.
        /// </summary>
        /// <param name="repeatSeq"></param>
        /// <param name="counts"></param>
        /// <returns></returns>
        private static string CreateRepeatString(string repeatSeq, List<int> counts)
        {
            StringBuilder strResult = new StringBuilder();
            strResult.Append('(');
            strResult.Append(repeatSeq);
            strResult.Append(')');
            strResult.Append(counts[0]);
            for (int i = 1; i < counts.Count; i++)
            {
                strResult.Append(',');
                strResult.Append(counts[i]);
            }

            return strResult.ToString();
        }

        /// <summary>
        /// Only the unit is complemented; the counts stay unchanged.
        /// </summary>
        public override string ComplementaryRepresentation
        {
            get
            {
                String seq = GetComplementarySequence(sequence);
                seq = CreateRepeatString(seq, repeatCounts);
                return seq;
            }
        }

        public override string ReverseComplementaryRepresentation
        {
            get
            {
                String seq = GetReverseComplementarySequence(sequence);
                seq = CreateRepeatString(seq, repeatCounts);
                return seq;
            }
        }

        public override string ComplementarySequence
        {
            get { return GetComplementarySequence(this.alleles[selectedAllele]); }
        }

        public override string ReverseComplementarySequence
        {
            get { return GetReverseComplementarySequence(this.alleles[selectedAllele]); }
        }

        public override string ReverseSequence
        {
            get { return GetReverseSequence(this.alleles[selectedAllele]); }
        }

        #endregion

        #region Private and protected methods

        /// <summary>
        /// '-' is accepted so that a signed count reaches Int32.Parse rather than ending the scan.
        /// </summary>
        protected static bool IsRepeatChar(char ch)
        {
            return "0123456789,-".IndexOf(ch) != -1;
        }

        #endregion
    }
    #endregion
}
