using System;
using System.Collections.Generic;
using Telvonix.SequenceFramework;
using Telvonix.SequenceFramework.Exceptions;
using Telvonix.SequenceFramework.Analysis;

namespace Telvonix.SequenceFramework.Sequence
{
    /// <summary>
    /// Template class
    /// </summary>
    public class Template : Sequence
    {

        /// <summary>
        /// Creates and initializes an instance of the Sequence class with a empty sequence.
        /// </summary>
        public Template() : this("") { }

        /// <summary>
        /// Creates and initializes an instance of the Sequence class with the sequence of the specified string.
        /// </summary>
        /// <param name="seq">The string representation of the sequence </param>
        public Template(String seq)
            : this(seq, 0)
        {
        }

        /// <summary>
        /// Creates and initializes an instance of the Sequence class with the sequence of the specified 
        /// string and position.
        /// </summary>
        /// <param name="seq">The string representation of the sequence</param>
        /// <param name="pos">The position of the sequence</param>
        public Template(String seq, int pos) : base(seq, pos) { }

        /// <summary>
        /// Creates and initializes an instance of the Sequence class with the sequence of the specified 
        /// string and assayType.
        /// </summary>
        /// <param name="seq">The string representation of the sequence</param>
        /// <param name="assayType">Allele specificity profile of sequence</param>
        public Template(String seq, AssayType assayType)
            : base(seq, assayType)
        { }

        public bool IdenticalTo(Template templ)
        {
            // All five values must match, and the comparison includes both the representation and
            // the string form.
            if (this.Representation == templ.Representation
                && this.ToString() == templ.ToString()
                && this.Name == templ.Name
                && this.ID == templ.ID
                && this.Position == templ.Position)
                return true;
            return false;
        }
        Template complementary;

        /// <summary>
        ///  Gets or sets the complementary strand of the template, e.g. for an alignment based method.
        /// </summary>
        public Template ReverseComplementaryStrand
        {
            get
            {
                // The cache is rebuilt whenever the cached strand no longer reverse-complements
                // this sequence, so edits to this template invalidate it.
                if (complementary == null || !complementary.ReverseComplementarySequence.Equals(this.ToString()))
                {
                    complementary = new Template(ReverseComplementaryRepresentation, Position);
                    complementary.Name = this.name;
                    // The complement always has the opposite orientation to this strand.
                    complementary.Reverse = !this.Reverse;
                    // Links the new strand back to this instance, so asking the complement for its
                    // complement returns this object instead of building another.
                    complementary.ReverseComplementaryStrand = this;
                }
                return complementary;

            }
            set
            {
                complementary = value;
            }
        }

        Polymorphism target;
        /// <summary>
        /// Gets or sets the target of the Nucleotide Sequence
        /// </summary>
        public virtual Polymorphism Target
        {
            get
            {
                return target;
            }
            set
            {
                target = value;
            }
        }

        /// <summary>
        /// Gets or sets the region of the sequence that is going to be amplified. 
        /// </summary>
        Region targetRegion;
        public virtual Region TargetRegion
        {
            get { return targetRegion; }
            set { targetRegion = value; }
        }
        /// <summary>
        /// Determine wheter this is a valid SNP candidate, i.e. there is no other polymorphism, other than a SNP, 
        /// within the priming sites of this polymorphism (driving sequence primer and reverse primer).
        /// </summary>
        public bool ValidPrimingSite(PrimingSite primingSite)
        {
            int left = subsequences.IndexOf(primingSite.LeftPrimingPosition.Target);
            int right = subsequences.IndexOf(primingSite.RightPrimingPosition.Target);

            // A priming site whose target is not part of this template is never valid.
            if (left < 0 || right < 0) return false;

            // The range is inclusive of both priming subsequences. If left is greater than right,
            // no subsequence is checked and the result is true.
            for (int i = left; i <= right; i++)
            {
                // Only SNPs and non-polymorphism subsequences are allowed inside a priming site.
                // Any other Polymorphism fails the check.
                if (subsequences[i] is Polymorphism && !(subsequences[i] is SNP))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Simulate method for generating an amplicon using the supplied forward and reverse (sense and anti-sense) 
        /// primers. The method will throw a CompositionException if the generated amplicon contains NRs.
        /// </summary>
        /// <param name="forward">The forward primer</param>
        /// <param name="reverse">The reverse primer</param>
        /// <returns>The resulting amplicon</returns>
        /// <exception cref="CompositionException">
        /// Thrown if a NR is present within the generated amplicon.
        /// </exception>
        public virtual Template PCRAmplicon(PCRPrimer forward, PCRPrimer reverse)
        {
            string seq = string.Empty;

            int forwardIndex = subsequences.IndexOf(forward.PrimingPosition.Target);
            if (forwardIndex == -1)
                throw new PyroException("No amplicon could be generated. The forward PCR primer is generated on another template.");
            int reverseIndex = subsequences.IndexOf(reverse.PrimingPosition.Target);
            if (reverseIndex == -1)
                throw new PyroException("No amplicon could be generated. The reverse PCR primer is generated on another template.");

            // Overlap is the number of bases the forward primer's end runs past the reverse
            // primer's start. For example, a forward primer at 100 of length 20 ends at 120; with
            // the reverse primer at 110 the overlap is 10. A value of zero or less means there is
            // a gap between the primers.
            int overlap = (forward.GlobalPrimingPosition + forward.Length) - reverse.GlobalPrimingPosition;
            // Rejects a forward primer that ends past the reverse primer's end. This also keeps
            // overlap no larger than the reverse primer's length, so the Substring below stays in
            // range.
            if ((forward.GlobalPrimingPosition + forward.Length)
                > (reverse.GlobalPrimingPosition + reverse.Length))
                throw new PyroException("No amplicon could be generated.");

            // Overlapping primers
            if (overlap > 0)
            {
                // The first overlap bases of the reverse complement are already in the forward
                // primer, so they are dropped to avoid writing them twice.
                seq = forward.ToString() + reverse.ReverseComplementarySequence.Substring(overlap);
            }
            // One polymorphism for priming sites and adjacent region
            else if (forwardIndex == reverseIndex)
            {
                // Forward Offset is the index of the forward primer's last base in the target, and
                // reverse Offset is the index of the reverse primer's first base. For example,
                // offsets 9 and 30 keep target indices 10 to 29, which is 20 bases.
                seq = forward.PrimingPosition.Target.Representation.Substring(0, reverse.PrimingPosition.Offset);
                seq = seq.Substring(forward.PrimingPosition.Offset + 1);
                seq = forward.ToString() + seq + reverse.ReverseComplementarySequence;
            }
            // Different polymorphisms for priming sites
            else
            {
                // Create sequence of area between priming sites
                for (int i = forwardIndex + 1; i < reverseIndex; i++)
                {
                    // Only whole subsequences strictly between the two priming subsequences are
                    // copied. The partial ends are added below.
                    seq += subsequences[i].Representation;
                }

                // Generate amplicon
                seq = forward.ToString()
                    + forward.PrimingPosition.Target.Representation.Substring(forward.PrimingPosition.Offset + 1)
                    + seq + reverse.PrimingPosition.Target.Representation.Substring(0, reverse.PrimingPosition.Offset)
                    + reverse.ReverseComplementarySequence;
            }

            // The amplicon starts where the forward primer primes.
            return new Template(seq, forward.GlobalPrimingPosition);
        }

        /// <summary>
        /// Simulate method for generating the reverse (anti-sense) PCR primer.
        /// The method will throw a CompositionException if the generated primer contains NRs. 
        /// The generated primer will not contain any SNP or whole length InDel. Other polymorphic 
        /// types are not allowed and generates an exception.
        /// </summary>
        /// <param name="ampliconEnd">Amplicon end position</param>
        /// <param name="primerLength">Reverse primer length</param>
        /// <param name="pos"> The position of the nucleotide priming site</param>
        /// <returns>The reverse complementary (anti-sense) PCR primer </returns>
        /// <exception cref="CompositionException">
        /// Thrown if a NR is present within the generated primer.
        /// </exception>
        /// <exception cref="PyroException">
        /// Thrown if a polymorphism (except SNPs) is present within the generated primer.
        /// </exception>
        /// <exception cref="CompositionException">
        /// Thrown if primer is outside the template.
        /// </exception>
        public virtual string ReversePrimerSequence(int ampliconEnd, int primerLength, ref PrimingPosition pos)
        {
            // The reverse primer covers [ampliconEnd - primerLength, ampliconEnd), and both ends
            // must lie within the template.
            if (ampliconEnd > Length || (ampliconEnd - primerLength) < 0)
                throw new PyroException("The reverse primer is outside the template.");

            Subsequence left = SubsequenceAtPosition(ampliconEnd, SequenceOutputNotation.PreferredAllele, IncludeAdjacent.Left);
            Subsequence right = SubsequenceAtPosition(ampliconEnd - primerLength, SequenceOutputNotation.PreferredAllele, IncludeAdjacent.Right);

            int startPos = 0;
            int endPos = 0;

            // When no subsequence is found, the index stays 0.
            if (left != null)
                endPos = subsequences.IndexOf(left);
            if (right != null)
                startPos = subsequences.IndexOf(right);

            for (int i = startPos; i <= endPos; i++)
            {
                if (subsequences[i] is Polymorphism
                    && !(subsequences[i] is SNP))
                {
                    throw new PyroException("Primers are not allowed over InDels or Unknown sequences.");
                }
            }
            pos.Target = right;
            // Offset of the primer's first base, ampliconEnd - primerLength, within its
            // subsequence.
            pos.Offset = ampliconEnd - primerLength - right.Position;
            string seq = this.GetIUPACSubString(startPos, endPos, ampliconEnd - primerLength, primerLength);
            // The template substring is read on the sense strand and complemented here, so the
            // primer is returned anti-sense.
            return GetReverseComplementarySequence(seq);
        }

        /// <summary>
        /// Method for generating the forward (sense) PCR primer.
        /// The method will throw a CompositionException if the generated primer contains NRs. 
        /// The generated primer will not contain any SNP or whole length InDel. Other polymorphic 
        /// types are not allowed and generates an exception.
        /// </summary>
        /// <param name="ampliconStart">Amplicon start position</param>
        /// <param name="primerLength">Forward primer length</param>
        /// <param name="pos"> The position of the nucleotide priming site</param>
        /// <returns>The forward PCR primer </returns>
        /// <exception cref="CompositionException">
        /// Thrown if a NR is present within the generated primer.
        /// </exception>
        /// <exception cref="PyroException">
        /// Thrown if a polymorphism (except SNPs) is present within the generated primer.
        /// </exception>
        /// <exception cref="CompositionException">
        /// Thrown if primer is outside the template.
        /// </exception>
        public virtual string ForwardPrimerSequence(int ampliconStart, int primerLength, ref PrimingPosition pos)
        {
            // The forward primer covers [ampliconStart, ampliconStart + primerLength), and both
            // ends must lie within the template.
            if (Length < (ampliconStart + primerLength) || ampliconStart < 0)
                throw new PyroException("The forward primer is outside the template.");

            Subsequence left = SubsequenceAtPosition(ampliconStart, SequenceOutputNotation.PreferredAllele, IncludeAdjacent.Right);
            Subsequence right = SubsequenceAtPosition(ampliconStart + primerLength, SequenceOutputNotation.PreferredAllele, IncludeAdjacent.Left);

            int startPos = 0;
            int endPos = 0;

            if (left != null)
                startPos = subsequences.IndexOf(left);
            if (right != null)
                endPos = subsequences.IndexOf(right);

            for (int i = startPos; i <= endPos; i++)
            {
                if (subsequences[i] is Polymorphism && !(subsequences[i] is SNP))
                    throw new PyroException("Primers are not allowed over InDels or Unknown sequences.");
            }
            pos.Target = right;
            // Offset of the primer's last base within its subsequence. For example, ampliconStart
            // 100, primerLength 20 and right.Position 110 give 9, which is position 119.
            pos.Offset = ampliconStart + primerLength - right.Position - 1;
            return this.GetIUPACSubString(startPos, endPos, ampliconStart, primerLength);
        }

        /// <summary>
        /// Transfer the PCR primers annealing to the template. The target polymorphism is marked by putting it in 
        /// '(' and ')'. All subsequences that primers anneal to are marked by '|'.
        /// </summary>
        /// <param name="t">Template containing the PCR primers and sequencing primer</param>
        /// <returns>The template with primers annealing to it</returns>
        public static string TemplateAndPrimerAnnealing(Template t, PrimerSet ps, List<int> cpgConvertedBases, int rowLength, int groupSize)
        {
            string result = String.Empty;
            try
            {
                string template = ps.PCRPrimers.Amplicon.ToIUPACString();

                PrimingSite pcrForward = ps.PCRPrimers.ForwardPrimer.PrimingSite(t.AlleleSpecificityProfile);
                PrimingSite pcrReverse = ps.PCRPrimers.ReversePrimer.PrimingSite(t.AlleleSpecificityProfile);
                PrimingSite seqPrimer = ps.SequencingPrimer.PrimingSite(t.AlleleSpecificityProfile);



                // To get the annealing from the point of view of the template the primers has to be 
                // reversed and the annealing has to be changed from '/\' to '\/'.
                string forward = ps.PCRPrimers.ForwardPrimer.ToString();
                string forwardAnnealing = pcrForward.Annealing.Bonds.ToString();

                string reverse = ps.PCRPrimers.ReversePrimer.ReverseSequence;

                string reverseAnnealing = pcrReverse.Annealing.Bonds.ToString();

                string sequencingPrimer = ps.SequencingPrimer.Reverse ? ps.SequencingPrimer.ReverseSequence : ps.SequencingPrimer.ToString();
                string sequencingPrimerAnnealing = seqPrimer.Annealing.Bonds.ToString();

                // Starting position of the amplicon.
                int ampliconStart = ps.PCRPrimers.Amplicon.Position;
                // End position of the amplicon excluding the end position.
                int ampliconEnd = ampliconStart + ps.PCRPrimers.Amplicon.Length;
                // Position column, calculate how many spaces that has to be before the position column.
                string positionColumn = new string(' ', ampliconEnd.ToString().Length + 1);

                // The reverse primer anneals at the amplicon's end, so it is right-aligned to the
                // template row.
                reverse = reverse.PadLeft(template.Length, ' ');
                reverseAnnealing = reverseAnnealing.PadLeft(template.Length, ' ');

                // Indents the sequencing primer so it starts under its priming position, relative
                // to the amplicon start.
                string extraSpace = new string(' ', seqPrimer.LeftPosition - ampliconStart);
                sequencingPrimer = extraSpace + sequencingPrimer;
                sequencingPrimerAnnealing = extraSpace + sequencingPrimerAnnealing;



                int InDelCount = 0;
                foreach (Subsequence s in t.Subsequences)
                {
                    if (s is InDel)
                    {
                        InDel indel = (InDel)s;
                        int pos = indel.Position;
                        int len = indel.ExpandedSequence.Length;

                        // Only InDels lying entirely inside the amplicon are marked, with the end
                        // strictly before ampliconEnd.
                        if (pos >= ampliconStart && (pos + len) < ampliconEnd)
                        {
                            // locate the space where the marking of the variation will be (varLeft and varRight)
                            // The strings allready 'contains' spaces because the primers are aligned to each other,
                            int varLeft = pos - ampliconStart + InDelCount * 2;
                            // The extra 1 accounts for the '[' inserted first. For example, an
                            // InDel at 105 of length 3 with ampliconStart 100 gives '[' at 5,
                            // bases at 6 to 8 and ']' at 9.
                            int varRight = pos + len - ampliconStart + 1 + InDelCount * 2;

                            template = template.Insert(varLeft, "[");
                            template = template.Insert(varRight, "]");
                            InDelCount++;

                            // The forward primer row is only as long as the primer, so markers
                            // beyond it are not padded.
                            if (varLeft < forward.Length)
                            {
                                forward = forward.Insert(varLeft, " ");
                                forwardAnnealing = forwardAnnealing.Insert(varLeft, " ");
                            }
                            if (varRight < forward.Length)
                            {
                                forward = forward.Insert(varRight, " ");
                                forwardAnnealing = forwardAnnealing.Insert(varRight, " ");
                            }

                            // The reverse rows are padded to the template's full length, so both
                            // markers always fall within them.
                            reverse = reverse.Insert(varLeft, " ");
                            reverse = reverse.Insert(varRight, " ");
                            reverseAnnealing = reverseAnnealing.Insert(varLeft, " ");
                            reverseAnnealing = reverseAnnealing.Insert(varRight, " ");

                            // Also alert the sequencing primer of this change in positions
                            if (varLeft < sequencingPrimer.Length)
                            {
                                sequencingPrimer = sequencingPrimer.Insert(varLeft, " ");
                                sequencingPrimerAnnealing = sequencingPrimerAnnealing.Insert(varLeft, " ");
                            }
                            if (varRight < sequencingPrimerAnnealing.Length)
                            {
                                sequencingPrimer = sequencingPrimer.Insert(varRight, " ");
                                sequencingPrimerAnnealing = sequencingPrimerAnnealing.Insert(varRight, " ");
                            }
                        }
                    }
                }

                string[] strs = new string[7];
                int indexOfTemplate = 0;
                // With forward priming, the sequencing primer is drawn above the template beside
                // the forward primer. Otherwise it is drawn below the template beside the reverse
                // primer.
                if (!seqPrimer.ReversePriming)
                {
                    CombinePCRandSeqPrimers(ref forward, ref forwardAnnealing, ref sequencingPrimer, ref sequencingPrimerAnnealing);

                    strs[0] = forward;
                    strs[1] = forwardAnnealing;
                    strs[2] = sequencingPrimer;
                    strs[3] = sequencingPrimerAnnealing;
                    strs[4] = template;
                    strs[5] = reverseAnnealing;
                    strs[6] = reverse;
                    indexOfTemplate = 4;
                }
                else
                {
                    CombinePCRandSeqPrimers(ref reverse, ref reverseAnnealing, ref sequencingPrimer, ref sequencingPrimerAnnealing);



                    strs[0] = forward;
                    strs[1] = forwardAnnealing;
                    strs[2] = template;
                    strs[3] = sequencingPrimerAnnealing;
                    strs[4] = sequencingPrimer;

                    strs[5] = reverseAnnealing;
                    strs[6] = reverse;
                    indexOfTemplate = 2;
                }
                result = "";
                for (int i = 0; i < 7; i++)
                {
                    strs[i] = GroupString(strs[i], groupSize, " " );
                }
                result = "";
                // Positions are printed 1-based.
                int templatePosition = ampliconStart + 1;
                string positionLine = String.Empty;
                // Allows one extra column per ten for group separators. For example, a rowLength
                // of 60 gives 66 characters per line.
                int width = rowLength + rowLength / 10;
                // Output stops once the template row is used up.
                while (strs[indexOfTemplate].Length > 0)
                {
                    for (int i = 0; i < 7; i++)
                    {
                        string subString = strs[i].Substring(0, Math.Min(width, strs[i].Length));
                        if (i == indexOfTemplate)
                        {

                            positionLine = templatePosition.ToString();
                            string tmp = "";
                            for (int j = 0; j < subString.Length; j++)
                            {
                                // Brackets and group separators are not bases, so they do not
                                // advance the position.
                                if (subString[j] != '[' && subString[j] != ']' && subString[j] != ' ')
                                {
                                    templatePosition++;
                                }
                                // After the increment, templatePosition - 2 is the 0-based
                                // position of the current base. This means cpgConvertedBases is
                                // compared as 0-based positions.
                                if (cpgConvertedBases != null && cpgConvertedBases.Contains(templatePosition - 2))
                                    tmp = tmp + "<font color=\"#FF6600\">" + subString[j] + "</font>";
                                else
                                    tmp = tmp + subString[j];
                            }
                            subString = tmp;
                        }
                        else
                        {
                            positionLine = "";
                        }

                        // Rows that are empty, including those cleared by CombinePCRandSeqPrimers,
                        // print no line.
                        if (strs[i].Length > 0)
                        {
                            positionLine = positionLine.PadLeft(positionColumn.Length, ' ') + " ";
                            result += positionLine + subString;
                            strs[i] = strs[i].Remove(0, Math.Min(width, strs[i].Length));
                            // The position after the last base is appended to the final template
                            // line.
                            if (i == indexOfTemplate && strs[i].Length == 0)
                                    result += " " + templatePosition.ToString();
                            result += "\n";
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure is returned as its message text instead of being thrown, so callers
                // receive a string either way.
                result = e.Message;
            }
            return result;
        }

        /// <summary>
        /// Groups a string into groups of groupSize length, and separates the groups by spaces
        /// </summary>
        /// <param name="g">Original string</param>
        /// <param name="length">Size of group</param>
        /// <param name="space">Grouping character</param>
        /// <returns></returns>
        public static string GroupString(string g, int length, string space)
        {
            string tmp = "";
            // Groups are separated without a trailing separator. For example, "ACGTACG" with
            // length 3 gives "ACG TAC G". length must be positive for i to advance.
            for (int i = 0; i < g.Length; i += length)
            {
                if (i + length < g.Length)
                    tmp = tmp + g.Substring(i, length) + space;
                else
                    tmp += g.Substring(i);
            }
            return tmp;
        }

        private static void CombinePCRandSeqPrimers(ref string pcrPrimer,
            ref string pcrPrimerAnnealing, ref string sequencingPrimer,
            ref string sequencingPrimerAnnealing)
        {
            // The annealing span runs from the first to the last '|' bond mark.
            int pcrLeft = pcrPrimerAnnealing.IndexOf("|");
            int pcrLength = pcrPrimerAnnealing.LastIndexOf("|") - pcrLeft + 1;
            int seqLeft = sequencingPrimerAnnealing.IndexOf("|");
            int seqLength = sequencingPrimerAnnealing.LastIndexOf("|") - seqLeft + 1;

            // The PCR primer ends at least one column before the sequencing primer starts, so both
            // fit on one row. The merged text is kept in the sequencing rows and the PCR rows are
            // emptied, so they print no line.
            if (pcrLeft + pcrLength < seqLeft)
            {
                char[] temp = sequencingPrimer.ToCharArray();
                pcrPrimer.CopyTo(pcrLeft, temp, pcrLeft, pcrLength);
                sequencingPrimer = new string(temp);
                temp = sequencingPrimerAnnealing.ToCharArray();
                pcrPrimerAnnealing.CopyTo(pcrLeft, temp, pcrLeft, pcrLength);
                sequencingPrimerAnnealing = new string(temp);
                pcrPrimer = "";
                pcrPrimerAnnealing = "";
            }
            else if (seqLeft + seqLength < pcrLeft)
            {
                char[] temp = pcrPrimer.ToCharArray();
                sequencingPrimer.CopyTo(seqLeft, temp, seqLeft, seqLength);
                sequencingPrimer = new string(temp);
                temp = pcrPrimerAnnealing.ToCharArray();
                sequencingPrimerAnnealing.CopyTo(seqLeft, temp, seqLeft, seqLength);
                sequencingPrimerAnnealing = new string(temp);
                pcrPrimer = "";
                pcrPrimerAnnealing = "";
            }
        }
    }
}
