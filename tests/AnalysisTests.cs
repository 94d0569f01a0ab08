/*
 * Builds analysis step settings as small XML documents and feeds primers and templates to the
 * duplex, hairpin, complementarity, polymorphism and end stability analyses, checking each
 * penalty's sign or exact value. Step wraps a method's parameters in the element layout every step
 * constructor here reads: Name, Description, ScoreWeight and MethodParameters under a root named
 * after the step. DuplexSetup and HairpinSetup reuse the shared annealing settings. The last test
 * nests the same step nodes, by their OuterXml, into a full PCR primer design that drives
 * candidate generation and then the whole analysis controller.
 */
using System.Xml;
using Telvonix.SequenceFramework.Analysis;
using Telvonix.SequenceFramework.Sequence;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The annealing, complementarity and end stability analyses, and PCR primer candidates
	/// generated and scored through them.
	/// </summary>
	public class AnalysisTests
	{
		// Settings every annealing analysis reads (AnnealingAnalysis).
		const string AnnealingParameters =
			"<MinMatches>4</MinMatches><MinEndMatches>2</MinEndMatches><WeightEndCount>3</WeightEndCount>" +
			"<InitialPenalty>0</InitialPenalty><InitialPenaltyNonExtendable>-20</InitialPenaltyNonExtendable>" +
			"<AddedComplementarity>0</AddedComplementarity><AddedComplementarityNonExtendable>0</AddedComplementarityNonExtendable>" +
			"<WeightEnd>2</WeightEnd><WeightEndNonExtendable>0.5</WeightEndNonExtendable>" +
			"<MinWeightPercentage>30</MinWeightPercentage><SlopeSpan>6</SlopeSpan>" +
			"<EndMismatchPenalty><Table BelowMin='0' AboveMax='0' Default='0'><Value key='0'>-30</Value><Value key='1'>-15</Value><Value key='2'>-5</Value></Table></EndMismatchPenalty>" +
			"<EndMismatchPenaltyNonExtendable>0</EndMismatchPenaltyNonExtendable>" +
			"<GapOpeningPenalty>0.5</GapOpeningPenalty><SmallGapPenalty>0.5</SmallGapPenalty><SingleBondPenalty>0.2</SingleBondPenalty>";

		/// <summary>
		/// Pastes methodParameters in as raw XML text with no escaping, so it must be well-formed
		/// or LoadXml throws; the step name is used both as the root element and as the Name child.
		/// </summary>
		static XmlNode Step(string name, string methodParameters)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml("<" + name + "><Name>" + name + "</Name><Description>test</Description><ScoreWeight>1</ScoreWeight>" +
				"<MethodParameters>" + methodParameters + "</MethodParameters></" + name + ">");
			// Returns the root element rather than the document, so callers can hand it to a step
			// constructor or take its OuterXml to nest it inside a larger design.
			return doc.DocumentElement;
		}

		static XmlNode DuplexSetup()
		{
			// Duplex formation takes the shared annealing settings plus two end thresholds, so a
			// change to AnnealingParameters changes the duplex, hairpin and mispriming steps
			// alike.
			return Step("DuplexFormationAnalysis", AnnealingParameters + "<MaxDeltaGEndMatch>-3</MaxDeltaGEndMatch><MaxDeltaGEndMismatch>-6</MaxDeltaGEndMismatch>");
		}

		static XmlNode HairpinSetup()
		{
			return Step("HairpinLoopAnalysis", AnnealingParameters + "<Temperature>37</Temperature><LargeLoopPenaltyFactor>0.5</LargeLoopPenaltyFactor>");
		}

		/// <summary>
		/// The mismatch penalty works as K times the distance plus M: with K = -10 and M = 100, a
		/// mismatch 5 bases from the 3' end gives 100 - 50 = 50, as the complementarity test
		/// expects.
		/// </summary>
		const string ComplementarityParameters = "<MismatchPenalty><Linear K='-10' M='100'/><Min value='10'/></MismatchPenalty>";
		const string EndStabilityParameters = "<EndLength>5</EndLength><Temperature>37</Temperature><DeltaGPenalty><Linear K='-25' M='-175'/></DeltaGPenalty>";

		[Fact]
		public void SelfComplementaryPrimerFormsPenalizedDuplex()
		{
			PCRPrimerDuplexAnalysis dfa = new PCRPrimerDuplexAnalysis(DuplexSetup(), null, AssayType.Genotyping);

			// The 3' half is the reverse complement of the 5' half, so two copies pair end to end.
			AnalysisStepResult dimer = dfa.Analyze(new PCRPrimer("ACTGAGCTTAAGCTCAGT", false), new PCRPrimer("ACTGAGCTTAAGCTCAGT", false));
			// The bound only checks that the dimer is penalized well above zero; the exact value
			// depends on the annealing settings.
			Assert.True(dimer.Penalty > 50, "penalty " + dimer.Penalty);

			// A and C never pair with each other, so no duplex can form.
			AnalysisStepResult none = dfa.Analyze(new PCRPrimer("ACCACAACCAACACCAAC", false), new PCRPrimer("ACCACAACCAACACCAAC", false));
			Assert.Equal(0, none.Penalty);
		}

		[Fact]
		public void StemLoopPrimerFormsPenalizedHairpin()
		{
			HairpinLoopAnalysis hla = new HairpinLoopAnalysis(HairpinSetup(), null, AssayType.Genotyping);

			// 5' overhang TTTT, stem GACCGT, loop AAAAA, and the stem's reverse complement at the
			// 3' end, which can fold back and extend.
			AnalysisStepResult hairpin = hla.Analyze(new PCRPrimer("TTTTGACCGTAAAAAACGGTC", false));
			Assert.True(hairpin.Penalty > 20, "penalty " + hairpin.Penalty);

			// The same A/C-only primer as in the duplex test cannot pair with itself, so it has no
			// stem to fold on.
			AnalysisStepResult none = hla.Analyze(new PCRPrimer("ACCACAACCAACACCAAC", false));
			Assert.Equal(0, none.Penalty);
		}

		/// <summary>
		/// Builds a forward primer the way candidates are built: the template gives the primer text
		/// for length bases from start and fills pos with its priming site, the SNP code is turned
		/// into a single base, and template and site are attached for the analyses that read them.
		/// </summary>
		static PCRPrimer ForwardPrimer(Template template, int start, int length)
		{
			PrimingPosition pos = new PrimingPosition();
			string seq = template.ForwardPrimerSequence(start, length, ref pos);
			PCRPrimer primer = new PCRPrimer(PrimerCandidateGenerator.ConvertSNPToBase(seq), false);
			primer.Template = template;
			primer.PrimingPosition = pos;
			return primer;
		}

		[Fact]
		public void PrimerMismatchingTheTemplateIsPenalizedByDistanceFromThreePrimeEnd()
		{
			ComplementarityAnalysis ca = new ComplementarityAnalysis(Step("ComplementarityAnalysis", ComplementarityParameters), null, null, AssayType.Genotyping);
			Template template = new Template("GATTACAGGCTAGCTTGACRTCAGGATCCATGCAAGT");
			// The same template with the SNP written as A, so a primer taken from it pairs with
			// its template at every base.
			Template plain = new Template("GATTACAGGCTAGCTTGACATCAGGATCCATGCAAGT");

			// A forward primer over the SNP at index 19 (R = A/G), its 3' end 5 bases past it. The
			// generator writes the SNP as C, which pairs with neither allele: 100 - 10 * 5.
			Assert.Equal(50, ca.Analyze(ForwardPrimer(template, 6, 19), template).Penalty);
			// Taken from the plain template, every base of the primer pairs, so no mismatch
			// penalty is given.
			PCRPrimer matched = ForwardPrimer(plain, 6, 19);
			Assert.Equal(0, ca.Analyze(matched, plain).Penalty);
		}

		[Fact]
		public void InDelAlleleHoldingBothAAndTIsBalancedForEitherPrimerDirection()
		{
			PolymorphismAnalysis pa = new PolymorphismAnalysis(Step("PolymorphismAnalysis", ""), null, AssayType.Genotyping);
			// A three-base bracketed stretch between two GC pairs; whichever value the second
			// constructor argument takes, the analysis must give no penalty.
			Template region = new Template("GC[AT]GC");

			Assert.Equal(0, pa.Analyze(new SequencingPrimer("ACGTACGTACGTACGT", false), region).Penalty);
			Assert.Equal(0, pa.Analyze(new SequencingPrimer("ACGTACGTACGTACGT", true), region).Penalty);
		}

		[Fact]
		public void StableGCRichThreePrimeEndIsPenalizedAboveATRich()
		{
			PrimerEndStabilityAnalysis pesa = new PrimerEndStabilityAnalysis(Step("PrimerEndStabilityAnalysis", EndStabilityParameters), null, AssayType.Genotyping);
			// Both primers are 18 bases long; the first ends in GCGGCC and the second in ATTATA,
			// and EndLength 5 limits how many 3' bases the step weighs.
			double gc = pesa.Analyze(new PCRPrimer("ATTATAATATTAGCGGCC", false)).Penalty;
			double at = pesa.Analyze(new PCRPrimer("GCGGCCGCCGGCATTATA", false)).Penalty;
			Assert.True(gc > at, gc + " <= " + at);
		}

		[Fact]
		public void PCRPrimerCandidatesAreGeneratedAndScored()
		{
			// Melting temperature settings for the general section; the algorithm is chosen by
			// name in Selected.
			string mta = "<SaltConcentration>50</SaltConcentration><PrimerConcentration>0.2</PrimerConcentration>" +
				"<MinimumTemperature>40</MinimumTemperature><MaximumTemperature>90</MaximumTemperature><Algorithm><Selected>NearestNeighbor</Selected></Algorithm>";
			XmlDocument doc = new XmlDocument();
			// General settings come first, then per-primer steps under PCRPrimerAnalysis and
			// per-pair steps under PCRPrimerPairAnalysis; the duplex step is listed in both
			// sections.
			doc.LoadXml(
				"<PCRPrimerDesign><GeneralSettings name='PCR Primer'><MinPrimerLength>18</MinPrimerLength><MaxPrimerLength>20</MaxPrimerLength>" +
				"<MinAmpliconLength>40</MinAmpliconLength><OptimalAmpliconLength>80</OptimalAmpliconLength><MaxAmpliconLength>150</MaxAmpliconLength>" +
				"<AllowPrimerOverSNP>false</AllowPrimerOverSNP>" +
				Step("MeltingTemperatureAnalysis", mta).OuterXml +
				Step("MeltingTemperatureDifferenceAnalysis", "<MaxAllowedTmDifference>10</MaxAllowedTmDifference><TmDifferencePlateau>2</TmDifferencePlateau>").OuterXml +
				Step("GCContentAnalysis", "<MaxGCDifference>40</MaxGCDifference><DiffGCPlateau>10</DiffGCPlateau>").OuterXml +
				"</GeneralSettings><PCRPrimerAnalysis><AnalysisSteps>" +
				DuplexSetup().OuterXml + HairpinSetup().OuterXml +
				Step("MisprimingAnalysis", AnnealingParameters).OuterXml +
				Step("ComplementarityAnalysis", ComplementarityParameters).OuterXml +
				Step("PrimerEndStabilityAnalysis", EndStabilityParameters).OuterXml +
				Step("PrimerLengthAnalysis", "").OuterXml +
				"</AnalysisSteps></PCRPrimerAnalysis><PCRPrimerPairAnalysis><AnalysisSteps>" +
				Step("PCRPrimerCombinationAnalysis", "").OuterXml + DuplexSetup().OuterXml +
				Step("AmpliconLengthAnalysis", "").OuterXml +
				"</AnalysisSteps></PCRPrimerPairAnalysis></PCRPrimerDesign>");
			XmlNode design = doc.DocumentElement;
			XmlDocument warnings = new XmlDocument();
			// Warnings go to the root of a separate document rather than into the design.
			warnings.LoadXml("<PCRPrimerDesign/>");

			// A 77-base template of plain bases: the forward region covers indices 10 to 39 and
			// the reverse region 60 to 74, since Region takes a start and a length.
			Template template = new Template("GATTACAGGCTAGCTTGACTTCAGGATCCATGCAAGTCCGATAGGTCAAGTCTGCATGCTAGGCTTACAGATCGGAT");
			AnalysisController controller = new AnalysisController(design, warnings.DocumentElement, AssayType.Genotyping);
			PrimerCandidateGenerator generator = new PrimerCandidateGenerator(design, design.SelectSingleNode("GeneralSettings"), warnings.DocumentElement, AssayType.Genotyping, 0);
			// Set before generation so that the generator and the later AnalyzePCRPrimers call
			// share one controller.
			generator.analysisController = controller;

			PrimerCollection primers = generator.GeneratePCRPrimers(template, true, false, new Region(10, 30), new Region(60, 15),
				new PrimerSequenceValidator(false, 0, 2, 0.5));

			Assert.NotEmpty(primers);
			// The full PCR primer analysis adds mispriming and complementarity to the scores.
			controller.AnalyzePCRPrimers(primers, template, true, 0);
			// Each primer must carry a result under each step's Name as written by Step, and a
			// score from 0 to 100.
			foreach (PCRPrimer p in primers)
			{
				Assert.NotNull(p.AnalysisResult["PrimerEndStabilityAnalysis"]);
				Assert.NotNull(p.AnalysisResult["ComplementarityAnalysis"]);
				Assert.NotNull(p.AnalysisResult["MisprimingAnalysis"]);
				Assert.InRange(p.Score, 0, 100);
			}
		}
	}
}
