/*
 * Builds a primer for sequencing by extension and derives the stretch of template it will read.
 * The primer extends from its priming position through the template's target region and about 25
 * bases beyond it. CalculateSequenceToAnalyze walks the template's subsequence chain from the
 * priming subsequence, forward or backward depending on Reverse. It joins their bases into a
 * SequenceToAnalyze and then labels its subsequences with the names collected along the way.
 * Setting PrimingPosition, or setting Template once a priming position exists, rebuilds that
 * object. Assigning S2A in turn recomputes the combined penalty, which Penalty and Score read from
 * a cached field. The binary and XML forms store the primer first and the sequence to analyze
 * after it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Telvonix.SequenceFramework.Analysis;

namespace Telvonix.SequenceFramework.Sequence
{
    /*************************************************************/
    /* Class: SequencingPrimer - a Primer class that is designed for sequencing a Telvonix
     * pyrogram; i.e. extending a primer through a target amplify region.
     * This class is derived from the Primer Class.
     * 
     * 
     *  Properties:
     *      PrimingPosition: Sets the priming position and recalculates the sequence to be analyzed.
     *      TypeOfPrimer: Set to PrimerType.SequencingPrimer
     *      S2A: The sequence to analyze; comprised of a Sequence, some amount of InDels/SNPs/CoverSequences
     *          beyond the target region, and continuing until a second Sequence is reached and the target depth
     *          of analysis (generally, 25nt) is fulfilled.
     *      BriefXML: main element <ParsedSequence type='Conserved' primerType="SequencingPrimer"> and multiple elements:
     *                  <Primer>, <SequenceToAnalyze>.
     *      Xml: main element <ParsedSequence type='Conserved' primerType="SequencingPrimer"> 
     *                  and multiple elements: <Primer>, <SequenceToAnalyze>, <AnalysisResult>.
     * 
     *  Methods: 
     *      ReadFromStream, WriteToStream: Read from/write to the binary format.
     *      Penalty: overrides Primer. Sqrt(Pwr(2)(Penalty) + Pwr(2)(S2A.Penalty)), capped at 100.
     */
    /*************************************************************/

    public class SequencingPrimer : Primer
    {
        /// <summary>
        /// Backing field for S2A; it stays null until a template-backed constructor, a
        /// PrimingPosition or Template assignment, ReadFromStream or the Xml setter fills it.
        /// BriefXml and Xml dereference it without a null check.
        /// </summary>
        private SequenceToAnalyze s2a;

        public SequencingPrimer()
            : this("")
        {
        }
        public SequencingPrimer(string seq)
            : this(seq, false)
        {
        }
        public SequencingPrimer(string seq, bool reverse)
            : this(seq, 0, reverse)
        { }
        public SequencingPrimer(string seq, int pos, bool reverse)
            : this(seq, pos, null, reverse)
        { }

        /// <summary>
        /// Only this constructor builds the sequence to analyze, and only when a template is given.
        /// The shorter constructors chain here with a null template, so their S2A stays null until
        /// PrimingPosition or Template is set.
        /// </summary>
        public SequencingPrimer(string seq, int pos, Template templ, bool reverse)
            : base(seq, pos, templ, reverse)
        {
            TypeOfPrimer = PrimerType.SequencingPrimer;
            if (templ != null)
                CalculateSequenceToAnalyze(true);
        }
        /// <summary>
        /// Unlike the constructor above, this one never calls CalculateSequenceToAnalyze, so S2A
        /// stays null after construction.
        /// </summary>
        public SequencingPrimer(string seq, Template templ, bool reverse)
            : base(seq, templ, reverse)
        {
            TypeOfPrimer = PrimerType.SequencingPrimer;
        }
        public override PrimingPosition PrimingPosition
        {
            get
            {
                return base.PrimingPosition;
            }
            set
            {
                base.PrimingPosition = value;
                // Every assignment rebuilds with reanalyze true, so a fresh SequenceToAnalyze
                // replaces any earlier one.
                CalculateSequenceToAnalyze(true);
            }
        }
        public SequenceToAnalyze S2A
        {
            get
            {
                return s2a;
            }
            set
            {
                // Replaces the value and recalculates the penalty only when either side is null or
                // the two texts differ. Assigning an object with the same text keeps the current
                // instance and its AnalysisResult.
                if (s2a == null || value == null || !s2a.ToString().Equals(value.ToString()))
                {
                    s2a = value;
                    CalculatePenalty();
                }
            }
        }
        public override void ReadFromStream(byte[] data, Template template)
        {
            MemoryStream ms = new MemoryStream(data);
            PDEXBinaryReader br = new PDEXBinaryReader(ms);

            // The layout must mirror WriteToStream: an Int32 length and the base primer bytes, an
            // Int32 length for the sequence to analyze (0 means none), and, when that is non-zero,
            // its bytes followed by an Int32 length and the analysis result bytes.
            int length = br.ReadInt32();   // first byte array length
            byte[] buffer = br.ReadBytes(length);   // first byte array
            base.ReadFromStream(buffer, template);

            length = br.ReadInt32();

            if (length != 0)
            {
                buffer = br.ReadBytes(length);
                // The field is set directly, bypassing the S2A setter, so the penalty is
                // recalculated explicitly once reading ends.
                s2a = new SequenceToAnalyze();
                s2a.ReadFromStream(buffer, template);

                length = br.ReadInt32();
                // A zero length here leaves the analysis result as the new SequenceToAnalyze
                // created it.
                if (length > 0)
                {
                    buffer = br.ReadBytes(length);
                    s2a.AnalysisResult.ReadFromStream(buffer, template);
                }
            }
            CalculatePenalty();
        }
        public override byte[] WriteToStream()
        {
            MemoryStream ms = new MemoryStream();
            PDEXBinaryWriter bw = new PDEXBinaryWriter(ms);

            byte[] buffer = base.WriteToStream();
            int length = buffer.GetLength(0);   // first byte array length
            bw.Write(length);                   // write length
            bw.Write(buffer);                   // write first byte array
            // Without a sequence to analyze, only a single 0 length follows the primer bytes,
            // which ReadFromStream reads as "none".
            if (s2a != null)
            {
                buffer = s2a.WriteToStream();
                length = buffer.GetLength(0);
                bw.Write(length);
                bw.Write(buffer);
                buffer = s2a.AnalysisResult.WriteToStream();
                length = buffer.GetLength(0);
                bw.Write(length);
                bw.Write(buffer);
            }
            else
            {
                length = 0;
                bw.Write(length);
            }
            // GetBuffer returns the whole underlying array, so capacity is trimmed to the written
            // length first to keep unused trailing bytes out of the result.
            ms.Capacity = (int)ms.Length;

            ms.Close();
            bw.Close();

            return ms.GetBuffer();
        }
        public override string BriefXml
        {
            get
            {
                XmlDocument doc = new XmlDocument();
                // The base XML is parsed only to lift the children of its root element into the
                // new ParsedSequence root.
                doc.LoadXml(base.BriefXml);

                string b = "<ParsedSequence type='Conserved' primerType='SequencingPrimer'>";
                b += doc.DocumentElement.InnerXml;
                b += s2a.BriefXml;
                b += "</ParsedSequence>";
                return b;
            }
        }
        public override string Xml
        {
            get
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(base.Xml);

                string b = "<ParsedSequence type='Conserved' primerType='SequencingPrimer'>";
                b += doc.DocumentElement.InnerXml;
                b += s2a.Xml;
                b += "</ParsedSequence>";
                return b;
            }
            set
            {
                // The base class reads the primer part from the full document; the
                // SequenceToAnalyze child of its root is then loaded into a new S2A object.
                base.Xml = value;
                XmlDocument s2adoc = new XmlDocument();
                s2adoc.LoadXml(value);
                this.S2A = new SequenceToAnalyze();
                this.S2A.Xml = s2adoc.DocumentElement.SelectSingleNode("SequenceToAnalyze").OuterXml;
            }
        }
        public override Template Template
        {
            get
            {
                return base.Template;
            }
            set
            {
                base.Template = value;
                // Rebuilding needs a priming position to start from, so a template set before one
                // exists only stores the template.
                if (this.PrimingPosition != null)
                    CalculateSequenceToAnalyze(true);
            }
        }
        /// <summary>
        /// Collects bases into nextBases and subsequence names into names in the same order. It
        /// starts with the priming subsequence's bases past the priming offset and then appends
        /// each neighbour. Once a neighbour lies at or beyond the target's far boundary, further
        /// bases are limited by the end budget. Conserved ones are cut to the budget. Others are
        /// added whole only while more than 15 bases remain, and the walk then stops.
        /// </summary>
        public void CalculateSequenceToAnalyze(bool reanalyze)
        {
            string nextBases = "";
            Subsequence neighbour = null;
            Subsequence targetStart = null;
            Subsequence targetend = null;
            List<string> names = new List<string>();
            // Budget of bases to read past the target region; each appended tail subsequence
            // decreases it, and the walk stops at 0 or below.
            int end = 25;
            int targetStartPos = 0, targetEndPos = 0;

            Region targetRegion = new Region(Template.TargetRegion.Start, Template.TargetRegion.Length);

            Subsequence nextSS = PrimingPosition.Target;
            // Any other kind of priming subsequence appends nothing, so S2A is then built from an
            // empty string.
            if (nextSS is ConservedSequence || nextSS is SNP)
            {
                if (this.Reverse)
                {
                    // Reading runs from high to low positions, so the target starts at the region
                    // End and ends at Start + 1. All bases are taken as reverse complements.
                    targetStart = this.Template.SubsequenceAtPosition(Template.TargetRegion.End, SequenceOutputNotation.PreferredAllele);
                    targetend = this.Template.SubsequenceAtPosition(Template.TargetRegion.Start + 1, SequenceOutputNotation.PreferredAllele);

                    Subsequence primingTarget = this.PrimingPosition.Target;
                    string primingBases;
                    int primingOffset = this.PrimingPosition.Offset;

                    if (primingTarget is Repeat)
                    {
                        primingBases = ((Repeat)primingTarget).InDelNotation(true, true);
                    }
                    /* Catching: SNP/SNP, Conserved, Repeat, Termination */
                    else
                    {
                        primingBases = primingTarget.ReverseComplementaryRepresentation;
                    }
                    if (nextSS == targetend)
                    {
                        // When the priming subsequence already holds the target's far boundary,
                        // either the target plus the budget fits inside it and end drops to 0, or
                        // its remaining bases are all taken and the budget is reduced by what it
                        // already covers.
                        int preferredRegion = Template.TargetRegion.End - nextSS.Position;
                        int region = Template.TargetRegion.Length;
                        int primerPos = this.PrimingPosition.Offset - preferredRegion;
                        if (primingBases.Length - this.PrimingPosition.Offset + primerPos + region + end >= 0 &&
                            primerPos - this.PrimingPosition.Offset + region + end < 0)
                        {
                            nextBases = primingBases.Substring(primingBases.Length - this.PrimingPosition.Offset, primerPos + region + end);
                            end = 0;
                        }
                        else
                        {
                            nextBases = primingBases.Substring(primingBases.Length - this.PrimingPosition.Offset);
                            end = 25 - (Template.TargetRegion.Start - nextSS.Position);
                        }
                        names.Add(nextSS.Name);
                    }
                    else
                    {
                        // Bases of the priming subsequence are used only for an offset strictly
                        // between 0 and its length minus 1; otherwise only neighbours contribute.
                        if (this.PrimingPosition.Offset < primingBases.Length - 1 && this.PrimingPosition.Offset > 0)
                        {
                            nextBases = primingBases.Substring(primingBases.Length - this.PrimingPosition.Offset);
                            names.Add(nextSS.Name);
                        }
                    }

                    // targetStartPos and targetEndPos are lengths of nextBases at which the target begins and ends.
                    // They are 1 when the priming subsequence itself holds that boundary.
                    if (nextSS == targetStart)
                        targetStartPos = 1;

                    if (nextSS == targetend)
                        targetEndPos = 1;

                    bool done = false;
                    // Walks toward lower positions through PreviousSubsequence; done is checked
                    // after each neighbour is fetched and appended.
                    while ((neighbour = nextSS.PreviousSubsequence) != null && !done)
                    {
                        string nxtBase;

                        if (neighbour is Repeat)
                        {
                            nxtBase = ((Repeat)neighbour).InDelNotation(true, true);
                        }
                        else
                        {
                            nxtBase = neighbour.ReverseComplementaryRepresentation;
                        }
                        names.Add(neighbour.Name);

                        // At or below the target end's position, the neighbour lies in the tail
                        // being read past the target, so the end budget applies.
                        if (neighbour.Position <= targetend.Position)
                        {
                            if (neighbour is ConservedSequence)
                            {
                                if (neighbour == targetend)
                                {
                                    // Reaching the target end resets the budget to the
                                    // subsequence's bases above the region Start plus 25, e.g.
                                    // Position 5, Length 20, Start 10 gives 5 + 20 - 10 + 25 = 40.
                                    end = neighbour.Position + neighbour.Length - Template.TargetRegion.Start + 25;
                                }
                                nextBases += nxtBase.Substring(0, System.Math.Min(end, nxtBase.Length));
                                end -= (System.Math.Min(end, nxtBase.Length));
                            }
                            else
                            {
                                if (end > 15)
                                {
                                    nextBases += nxtBase;
                                    // The target end itself uses no budget; other polymorphic
                                    // subsequences use their Length.
                                    end -= (neighbour == targetend ? 0 : neighbour.Length);
                                }
                                else
                                {
                                    done = true;
                                }
                            }

                            if (end <= 0)
                                done = true;
                        }
                        else
                        {
                            nextBases += nxtBase;
                        }

                        // Records nextBases.Length right after the boundary subsequence is
                        // appended, as the position where the target starts or ends.
                        if (neighbour == targetStart)
                            targetStartPos = nextBases.Length;

                        if (neighbour == targetend)
                            targetEndPos = nextBases.Length;

                        nextSS = neighbour;
                    }
                }
                else
                {
                    // Forward reading runs from low to high positions, so the target starts at
                    // Start + 1 and ends at End, or at the start subsequence when the region is
                    // empty.
                    targetStart = this.Template.SubsequenceAtPosition(Template.TargetRegion.Start + 1, SequenceOutputNotation.PreferredAllele);

                    if (Template.TargetRegion.Length < 1)
                        targetend = targetStart;
                    else
                        targetend = this.Template.SubsequenceAtPosition(Template.TargetRegion.End, SequenceOutputNotation.PreferredAllele);

                    int primingOffset = this.PrimingPosition.Offset;

                    if (nextSS is Repeat)
                    {
                        nextBases = ((Repeat)nextSS).InDelNotation(false, false);
                    }
                    /* Catching: SNP/SNP, Conserved, Repeat, Termination */
                    else
                    {
                        nextBases = nextSS.Representation;
                    }
                    if (nextSS == targetend)
                    {
                        // Example: offset 3, region length 2, end 25 and 40 bases give 3 + 1 + 2 +
                        // 25 = 31 < 40, so Substring(4, 27) takes the target and 25 bases after
                        // it, and end becomes 0.
                        if (PrimingPosition.Offset + 1 + Template.TargetRegion.Length + end < nextBases.Length)
                        {
                            nextBases = nextBases.Substring(primingOffset + 1, Template.TargetRegion.Length + end);
                            end = 0;
                        }
                        else
                        {
                            // The budget is computed from the full subsequence before it is cut.
                            // For example, Position 10, 20 bases and region End 15 cover 15 bases
                            // past the end, leaving 25 - 15 = 10.
                            end = 25 - (nextSS.Position + nextBases.Length - Template.TargetRegion.End);
                            nextBases = nextBases.Substring(primingOffset + 1);
                        }

                        names.Add(nextSS.Name);
                    }
                    else if (primingOffset < nextBases.Length)
                    {
                        // An offset on the last base gives an empty string here.
                        nextBases = nextBases.Substring(primingOffset + 1);
                    }
                    else
                    {
                        nextBases = "";
                    }

                    // Adds the name only when the priming subsequence contributed bases and it was
                    // not already added above, keeping names aligned with the subsequences parsed
                    // from nextBases.
                    if (nextSS != targetend && nextBases.CompareTo(string.Empty) != 0)
                        names.Add(nextSS.Name);

                    if (nextSS == targetStart)
                        targetStartPos = 1;

                    if (nextSS == targetend)
                        targetEndPos = 1;

                    bool done = false;
                    // Mirror of the reverse loop, walking NextSubsequence and using forward
                    // representations.
                    while ((neighbour = nextSS.NextSubsequence) != null && !done)
                    {
                        string nxtBase;

                        if (neighbour is Repeat)
                        {
                            nxtBase = ((Repeat)neighbour).InDelNotation(false, false);
                        }
                        else
                        {
                            nxtBase = neighbour.Representation;
                        }
                        names.Add(neighbour.Name);

                        if (neighbour.Position >= targetend.Position)
                        {
                            if (neighbour is ConservedSequence)
                            {
                                if (neighbour == targetend)
                                {
                                    // Reaching the target end resets the budget to the region's
                                    // bases after this subsequence's start plus 25, e.g. End 30
                                    // and Position 20 give 35.
                                    end = Template.TargetRegion.End - neighbour.Position + 25;
                                }
                                nextBases += nxtBase.Substring(0, System.Math.Min(end, nxtBase.Length));
                                end -= (System.Math.Min(end, nxtBase.Length));
                            }
                            else
                            {
                                if (end > 15)
                                {
                                    nextBases += nxtBase;
                                    end -= (neighbour == targetend ? 0 : neighbour.Length);
                                }
                                else
                                {
                                    done = true;
                                }
                            }

                            if (end <= 0)
                                done = true;
                        }
                        else
                        {
                            nextBases += nxtBase;
                        }

                        if (neighbour == targetStart)
                            targetStartPos = nextBases.Length;

                        if (neighbour == targetend)
                            targetEndPos = nextBases.Length;

                        nextSS = neighbour;
                    }

                }
            }

            SequenceToAnalyze s2a;
            // With reanalyze false and an existing S2A, the current object is kept and only
            // relabelled below.
            if (this.S2A == null || reanalyze)
            {
                s2a = new SequenceToAnalyze(nextBases);
                s2a.TargetStartPos = targetStartPos;
                s2a.TargetEndPos = targetEndPos;
                this.S2A = s2a;
            }
            else
            {
                s2a = this.S2A;
            }

            // Names are assigned in collection order. A run of adjacent InDel subsequences shares
            // one name and advances count once. Any exception, such as names running out, silently
            // ends the labelling, and Reverse is still set afterwards.
            int count = 0;
            try
            {
                for (int i = 0; i < s2a.Subsequences.Count; i++)
                {
                    Subsequence ss = s2a.Subsequences[i];
                    ss.Name = names[count];
                    /* Hack: this is to ensure that it labels the whole indel as the same */
                    while (ss.Type == SubsequenceType.InDel && ss.NextSubsequence != null &&
                        ss.NextSubsequence.Type == ss.Type)
                    {
                        ss = ss.NextSubsequence;
                        ss.Name = names[count];
                        i++;
                    }
                    count++;
                }
            }
            catch
            { }
            s2a.Reverse = this.Reverse;
        }
        /*********************************************/
        /* Penalty: Combines the Primer penalty with the penalty of the sequence to analyze
         * as Sqrt(Pwr(2)(Penalty) + Pwr(2)(S2A.Penalty)), capped at 100.
         * A Primer penalty of 100 is kept as it is.
         */
        /*********************************************/
        double penalty = 0;
        /// <summary>
        /// Returns the value cached by CalculatePenalty and starts at 0 before the first
        /// calculation.
        /// </summary>
        public override double Penalty
        {
            get
            {
                    return penalty;
            }
        }
        /// <summary>
        /// Combines the two penalties as a root sum of squares, e.g. 30 and 40 give 50, while 80
        /// and 80 give about 113.1, which is capped to 100. The sequence penalty is recalculated
        /// first and is used only when S2A and its AnalysisResult exist.
        /// </summary>
        public override void CalculatePenalty()
        {
            base.CalculatePenalty();
            penalty = base.Penalty;

            if (this.penalty == 100)
            {
                return;
            }

            if (S2A != null && S2A.AnalysisResult != null)
            {
                double pen = System.Math.Pow(this.penalty, 2);
                this.s2a.CalculatePenalty();
                pen += System.Math.Pow(this.s2a.Penalty, 2);
                this.penalty = System.Math.Sqrt(pen);
            }

            if (this.penalty > 100)
                this.penalty = 100;
        }
        
        /* End override. */

        public override double Score
        {
            // CalculatePenalty caps the penalty at 100, so Score never goes below 0.
            get
            {
                return 100 - Penalty;
            }
        }
    }
}
