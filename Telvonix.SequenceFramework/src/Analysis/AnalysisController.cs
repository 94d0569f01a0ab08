/*
 * Builds the analysis steps for PCR primers, sequencing primers and primer sets from XML setup and
 * warnings nodes, then runs them on primers, pairs and sets. The main search,
 * GenerateAndAnalyzePrimerSets, generates PCR and sequencing primer candidates and pairs the best
 * PCR primers. It joins each pair with sequencing primers into sets and fully analyses sets in
 * score order, lowering a score threshold in steps of 5 until enough sets are found. The analysis
 * fields must be filled by the matching Initialize method before any Analyze method that reads
 * them is called. Progress goes out through the Count and Index setters and the currentAnalysis
 * text, and partial result lists through AnalysisProgressResults.
 */
namespace Telvonix.SequenceFramework.Analysis
{
	using System;
	using System.Collections;
	using System.Xml;
	using System.Resources;
	using System.Threading;
	
	using Telvonix.SequenceFramework;
	using Telvonix.SequenceFramework.Sequence;
	using Telvonix.SequenceFramework.Exceptions;

	public class AnalysisController : ProgressObject
	{
		#region Public Events
        /// <summary>
        /// Raised by the Count and Index setters while index lies in 0..Count, directly by the
        /// search when set creation starts, and for events relayed from candidate generators
        /// through OnAnalysisProgress.
        /// </summary>
        public event AnalysisProgressEventHandler AnalysisProgress;
        /// <summary>
        /// Receives the search's own primerSets collection each time its size reaches a multiple of
        /// 20, when the limit is reached, or when a threshold step promotes past a multiple of 20.
        /// </summary>
        public event AnalysisProgressResultsEventHandler AnalysisProgressResults;
		#endregion Public Events

		#region Private Fields

		/// <summary>
		/// Used both as the currentAnalysis text and as the explicit event argument when set
		/// creation begins.
		/// </summary>
		private const string CREATING_ANALYZING_PRIMER_SETS = "Creating and analyzing primer sets";

		/// <summary>
		/// Fields prefixed pcr serve single PCR primers and those prefixed pcrPair serve
		/// forward/reverse pairs; InitializePCRPrimerDesign sets all of them.
		/// </summary>
		private PrimerSequenceValidator pcrPrimerValidator;
		private MeltingTemperatureAnalysis pcrMTA;
		private PCRPrimerDuplexAnalysis pcrDFA;
		private HairpinLoopAnalysis pcrHLA;
		private PrimerLengthAnalysis pcrPLA;
		private MisprimingAnalysis pcrMPA;
		private ComplementarityAnalysis pcrCA;
		private PrimerEndStabilityAnalysis pcrPESA;
		private PCRPrimerCombinationAnalysis pcrPairPCA;
		private MeltingTemperatureDifferenceAnalysis pcrPairMTDA;
		private PCRPrimerPairDuplexAnalysis pcrPairDFA;
		private AmpliconLengthAnalysis pcrPairALA;
		private GCContentAnalysis pcrPairGCCA;

		/// <summary>
		/// Set by InitializeSequencingPrimerDesign; the two s2a steps analyse the SequenceToAnalyze
		/// object attached to each sequencing primer rather than the primer itself.
		/// </summary>
		private PrimerSequenceValidator seqPrimerValidator;
		private MeltingTemperatureAnalysis seqMTA;
		private MisprimingAnalysis seqMPA;
		private ComplementarityAnalysis seqCA;
		private DuplexFormationAnalysis seqDFA;
		private SeqHairpinLoopAnalysis seqHLA;
		private PrimerLengthAnalysis seqPLA;
		private TargetDistanceAnalysis seqTDA;
		private HomopolymerAnalysis s2aHPA;
		private PolymorphismAnalysis s2aAA;

		/// <summary>
		/// Set by InitializePrimerSetDesign; these steps work on a whole PrimerSet of PCR pair plus
		/// sequencing primer.
		/// </summary>
		private MisprimingInclusionAnalysis setMIA;
		private SeqBiotinPCRDuplex setDFA;
		private TemplateLoopAnalysis setTLA;
		private BiotinylatedHairpinAnalysis setBHA;

		/// <summary>
		/// Minimum overhang AddValidPrimerSets demands between sequencing primer and PCR primer;
		/// int.MinValue when the setting is absent or unparsable, so then every overhang passes.
		/// </summary>
		private int minSeqPCROverhang;
		/// <summary>
		/// Reset whenever Count is assigned; the remaining-time estimate measures elapsed time from
		/// here.
		/// </summary>
		private DateTime startTime;
		/// <summary>
		/// Time of the last remaining-time calculation; the Index setter compares against it to
		/// limit how often the estimate is recomputed.
		/// </summary>
		private DateTime lastCalc;
		/// <summary>
		/// Estimated remaining time in ticks (100 ns units), 0 until at least one item is done.
		/// </summary>
		private long remainingTime;
		private AssayType assayType;
		/// <summary>
		/// Root setup node; the search and candidate generators select the child nodes
		/// PCRPrimerDesign, SequencingPrimerDesign and PrimerSetDesign from it.
		/// </summary>
		private XmlNode xmlDoc;
		/// <summary>
		/// Root warnings node, searched with the same child paths as xmlDoc.
		/// </summary>
		private XmlNode xmlWarnings;

		#endregion

		#region Private Properties

        /// <summary>
        /// Progress text sent with every event; when non-empty it replaces the text coming from
        /// candidate generators in OnAnalysisProgress.
        /// </summary>
        private string currentAnalysis = "";
		/// <summary>
		/// count and index of -1 mean no progress run is active; the Analyze methods reset them
		/// through the fields, not the setters, so no event fires on reset.
		/// </summary>
		private int count = -1;
		private int index = -1;

		#endregion

		#region Constructors and Destructor
		/// <summary>
		/// Initializes only the analysis group whose name matches the setup node, leaving the other
		/// groups null until their Initialize method runs; the overhang is then read from the same
		/// node.
		/// </summary>
		public AnalysisController(XmlNode setup, XmlNode warnings, AssayType assayType)
		{
			startTime = DateTime.Now;
			lastCalc = DateTime.Now;

			this.assayType = assayType;

			xmlDoc = setup;
			xmlWarnings = warnings;

			if(setup.Name == "PCRPrimerDesign")
			{
				InitializePCRPrimerDesign(setup, warnings, assayType);
			}

			if(setup.Name == "SequencingPrimerDesign")
			{
				InitializeSequencingPrimerDesign(setup, warnings, assayType);
			}

			if(setup.Name == "PrimerSetDesign")
			{
				InitializePrimerSetDesign(setup, warnings, assayType);
			}

			// Any failure here, a missing node (null before InnerText) or non-numeric text, falls
			// through to the int.MinValue default.
			try
			{
				this.minSeqPCROverhang = int.Parse(xmlDoc.SelectSingleNode("PrimerSetDesign/MinSeqPrimerOverhang").InnerText);
			}
			catch
			{
				minSeqPCROverhang = int.MinValue;
			}
		}
		#endregion
        
		#region Private or Protected Methods

		/// <summary>
		/// Uses the configured 5' SNP margin and SNP count only when both nodes exist, with a fixed
		/// final argument of 0.5; otherwise falls back to 0, 2 and defMargin (0.5 for PCR, 6 for
		/// sequencing). AllowPrimerOverSNP must be present and parse as a bool, otherwise this
		/// throws.
		/// </summary>
		private PrimerSequenceValidator CreatePrimerValidator(XmlNode setup, double defMargin)
		{
			XmlNode marginNode = setup.SelectSingleNode("GeneralSettings/Min5EndSNPMargin");
			XmlNode snpNode = setup.SelectSingleNode("GeneralSettings/MaxSNPsIn5Half");
			
			bool allowAnySNP = bool.Parse(setup.SelectSingleNode("GeneralSettings/AllowPrimerOverSNP").InnerText);

			if(marginNode != null && snpNode != null)
			{
				return new PrimerSequenceValidator(allowAnySNP,
					int.Parse(marginNode.InnerText),
					int.Parse(snpNode.InnerText), 0.5);
			}
			else
			{
				return new PrimerSequenceValidator(allowAnySNP,
					0, 
					2, 
					defMargin);
			}
		}

		/// <summary>
		/// Reads each step's settings from PCRPrimerAnalysis, PCRPrimerPairAnalysis or
		/// GeneralSettings under setup and its warnings from the same path under warnings; calling
		/// it again replaces every PCR analysis object.
		/// </summary>
		public void InitializePCRPrimerDesign(XmlNode setup, XmlNode warnings, AssayType assayType)
		{
			PrimerReactionType rtype = PrimerReactionType.PCR;

			pcrPrimerValidator = CreatePrimerValidator(setup, 0.5);

			// Each penalty object passed here and below fixes how that step maps its measured
			// value to a penalty; the melting-temperature step for PCR and for sequencing primers
			// differ only in this choice.
			pcrMTA = new MeltingTemperatureAnalysis(
				setup.SelectSingleNode("GeneralSettings/MeltingTemperatureAnalysis"),
				warnings.SelectSingleNode("PCRPrimerAnalysis/AnalysisSteps/MeltingTemperatureAnalysis"),
				assayType,
				new PenaltyMaxLinLinMax());
		
			pcrDFA = new PCRPrimerDuplexAnalysis(
				setup.SelectSingleNode("PCRPrimerAnalysis/AnalysisSteps/DuplexFormationAnalysis"),
				warnings.SelectSingleNode("PCRPrimerAnalysis/AnalysisSteps/DuplexFormationAnalysis"),
				assayType);
		
			pcrHLA = new HairpinLoopAnalysis(
				setup.SelectSingleNode("PCRPrimerAnalysis/AnalysisSteps/HairpinLoopAnalysis"),
				warnings.SelectSingleNode("PCRPrimerAnalysis/AnalysisSteps/HairpinLoopAnalysis"),
				assayType);
		
			pcrMPA = new MisprimingAnalysis(
				setup.SelectSingleNode("PCRPrimerAnalysis/AnalysisSteps/MisprimingAnalysis"),
				warnings.SelectSingleNode("PCRPrimerAnalysis/AnalysisSteps/MisprimingAnalysis"),
				assayType, rtype);

			pcrCA = new ComplementarityAnalysis
				(setup.SelectSingleNode("PCRPrimerAnalysis/AnalysisSteps/ComplementarityAnalysis"),
				setup.SelectSingleNode("GeneralSettings"),
				warnings.SelectSingleNode("PCRPrimerAnalysis/AnalysisSteps/ComplementarityAnalysis"),
				assayType);

			pcrPESA = new PrimerEndStabilityAnalysis(
				setup.SelectSingleNode("PCRPrimerAnalysis/AnalysisSteps/PrimerEndStabilityAnalysis"),
				warnings.SelectSingleNode("PCRPrimerAnalysis/AnalysisSteps/PrimerEndStabilityAnalysis"),
				assayType);

			pcrPLA = new PrimerLengthAnalysis(
				setup.SelectSingleNode("PCRPrimerAnalysis/AnalysisSteps/PrimerLengthAnalysis"),
				setup.SelectSingleNode("GeneralSettings"),
				warnings.SelectSingleNode("PCRPrimerAnalysis/AnalysisSteps/PrimerLengthAnalysis"),
				assayType);

			// The combination step is given null in place of a warnings node.
			pcrPairPCA = new PCRPrimerCombinationAnalysis(
				setup.SelectSingleNode("PCRPrimerPairAnalysis/AnalysisSteps/PCRPrimerCombinationAnalysis"),
				setup.SelectSingleNode("GeneralSettings"),
				null,
				assayType);

			pcrPairMTDA = new MeltingTemperatureDifferenceAnalysis(
				setup.SelectSingleNode("GeneralSettings/MeltingTemperatureDifferenceAnalysis"),
				warnings.SelectSingleNode("PCRPrimerPairAnalysis/AnalysisSteps/MeltingTemperatureDifferenceAnalysis"),
				assayType,
				new PenaltyMinMinLinMax());

			pcrPairDFA = new PCRPrimerPairDuplexAnalysis(
				setup.SelectSingleNode("PCRPrimerPairAnalysis/AnalysisSteps/DuplexFormationAnalysis"),
				warnings.SelectSingleNode("PCRPrimerPairAnalysis/AnalysisSteps/DuplexFormationAnalysis"),
				assayType);

			pcrPairALA = new AmpliconLengthAnalysis(
				setup.SelectSingleNode("PCRPrimerPairAnalysis/AnalysisSteps/AmpliconLengthAnalysis"),
				setup.SelectSingleNode("GeneralSettings"),
				warnings.SelectSingleNode("PCRPrimerPairAnalysis/AnalysisSteps/AmpliconLengthAnalysis"),
				assayType, 
				new PenaltyMaxMinLinMax());

			pcrPairGCCA = new GCContentAnalysis(
				setup.SelectSingleNode("GeneralSettings/GCContentAnalysis"),
				warnings.SelectSingleNode("PCRPrimerPairAnalysis/AnalysisSteps/GCContentAnalysis"),
				assayType,
				new PenaltyMinMinLinMax());

		}

		/// <summary>
		/// Mirrors the PCR initializer for sequencing primers, with a default validator margin of
		/// 6, plus the two S2A steps.
		/// </summary>
		public void InitializeSequencingPrimerDesign(XmlNode setup, XmlNode warnings, AssayType assayType)
		{
			PrimerReactionType rtype = PrimerReactionType.Sequencing;

			seqPrimerValidator = CreatePrimerValidator(setup, 6d);
			
			seqMTA = new MeltingTemperatureAnalysis(
				setup.SelectSingleNode("GeneralSettings/MeltingTemperatureAnalysis"),
				warnings.SelectSingleNode("SequencingPrimerAnalysis/AnalysisSteps/MeltingTemperatureAnalysis"),
				assayType,
				new PenaltyMaxLinMinMin());

			seqMPA = new MisprimingAnalysis(
				setup.SelectSingleNode("SequencingPrimerAnalysis/AnalysisSteps/MisprimingAnalysis"),
				warnings.SelectSingleNode("SequencingPrimerAnalysis/AnalysisSteps/MisprimingAnalysis"),
				assayType, rtype);

			seqCA = new ComplementarityAnalysis
				(setup.SelectSingleNode("SequencingPrimerAnalysis/AnalysisSteps/ComplementarityAnalysis"),
				setup.SelectSingleNode("GeneralSettings"),
				warnings.SelectSingleNode("SequencingPrimerAnalysis/AnalysisSteps/ComplementarityAnalysis"),
				assayType);
			
			seqDFA = new DuplexFormationAnalysis(
				setup.SelectSingleNode("SequencingPrimerAnalysis/AnalysisSteps/DuplexFormationAnalysis"),
				warnings.SelectSingleNode("SequencingPrimerAnalysis/AnalysisSteps/DuplexFormationAnalysis"),
				assayType);
			
			seqHLA = new SeqHairpinLoopAnalysis(
				setup.SelectSingleNode("SequencingPrimerAnalysis/AnalysisSteps/HairpinLoopAnalysis"),
				warnings.SelectSingleNode("SequencingPrimerAnalysis/AnalysisSteps/HairpinLoopAnalysis"),
				assayType);

			seqTDA = new TargetDistanceAnalysis(
				setup.SelectSingleNode("SequencingPrimerAnalysis/AnalysisSteps/TargetDistanceAnalysis"),
				setup.SelectSingleNode("GeneralSettings"),
				warnings.SelectSingleNode("SequencingPrimerAnalysis/AnalysisSteps/TargetDistanceAnalysis"),
				assayType);

			seqPLA = new PrimerLengthAnalysis(
				setup.SelectSingleNode("SequencingPrimerAnalysis/AnalysisSteps/PrimerLengthAnalysis"),
				setup.SelectSingleNode("GeneralSettings"),
				warnings.SelectSingleNode("SequencingPrimerAnalysis/AnalysisSteps/PrimerLengthAnalysis"),
				assayType);

			// The S2A steps read their settings from S2AAnalysis paths under the same setup and
			// warnings nodes.
			s2aHPA = new HomopolymerAnalysis(
				setup.SelectSingleNode("S2AAnalysis/AnalysisSteps/HomopolymerAnalysis"),
				warnings.SelectSingleNode("S2AAnalysis/AnalysisSteps/HomopolymerAnalysis"),
				assayType);
			s2aAA = new PolymorphismAnalysis(
				setup.SelectSingleNode("S2AAnalysis/AnalysisSteps/PolymorphismAnalysis"),
				warnings.SelectSingleNode("S2AAnalysis/AnalysisSteps/PolymorphismAnalysis"),
				assayType);
		}

		/// <summary>
		/// The four set-level steps share the PrimerSetAnalysis/AnalysisSteps paths under setup and
		/// warnings.
		/// </summary>
		public void InitializePrimerSetDesign(XmlNode setup, XmlNode warnings, AssayType assayType)
		{
			setMIA = new MisprimingInclusionAnalysis(
				setup.SelectSingleNode("PrimerSetAnalysis/AnalysisSteps/MisprimingInclusionAnalysis"),
				warnings.SelectSingleNode("PrimerSetAnalysis/AnalysisSteps/MisprimingInclusionAnalysis"),
				assayType);
			setDFA = new SeqBiotinPCRDuplex(
				setup.SelectSingleNode("PrimerSetAnalysis/AnalysisSteps/DuplexFormationAnalysis"),
				warnings.SelectSingleNode("PrimerSetAnalysis/AnalysisSteps/DuplexFormationAnalysis"),
				assayType);
			setTLA = new TemplateLoopAnalysis(
				setup.SelectSingleNode("PrimerSetAnalysis/AnalysisSteps/TemplateLoopAnalysis"),
				warnings.SelectSingleNode("PrimerSetAnalysis/AnalysisSteps/TemplateLoopAnalysis"),
				assayType);
			setBHA = new BiotinylatedHairpinAnalysis(
				setup.SelectSingleNode("PrimerSetAnalysis/AnalysisSteps/BiotinylatedHairpinAnalysis"),
				warnings.SelectSingleNode("PrimerSetAnalysis/AnalysisSteps/BiotinylatedHairpinAnalysis"),
				assayType);
		}

		/// <summary>
		/// Setting Count starts a new timing run: startTime is reset first, so the estimate
		/// computed next measures almost no run time and restarts near 0.
		/// </summary>
		public int Count
		{
			get { return count; }
			set
			{
				startTime = DateTime.Now;
				CalculateRemainingTime();

				count = value;
				// The event fires only when Index is already within 0..Count, so assigning Count
				// while index is -1 stays silent.
				if (Index > -1 && Index <= Count && AnalysisProgress != null)
					AnalysisProgress(this, currentAnalysis, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Each assignment within 0..Count raises AnalysisProgress; values outside that range are
		/// stored without an event.
		/// </summary>
		public int Index
		{
			get { return index; }
			set
			{
				index = value;
				if (index > -1 && index <= Count && AnalysisProgress != null)
				{
					// TimeSpan.Seconds is the seconds component (0 to 59), not total seconds: 1.5
					// s since the last estimate gives 1 and recomputes, 0.4 s gives 0 and skips.
					if ((DateTime.Now - lastCalc).Seconds > 0)
						CalculateRemainingTime();

					AnalysisProgress(this, currentAnalysis, EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Extrapolates linearly from the average time per finished item: 20,000,000 ticks run with
		/// Index 4 and Count 10 gives 5,000,000 per item times 6 left = 30,000,000 ticks (3 s).
		/// Index 0 yields 0 so there is no division by zero.
		/// </summary>
		private void CalculateRemainingTime()
		{
			lastCalc = DateTime.Now;

			long nowTicks = lastCalc.Ticks;
			long runTicks = nowTicks - startTime.Ticks;
			
			if (Index > 0)
			{
				double averageTicks = (double)runTicks / (double)Index;
				remainingTime = (long)(averageTicks * (Count - Index));
			}
			else
				remainingTime = 0;
		}

		/// <summary>
		/// Forwards progress from candidate generators under this controller's event, keeping the
		/// sender but preferring currentAnalysis as the text once it is set.
		/// </summary>
		private void OnAnalysisProgress(ProgressObject sender, string analysis, EventArgs e)
		{
			if (AnalysisProgress != null)
			{
                if (currentAnalysis != null && currentAnalysis.Length > 0)
                    AnalysisProgress(sender, currentAnalysis, e);
                else
				    AnalysisProgress(sender, analysis, e);
			}
		}

		/// <summary>
		/// Returns up to PrimerSet-count sets. Pairs are built from the top 30 primers of each
		/// ordered list; the loop then alternates between adding the next primer of each list and
		/// lowering the threshold by 5. A set counts once its full score reaches the threshold;
		/// others are held as the best fallback per unused sequencing primer or as next-step
		/// candidates. Returns when results plus fallbacks fill the limit, at threshold 0, or on a
		/// thread abort with partial results.
		/// </summary>
		public PrimerCollection GenerateAndAnalyzePrimerSets(Template template,
			PCRPrimer forwardPrimer, PCRPrimer reversePrimer, SequencingPrimer sequencingPrimer,
			Region forwardPCRRegion, Region reversePCRRegion, Region forwardSeqRegion,
			Region reverseSeqRegion, bool generateForwardPrimers, bool generateReversePrimers,
			Region targetRegion, Telvonix.SequenceFramework.Sequence.Sequence targetSequence, int alignOffset)
		{
			DateTime t0 = DateTime.Now;

			PrimerCollection forwardPCRPrimers = new PrimerCollection();
			PrimerCollection reversePCRPrimers = new PrimerCollection();

			PrimerCollection validSeqPrimers = new PrimerCollection();
			PrimerCollection validPrimerSets = new PrimerCollection();

			PrimerCollection primerSets = new PrimerCollection();

			PrimerCollection nextStepCandidates, stepCandidates;

			PrimerCollection bestPCRPrimerPairs = new PrimerCollection();

			// Lowest score among the kept next-step candidates; 0 while that list is empty.
			double minNextStepScore = 0.0;

			/**************************************************
			 * Are Sequencing primers already set (assembly)
			 * **********************************************/

			bool useSeqPrimers = false;

			// True only when a fixed sequencing primer comes with a fixed PCR primer on the same
			// strand; it is passed to AddValidPrimerSets as ignoreOverhangCheck.
			if (sequencingPrimer != null)
			{
				if (sequencingPrimer.Reverse)
					useSeqPrimers = (reversePrimer != null);
				else
					useSeqPrimers = (forwardPrimer != null);
			}

			try
			{
				// Each search rebuilds all three analysis groups from the child nodes of the
				// stored setup and warnings, replacing whatever the constructor created.
				InitializePCRPrimerDesign(xmlDoc.SelectSingleNode("PCRPrimerDesign"),
					xmlWarnings.SelectSingleNode("PCRPrimerDesign"), assayType);
				InitializeSequencingPrimerDesign(xmlDoc.SelectSingleNode("SequencingPrimerDesign"),
					xmlWarnings.SelectSingleNode("SequencingPrimerDesign"), assayType);
				InitializePrimerSetDesign(xmlDoc.SelectSingleNode("PrimerSetDesign"),
					xmlWarnings.SelectSingleNode("PrimerSetDesign"), assayType);

				/**********************************************************
				 * Generate primer candidates
				 * *******************************************************/

				GeneratePCRPrimerCandidateSet(template, forwardPrimer, reversePrimer,
					forwardPCRRegion, reversePCRRegion, forwardPCRPrimers, reversePCRPrimers, alignOffset);

				GenerateSeqPrimerCandidateSet(template, sequencingPrimer, forwardSeqRegion,
					reverseSeqRegion, generateForwardPrimers, generateReversePrimers, targetRegion,
					targetSequence, alignOffset, validSeqPrimers);

				// uniqueSeqPrimers maps a sequencing primer with no accepted set yet to its best
				// below-threshold set, used as a fallback; chosenSeqPrimers holds sequencing
				// primers already used by an accepted or promoted set. The two never share a key.
				Hashtable uniqueSeqPrimers = new Hashtable(8); // Used for templates with exactly one sequencing primer
				Hashtable chosenSeqPrimers = new Hashtable(8); // Used for tempaltes with exactly one sequencing primer

				// The requested count is capped by the number of possible combinations: 100
				// requested with 3 sequencing, 4 forward and 5 reverse primers gives min(100, 60)
				// = 60.
				int countLimit = int.Parse(xmlDoc.SelectSingleNode("PrimerSetDesign/PrimerSetCount").InnerText);
				countLimit = Math.Min(countLimit, validSeqPrimers.Count * forwardPCRPrimers.Count * reversePCRPrimers.Count);

				// 100 minus the Euclidean length of the first penalty in each list: penalties 3, 4
				// and 12 give sqrt(9 + 16 + 144) = 13, so 87.
				double bestPossibleScore = 100 - Math.Sqrt(
					Math.Pow(((PCRPrimer) forwardPCRPrimers[0]).Penalty, 2) + 
					Math.Pow(((PCRPrimer) reversePCRPrimers[0]).Penalty, 2) +
					Math.Pow(((SequencingPrimer) validSeqPrimers[0]).Penalty, 2));

				// The threshold starts at 95, or 5 below the best possible score when that is
				// lower, never below 0; with 87 it becomes 82.
				double upperLimit = 95;

				if (bestPossibleScore < upperLimit)
					upperLimit = Math.Max(bestPossibleScore - 5, 0);

				// Number of primers from the top of each ordered list used for pairing; each
				// expansion step raises it by one.
				int listOffset = 30;

				#region Try to take the 30 best primer pairs and combine them, 
				// and generate sets from the sequencing primers left
				currentAnalysis = "Combining PCR primers";
				// Reorders (and shortens) the leading primers so consecutive entries spread across
				// priming positions; reverse primers walk the regions in the opposite direction.
				OrderPrimersByRegion(ref forwardPCRPrimers, false);
				OrderPrimersByRegion(ref reversePCRPrimers, true);

				PrimerCollection primerPairsOrdered = new PrimerCollection();
				// With exactly one primer per direction the single pair is fully analysed and all
				// its valid sets are used whatever their score; upperLimit 0 sends the loop
				// straight to its final pass.
				if (forwardPCRPrimers.Count == 1 && reversePCRPrimers.Count == 1)
				{
					PrimerCollection colList = new PrimerCollection();
					colList.Add(new PCRPrimerPair((PCRPrimer) forwardPCRPrimers[0], (PCRPrimer) reversePCRPrimers[0]));
					AnalyzePCRPrimerPairs(colList);
					Console.WriteLine("Number of PCR Primer Pairs: 1");
					AddValidPrimerSets(validSeqPrimers, validPrimerSets, (PCRPrimerPair) colList[0], useSeqPrimers);
					upperLimit = 0;
				}
				else
				{
					// Pairs from the top 30 of each list whose amplicon length lies within the
					// configured bounds.
					primerPairsOrdered = CombinePCRPrimersAuto(forwardPCRPrimers.GetRange(0,Math.Min(listOffset,forwardPCRPrimers.Count)),
						reversePCRPrimers.GetRange(0,Math.Min(listOffset,reversePCRPrimers.Count)), upperLimit);

					// Only pairs scoring above upperLimit are fully analysed and removed from
					// primerPairsOrdered; the rest wait there for lower thresholds.
					bestPCRPrimerPairs = AnalyzeMostPromisingPCRPairsAuto(ref primerPairsOrdered, upperLimit);

					bestPCRPrimerPairs.Sort(new ScoreComparer());

					Console.WriteLine("Number of PCR Primer Pairs: " + primerPairsOrdered.Count);

					// Full analysis can lower a pair's score or drop the pair, so after sorting
					// only the leading pairs still above upperLimit produce sets; consumed pairs
					// are removed and the rest stay for later thresholds.
					int minNr;
					// Only search for possible Primer sets with validPCRPrimerPairs where the score > upperLimit
					for (minNr = 0; minNr < bestPCRPrimerPairs.Count; minNr++)
					{
						PCRPrimerPair pair = (PCRPrimerPair) bestPCRPrimerPairs[minNr];
						if (pair.Score > upperLimit)
						{
							AddValidPrimerSets(validSeqPrimers, validPrimerSets, pair, useSeqPrimers);
						}
						else
							break;
					}
					bestPCRPrimerPairs.RemoveRange(0, minNr);
				}
				Console.WriteLine("Number of Primer Sets: " + validPrimerSets.Count);
				
				#endregion

				#region Partial analysis of current primer set
				currentAnalysis = CREATING_ANALYZING_PRIMER_SETS;
				// Sets start with only the biotinylated-primer duplex and hairpin steps and a
				// penalty that leaves out the sequencing primer; the costly mispriming-based steps
				// run later, one set at a time.
				PartiallyAnalyzePrimerSet(validPrimerSets);

				validPrimerSets.Sort(new ScoreComparer());

				bool createSetsInNextStep = true;

				// Assigning the fields skips the setters, so no timing reset or event happens
				// here; the event is raised explicitly just below. PartiallyAnalyzePrimerSet had
				// reset both to -1.
				this.count = countLimit;
				this.index = 0;

				if (AnalysisProgress != null)
					AnalysisProgress(this, CREATING_ANALYZING_PRIMER_SETS, EventArgs.Empty);

				primerSets = new PrimerCollection(countLimit);
				nextStepCandidates = new PrimerCollection(countLimit + 10);
				// Sets waiting for full analysis at the current threshold; unprocessed ones carry
				// over to the next pass.
				stepCandidates = new PrimerCollection(20000);
				stepCandidates.AddRange(validPrimerSets);
				#endregion

				// upperLimit is only ever assigned values of 0 or more, so this condition stays
				// true and the method leaves the loop by return or exception.
				while (upperLimit >= 0)
				{
					Console.WriteLine("Entering scorelimit : " + upperLimit);
					// At threshold 0 with nothing left to analyse, only the elapsed time is logged
					// before the expand/lower step.
					if (upperLimit == 0 && stepCandidates.Count == 0)
					{
						TimeSpan t = DateTime.Now - t0;
						Console.WriteLine(t.ToString());
					}
					else
					{
						stepCandidates.Sort(new ScoreComparer());

						PrimerCollection uniqueCandidates = new PrimerCollection(500);
						// Records PCR primers given mispriming analysis during this pass; a new
						// table per pass means only sets sharing a primer analysed in this pass
						// get the recheck.
						Hashtable analyzedPCRPrimers = new Hashtable(60);

						while (stepCandidates.Count > 0)
						{
							// The head of the sorted list is taken each time; the pass ends at the
							// first head below upperLimit.
							PrimerSet set = (PrimerSet) stepCandidates[0];
							if (set.Score < upperLimit)
								break;

							// A shared primer analysed earlier in this pass may have lowered this
							// set's score. If the recomputed partial score drops below the
							// threshold, the set is parked in uniqueCandidates and rejoins
							// stepCandidates after the pass.
							if (analyzedPCRPrimers.ContainsKey(set.PCRPrimers.ForwardPrimer) ||
								analyzedPCRPrimers.ContainsKey(set.PCRPrimers.ReversePrimer))
							{
								set.CalculatePenaltyWithoutSequencingPrimer();
								if (set.Score < upperLimit)
								{
									uniqueCandidates.Add(set);
									stepCandidates.Remove(set);
									continue;
								}
							}

							// A missing "MisprimingAnalysis" result marks a PCR primer that has
							// not been analysed yet. Each PCR primer is analysed once, and it is
							// recorded in analyzedPCRPrimers so sets sharing it get the recheck above.
							if (set.PCRPrimers.ForwardPrimer.AnalysisResult["MisprimingAnalysis"] == null)
							{
								MisprimingAnalyzePCRPrimer(set, false, template, false, alignOffset);
								analyzedPCRPrimers.Add(set.PCRPrimers.ForwardPrimer, null);
							}
							if (set.PCRPrimers.ReversePrimer.AnalysisResult["MisprimingAnalysis"] == null)
							{
								MisprimingAnalyzePCRPrimer(set, true, template, false, alignOffset);
								analyzedPCRPrimers.Add(set.PCRPrimers.ReversePrimer, null);
							}

							// Set-level steps are gated here on a weight of at least 0, and their
							// results are computed once per set.
							if (setMIA.ScoreWeight >= 0)
							{
								if (set.AnalysisResult["MisprimingInclusionAnalysis"] == null)
								{
									AnalysisStepResult stepResult = setMIA.Analyze(set, template, seqMPA, false);
									if (stepResult != null)
									{
										set.AddAnalysisResult(stepResult);
									}
								}
							}

							if (setTLA.ScoreWeight >= 0)
							{
								if (set.AnalysisResult["TemplateLoopAnalysis"] == null)
								{
									AnalyzeTemplateLoop(set);
								}
							}

							// Full penalty including all results gathered so far; it decides
							// acceptance at the current threshold.
							set.CalculatePenalty();
							stepCandidates.Remove(set);

							if (set.Score >= upperLimit)
							{
								primerSets.Add(set);

								// An accepted set's sequencing primer no longer needs a fallback
								// and is marked as chosen.
								if (uniqueSeqPrimers.ContainsKey(set.SequencingPrimer))
									uniqueSeqPrimers.Remove(set.SequencingPrimer);

								if (!chosenSeqPrimers.ContainsKey(set.SequencingPrimer))
									chosenSeqPrimers.Add(set.SequencingPrimer, set);
							
								// Assigning Index raises AnalysisProgress through the setter;
								// count is reassigned through the field so timing is not reset.
								currentAnalysis = "Total primer sets found: " + primerSets.Count;
								this.count = countLimit;
								this.Index = primerSets.Count;

								// Results go out on every 20th set and when the limit is reached,
								// e.g. at 20, 40 and 50 for a limit of 50.
								if (primerSets.Count % 20 == 0 || primerSets.Count == countLimit)
									SendAnalysisProgressResults(primerSets);
							}
							else
							{
								// Below-threshold set: if its sequencing primer is unchosen and
								// new, it becomes the fallback and goes no further. If it beats
								// the stored fallback (lower penalty, or equal penalty and lower
								// PCR pair penalty), it replaces it and the displaced set moves
								// on. Otherwise the set itself moves on to the next-step
								// candidates.
								PrimerSet otherSet = null;
								bool unique = false;

								if (!chosenSeqPrimers.ContainsKey(set.SequencingPrimer))
								{
									if (uniqueSeqPrimers.ContainsKey(set.SequencingPrimer))
									{
										otherSet = (PrimerSet) uniqueSeqPrimers[set.SequencingPrimer];
										if (otherSet != null)
										{
											if (otherSet.Penalty > set.Penalty)
											{
												uniqueSeqPrimers[set.SequencingPrimer] = set;
												unique = true;
											}
											else if (otherSet.Penalty == set.Penalty && otherSet.PCRPrimers.Penalty > set.PCRPrimers.Penalty)
											{
												uniqueSeqPrimers[set.SequencingPrimer] = set;
												unique = true;
											}
										}
									}
									else
									{
										uniqueSeqPrimers.Add(set.SequencingPrimer, set);
										unique = true;
										otherSet = null;
									}
								}

								// When a fallback was replaced, the displaced older set is the one
								// considered for the next-step list.
								if (unique && otherSet != null)
									set = otherSet;

								if (!unique || otherSet != null)
								{
									// Sets above the current worst kept score always enter; weaker
									// ones enter only while candidates plus accepted sets are
									// under countLimit.
									if (set.Score > minNextStepScore)
									{
										nextStepCandidates.Add(set);
									}
									else
									{
										if (nextStepCandidates.Count + primerSets.Count < countLimit)
											nextStepCandidates.Add(set);
									}

									// Keeps at most countLimit - primerSets.Count candidates: with
									// limit 50 and 45 accepted, a list of 7 is cut to its first 5.
									if (nextStepCandidates.Count > countLimit - primerSets.Count)
									{
										nextStepCandidates.Sort(new ScoreComparer());
										// Only the best candidates that still fit are kept.
										// minNextStepScore is set to the worst remaining score, so
										// weaker sets are only admitted while the list has free
										// room.
										nextStepCandidates.RemoveRange(countLimit - primerSets.Count, nextStepCandidates.Count - countLimit + primerSets.Count);
									}

									// After sorting, the last entry is the admission bar used by
									// the check above.
									if (nextStepCandidates.Count > 0)
									{
										nextStepCandidates.Sort(new ScoreComparer());
										minNextStepScore = ((PrimerSet) nextStepCandidates[nextStepCandidates.Count - 1]).Score;
									}
									else
										minNextStepScore = 0.0;
								}
							}

							// Accepted sets plus one fallback per unchosen sequencing primer now
							// fill the limit, so the fallbacks are appended and the sorted result
							// returned; e.g. limit 20 with 17 accepted and 3 fallbacks.
							if (primerSets.Count + uniqueSeqPrimers.Count == countLimit)
							{
								if (uniqueSeqPrimers.Count > 0)
								{
									foreach (DictionaryEntry kvp in uniqueSeqPrimers)
									{
										PrimerSet fallbackSet = (PrimerSet) kvp.Value;
										if (fallbackSet != null)
											primerSets.Add(fallbackSet);
									}
								}
								primerSets.Sort(new ScoreComparer());
								TimeSpan t = DateTime.Now - t0;
								Console.WriteLine(t.ToString());
								return primerSets;
							}
						}

						#region Do additional analysis on primer sets with score above the penalty limit
						// Sets left below the threshold that share a primer analysed in this pass
						// get their partial score refreshed so the next sort uses the new results;
						// the parked sets then rejoin.
						foreach (PrimerSet set in stepCandidates)
						{
							if (analyzedPCRPrimers.ContainsKey(set.PCRPrimers.ForwardPrimer) ||
								analyzedPCRPrimers.ContainsKey(set.PCRPrimers.ReversePrimer))
							{
								set.CalculatePenaltyWithoutSequencingPrimer();
							}
						}
						stepCandidates.AddRange(uniqueCandidates);
						uniqueCandidates.Clear();
						#endregion
					}

					#region Calculates new combinations of PCR primers
					PrimerCollection fwdPCRPrimerPairsToAnalyze = new PrimerCollection();
					PrimerCollection revPCRPrimerPairsToAnalyze = new PrimerCollection();

					// Dynamically alters lower limit based
					currentAnalysis = "Creating primer sets over score threshold " + Math.Max(0, upperLimit).ToString("0");
					// Expansion step: listOffset goes from 30 to 31, so forward primer 31 is
					// paired with reverse primers 0 to 30 and reverse primer 31 with forward
					// primers 0 to 30. The new pairs are queued for the pair analysis below, and
					// the next iteration lowers the threshold instead.
					if (createSetsInNextStep)
					{
						createSetsInNextStep = false;
						listOffset = listOffset + 1;

						if (listOffset < forwardPCRPrimers.Count)
						{
							PCRPrimer fwdPrimer = (PCRPrimer) forwardPCRPrimers[listOffset];
							fwdPCRPrimerPairsToAnalyze.Add(fwdPrimer);
							// The variable now holds the pairs built from the single primer, not
							// the primer itself.
							fwdPCRPrimerPairsToAnalyze = CombinePCRPrimersAuto(fwdPCRPrimerPairsToAnalyze,
								reversePCRPrimers.GetRange(0,Math.Min(listOffset,reversePCRPrimers.Count)),upperLimit);
						}

						if (listOffset < reversePCRPrimers.Count)
						{
							PCRPrimer revPrimer = (PCRPrimer) reversePCRPrimers[listOffset];
							
							revPCRPrimerPairsToAnalyze.Add(revPrimer);
							revPCRPrimerPairsToAnalyze = CombinePCRPrimersAuto
								(forwardPCRPrimers.GetRange(0,Math.Min(listOffset,forwardPCRPrimers.Count)), revPCRPrimerPairsToAnalyze, upperLimit);
						}

						primerPairsOrdered.AddRange(fwdPCRPrimerPairsToAnalyze);
						primerPairsOrdered.AddRange(revPCRPrimerPairsToAnalyze);
					}
					else
					{
						// Lowering step: the threshold drops by 5 but not below 0, e.g. 82 to 77
						// or 3 to 0.
						double oldLower = upperLimit;
						upperLimit = Math.Max(0, upperLimit - 5);
						currentAnalysis = "Setting lower threshold to " + Math.Max(upperLimit, 0).ToString("0");
						createSetsInNextStep = true;

						// Normal lowering; the else branch runs only when the threshold was
						// already 0 and stays 0, which is the final pass.
						if (upperLimit != 0.0 || oldLower != 0.0)
						{
							// Fallbacks above the new threshold are promoted to results and marked
							// chosen. They are removed from uniqueSeqPrimers in a separate loop
							// because a Hashtable cannot be changed while it is enumerated.
							if (uniqueSeqPrimers.Count > 0)
							{
								foreach (DictionaryEntry kvp in uniqueSeqPrimers)
								{
									PrimerSet set = (PrimerSet) kvp.Value;
									if (primerSets.Count == countLimit)
										break;

									if (set.Score > upperLimit)
									{
										primerSets.Add(set);
										chosenSeqPrimers.Add((SequencingPrimer) kvp.Key, null);
									}
								}

								foreach (DictionaryEntry kvp in chosenSeqPrimers)
								{
									if (uniqueSeqPrimers.ContainsKey((SequencingPrimer) kvp.Key))
									{
										uniqueSeqPrimers.Remove((SequencingPrimer) kvp.Key);
									}
								}
							}

							// Next-step candidates above the new threshold are promoted in score
							// order. idx counts promotions, and the limit check includes the
							// remaining fallbacks so room stays reserved for them. The local count
							// is the candidate count before promotion, separate from the field
							// this.count.
							if (nextStepCandidates.Count > 0)
							{
								nextStepCandidates.Sort(new ScoreComparer());
								int idx = 0;
								int count = nextStepCandidates.Count;
								PrimerSet set = (PrimerSet) nextStepCandidates[idx];

								while (set.Score > upperLimit)
								{
									idx += 1;
									if (uniqueSeqPrimers.ContainsKey(set.SequencingPrimer))
										uniqueSeqPrimers.Remove(set.SequencingPrimer);

									if (!chosenSeqPrimers.ContainsKey(set.SequencingPrimer))
										chosenSeqPrimers.Add(set.SequencingPrimer, set);

									if (primerSets.Count + uniqueSeqPrimers.Count + idx >= countLimit)
										break;

									if (idx >= count)
										break;

									set = (PrimerSet) nextStepCandidates[idx];
								}

								if (idx > 0)
								{
									primerSets.AddRange(nextStepCandidates.GetRange(0, idx));
									nextStepCandidates.RemoveRange(0, idx);
									currentAnalysis = "Total primer sets found: " + primerSets.Count;
									this.count = countLimit;
									this.Index = primerSets.Count;

									// Results are sent when the promotion crosses a multiple of
									// 20: 38 sets plus 4 promoted gives 42/20 = 2 against 38/20 =
									// 1.
									if (primerSets.Count < count && primerSets.Count / 20 > (primerSets.Count - idx) / 20)
									{
										primerSets.Sort(new ScoreComparer());
										SendAnalysisProgressResults(primerSets);
									}
								}

								if (nextStepCandidates.Count > 0)
								{
									nextStepCandidates.Sort(new ScoreComparer());
									minNextStepScore = ((PrimerSet) nextStepCandidates[nextStepCandidates.Count - 1]).Score;
								}
								else
									minNextStepScore = 0.0;
							}

							// Same fill-and-return exit as inside the pass, here also sending the
							// final list.
							if (primerSets.Count + uniqueSeqPrimers.Count == countLimit)
							{
								if (uniqueSeqPrimers.Count > 0)
								{
									foreach (DictionaryEntry kvp in uniqueSeqPrimers)
									{
										PrimerSet fallbackSet = (PrimerSet) kvp.Value;
										if (fallbackSet != null)
											primerSets.Add(fallbackSet);
									}
								}
								primerSets.Sort(new ScoreComparer());

								SendAnalysisProgressResults(primerSets);

								TimeSpan t = DateTime.Now - t0;
								Console.WriteLine(t.ToString());
								return primerSets;
							}
						}
						else
						{
							// More SeqPrimers than nessecary
							if (uniqueSeqPrimers.Count > 0)
							{
								foreach (DictionaryEntry kvp in uniqueSeqPrimers)
								{
									PrimerSet set = (PrimerSet) kvp.Value;
									if (primerSets.Count == countLimit)
										break;

									if (set != null)
										primerSets.Add(set);
								}
							}

							if (nextStepCandidates.Count > 0)
							{
								nextStepCandidates.Sort(new ScoreComparer());
								int idx = 0;
								int count = nextStepCandidates.Count;
								PrimerSet set = (PrimerSet) nextStepCandidates[idx];
								
								while (true)
								{
									idx += 1;
									if (uniqueSeqPrimers.ContainsKey(set.SequencingPrimer))
										uniqueSeqPrimers.Remove(set.SequencingPrimer);

									if (!chosenSeqPrimers.ContainsKey(set.SequencingPrimer))
										chosenSeqPrimers.Add(set.SequencingPrimer, set);

									if (primerSets.Count + idx >= countLimit)
										break;

									if (idx >= count)
										break;

									set = (PrimerSet) nextStepCandidates[idx];
								}

								if (idx > 0)
								{
									primerSets.AddRange(nextStepCandidates.GetRange(0, idx));
									nextStepCandidates.RemoveRange(0, idx);
									currentAnalysis = "Total primer sets found: " + primerSets.Count;
									this.count = countLimit;
									this.Index = primerSets.Count;

									if (primerSets.Count < count && primerSets.Count / 20 > (primerSets.Count - idx) / 20)
									{
										primerSets.Sort(new ScoreComparer());
										SendAnalysisProgressResults(primerSets);
									}
								}
							}

							// Remaining step candidates get the same full analysis as in the main
							// pass before being added, until the limit is reached or the list runs
							// out.
							for (int i = 0; primerSets.Count < countLimit && i < stepCandidates.Count; i++)
							{
								PrimerSet set = (PrimerSet) stepCandidates[i];

								if (set.PCRPrimers.ForwardPrimer.AnalysisResult["MisprimingAnalysis"] == null)
									MisprimingAnalyzePCRPrimer(set, false, template, false, alignOffset);
								if (set.PCRPrimers.ReversePrimer.AnalysisResult["MisprimingAnalysis"] == null)
									MisprimingAnalyzePCRPrimer(set, true, template, false, alignOffset);

								if (setMIA.ScoreWeight >= 0)
								{
									if (set.AnalysisResult["MisprimingInclusionAnalysis"] == null)
									{
										AnalysisStepResult stepResult = setMIA.Analyze(set, template, seqMPA, false);
										if (stepResult != null)
										{
											set.AddAnalysisResult(stepResult);
										}
									}
								}
								
								if (set.AnalysisResult["TemplateLoopAnalysis"] == null)
								{
									AnalyzeTemplateLoop(set);
								}

								set.CalculatePenalty();
								primerSets.Add(set);
							}
							primerSets.Sort(new ScoreComparer());

							TimeSpan t = DateTime.Now - t0;
							Console.WriteLine(t.ToString());
							return primerSets;
						}
					}

					#endregion

					#region Analyses the primer pairs which was not previously analyzed due to low score
					// Pairs held back from earlier thresholds get their penalties recomputed
					// before they are merged and sorted with the newly analysed pairs.
					foreach (PCRPrimerPair newPair in bestPCRPrimerPairs)
					{
						newPair.CalculatePenalty();
					}

					// Pending pairs that now score above the lowered threshold are fully analysed
					// and merged in.
					bestPCRPrimerPairs.AddRange(AnalyzeMostPromisingPCRPairsAuto(ref primerPairsOrdered, upperLimit));
			
					bestPCRPrimerPairs.Sort(new ScoreComparer());
					PrimerCollection newSets = new PrimerCollection();

					int scoreStopIndex = 0;
					
					// Only search for possible Primer sets with validPCRPrimerPairs where the score > upperLimit
					for (scoreStopIndex = 0; scoreStopIndex < bestPCRPrimerPairs.Count; scoreStopIndex++)
					{
						PCRPrimerPair pair = (PCRPrimerPair) bestPCRPrimerPairs[scoreStopIndex];
						
						if (!(pair.Score > upperLimit))
							break;

						AddValidPrimerSets(validSeqPrimers, newSets, pair, useSeqPrimers);
						
					}
					bestPCRPrimerPairs.RemoveRange(0, scoreStopIndex);

					// Do partial analysis on primersets
					PartiallyAnalyzePrimerSet(newSets);

					stepCandidates.AddRange(newSets);

					Console.WriteLine("Number of Primer Sets: " + newSets.Count);
					#endregion
				}
			}
			catch (Exception ex)
			{
				// A thread abort, possibly wrapped as an inner exception, is absorbed once some
				// sets exist: Thread.ResetAbort cancels it and the partial, sorted result is
				// returned. Otherwise the exception propagates.
				if (ex.GetBaseException() is ThreadAbortException && primerSets.Count > 0)
				{
					primerSets.Sort(new ScoreComparer());
					Thread.ResetAbort();
					TimeSpan t = DateTime.Now - t0;
					Console.WriteLine(t.ToString());
					return primerSets;
				}
				throw;
			}
			primerSets.Sort(new ScoreComparer());
			TimeSpan t1 = DateTime.Now - t0;
			Console.WriteLine(t1.ToString());
			return primerSets;
		}

		// Helper fuction to just make the first part of the GenerateAndAnalyzePrimerSets function a bit shorter
		private void AddValidPrimerSets(PrimerCollection sequencingPrimers, PrimerCollection primerSets, PCRPrimerPair pair, bool ignoreOverhangCheck)
		{
			foreach (SequencingPrimer seq in sequencingPrimers)
			{
				int overHang;
				if (seq.Reverse)
					overHang = pair.ReversePrimer.GlobalPrimingPosition - seq.GlobalPrimingPosition;
				else
					overHang = seq.GlobalPrimingPosition + seq.Length - (pair.ForwardPrimer.GlobalPrimingPosition + pair.ForwardPrimer.Length);
			
				if (ignoreOverhangCheck || overHang >= minSeqPCROverhang)
				{
					PrimerSet set = new PrimerSet(pair, seq);
					if (set.ValidSet)
					{
						primerSets.Add(set);
					}
				}
			}
		}

		/// <summary>
		/// Uses the given sequencing primer as the only candidate, or generates candidates from the
		/// SequencingPrimerDesign settings with the sequencing validator; an empty result throws
		/// PyroException.
		/// </summary>
		private void GenerateSeqPrimerCandidateSet(Template template, SequencingPrimer sequencingPrimer,
			Region forwardSeqRegion, Region reverseSeqRegion, bool generateForwardPrimers,
			bool generateReversePrimers, Region targetRegion, Telvonix.SequenceFramework.Sequence.Sequence targetSequence,
			int alignOffset, PrimerCollection sequencingPrimers)
		{
			// Is Sequencing primer set?
			if (sequencingPrimer == null)
			{
				PrimerCandidateGenerator sequencingPrimerGenerator = new PrimerCandidateGenerator(
					xmlDoc.SelectSingleNode("SequencingPrimerDesign"), 
					xmlDoc.SelectSingleNode("SequencingPrimerDesign/GeneralSettings"),
					xmlWarnings.SelectSingleNode("SequencingPrimerDesign"), assayType, alignOffset);
				// Generator progress is relayed through OnAnalysisProgress under this controller's
				// event.
				sequencingPrimerGenerator.AnalysisProgress += OnAnalysisProgress;

				PrimerCollection sp = sequencingPrimerGenerator.GenerateSequencingPrimers(template,
					generateForwardPrimers, generateReversePrimers, forwardSeqRegion,
					reverseSeqRegion, targetRegion, targetSequence, this.seqPrimerValidator);

				sequencingPrimers.AddRange(sp);
			}
			else
			{
				sequencingPrimers.Add(sequencingPrimer);
			}

			if(sequencingPrimers.Count == 0)
			{
				throw new PyroException("Could not generate any sequencing primers. Please try again with " +
					"other settings.");
			}
		}

        /// <summary>
        /// One generator builds both directions from the PCRPrimerDesign settings; a given primer
        /// replaces generation for its direction, and an empty list in either direction throws
        /// PyroException.
        /// </summary>
        private void GeneratePCRPrimerCandidateSet(Template template, PCRPrimer forwardPrimer,
            PCRPrimer reversePrimer, Region forwardPCRRegion, Region reversePCRRegion,
            PrimerCollection forwardPCRPrimers, PrimerCollection reversePCRPrimers, int alignOffset)
        {
            PrimerCandidateGenerator cg = new PrimerCandidateGenerator(
                xmlDoc.SelectSingleNode("PCRPrimerDesign"),
                xmlDoc.SelectSingleNode("PCRPrimerDesign/GeneralSettings"),
                xmlWarnings.SelectSingleNode("PCRPrimerDesign"), assayType, alignOffset);
            cg.AnalysisProgress += OnAnalysisProgress;
			// The generator gets a reference to this controller before generating.
			cg.analysisController = this;

            if (forwardPrimer == null)
            {
                PrimerCollection fp = cg.GeneratePCRPrimers(template, true, false, forwardPCRRegion,
                    reversePCRRegion, this.pcrPrimerValidator);
                forwardPCRPrimers.AddRange(fp);
            }
            else
            {
                forwardPCRPrimers.Add(forwardPrimer);
            }

            if (forwardPCRPrimers.Count == 0)
            {
                throw new PyroException("Could not generate any forward PCR primer. Please try again with "
                    + "other settings and/or longer sequence.");
            }

            // Is reverse primer set?
            if (reversePrimer == null)
            {
                PrimerCollection rp = cg.GeneratePCRPrimers(template, false, true, forwardPCRRegion,
                    reversePCRRegion, this.pcrPrimerValidator);
                reversePCRPrimers.AddRange(rp);
            }
            else
            {
                reversePCRPrimers.Add(reversePrimer);
            }

            if (reversePCRPrimers.Count == 0)
            {
                throw new PyroException("Could not generate any reverse PCR primers. Please try again with "
                    + "other settings and/or longer sequence.");
            }
        }

		/// <summary>
		/// The handler receives the caller's collection itself, which the search keeps adding to
		/// and sorting afterwards.
		/// </summary>
		private void SendAnalysisProgressResults(PrimerCollection p)
		{
			if (AnalysisProgressResults != null)
				AnalysisProgressResults(p);
		}

		/// <summary>
		/// Builds every forward-by-reverse pair whose amplicon length lies in the inclusive range
		/// from the MinAmpliconLength and MaxAmpliconLength settings: with 80 and 200, a 150-base
		/// amplicon is kept and a 220-base one dropped. Both settings are read on each call and
		/// must be present and numeric.
		/// </summary>
		private PrimerCollection CombinePCRPrimersAuto(ArrayList fwd, ArrayList rev, double lowerScoreLimit)
		{
			int lowerLength = int.Parse(xmlDoc.SelectSingleNode("PCRPrimerDesign/GeneralSettings/MinAmpliconLength").InnerText);
            int upperLength = int.Parse(xmlDoc.SelectSingleNode("PCRPrimerDesign/GeneralSettings/MaxAmpliconLength").InnerText);
					
			PrimerCollection primerPairs = new PrimerCollection();

			foreach (PCRPrimer fwdPrimer in fwd)
			{
				foreach (PCRPrimer revPrimer in rev)
				{
					PCRPrimerPair pair = new PCRPrimerPair(fwdPrimer, revPrimer);
					if (pair.Amplicon.Length >= lowerLength && 
						pair.Amplicon.Length <= upperLength)
					{
						primerPairs.Add(pair);
					}
				}
			}
            return primerPairs;
		}

        /// <summary>
        /// Same pairing and amplicon-length filter as the three-argument overload.
        /// </summary>
        private PrimerCollection CombinePCRPrimersAuto(ArrayList fwd, ArrayList rev, double lowerScoreLimit, double upperScoreLimit)
        {
            int lowerLength = int.Parse(xmlDoc.SelectSingleNode("PCRPrimerDesign/GeneralSettings/MinAmpliconLength").InnerText);
            int upperLength = int.Parse(xmlDoc.SelectSingleNode("PCRPrimerDesign/GeneralSettings/MaxAmpliconLength").InnerText);

            PrimerCollection primerPairs = new PrimerCollection();

            foreach (PCRPrimer fwdPrimer in fwd)
            {
                foreach (PCRPrimer revPrimer in rev)
                {
                    PCRPrimerPair pair = new PCRPrimerPair(fwdPrimer, revPrimer);
                    if (pair.Amplicon.Length >= lowerLength &&
                        pair.Amplicon.Length <= upperLength)
                    {
                        primerPairs.Add(pair);
                    }
                }
            }
            return primerPairs;
        }

        /// <summary>
        /// Computes every pair's penalty, sorts, and counts the leading pairs scoring above
        /// lowerScoreLimit. Those are cut out of the ref list and fully analysed, so afterwards the
        /// input holds only the pairs not yet taken. Pairs hitting a stop criterion during full
        /// analysis are dropped from the returned list.
        /// </summary>
        private PrimerCollection AnalyzeMostPromisingPCRPairsAuto(ref PrimerCollection allPrimerPairsGenerated, double lowerScoreLimit)
        {
            foreach (PCRPrimerPair pair in allPrimerPairsGenerated)
            {
                pair.CalculatePenalty();
            }

            ScoreComparer sc = new ScoreComparer();
            allPrimerPairsGenerated.Sort(sc);
            PrimerCollection primerPairs = new PrimerCollection();
            int i = 0;

            foreach (PCRPrimerPair pair in allPrimerPairsGenerated)
            {
                if (pair.Score > lowerScoreLimit)
                    i++; 
                else
                    break;
            }

            if (i > 0)
            {
                primerPairs.AddRange(allPrimerPairsGenerated.GetRange(0,i));
                allPrimerPairsGenerated.RemoveRange(0,i);
                AnalyzePCRPrimerPairsAuto(primerPairs);
            }

            return primerPairs;
        }

		/// <summary>
		/// Lists of one primer stay as they are. Otherwise cap = min(Count - 1, 50), and if the
		/// primer at cap has a positive penalty, the first cap primers are ordered. If not, the
		/// count extends forward while penalties are 0, stopping at the last index. The list is
		/// replaced by the reordered result, which holds only those nrToOrder primers: 200 primers
		/// with a positive penalty at index 50 leave 50.
		/// </summary>
		private static void OrderPrimersByRegion(ref PrimerCollection PCRPrimers, bool reverse)
		{
			if (PCRPrimers.Count != 1)
			{
				int cap = Math.Min(PCRPrimers.Count - 1, 50);
				int nrToOrder;

				if (((PCRPrimer)PCRPrimers[cap]).Penalty > 0)
				{
					nrToOrder = cap;
				}
				else
				{
					// Finds out the number of primers with score 0
					nrToOrder = cap;
					int count = PCRPrimers.Count;
					while (((PCRPrimer)PCRPrimers[nrToOrder]).Penalty == 0)
					{
						nrToOrder += 1;
						if (nrToOrder == count)
						{
							nrToOrder -= 1;
							break;
						}
					}
				}
				PrimerCollection toOrder = new PrimerCollection();
				toOrder.AddRange(PCRPrimers.GetRange(0,nrToOrder));
				PCRPrimers = OrderPrimersByRegion(toOrder, nrToOrder, reverse);
			}
		}


		/// <summary>
		/// Finds the lowest and highest priming positions, splits that span into 30 equal regions,
		/// and lets the helper pick primers one region at a time; anything the helper leaves is
		/// appended in its existing order.
		/// </summary>
		private static PrimerCollection OrderPrimersByRegion(PrimerCollection Primers, int nrToOrder, bool reverse)
		{
			PrimerCollection OrderedPrimers = new PrimerCollection();
			PrimerCollection unOrderedPrimers = new PrimerCollection(Primers);

			int UpperLimit = Int32.MinValue;
			int LowerLimit = Int32.MaxValue;
			int nrRegions = 30;

			int globPos;

			// Gets upper and lower limit of the primers
			foreach (Primer primer in unOrderedPrimers)
			{
				globPos = primer.GlobalPrimingPosition;
				if (globPos > UpperLimit)
					UpperLimit = globPos;
				if (globPos < LowerLimit)
					LowerLimit = globPos;
			}

			int Index = 0; // This is to keep track of the point where we need to stop looking forward

			// Orders the primers
			OrderPrimersByRegion(ref unOrderedPrimers, ref OrderedPrimers, LowerLimit, UpperLimit, nrRegions, Index, nrToOrder,reverse);

			// adds the rest to the primerlist
			int count;
			Primer primer1;
			for(Index = 0, count = unOrderedPrimers.Count; Index < count; Index++)
			{
				primer1 = (Primer)unOrderedPrimers[Index];
				OrderedPrimers.Add(primer1);
				unOrderedPrimers.Remove(primer1);
			}
			return OrderedPrimers;
		}

		/// <summary>
		/// Walks the regions round-robin, taking from each region the first remaining primer whose
		/// position lies in it. Forward lists start at the top region and step down, wrapping from
		/// 0 to 29; reverse lists start at region 0 and step up. Positions 100 to 400 give regions
		/// of 10, so region 0 is [100, 110) and region 29 [390, 401).
		/// </summary>
		private static void OrderPrimersByRegion(ref PrimerCollection unOrderedPrimers, ref PrimerCollection OrderedPrimers, int lowerLimit, int upperLimit, int nrRegions, int index, int nrToOrder,bool reverse)
		{
			int NrOfPrimersAdded = 0; 
			
			int regionIndex = nrRegions - 1;
			if (reverse)
				regionIndex = 0;

			double lowerBound = 0;
			double upperBound = 0;
			double regionLength = 0;
			regionLength = (upperLimit - lowerLimit) / (double)nrRegions;

			int position;
			bool[] regionHasPrimers = new bool[nrRegions];
			for(int i = 0; i < nrRegions; i++)
			{
				regionHasPrimers[i] = true;
			}
			bool stopSearch = false;
			while(NrOfPrimersAdded < nrToOrder)
			{
				if(regionHasPrimers[regionIndex])
				{
					lowerBound = lowerLimit + regionIndex * regionLength;
					upperBound = lowerBound + regionLength;
					// The top region's bound is raised past upperLimit so the primer at the
					// highest position falls inside it.
					if (nrRegions - 1 == regionIndex)
						upperBound = upperLimit + 1;

					Primer primer;
					// Taken primers are removed, so from index the list holds exactly the
					// nrToOrder - NrOfPrimersAdded primers still to place.
					for (int i = index; i < index + (nrToOrder - NrOfPrimersAdded); i++)
					{
						primer = (Primer)unOrderedPrimers[i];
						position = primer.GlobalPrimingPosition;

						if (lowerBound <= position && position < upperBound)
						{
							OrderedPrimers.Add(primer);
							unOrderedPrimers.Remove(primer);
							NrOfPrimersAdded += 1;
							stopSearch = true;
							break;
						}
					}
					// A region with no matching primer is switched off and skipped on later
					// rounds.
					if (!stopSearch)
						regionHasPrimers[regionIndex] = false;
				}
				
				if (reverse)
				{
					if (regionIndex == nrRegions - 1)
						regionIndex = 0;
					else
						regionIndex = regionIndex + 1;

				}
				else if (regionIndex == 0)
					regionIndex = nrRegions - 1;
				else
					regionIndex = regionIndex - 1;

				stopSearch = false;
			}
		}

		/// <summary>
		/// Runs every enabled single-primer PCR step on each primer in the order set by
		/// PrimerLengthComparer, adding all results including mispriming; steps with ScoreWeight -1
		/// are skipped. Progress advances once per primer and is reset silently at the end.
		/// </summary>
		public void AnalyzePCRPrimers(PrimerCollection p, Template t, bool autoPosition, int alignOffset)
		{
			this.Count = p.Count; 
			this.Index = 0;
			
			DateTime t0 = DateTime.Now;

			p.Sort(new PrimerLengthComparer(-1.0));

			foreach (PCRPrimer prim in p)
			{
				AnalyzeMisPriming(prim, t, autoPosition, pcrMPA, true, alignOffset);
				AnalyzeMeltingTemperature(prim);
				AnalyzeComplementarity(prim, t, this.pcrCA);
				AnalyzeDuplex(prim, prim);
				AnalyzeHairpinLoop(prim);
				
				if (pcrPLA.ScoreWeight != -1)
					prim.AddAnalysisResult(pcrPLA.Analyze(prim));

				if (pcrPESA.ScoreWeight != -1)
					prim.AddAnalysisResult(pcrPESA.Analyze(prim));

				this.Index += 1;
			}
			TimeSpan t1 = DateTime.Now - t0;
			Console.WriteLine(t1.ToString());

			this.count = -1;
			this.index = -1;
		}

        /// <summary>
        /// Staged check for one PCR primer: returns false as soon as end stability, self-duplex or
        /// hairpin reaches a penalty of 75. Later steps and CalculatePenalty are then skipped;
        /// otherwise it adds the length result and computes the penalty.
        /// </summary>
        public bool AnalyzePCRPrimerAuto(Primer obj)
        {
            AnalyzeMeltingTemperature(obj);

            if (pcrPESA.ScoreWeight != -1)
            {
                obj.AddAnalysisResult(pcrPESA.Analyze(obj));

                if (((AnalysisStepResult)obj.AnalysisResult["PrimerEndStabilityAnalysis"]).Penalty >= 75)
                    return false;
            }
            AnalyzeDuplex(obj, obj);

            if(((AnalysisStepResult)obj.AnalysisResult["DuplexFormationAnalysis"]).Penalty >= 75)
                return false;

            AnalyzeHairpinLoop(obj);

            if (((AnalysisStepResult)obj.AnalysisResult["HairpinLoopAnalysis"]).Penalty >= 75)
                return false;

            if (pcrPLA.ScoreWeight != -1)
                obj.AddAnalysisResult(pcrPLA.Analyze(obj));

            obj.CalculatePenalty();

            return true;
        }

		/// <summary>
		/// Runs mispriming (results added) and template complementarity on the forward or reverse
		/// PCR primer of the set; the return value is false in every case and the calls in this
		/// file ignore it.
		/// </summary>
		public bool MisprimingAnalyzePCRPrimer(PrimerSet p, bool reverse, Template t, bool autoPosition, int alignOffset)
		{
			PCRPrimer obj;
			if (reverse)
				obj = p.PCRPrimers.ReversePrimer;
			else
				obj = p.PCRPrimers.ForwardPrimer;

			AnalyzeMisPriming(obj, t, autoPosition, pcrMPA, true, alignOffset);
			AnalyzeComplementarity(obj, t, pcrCA);
			return false;
		}

		/// <summary>
		/// Runs every enabled pair step on each pair with no early stop; pair penalties are not
		/// recomputed here.
		/// </summary>
		public void AnalyzePCRPrimerPairs(PrimerCollection p)
		{
			this.Count = p.Count; 
			this.Index = 0;
			foreach (PCRPrimerPair pair in p)
			{
                if (pcrPairMTDA.ScoreWeight != -1)
                    pair.AddAnalysisResult(pcrPairMTDA.Analyze(pair));

				AnalyzeDuplex(pair);

				if (pcrPairALA.ScoreWeight != -1)
					pair.AddAnalysisResult(pcrPairALA.Analyze(pair)); 

				if (pcrPairGCCA.ScoreWeight != -1)
					pair.AddAnalysisResult(pcrPairGCCA.Analyze(pair));

				this.Index += 1;
			}

			this.count = -1;
			this.index = -1;
		}

        /// <summary>
        /// Stops analysing a pair once its melting-temperature difference penalty reaches 100 or
        /// its GC penalty reaches 99; such pairs are collected and removed after the indexed loop.
        /// Surviving pairs get duplex and amplicon-length results and a fresh penalty.
        /// </summary>
        public void AnalyzePCRPrimerPairsAuto(PrimerCollection p)
        {
            this.Count = p.Count;
            this.Index = 0;

            ArrayList remPairs = new ArrayList();
            PCRPrimerPair pair;
            for (int i = 0; i < p.Count ; i++)
            {
                bool stopAnalysis = false;

                pair= (PCRPrimerPair)p[i];

                if (pcrPairMTDA.ScoreWeight != -1)
                {
                    pair.AddAnalysisResult(pcrPairMTDA.Analyze(pair));

                    // If stop criteria we stop further analysis
                    if (((AnalysisStepResult)pair.AnalysisResult["MeltingTemperatureDifferenceAnalysis"]).Penalty >= 100)
                    {
                        stopAnalysis = true;
                        remPairs.Add(pair);
                    }
                }

                if (!stopAnalysis && pcrPairGCCA.ScoreWeight != -1)
                {
                    pair.AddAnalysisResult(pcrPairGCCA.Analyze(pair));

                    // If stop cirteria we stop further analysis
                    if (((AnalysisStepResult)pair.AnalysisResult["GCContentAnalysis"]).Penalty >= 99)
                    {
                        stopAnalysis = true;
                        remPairs.Add(pair);
                    }
                }

                if (!stopAnalysis)
                {
                    AnalyzeDuplex(pair);

                    if (pcrPairALA.ScoreWeight != -1)
                        pair.AddAnalysisResult(pcrPairALA.Analyze(pair));

                    pair.CalculatePenalty();
                }

                this.Index += 1;
            }
            foreach (PCRPrimerPair remPair in remPairs)
            {
                p.Remove(remPair);
            }

            this.count = -1;
            this.index = -1;
        }

		/// <summary>
		/// Full analysis of sequencing primers, including mispriming and complementarity.
		/// Homopolymer and polymorphism results are attached to each primer's SequenceToAnalyze,
		/// not to the primer, and no penalty is recomputed here.
		/// </summary>
		public void AnalyzeSequencingPrimers(PrimerCollection p, Template t, bool autoPosition, int TargetStart, int TargetLength, int alignOffset, Telvonix.SequenceFramework.Sequence.Sequence targetRegion)
		{
			this.Count = 9 * p.Count;
			this.Index = 0;

			p.Sort(new PrimerLengthComparer(-1.0));

			foreach (SequencingPrimer seqPrim in p)
			{
				AnalyzeMeltingTemperature(seqPrim);
				AnalyzeMisPriming(seqPrim, t, autoPosition, seqMPA, false, alignOffset);
				AnalyzeComplementarity(seqPrim, t, seqCA);
				AnalyzeDuplex(seqPrim, seqPrim);
				AnalyzeHairpinLoop(seqPrim);
				

				if (seqPLA.ScoreWeight != -1)
					seqPrim.AddAnalysisResult(seqPLA.Analyze(seqPrim));

				if (seqTDA.ScoreWeight != -1)
					seqPrim.AddAnalysisResult(seqTDA.Analyze(seqPrim, TargetStart, TargetLength));

				if (this.s2aHPA.ScoreWeight != -1)
				{
					SequenceToAnalyze seq = seqPrim.S2A;
					AnalysisStepResult stepResult = this.s2aHPA.Analyze(seq);
					seq.AddAnalysisResult(stepResult);
				}

				if (this.s2aAA.ScoreWeight != -1)
				{
					SequenceToAnalyze seq = seqPrim.S2A;
					AnalysisStepResult stepResult = this.s2aAA.Analyze(seqPrim, targetRegion);
					seq.AddAnalysisResult(stepResult);
				}
				
				this.Index += 1;
			}
			this.count = -1;
			this.index = -1;
		}

		/// <summary>
		/// Everything except mispriming and complementarity. It recomputes the SequenceToAnalyze
		/// penalty after each S2A step and the primer penalty at the end;
		/// MisprimingAnalyzeSequencingPrimers adds the missing two steps.
		/// </summary>
		public void PartiallyAnalyzeSequencingPrimers(PrimerCollection p, Template t, bool autoPosition, Region target, int alignOffset, Telvonix.SequenceFramework.Sequence.Sequence targetRegion)
		{
			currentAnalysis = "Analyzing sequencing primers";
			this.Count = p.Count; 
			this.Index = 0;

			p.Sort(new PrimerLengthComparer(-1.0));

			foreach (SequencingPrimer seqPrim in p)
			{
				AnalyzeMeltingTemperature(seqPrim);
				AnalyzeDuplex(seqPrim, seqPrim);
				AnalyzeHairpinLoop(seqPrim);

				if (seqPLA.ScoreWeight != -1)
					seqPrim.AddAnalysisResult(seqPLA.Analyze(seqPrim));

				if (seqTDA.ScoreWeight != -1)
					seqPrim.AddAnalysisResult(seqTDA.Analyze(seqPrim, target.Start, target.Length));

				if (this.s2aHPA.ScoreWeight != -1)
				{
					SequenceToAnalyze seq = seqPrim.S2A;
					AnalysisStepResult stepResult = this.s2aHPA.Analyze(seq);
					seq.AddAnalysisResult(stepResult);
					seq.CalculatePenalty();
				}

				if (this.s2aAA.ScoreWeight != -1)
				{
					SequenceToAnalyze seq = seqPrim.S2A;
					AnalysisStepResult stepResult = this.s2aAA.Analyze(seqPrim, targetRegion);
					seq.AddAnalysisResult(stepResult);
					seq.CalculatePenalty();
				}

				seqPrim.CalculatePenalty();

				this.Index += 1;
			}
			this.count = -1;
			this.index = -1;
		}

		/// <summary>
		/// Index is not reset here, so after an earlier method left it at -1, the first increment
		/// brings it to 0 and the events start from there. Mispriming results are not added to the
		/// primers (addResults false).
		/// </summary>
		public void MisprimingAnalyzeSequencingPrimers(PrimerCollection p, Template t, bool autoPosition, int alignOffset)
		{
			this.Count = p.Count;
			
			p.Sort(new PrimerLengthComparer(-1.0));

			foreach (SequencingPrimer seqPrim in p)
			{
				AnalyzeMisPriming(seqPrim, t, autoPosition, seqMPA, false, alignOffset);
				AnalyzeComplementarity(seqPrim, t, this.seqCA);
				seqPrim.CalculatePenalty();

				this.Index += 1;
			}
			this.count = -1;
			this.index = -1;
		}


		/// <summary>
		/// Full set analysis. When the inclusion step is enabled and returns null, the whole call
		/// throws PyroException for a missing priming site inside the amplicon.
		/// </summary>
		public void AnalyzePrimerSet(PrimerCollection p, Template t, bool autoPosSeqPrimer)
		{
			this.Count = p.Count; 
			this.Index = 0;

			foreach (PrimerSet set in p)
			{
				AnalyzeTemplateLoop(set);
				AnalyzeDuplex(set);
				AnalyzeBiotinylatedHairpin(set);

				if (setMIA.ScoreWeight != -1)
				{
					AnalysisStepResult res = setMIA.Analyze(set, t, this.seqMPA, autoPosSeqPrimer);
					if (res != null)
					{
						set.AddAnalysisResult(res);
					}
					else
					{
						throw new PyroException("No priming site found within amplicon");
					}
				}
                
				set.CalculatePenalty();
				
				this.Index += 1;
			}
			this.count = -1;
			this.index = -1;

		}

		/// <summary>
		/// Cheap first pass used by the search: duplex between sequencing and biotinylated primer,
		/// biotinylated hairpin, and a penalty without the sequencing primer.
		/// </summary>
		public void PartiallyAnalyzePrimerSet(PrimerCollection p)
		{
			this.Count = p.Count; 
			this.Index = 0;

			foreach (PrimerSet set in p)
			{
				AnalyzeDuplex(set);
				AnalyzeBiotinylatedHairpin(set);
				set.CalculatePenaltyWithoutSequencingPrimer();

				this.Index += 1;
			}
			this.count = -1;
			this.index = -1;
		}

		public void AnalyzeComplementarity(Primer p, Template t, ComplementarityAnalysis ca)
		{
			if (ca.ScoreWeight != -1)
			{
				AnalysisStepResult ps1 = ca.Analyze(p, t);

				p.AddAnalysisResult(ps1);
			}
		}

		/// <summary>
		/// The analysis runs whenever the step is enabled. For sequencing primers placed
		/// automatically, the sequence to analyse is recomputed afterwards, and the result is
		/// stored only when addResults is true.
		/// </summary>
		public void AnalyzeMisPriming(Primer p, Template t, bool autoPosition, MisprimingAnalysis mpa, bool addResults, int alignOffset)
		{
			if (mpa.ScoreWeight != -1)
			{
				AnalysisStepResult ps2 = mpa.Analyze(p, t, autoPosition, alignOffset);

				if (p is SequencingPrimer)
				{
					if (autoPosition)
					{
						((SequencingPrimer) p).CalculateSequenceToAnalyze(true);
					}
				}
				if (addResults)
					p.AddAnalysisResult(ps2);
			}
		}

		/// <summary>
		/// The same object on both sides means a self-duplex, checked with the PCR or sequencing
		/// step by type. Two PCR primers use the pair step and any other mix the set step, with the
		/// result stored on both primers. A disabled step stores nothing.
		/// </summary>
		public void AnalyzeDuplex(Primer p1, Primer p2)
		{
			AnalysisStepResult res;

			if (p1 == p2)
			{
				if (p1 is PCRPrimer)
					res = this.AnalyzeDuplex(p1, p1, pcrDFA);
				else
					res = this.AnalyzeDuplex(p1, p1, seqDFA);
				
				if (res != null)
				{
					p1.AddAnalysisResult(res);
					return;
				}
			}
			else 
			{
				if (p1 is PCRPrimer && p2 is PCRPrimer)
					res = this.AnalyzeDuplex(p1, p2, pcrPairDFA);
				else
					res = this.AnalyzeDuplex(p1, p2, setDFA);

				if (res != null)
				{
					p1.AddAnalysisResult(res);
					p2.AddAnalysisResult(res);
				}
			}
		}

		/// <summary>
		/// The pair duplex result is stored on the pair object rather than on its two primers.
		/// </summary>
		public void AnalyzeDuplex(PCRPrimerPair pcrPrimerPair)
		{
			AnalysisStepResult ps3 = AnalyzeDuplex(pcrPrimerPair.ForwardPrimer,
				pcrPrimerPair.ReversePrimer, pcrPairDFA);
			if (ps3 != null)
				pcrPrimerPair.AddAnalysisResult(ps3);
		}

		/// <summary>
		/// Checks the sequencing primer against the biotinylated primer and stores the result on
		/// the set.
		/// </summary>
		public void AnalyzeDuplex(PrimerSet primerSet)
		{
			AnalysisStepResult ps3 = AnalyzeDuplex(primerSet.SequencingPrimer,
				primerSet.BiotinylatedPrimer, setDFA);
			if (ps3 != null)
				primerSet.AddAnalysisResult(ps3);
		}

		/// <summary>
		/// null signals a disabled step (ScoreWeight -1), and every caller skips storing it.
		/// </summary>
		private AnalysisStepResult AnalyzeDuplex(Primer p1, Primer p2, GeneralDuplexFormationAnalysis dfa)
		{
			if (dfa.ScoreWeight != -1)
			{
				return dfa.Analyze(p1, p2);
			}
			else
				return null;
		}

		/// <summary>
		/// Primers of neither subtype get no melting-temperature result.
		/// </summary>
		public void AnalyzeMeltingTemperature(Primer p)
		{
			if (p is SequencingPrimer)
			{
				if (seqMTA.ScoreWeight != -1)
				{
					AnalysisStepResult ps4 = this.seqMTA.Analyze(p);
					p.AddAnalysisResult(ps4);
				}
			}
			else if(p is PCRPrimer)
			{
				if (this.pcrMTA.ScoreWeight != -1)
				{
					AnalysisStepResult ps4 = pcrMTA.Analyze(p);
					p.AddAnalysisResult(ps4);
				}
			}
		}

		/// <summary>
		/// Any primer that is not a PCR primer uses the sequencing hairpin step.
		/// </summary>
		public void AnalyzeHairpinLoop(Primer primer)
		{
			GeneralHairpinLoopAnalysis hla;
			if (primer is PCRPrimer)
			{
				hla = this.pcrHLA;
			}
			else
			{
				hla = this.seqHLA;
			}

			if (hla.ScoreWeight != -1)
			{
				AnalysisStepResult ps5 = hla.Analyze(primer);
				primer.AddAnalysisResult(ps5);
			}
		}

		public void AnalyzeTemplateLoop(PrimerSet primerSet)
		{
			if (setTLA.ScoreWeight != -1)
			{
				AnalysisStepResult ps6 = setTLA.Analyze(primerSet);
				primerSet.AddAnalysisResult(ps6);
			}
		}

		/// <summary>
		/// Only the biotinylated primer is checked, but the result is stored on the set.
		/// </summary>
		public void AnalyzeBiotinylatedHairpin(PrimerSet primerSet)
		{
			if (setBHA.ScoreWeight != -1)
			{
				AnalysisStepResult ps7 = setBHA.Analyze(primerSet.BiotinylatedPrimer);
				primerSet.AddAnalysisResult(ps7);
			}
		}

		/// <summary>
		/// Manual path: the combination step builds the pairs and an empty result throws. Index -1
		/// keeps the Count setter silent, then pair analysis runs. The pairs are sorted and the
		/// list's spare capacity trimmed.
		/// </summary>
		public PrimerCollection CombinePCRPrimers(PrimerCollection forward, PrimerCollection reverse)
		{
			PrimerCollection pairs = pcrPairPCA.CombinePrimers(forward, reverse);

			if (pairs.Count == 0)
				throw new Exception("Combination analysis failed for all primer pairs. The melting temperature difference analysis too stringent.");

			ScoreComparer sc = new ScoreComparer();

			Count = pairs.Count;
			Index = -1;

			AnalyzePCRPrimerPairs(pairs);

			pairs.Sort(sc);
			pairs.TrimToSize();
			
			return pairs;
		}

		#endregion
	}
}
