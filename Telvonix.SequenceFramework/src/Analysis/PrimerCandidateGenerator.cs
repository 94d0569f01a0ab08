/*
 * Builds lists of candidate primers by sliding every allowed primer length across a forward
 * region, a reverse region or both on a template. Each sequence is validated, its ambiguity
 * letters are replaced with fixed bases, and it is analyzed. A candidate is dropped when its
 * melting temperature falls outside the configured limits, or, for PCR primers, when it crosses
 * the region edge. The constructor reads the length and temperature settings from XML once, and
 * GeneratePCRPrimers and GenerateSequencingPrimers then both drive the shared
 * GenerateForwardPrimers and GenerateReversePrimers loops. Sequencing candidates are then analyzed
 * by an AnalysisController, reduced to the lowest-penalty primer per priming position and checked
 * for mispriming. Progress is reported by moving Index against Count, and each change raises
 * AnalysisProgress with the current progressMessage, so the message must be set before a loop
 * starts.
 */
using System;
using System.Threading;
using System.Xml;
using System.Collections;
using System.Globalization;
using Telvonix.SequenceFramework.Sequence;
using Telvonix.SequenceFramework.Exceptions;
using System.Collections.Generic;

namespace Telvonix.SequenceFramework.Analysis
{
    /// <summary>
    /// Generates candidate PCR and sequencing primers over the given regions
    /// of a template. Each candidate is validated, analyzed and rejected if its
    /// melting temperature or position is outside the allowed limits. For
    /// sequencing primers only the best primer for every priming position is kept.
    /// </summary>
    public class PrimerCandidateGenerator : ProgressObject
    {
        #region Members
        /// <summary>
        /// Maps each ambiguity letter to the single base that ConvertSNPToBase puts in its place;
        /// built once, when the class is first used.
        /// </summary>
        static Dictionary<char, char> SNPToBaseConversion = InitSNPToBaseConversion();
        private const string GENERATING_FORWARD_PCR_PRIMERS = "Generating and analyzing forward PCR primers";
        private const string GENERATING_REVERSE_PCR_PRIMERS = "Generating and analyzing reverse PCR primers";
        private const string GENERATING_SEQ_PRIMERS = "Generating and analyzing sequencing primers";
        private const string GENERATING_PRIMER_SETS = "Analyzing PCR primer pairs";

        /// <summary>
        /// Text sent with every progress event; the generate methods set it before each phase so
        /// the events name the phase that is running.
        /// </summary>
        private string progressMessage;
        /// <summary>
        /// Inclusive bounds of the length loop in both generators; read from XML, but also
        /// changeable through the properties before a generate call.
        /// </summary>
        private int minPrimerLength;
        private int maxPrimerLength;
        /// <summary>
        /// Candidates whose melting temperature is above maxMeltingTemp or below minMeltingTemp are
        /// dropped, so both limits are inclusive.
        /// </summary>
        private double minMeltingTemp;
        private double maxMeltingTemp;
        /// <summary>
        /// Computes melting temperatures for sequencing candidates; PCR candidates are analyzed
        /// through AnalyzePCRPrimerAuto instead.
        /// </summary>
        private MeltingTemperatureAnalysis mta;
        /// <summary>
        /// Progress position and total; the property setters, not these fields, raise the progress
        /// events.
        /// </summary>
        private int index;
        private int count;
        private AnalysisProgressEventHandler progressHandler;
        /// <summary>
        /// The generate loops call AnalyzePCRPrimerAuto on this public field; the controllers
        /// created inside the public methods are separate locals.
        /// </summary>
        public AnalysisController analysisController;
        /// <summary>
        /// Design settings handed to each AnalysisController that the public methods create.
        /// </summary>
        private XmlNode xmlDoc;
        private XmlNode xmlWarnings;
        private AssayType assayType;
        /// <summary>
        /// Passed on unchanged to the partial and misprime analyses of sequencing primers.
        /// </summary>
        private int alignOffset;
        #endregion
        #region Constructors
        /// <summary>
        /// Instantiating the class reads the xml parameters.
        /// </summary>
        public PrimerCandidateGenerator(XmlNode xmlDesign, XmlNode xmlGeneralSettings, XmlNode xmlWarnings, AssayType assayType, int alignOffset)
        {
            this.xmlDoc = xmlDesign;
            this.xmlWarnings = xmlWarnings;
            this.assayType = assayType;
            this.alignOffset = alignOffset;

            // Any failure while reading the settings, including the PyroException raised for the
            // melting temperature node, is rewrapped as an XMLException that keeps the inner
            // exception.
            try
            {
                this.ReadXmlParams(xmlGeneralSettings, assayType);
            }
            catch (Exception x)
            {
                throw new XMLException("Cannot read PrimerCandidateGenerator.xml " + x.Message, x);
            }
        }
        #endregion
        #region Methods
        /// <summary>
        /// Reads the length bounds and temperature limits, then builds the melting temperature
        /// analysis; a missing node makes SelectSingleNode return null, and the InnerText access
        /// then throws.
        /// </summary>
        private void ReadXmlParams(XmlNode xmlPrimer, AssayType assayType)
        {
            // Culture info is created from this namespace because of the
            // usage of the function Int32.Parse. Different number formats 
            // could mean a fail with the function.
            CultureInfo en_US = new CultureInfo(1033, false);

            minPrimerLength = Int32.Parse(xmlPrimer.SelectSingleNode("MinPrimerLength").InnerText, en_US.NumberFormat);
            maxPrimerLength = Int32.Parse(xmlPrimer.SelectSingleNode("MaxPrimerLength").InnerText, en_US.NumberFormat);
            minMeltingTemp = Double.Parse(xmlPrimer.SelectSingleNode("MeltingTemperatureAnalysis/MethodParameters/MinimumTemperature").InnerText, en_US.NumberFormat);

            //Makes it possible to design Sequencing primers with high melting temperatures.
            if (xmlPrimer.Attributes.GetNamedItem("name").InnerText == "Sequencing Primer")
                maxMeltingTemp = 100;
            else
                maxMeltingTemp = Double.Parse(xmlPrimer.SelectSingleNode("MeltingTemperatureAnalysis/MethodParameters/MaximumTemperature").InnerText, en_US.NumberFormat);

            // Read the settings for the MeltingTemperatureAnalysis class.
            try
            {
                // The second argument is null and penalties use PenaltyMaxLinLinMax; any failure
                // here is reported as malformed XML.
                mta = new MeltingTemperatureAnalysis(xmlPrimer.SelectSingleNode("MeltingTemperatureAnalysis"),
                    null, assayType, new PenaltyMaxLinLinMax());
            }
            catch (Exception x)
            {
                throw new PyroException("Malformed XML. Looking for MeltingTemperatureAnalysis node.", x);
            }
        }

        private static Dictionary<char, char> InitSNPToBaseConversion()
        {
            return new Dictionary<char, char>
            { {'R', 'C'}, {'Y', 'A'}, {'S', 'A'}, {'W', 'C'}, {'K', 'C'}, {'M', 'T'}, {'B', 'A'}, 
                {'D', 'C'}, {'H', 'G'}, {'V', 'T'}, {'N', 'C'} };
        }

        /// <summary>
        /// Copies the sequence character by character, replacing each of the eleven ambiguity
        /// letters with its base from the table and leaving every other character, including
        /// lowercase letters, unchanged; for example "ARN" becomes "ACC".
        /// </summary>
        public static string ConvertSNPToBase(string seq)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder(seq.Length);
            for (int i = 0; i < seq.Length; i++)
            {
                char c = seq[i];
                // This letter list holds exactly the table keys, so the dictionary lookup below
                // cannot miss.
                if ("MRWSYKBDHVN".IndexOf(c) != -1)
                {
                    c = SNPToBaseConversion[c];
                }
                sb.Append(c);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Generates reverse and then forward sequencing primers without clipping them to the
        /// region. Each batch is partially analyzed against the target, one primer is kept per
        /// allele-specific priming position, and the survivors are checked for mispriming.
        /// Everything is returned sorted by ScoreComparer.
        /// </summary>
        public virtual PrimerCollection GenerateSequencingPrimers(Template template, bool doForward, bool doReverse, Region forwardRegion
            , Region reverseRegion, Region targetRegion, Sequence.Sequence targetSequence, PrimerSequenceValidator seqValidator)
        {
            progressMessage = GENERATING_SEQ_PRIMERS;
            PrimerCollection primers = new PrimerCollection();
            PrimerCollection allPrimers = new PrimerCollection();
            Type primerType = new SequencingPrimer().GetType();
            index = 0;
            int calcCount = 0;
            // Progress total is region length times the span of lengths; e.g. a 50-base region
            // with lengths 18 to 25 gives 50 × 7 = 350, and setting Count raises one event.
            if (doForward == true)
                calcCount = forwardRegion.Length * Math.Abs(maxPrimerLength - minPrimerLength);
            if (doReverse == true)
                calcCount += reverseRegion.Length * Math.Abs(maxPrimerLength - minPrimerLength);
            this.Count = calcCount;

            // Creates a complementary strand for analysis.
            if (template.ReverseComplementaryStrand == null)
            {
                Template revTemplate = new Template(template.ComplementarySequence, template.Position);
                revTemplate.Reverse = true;
                revTemplate.Name = template.Name;
                template.ReverseComplementaryStrand = revTemplate;
                revTemplate.ReverseComplementaryStrand = template;
            }

            // No progress handler is attached to this controller, so here only the generate loops
            // report progress.
            AnalysisController analysisController = new AnalysisController(this.xmlDoc, this.xmlWarnings, assayType);

            if (doReverse == true)
            {
                try
                {
                    // insideRegion is false, so sequencing candidates are not rejected for
                    // extending past the region end.
                    PrimerCollection reversePrimers = GenerateReversePrimers(template, reverseRegion.Start, reverseRegion.Length, seqValidator, primerType, false);
                    // Reset after the generate loop so the controller analyses that follow report
                    // under the sequencing message.
                    progressMessage = GENERATING_SEQ_PRIMERS;
                    analysisController.PartiallyAnalyzeSequencingPrimers(reversePrimers, template, false, targetRegion, this.alignOffset, targetSequence);

                    // Keyed by allele-specific priming position, so candidates of different
                    // lengths that prime at the same base compete for one slot.
                    Hashtable allRevPrimers = new Hashtable(reverseRegion.Length);
                    if (reversePrimers.Count > 0)
                    {
                        //Add only the best primer for every base position.
                        foreach (Primer p in reversePrimers)
                        {
                            int gpos = template.AlleleSpecificPosition(p.PrimingPosition);
                            if (allRevPrimers.ContainsKey(gpos))
                            {
                                // Lower penalty wins, and on an equal penalty the shorter primer
                                // wins; e.g. two penalty-3 candidates of 22 and 19 bases keep the
                                // 19-mer, and on a full tie the one seen first stays.
                                if (((SequencingPrimer)allRevPrimers[gpos]).Penalty > p.Penalty)
                                    allRevPrimers[gpos] = p;
                                else if (((SequencingPrimer)allRevPrimers[gpos]).Penalty == p.Penalty
                                         && ((SequencingPrimer)allRevPrimers[gpos]).Length > p.Length)
                                    allRevPrimers[gpos] = p;
                            }
                            else
                                allRevPrimers.Add(gpos, p);
                        }
                        // Hashtable enumeration order is unspecified; the returned list is ordered
                        // only by the final sort.
                        foreach (DictionaryEntry entry in allRevPrimers)
                        {
                            allPrimers.Add((SequencingPrimer)entry.Value);
                        }

                        progressMessage = GENERATING_SEQ_PRIMERS;
                        // Misprime analysis runs only on the one-per-position survivors, not on
                        // every generated candidate.
                        analysisController.MisprimingAnalyzeSequencingPrimers(allPrimers, template, false, this.alignOffset);

                        primers.AddRange(allPrimers);
                    }
                }
                catch (PyroException)
                {
                    throw;
                }
                catch (Exception x)
                {
                    throw new PyroException(x.Message, x);
                }
            }
            if (doForward == true)
            {
                try
                {
                    PrimerCollection forwardPrimers = GenerateForwardPrimers(template, forwardRegion.Start, forwardRegion.Length, seqValidator, primerType, false);
                    progressMessage = GENERATING_SEQ_PRIMERS;
                    analysisController.PartiallyAnalyzeSequencingPrimers(forwardPrimers, template, false, targetRegion, this.alignOffset, targetSequence);

                    // A fresh collection keeps the reverse survivors, which are already in
                    // primers, out of the forward misprime analysis.
                    allPrimers = new PrimerCollection();
                    Hashtable allForPrimers = new Hashtable(forwardRegion.Length);
                    if (forwardPrimers.Count > 0)
                    {
                        //Add only the best primer for every base position.
                        foreach (Primer p in forwardPrimers)
                        {
                            // Same one-per-position selection as for the reverse strand: lower
                            // penalty first, then shorter length.
                            int gpos = template.AlleleSpecificPosition(p.PrimingPosition);
                            if (allForPrimers.ContainsKey(gpos))
                            {
                                if (((SequencingPrimer)allForPrimers[gpos]).Penalty > p.Penalty)
                                    allForPrimers[gpos] = p;
                                else if (((SequencingPrimer)allForPrimers[gpos]).Penalty == p.Penalty
                                    && ((SequencingPrimer)allForPrimers[gpos]).Length > p.Length)
                                    allForPrimers[gpos] = p;
                            }
                            else
                                allForPrimers.Add(gpos, p);
                        }
                        foreach (DictionaryEntry entry in allForPrimers)
                        {
                            allPrimers.Add((SequencingPrimer)entry.Value);
                        }
                        progressMessage = GENERATING_SEQ_PRIMERS;
                        analysisController.MisprimingAnalyzeSequencingPrimers(allPrimers, template, false, this.alignOffset);

                        primers.AddRange(allPrimers);
                    }
                }
                catch (PyroException)
                {
                    throw;
                }
                catch (Exception x)
                {
                    throw new PyroException(x.Message, x);
                }
            }

            Console.WriteLine("Number of Sequencing Primers: " + primers.Count);
            // Reverse and forward survivors are sorted together by score.
            primers.Sort(new ScoreComparer());

            return primers;
        }

        /// <summary>
        /// Generates reverse and then forward PCR candidates that must lie inside their regions.
        /// Each strand is sorted by score and reverse primers are appended before forward ones, so
        /// the combined list is ordered within each strand, not across both.
        /// </summary>
        public PrimerCollection GeneratePCRPrimers(Template template, bool doForward, bool doReverse, Region forwardRegion
            , Region reverseRegion, PrimerSequenceValidator seqValidator)
        {
            PrimerCollection primers = new PrimerCollection();
            IComparer positionScoreComp = new PositionAndScoreComparer();
            IComparer scoreComp = new ScoreComparer();
            Type primerType = new PCRPrimer().GetType();
            index = 0;
            int calcCount = 0;
            if (doForward == true)
                calcCount = forwardRegion.Length * Math.Abs(maxPrimerLength - minPrimerLength);
            if (doReverse == true)
                calcCount += reverseRegion.Length * Math.Abs(maxPrimerLength - minPrimerLength);
            this.Count = calcCount;

            // Creates a complementary strand for analysis.
            if (template.ReverseComplementaryStrand == null)
            {
                Template revTemplate = new Template(template.ComplementarySequence, template.Position);
                revTemplate.Reverse = true;
                revTemplate.Name = template.Name;
                template.ReverseComplementaryStrand = revTemplate;
                revTemplate.ReverseComplementaryStrand = template;
            }

            AnalysisController analysisController = new AnalysisController(this.xmlDoc, this.xmlWarnings, assayType);
            // Relays this controller's progress events to this object's subscribers.
            analysisController.AnalysisProgress += new AnalysisProgressEventHandler(OnAnalysisProgress);

            if (doReverse == true)
            {
                // Set before the loop so every Index step in it reports this phase.
                progressMessage = GENERATING_REVERSE_PCR_PRIMERS;
                PrimerCollection reversePrimers = GenerateReversePrimers(template, reverseRegion.Start, reverseRegion.Length, seqValidator, primerType, true);
                reversePrimers.Sort(scoreComp);
                Console.WriteLine("Number of reverse PCR Primers: " + reversePrimers.Count);
                primers.AddRange(reversePrimers);
            }
            if (doForward == true)
            {
                progressMessage = GENERATING_FORWARD_PCR_PRIMERS;
                PrimerCollection forwardPrimers = GenerateForwardPrimers(template, forwardRegion.Start, forwardRegion.Length, seqValidator, primerType, true);
                forwardPrimers.Sort(scoreComp);
                Console.WriteLine("Number of forward PCR Primers: " + forwardPrimers.Count);
                primers.AddRange(forwardPrimers);
            }

            return primers;
        }

        /// <summary>
        /// For each region offset i and each length j, asks the template for the reverse primer
        /// sequence at regionStart + i + j with length j; e.g. regionStart 100, i 0, j 18 asks for
        /// position 118. Index advances once per (i, j) pair whether or not a primer results.
        /// </summary>
        private PrimerCollection GenerateReversePrimers(Template template, int regionStart, int regionLength,
            PrimerSequenceValidator seqValidator, Type primerType, bool insideRegion)
        {
            PrimerCollection coll = new PrimerCollection();
            Sequence.Sequence target = template.Target;
            for (int i = 0; i < regionLength; i++)
            {
                for (int j = this.minPrimerLength; j <= maxPrimerLength; j++)
                {
                    try
                    {
                        // primerType decides whether a SequencingPrimer or a PCRPrimer is built,
                        // and that choice decides the analysis path below.
                        Primer primer = (Primer)Activator.CreateInstance(primerType);
                        PrimingPosition primPos = new PrimingPosition();
                        // ReversePrimerSequence fills primPos through the ref argument; it becomes
                        // the primer's priming position.
                        string primerSequence = template.ReversePrimerSequence(regionStart + i + j, j, ref primPos);

                        // Null or empty results are skipped, as are sequences whose length plus
                        // the offset i exceeds the template length.
                        if (primerSequence != null && primerSequence.Length > 0 && primerSequence.Length + i <= template.Length)
                        {
                            int offensePos;
                            // The validator sees the raw sequence, before ambiguity letters are
                            // replaced; only a Success result makes a primer.
                            PrimerSequenceValidator.ReasonT reason = seqValidator.Validate(primerSequence, out offensePos);

                            if (reason == PrimerSequenceValidator.ReasonT.Success)
                            {
                                // The primer stores the sequence with every ambiguity letter
                                // replaced by its table base.
                                primer.SetSequence(ConvertSNPToBase(primerSequence));
                                primer.Template = template;
                                primer.Reverse = true;
                                primer.PrimingPosition = primPos;

                                // Sequencing primers always count as analyzed; PCR primers are
                                // kept only when AnalyzePCRPrimerAuto reports success, and
                                // failures are dropped without notice.
                                bool success = true;
                                if (primer is SequencingPrimer)
                                {
                                    this.mta.Analyze(primer);
                                }
                                else
                                {
                                    success = this.analysisController.AnalyzePCRPrimerAuto(primer);
                                }

                                // With insideRegion, a reverse primer whose global priming
                                // position plus length passes the region end is dropped; e.g.
                                // start 100 and length 50 reject a 20-mer priming at 135, since
                                // 155 > 150.
                                if (success && (primer.MeltingTemperature > maxMeltingTemp || primer.MeltingTemperature < minMeltingTemp ))
                                    primer = null;
                                else if (success && insideRegion != false && primer.GlobalPrimingPosition + primer.Length > regionStart + regionLength)
                                    primer = null;
                                else if (success) // still valid
                                    coll.Add(primer);
                            }
                        }
                    }
                    catch (Exception x)
                    {
                        // A failure on one candidate skips only that candidate; a thread abort is
                        // rethrown so cancellation still ends the loop.
                        if (x is ThreadAbortException)
                            throw x;
                    }
                    // Advanced for every attempt, raising a progress event while Index stays
                    // within Count.
                    ++Index;
                }
            }
            return coll;
        }
        /// <summary>
        /// Forward counterpart of GenerateReversePrimers: for offset i and length j the sequence
        /// starts at regionStart + i - j + 1, so its last base is regionStart + i; e.g. regionStart
        /// 100, i 0, j 18 starts at 83 and ends at 100.
        /// </summary>
        private PrimerCollection GenerateForwardPrimers(Template template, int regionStart,
            int regionLength, PrimerSequenceValidator seqValidator, Type primerType, bool insideRegion)
        {
            PrimerCollection coll = new PrimerCollection();
            for (int i = 0; i < regionLength; i++)
            {
                for (int j = this.minPrimerLength; j <= maxPrimerLength; j++)
                {
                    try
                    {
                        PrimingPosition primPos = new PrimingPosition();
                        string primerSequence = template.ForwardPrimerSequence(regionStart + i - j + 1, j, ref primPos);

                        if (primerSequence != null && primerSequence.Length > 0)
                        {
                            int offensePos;
                            PrimerSequenceValidator.ReasonT reason = seqValidator.Validate(primerSequence, out offensePos);

                            if (reason == PrimerSequenceValidator.ReasonT.Success)
                            {
                                // The primer object is created only after the sequence passes
                                // validation.
                                Primer primer = (Primer)Activator.CreateInstance(primerType);
                                primer.SetSequence(ConvertSNPToBase(primerSequence));
                                primer.Template = template;
                                primer.PrimingPosition = primPos;
                                primer.Reverse = false;

                                bool success = true;
                                if (primer is SequencingPrimer)
                                {
                                    this.mta.Analyze(primer);
                                }
                                else
                                {
                                    success = this.analysisController.AnalyzePCRPrimerAuto(primer);
                                }

                                // With insideRegion, a forward primer whose global priming
                                // position lies before regionStart is dropped; e.g. regionStart
                                // 100 rejects a priming position of 95.
                                if (success && (primer.MeltingTemperature > maxMeltingTemp || primer.MeltingTemperature < minMeltingTemp))
                                    primer = null;
                                else if (success && insideRegion != false && primer.GlobalPrimingPosition < regionStart)
                                    primer = null;
                                else if (success) // still valid
                                    coll.Add(primer);
                            }
                        }
                    }
                    catch (Exception x)
                    {
                        if (x is ThreadAbortException)
                            throw x;
                    }
                    ++Index;
                }
            }
            return coll;
        }
        #endregion

        #region Properties
        /// <summary>
        /// The count of primers, used to calc the progress percentage.
        /// </summary>
        public int Count
        {
            get
            {
                return this.count;
            }
            set
            {
                // Setting the total also raises a progress event when a handler exists and the
                // current Index lies between 0 and Count.
                this.count = value;
                if (this.Index > -1 && this.Index <= this.Count && this.progressHandler != null)
                    this.progressHandler(this, this.progressMessage, EventArgs.Empty);
            }
        }
        /// <summary>
        /// The current index, used to calc the progress percentage.
        /// </summary>
        public int Index
        {
            get
            {
                return this.index;
            }
            set
            {
                // Each increment from the generate loops raises one event under the same
                // condition, so a handler sees one call per candidate attempt.
                this.index = value;
                if (this.index > -1 && this.index <= this.Count && progressHandler != null)
                    this.progressHandler(this, this.progressMessage, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Changing a length bound affects the loops and the progress total of the next generate
        /// call.
        /// </summary>
        public int MaxPrimerLength
        {
            get { return this.maxPrimerLength; }
            set { this.maxPrimerLength = value; }
        }

        public int MinPrimerLength
        {
            get { return this.minPrimerLength; }
            set { this.minPrimerLength = value; }
        }
        #endregion
        #region Events
        /// <summary>
        /// The handler is updated with a compare-and-swap loop, which retries whenever another
        /// thread changed progressHandler at the same moment, so no addition or removal is lost.
        /// </summary>
        public event AnalysisProgressEventHandler AnalysisProgress
        {
            //This code is thread safe.
            //Use thread safe code everywhere you add and remove event handlers and raise
            //events on the same handler.
            add
            {
                AnalysisProgressEventHandler handler = progressHandler;
                AnalysisProgressEventHandler expectedValue;
                do
                {
                    expectedValue = handler;
                    // Combining with a null current handler yields just the new handler.
                    AnalysisProgressEventHandler newMethod = (AnalysisProgressEventHandler)System.Delegate.Combine(expectedValue, value);
                    handler = Interlocked.CompareExchange(ref progressHandler, newMethod, expectedValue);
                } while (handler != expectedValue);
            }
            remove
            {
                AnalysisProgressEventHandler handler = progressHandler;
                AnalysisProgressEventHandler expectedValue;
                do
                {
                    expectedValue = handler;
                    // Removing a handler that is not subscribed leaves the chain unchanged;
                    // removing the last one leaves null.
                    AnalysisProgressEventHandler newMethod = (AnalysisProgressEventHandler)System.Delegate.Remove(expectedValue, value);
                    handler = Interlocked.CompareExchange(ref progressHandler, newMethod, expectedValue);
                } while (handler != expectedValue);
            }
        }
        /// <summary>
        /// Relays a controller's progress to this object's subscribers, keeping the controller as
        /// sender and its message text.
        /// </summary>
        private void OnAnalysisProgress(ProgressObject ac, string analysis, EventArgs e)
        {
            if (progressHandler != null)
                progressHandler(ac, analysis, e);
        }
        #endregion
    }
}
