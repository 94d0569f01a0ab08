/*
 * Drives CAssay through CProject as a user would: new assays of each application type, a full
 * design on a made-up SNP template, save and reopen, FASTA, EMBL and GenBank import, conversion of
 * an old file layout, and the two inputs a design turns away. Templates are built from the Left
 * and Right flanks, with the SNP placed between them. Each TempFile call makes a fresh folder
 * under the system temp path, so no two tests share a saved file.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using FrameworkAssayDesign;
using Telvonix.SequenceFramework.Analysis;
using Telvonix.SequenceFramework.Exceptions;
using Telvonix.SequenceFramework.Sequence;
using Xunit;
using static Tests.Shared;

namespace Tests
{
	/// <summary>
	/// Assays as the program makes them once its licence check has passed (CProject.AddNewAssay):
	/// factory settings, a complete design, save and reopen, sequence import, old files and the
	/// sequences a design refuses. The data files are read from Application.StartupPath.
	/// </summary>
	public class AssayTests
	{
		// A made-up template with one SNP at position 150.
		const string SnpTemplate = Left + "A/G" + Right;

		/// <summary>
		/// A new GUID-named folder per call keeps the files of repeated or parallel runs apart;
		/// only the folder is created, not the file.
		/// </summary>
		static string TempFile(string name)
		{
			string dir = Path.Combine(Path.GetTempPath(), "AssayTests-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			return Path.Combine(dir, name);
		}

		static StreamReader Reader(string text)
		{
			// Gives the importers a reader over in-memory text, as if it were a file on disk.
			return new StreamReader(new MemoryStream(Encoding.ASCII.GetBytes(text)));
		}

		static CAssay DesignedAssay(CProject project)
		{
			// The sequence is set before RunComplete because a run on an empty template returns
			// without designing anything.
			CAssay assay = project.AddNewAssay(AssayType.Genotyping);
			assay.Sequence.SetSequence(SnpTemplate);
			assay.RunComplete();
			return assay;
		}

		[Fact]
		public void NewAssayOfEachTypeGetsItsFactorySettings()
		{
			XmlDocument factory = new XmlDocument();
			// Factory settings are taken from default.xml beside the program, which holds one
			// Setup child per application type.
			factory.Load(Application.StartupPath + "/XML/default.xml");
			CProject project = new CProject();
			foreach (AssayType type in new AssayType[] { AssayType.Genotyping, AssayType.AQ, AssayType.SQA, AssayType.CPG })
			{
				CAssay assay = project.AddNewAssay(type);
				Assert.Equal(type, assay.ApplicationType);
				// The whole settings subtree must match the factory one as XML text, so any
				// default altered at creation fails here.
				Assert.Equal(factory.SelectSingleNode("Setup/" + type).OuterXml, assay.CurrentApplicationSettings.OuterXml);
				Assert.Equal(60, assay.PCRPrimerDesign.OptimalMeltingTemperature);
				Assert.Equal("NearestNeighbor", assay.PCRPrimerDesign.TmAlgorithm);
				Assert.True(assay.SequencingPrimerDesign.GenerateForwardPrimers);
			}
			// Assays are named by their count in the project, and after four additions the last
			// one added is the active assay.
			Assert.Equal("Assay4", project.ActiveAssay.AssayName);
		}

		[Fact]
		public void CompleteDesignScoresPrimerSetsAndActivatesTheBest()
		{
			CAssay assay = DesignedAssay(new CProject());

			// With no target set, the target is the SNP and three bases on either side.
			Assert.Equal(147, assay.Sequence.TargetRegion.Start);
			Assert.Equal(7, assay.Sequence.TargetRegion.Length);
			Assert.NotEmpty(assay.Results.CombinationResults);
			// The first combination result is the best one: it is the active set, and every set's
			// score lies between 0 and its score.
			PrimerSet best = (PrimerSet)assay.Results.CombinationResults[0];
			Assert.Same(best, assay.ActivePrimerSet);
			foreach (PrimerSet set in assay.Results.CombinationResults)
				Assert.InRange(set.Score, 0, best.Score);
			// An empty string from CheckPrimerValidity means the three primers and the target pass
			// all of its checks.
			Assert.Equal("", assay.CheckPrimerValidity(best.SequencingPrimer, best.PCRPrimers.ForwardPrimer, best.PCRPrimers.ReversePrimer, assay.Sequence.TargetRegion));
			Assert.False(assay.Analyzing);
		}

		[Fact]
		public void SavedAssayReopensWithItsSequenceRegionsSettingsAndResults()
		{
			CAssay assay = DesignedAssay(new CProject());
			// The assay window sorts the list after each design.
			assay.SortPrimerSetResults((Telvonix.SequenceFramework.Analysis.SortOrder)assay.SortOrder, assay.Filter);
			// A design setting and a forward PCR region at 10 of length 40 are changed after the
			// design, so that reopening must read them back.
			assay.SequencingPrimerDesign.MaxDistance = 7;
			assay.Sequence.ForwardPCRPrimerRegion = new Region(10, 40);
			string path = TempFile("Saved.xml");
			Assert.True(assay.SaveAssayAs(path));
			// SaveAssayAs renames the assay after the file name without its extension.
			Assert.Equal("Saved", assay.AssayName);

			CAssay reopened = new CProject().AddExistingAssay(path);
			Assert.Equal("Saved", reopened.AssayName);
			Assert.Equal(assay.Sequence.Representation, reopened.Sequence.Representation);
			Assert.Equal(assay.Sequence.TargetRegion.Start, reopened.Sequence.TargetRegion.Start);
			Assert.Equal(assay.Sequence.TargetRegion.Length, reopened.Sequence.TargetRegion.Length);
			Assert.Equal(10, reopened.Sequence.ForwardPCRPrimerRegion.Start);
			Assert.Equal(40, reopened.Sequence.ForwardPCRPrimerRegion.Length);
			Assert.Equal(7, reopened.SequencingPrimerDesign.MaxDistance);
			// All settings must reopen unchanged, compared as XML text.
			Assert.Equal(assay.AllSettings().DocumentElement.OuterXml, reopened.AllSettings().DocumentElement.OuterXml);
			Assert.Equal(assay.Results.CombinationResults.Count, reopened.Results.CombinationResults.Count);
			Assert.Equal(assay.ActivePrimerSet.SequencingPrimer.Representation, reopened.ActivePrimerSet.SequencingPrimer.Representation);
			Assert.Equal(assay.ActivePrimerSet.PCRPrimers.ForwardPrimer.Representation, reopened.ActivePrimerSet.PCRPrimers.ForwardPrimer.Representation);
			Assert.Equal(assay.ActivePrimerSet.PCRPrimers.ReversePrimer.Representation, reopened.ActivePrimerSet.PCRPrimers.ReversePrimer.Representation);

			// The design's best set is the final one, written also as an entry for the instrument
			// (XML/EntryImport.xsl).
			XmlDocument file = new XmlDocument();
			file.Load(path);
			// The final set's sequencing primer must appear as plain text at
			// pdex/Entry/SequencingPrimer/Sequence in the saved file.
			Assert.Equal(assay.Results.FinalPrimerSet.SequencingPrimer.ToString(), file.SelectSingleNode("pdex/Entry/SequencingPrimer/Sequence").InnerText);
		}

		[Fact]
		public void FastaEmblAndGenBankImportsGiveTheSequence()
		{
			CAssay assay = new CProject().AddNewAssay(AssayType.Genotyping);

			// Only the first FASTA record is read; gap characters are dropped.
			Assert.Equal("ACGTTGCA", assay.ImportFASTA(Reader(">my sample\nACGT-\nTG.CA\n>second\nGGGG\n"), true));
			Assert.Equal("my sample", assay.AssayName);

			// Lower-case EMBL bases, grouped by ten with a count at the line end, come back
			// upper-case with the spaces and the count removed; the entry text goes to Notes.
			Assert.Equal("ACGTACGTACGT", assay.ImportEMBL(Reader("ID   X1; SV 1; linear\nDE   made-up\nSQ   Sequence 12 BP;\n     acgtacgtac gt        12\n//\n")));
			Assert.StartsWith("ID   X1", assay.Notes);

			// In GenBank the line number and spaces are dropped but c/g stays as a SNP, so acgta
			// c/g gt acgt gives ACGTAC/GGTACGT.
			Assert.Equal("ACGTAC/GGTACGT", assay.ImportGenBank(Reader("LOCUS       X1  12 bp\nDEFINITION  made-up.\nORIGIN\n        1 acgta c/g gt acgt\n//\n")));
			Assert.StartsWith("LOCUS", assay.Notes);
		}

		[Fact]
		public void OldFileIsRefusedThenConvertedAndOpened()
		{
			CAssay assay = new CProject().AddNewAssay(AssayType.AQ);
			assay.Sequence.SetSequence(SnpTemplate);
			string current = TempFile("Current.xml");
			Assert.True(assay.SaveAssayAs(current));

			// The old layout holds one set of design settings right under pdex, with no Setup.
			XmlDocument old = new XmlDocument();
			old.Load(current);
			XmlNode pdex = old.DocumentElement;
			XmlNode setup = pdex.SelectSingleNode("Setup");
			foreach (string section in new string[] { "SequencingPrimerDesign", "PCRPrimerDesign", "PrimerSetDesign" })
				pdex.InsertBefore(setup.SelectSingleNode("AQ/" + section), setup);
			pdex.RemoveChild(setup);
			// A changed value marks the old settings, so the test can see that conversion carries
			// them over.
			pdex.SelectSingleNode("SequencingPrimerDesign/GeneralSettings/MaxDistance").InnerText = "8";
			string oldPath = TempFile("Old.xml");
			old.Save(oldPath);

			// Opening the old layout throws; ConvertAssayToLatest has to be called before the file
			// can be opened.
			Assert.Throws<CAssay.OldFileVersionException>(() => new CProject().AddExistingAssay(oldPath));

			XmlDocument converted = CAssayXMLUtils.ConvertAssayToLatest(old.DocumentElement);
			Assert.Null(converted.SelectSingleNode("pdex/SequencingPrimerDesign"));
			// Conversion copies the one old set into every application type's Setup, so each of
			// them holds the changed MaxDistance.
			foreach (AssayType type in Enum.GetValues(typeof(AssayType)))
				Assert.Equal("8", converted.SelectSingleNode("pdex/Setup/" + type + "/SequencingPrimerDesign/GeneralSettings/MaxDistance").InnerText);
			string convertedPath = TempFile("Converted.xml");
			converted.Save(convertedPath);

			CAssay opened = new CProject().AddExistingAssay(convertedPath);
			// The converted file keeps the assay's application type and its sequence.
			Assert.Equal(AssayType.AQ, opened.ApplicationType);
			Assert.Equal(8, opened.SequencingPrimerDesign.MaxDistance);
			Assert.Equal(assay.Sequence.Representation, opened.Sequence.Representation);
		}

		[Fact]
		public void EmptySequenceIsNotDesigned()
		{
			CAssay assay = new CProject().AddNewAssay(AssayType.Genotyping);
			// The PrimerDesignStarted handler sets this flag, so it stays false only if the design
			// never began.
			bool started = false;
			assay.PrimerDesignStarted += delegate { started = true; };
			assay.Sequence.SetSequence("");

			// An empty template has nothing to design: the run returns without starting.
			assay.RunComplete();
			Assert.False(started);
			Assert.Empty(assay.Results.CombinationResults);
			Assert.Null(assay.ActivePrimerSet);
		}

		[Fact]
		public void DesignWithoutTargetIsRefused()
		{
			CAssay genotyping = new CProject().AddNewAssay(AssayType.Genotyping);
			// Only the left flank is set, with no SNP and no target region.
			genotyping.Sequence.SetSequence(Left);
			PyroException x = Assert.Throws<PyroException>(() => genotyping.RunComplete());
			Assert.Equal("Before running the analysis, target area or polymorphism has to be defined.", x.Message);

			// Sequence analysis reads an unknown stretch: a SNP alone does not give it a target.
			CAssay sqa = new CProject().AddNewAssay(AssayType.SQA);
			sqa.Sequence.SetSequence(SnpTemplate);
			x = Assert.Throws<PyroException>(() => sqa.RunComplete());
			// The message names what each application type lacks: a polymorphism for genotyping,
			// an unknown sequence for sequence analysis.
			Assert.Equal("Before running the analysis, target area or unknown sequence has to be defined.", x.Message);
		}
	}
}
