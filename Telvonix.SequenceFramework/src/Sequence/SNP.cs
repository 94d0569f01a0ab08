using System;
using System.Collections.Generic;
using Telvonix.SequenceFramework.Exceptions;

namespace Telvonix.SequenceFramework.Sequence
{
    /*************************************************************/
    /* Class: SNP - designed to handle sequence polymorphisms, either known or unknown,
     * as singular bases in the sequence. Handles polymorphisms represented in 
     * either slashed or IUPAC formats. Allows for positing in the sequence for "missing" polymorphisms.
     * 
     * This class is derived from the Polymorphism Class.
     * 
     * Properties:
     *		static string typeName: "SNP"
     *		Type: SubsequenceType.SNP (overridden from Subsequence)
     *		TypeName: The name as specified by the typeName variable.
     * 
     *  New Methods:
     *      static string ToSlashed: takes a polymorphism in IUPAC format and converts it into slashed format.
     *      static string ToIUPAC: takes a polymorphism in slashed format and converts it into IUPAC format.
     */
    /*************************************************************/

    public class SNP : Polymorphism
    {
        private static string typeName = "SNP";

        /// <summary>
        /// The two code strings are aligned by index: each code's complement sits at the same index
        /// in ComplementarySNPIUPACCodes, so B pairs with V and R with Y. Reordering one string
        /// without the other breaks ComplementaryRepresentation.
        /// </summary>
        public static string SNPIUPACodes = "BDHKMNRSVWY";
        public static string ComplementarySNPIUPACCodes = "VHDMKNYSBWR";

        /* This is the native implementation of the IUPAC codes with slashes substituted for special
         * characters, such as M or W. These are used to translate input or internal sequences back to
         * slashed SNPs for internal representation and analysis.*/
        static private Dictionary<string, string> IUPACTranslation = InitIUPACCodes();

        /* An unnamed SNP. This is not used without naming after construction. */
        public SNP()
            : this("")
        { }

        /* Precondition: The SNP can exist alone in the sequence; it should not be contiguous with
         * Sequence or InDel Subsequences. Currently, the SequenceToAnalyze class checks for and
         * makes sure this is not the case.*/
        public SNP(string seq)
            : this(seq, 0)
        { }
        public SNP(string seq, int pos)
            : base(seq, pos)
        {
            
        }
        public override SubsequenceType Type
        {
            get { return SubsequenceType.SNP; }

        }
        public override string TypeName
        {
            get
            {
                return SNP.typeName;
            }
        }
        /* SNPs don't have internal positions, so this cannot be mapped to the representation. 
         * Only the end position is mapped; every other position maps to 0.
         */
        public override int MapPosition(int pos, SequenceOutputNotation notation)
        {
            // Mixed is resolved to this SNP's own notation before mapping.
            if (notation == SequenceOutputNotation.Mixed)
                notation = this.sequenceNotation;

            switch (notation)
            {
                case (SequenceOutputNotation.PreferredAllele):
                    // For "A/G" with A selected, ToString has length 1 and Representation has
                    // length 3, so position 1 maps to 3.
                    if (pos == this.ToString().Length)
                        return this.Representation.Length;
                    else
                        return 0;

                case (SequenceOutputNotation.Expanded):
                    if (pos == this.ExpandedSequence.Length)
                        return this.Representation.Length;
                    else
                        return 0;

                case (SequenceOutputNotation.AsTyped):
                    if (pos == this.Representation.Length)
                        return this.ToString().Length;
                    else
                        return 0;

                default:
                    throw new Exception("MapPosition only works for PreferredAllele or AsTyped");

            }
        }
        public override string ComplementaryRepresentation
        {
            get
            {
                // A one-character representation is treated as an IUPAC code and complemented
                // through the aligned tables, so the result stays one character. For example, R
                // becomes Y.
                if (Representation.Length == 1)
                    return SNP.ComplementarySNPIUPACCodes[SNP.SNPIUPACodes.IndexOf(this.Representation[0])].ToString();

                // Slashed form: each allele is complemented separately. Sorting is needed because
                // A/G complements to "T/C" and must read "C/T".
                string compSeq = Sequence.GetComplementarySequence(alleles[0].ToString());
                for (int i = 1; i < alleles.Count; i++)
                {
                    compSeq += "/" + Sequence.GetComplementarySequence(alleles[i].ToString());
                }
                return SortBases(compSeq);
            }
        }
        public override string ReverseComplementaryRepresentation
        {
            get
            {
                // A SNP covers one position, so reversing would change nothing.
                return ComplementaryRepresentation; // SNP complements do not get reversed
            }
        }
        public override string ComplementarySequence
        {
            get
            {
                return Sequence.GetComplementarySequence(this.ToString()); 
            }
        }

        public override string Representation
        {
            get
            {
                return sequence;
            }
        }

        public override string ExpandedSequence
        {
            get { return this.ToString(); }
        }
        public override string ReverseComplementarySequence
        {
            get { return this.ComplementarySequence; }
        }
        public override string ReverseSequence
        {
            get { return this.ToString(); }
        }

        /* This takes the input sequence, in either slashed or IUPAC format (with slashes
         * taking precedence). It then parses through the input to weed out bases and build a List of
         * modes of the SNP.*/
        public static List<String> ParseSNP(string seq, int pos)
        {
            string newSeq = "";
            string slashed;
            int i = 0;
            int aCt, cCt, gCt, tCt;

            try
            {
                foreach (char c in seq)
                {
                    // An IUPAC code is expanded to its bases. Each base is checked against what
                    // has been collected, so "A/R" throws because R holds A.
                    if (SNP.SNPIUPACodes.IndexOf(c) != -1 && c != '/')
                    {
                        slashed = SNP.ToSlashed("" + c);
                        string[] codeBases = slashed.Split('/');
                        foreach (string s in codeBases)
                        {
                            if (newSeq.IndexOf(s) > -1)
                                throw new InvalidSNPException("Repeated polymorphism found in SNP sequence: " + c + " = " + slashed,
                                    pos + i);
                        }
                        newSeq += SNP.ToSlashed("" + c);
                    }
                    else if (Sequence.AllowedBases.IndexOf(c) != -1 || c == '/')
                    {
                        if (c != '/' && newSeq.IndexOf(c) > -1)
                            throw new InvalidSNPException("Repeated polymorphism found in SNP sequence: " + c, pos + i);
                        if (c == '/' && newSeq.IndexOf(c) == (i - 1))
                            throw new InvalidSNPException("Repeated slash found in SNP sequence.", pos + i);
                        newSeq += c;
                    }
                    else
                    {
                        throw new InvalidSNPException("Could not create SNP from input sequence: " + seq, pos + i);
                    }
                    i++;
                }
            }
            catch (PyroException e)
            {
                // Sequence errors are rethrown unchanged. Any other exception, such as an unknown
                // code in ToSlashed, is wrapped with the start position.
                throw e;
            }
            catch (Exception e)
            {
                throw new InvalidSNPException("Could not create SNP from input sequence: " + seq, e, pos);
            }
            // The upper bound of a split equals the number of occurrences. Splitting "G/A" on 'A'
            // gives two parts, so the count is 1.
            aCt = newSeq.Split('A').GetUpperBound(0);
            cCt = newSeq.Split('C').GetUpperBound(0);
            gCt = newSeq.Split('G').GetUpperBound(0);
            tCt = newSeq.Split('T').GetUpperBound(0);

            // The alleles are rebuilt in fixed A, C, G, T order, so "T/A" yields ["A", "T"] and
            // the typed order is lost. An empty input yields a list holding one empty string.
            newSeq = "";
            if (aCt > 0)
                newSeq = "A";
            if (cCt > 0)
            {
                if (newSeq.Length > 0)
                    newSeq += "/C";
                else
                    newSeq = "C";
            }
            if (gCt > 0)
            {
                if (newSeq.Length > 0)
                    newSeq += "/G";
                else
                    newSeq = "G";
            }
            if (tCt > 0)
            {
                if (newSeq.Length > 0)
                    newSeq += "/T";
                else
                    newSeq = "T";
            }
            return new List<string>(newSeq.Split('/'));
        }
        public override void SetSequence(string seq)
        {
            this.alleles = SNP.ParseSNP(seq, Position);
            // A SNP always takes one position, however long its slashed text is. The raw text is
            // kept as the Representation.
            length = 1;
            sequence = seq;
        }
        /* Because SNPs are by necessity of fixed length, there is little that can be done when
         * you concatenate them to other sequences or insert missing bases. */
        public override void ConcatenateSubsequences(Subsequence s2)
        {
            // The combined text is reparsed, so a base present in both parts throws as a repeat.
            SetSequence(sequence + s2.Representation);
        }
        public override void InsertBases(string bases, int start, int length, SequenceOutputNotation notation)
        {
            sequence = sequence.Insert(start, bases);
            this.SetSequence(sequence);
        }

        /* These are called when constructing Sequence and InDel types. This method
         * assumes that the first base of sequence is an SNP; either defines it or
         * throws an error.*/
        public static int CreateIUPACSNP(List<Subsequence> subsequences, string seq, int idx)
        {
            try
            {
                // Only the single character at idx is taken. The idx returned is the position of
                // that character, not the one after it.
                SNP s = new SNP(seq.Substring(idx, 1), idx);
                subsequences.Add(s);
                return idx;
            }
            catch (Exception e)
            {
                throw new InvalidSNPException("Could not create SNP from input sequence: " + seq, e, idx);
            }
        }

        /* This method expects that idx is the position of the first slash immediately after
         * the required SNP base. Across the construction of the class, this is ensured. If the 
         * SNP is malformed, including empty SNPs or SNPs with no slashes, throws an error.*/
        public static int CreateSNP(List<Subsequence> subsequences, string seq, int idx)
        {
            int start, end;
            // A slash needs a base on each side, so a slash at either end of the input is
            // rejected.
            if (idx == 0 || idx == (seq.Length - 1))
                throw new InvalidSNPException("Illegal input. Slash found at sequence termination.", idx);
            start = idx - 1;

            // The first three characters are base, slash, base, and each further slash adds two.
            // For "xA/G/Tx" with idx 2, start is 1, the length becomes 5, and 6 is returned.
            int lenOfSNP = 3;
            while (start + lenOfSNP < seq.Length && seq[start + lenOfSNP] == '/')
            {
                lenOfSNP += 2;
            }
            end = start + lenOfSNP;
            // An end past the input means the last slash has no base after it.
            if (end > seq.Length)
                throw new InvalidSNPException("Illegal input. Incomplete SNP.", seq.Length - 1);
            SNP s = new SNP(seq.Substring(start, lenOfSNP), start);
            subsequences.Add(s);
            return end;
        }

		public override string ToString()
		{
            return alleles[selectedAllele];
		}

        /* A simple method to split the slashed response and sort the bases to be in the 
         * appropriate order. */
        private static string SortBases(string slashed)
        {
            string[] bases = slashed.Split('/');
            Array.Sort(bases);
            return string.Join("/", bases);
        }
        /* A simple method to translate within the class, from IUPAC to slash notation. */
        public static string ToSlashed(string iupac)
        {
            // An unknown code makes the dictionary indexer throw KeyNotFoundException.
            return IUPACTranslation[iupac];
        }
        /* A simple method to translate within the class, from slashed to IUPAC notation. */
        public static string ToIUPAC(string slashed)
        {
            // The input is sorted first, so "G/A" translates to R just like "A/G".
            string sl = SortBases(slashed);
            string iupac;
            if (IUPACTranslation.TryGetValue(sl, out iupac))
                return iupac;
            else
                throw new InvalidSNPException("Illegal Single Nucleotide Polymorphism: '" + slashed + "'.");
        }

        /*  Initialize the SNP IUPAC codes. */
        private static Dictionary<string, string> InitIUPACCodes()
        {
            // One table serves both directions. Slashed keys always contain '/' and code keys
            // never do, so the two halves cannot collide.
            return new Dictionary<string, string>
            {
                 {"A/C", "M"}, {"A/G", "R"}, {"A/T", "W"}, {"C/G", "S"}, {"C/T", "Y"}, {"G/T", "K"}, {"A/C/G", "V"},
                 {"A/C/T", "H"}, {"A/G/T", "D"}, {"C/G/T", "B"}, {"A/C/G/T", "N"},
                 {"M", "A/C"}, {"R", "A/G"}, {"W", "A/T"}, {"S", "C/G"}, {"Y", "C/T"}, {"K", "G/T"}, {"V", "A/C/G"},
                 {"H", "A/C/T"}, {"D", "A/G/T"}, {"B", "C/G/T"}, {"N", "A/C/G/T"},
            };
        }

        public virtual string ToSlashed()
        {
            string ret = "";
            for (int i = 0; i < this.alleles.Count; i++)
            {
                ret += this.alleles[i];
                if (i < this.alleles.Count - 1)
                    ret += "/";
            }
            return ret;
        }

        public virtual string ToIUPAC()
        {
            string sorted = SortBases(this.ToSlashed());

            string iupac;
            if (IUPACTranslation.TryGetValue(sorted, out iupac))
                return iupac;
            else
                return this.ToString();
        }
    }
}
