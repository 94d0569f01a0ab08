/*
 * Holds one primer assay (its sequence, design settings, analysis results, active primers and file
 * state) and runs primer design on it. An assay is created from default settings, loaded from an
 * assay XML file, or copied from another assay by writing it out and reading it back in memory.
 * RunComplete checks the target, builds scan regions in expanded source coordinates, maps them to
 * preferred-allele coordinates and hands them to the analysis controller; the sorted sets are then
 * numbered, named and stored in the results. The SetActive and Analyze methods handle single
 * primers, PCR pairs and three-primer sets, and keep the active primers, lock flags and
 * biotinylation in step. Property setters raise change events, and the handlers wired in
 * InitializeComponent turn several of them into the edited flag that SaveAssay clears.
 */
using System;
using System.Collections;
using System.Text;
using System.IO;
using System.IO.Compression;
using System.Xml;
using System.Xml.Xsl;
using System.Windows.Forms;
using System.Collections.Generic;
using Telvonix.SequenceFramework;
using Telvonix.SequenceFramework.Analysis;
using Telvonix.SequenceFramework.Interfaces;
using Telvonix.SequenceFramework.Sequence;
using Telvonix.SequenceFramework.Exceptions;

namespace FrameworkAssayDesign
{
	/// <summary>
	/// Implements IXml through the Xml property, which serializes the whole assay including its
	/// results as XML.
	/// </summary>
	public class CAssay : IXml
	{
		private const string POPUPCAPTION = "Assay Design";	// Application caption

		/// <summary>
		/// Raised with each batch of partial results the analysis controller reports while primer
		/// sets are generated; CAssay_AnalysisProgressResults forwards the batches to it.
		/// </summary>
		public event AnalysisProgressResultsEventHandler AnalysisProgressResults;

		/// <summary>
		/// Progress callback that also carries the sending assay; CAssay_AnalysisProgress re-raises
		/// the controller's progress through it.
		/// </summary>
		public delegate void AnalysisProgress_(CAssay a, ProgressObject ac, string analysis, EventArgs args);
		public event AnalysisProgress_ AnalysisProgress;

		public event AssayHandler AssayPathChanged;			// Assay path changed event
		public event AssayHandler NameChanged;				// Name changed event
		public event AssayHandler DescriptionChanged;		// Description changed event
		public event AssayHandler NotesChanged;				// Notes changed event
		public event AssayHandler UserChanged;				// User changed event
		public event AssayHandler changedDateChanged;	// ChangedDate changed event
		public event AssayHandler createdDateChanged;	// CreatedDate changed event							
		public event AssayHandler ApplicationChanged;		// Application changed event
		public event AssayHandler AssayNrPCRPrimersChanged;	// PCR Primer pairs generated
		public event AssayHandler AssayNrSeqPrimersChanged;	// Seq. Primer pairs generated

		public event AssayHandler ActiveSequencingPrimerChanged;	// SequencingPrimer active primer changed event
		public event AssayHandler ActiveFwdPCRPrimerChanged;	// ForwardPCRPrimer active primer changed event
		public event AssayHandler ActiveRevPCRPrimerChanged;	// ReversePCRPrimer active primer changed event
		public event AssayHandler ActivePrimerSetChanged;		// Active primerset changed event

		public event AssayHandler ActivePrimerSetNameChanged;
		public event AssayHandler ActiveFwdPrimerLockedChanged;	// ForwardPCRPrimer locked primer changed event
		public event AssayHandler ActiveRevPrimerLockedChanged;	// ReversePCRPrimer locked primer changed event
		public event AssayHandler ActiveSeqPrimerLockedChanged;	// SequencingPrimer locked primer changed event

		public event AssayHandler BiotinylatedPrimerChanged;
		public event AssayHandler AssayNrCompletePrimersChanged;	// Complete primer pairs generated
		public event AssayHandler DisplayedSequenceRegionChanged;
		public event AssayHandler MeltTempGraphCheckedChanged;
		public event AssayHandler GibbsGraphCheckedChanged;
		public event AssayHandler PCRRegionCheckedChanged;
		public event AssayHandler AlignOffsetChanged;
		public event AssayHandler PrimerDesignStarted;		// Primer design started
		public event AssayHandler PrimerDesignComplete;		// Primer design completed
		public event AssayHandler PrimerDesignFailed;		// Primer design failed due to error
		public event AssayHandler PCRPrimerAnalysisComplete;
		public event AssayHandler SequenceCombinationAnalysisComplete;

		private string path;									// Path to the assay
		private string name;									// Name of the assay
		private string description;								// Description of the assay
		private string notes;									// Text in Notes
		private string user;									// User name in assay
		private DateTime createdDate;							// Date and time of creation of assay
		private DateTime changedDate;							// Date and time of the last saving of assay
		private AssayType application;							// Type of assay
		private CProject parent;								// Parent object to assay
		/// <summary>
		/// Set by OnAssayEdit and the sequence and results handlers; LoadAssay and a successful
		/// SaveAssay clear it.
		/// </summary>
		private bool isEdited;									// The assay has been edited
	
		// Child objects
		private CSequence sequence;								// Assay sequence
		/// <summary>
		/// All three design objects are rebuilt by RecreateSettings whenever the settings document
		/// is replaced, so they are always created after currentSettingsDoc holds its new content.
		/// </summary>
		private CSequencingPD sequencingPrimerDesign;			// Sequencing primer algorithm settings
		private CPCRPrimerDesign pcrPrimerDesign;               // PCR primer algorithm settings
		private CPrimerSetDesign primerSetDesign;				// Primer set algorithm settings

		// Analysis Results
		private CResults results;
		/// <summary>
		/// Live settings document with a single root; saved into assay files, copied into report
		/// documents, and replaced or refilled by LoadXml and ImportAlgorithmSettings.
		/// </summary>
		private XmlDocument currentSettingsDoc = new XmlDocument();
		/// <summary>
		/// Warnings file loaded from the XML folder beside the executable; sections such as
		/// Warnings/PCRPrimerDesign, or the whole root, configure each analysis controller.
		/// </summary>
		private XmlDocument warningsDoc;				// The Warnings file for Assay
	
		/// <summary>
		/// Which PCR primer carries the biotin label; set from the active sequencing primer's
		/// strand and used during generation to restrict the strands on which sequencing primers
		/// are made.
		/// </summary>
		private PrimerType biotinylatedPrimer = PrimerType.None;
		private XmlDocument entryImport;
		private SequencingPrimer activeSequencingPrimer;
		private PCRPrimer activeFwdPCRPrimer;
		private PCRPrimer activeRevPCRPrimer;
		private PrimerSet activePrimerSet;
		/// <summary>
		/// Representations of active primers that the copy constructor took over when the source
		/// assay had no active primer set; exposed unchanged through the Latest properties.
		/// </summary>
		private string latestForwardPCRPrimer = String.Empty;
		private string latestReversePCRPrimer = String.Empty;
		private string latestSequencePrimer = String.Empty;
		

		/// <summary>
		/// A locked primer is handed to generation as fixed and keeps its name. The lock setters
		/// store false while the matching active primer is missing or empty.
		/// </summary>
		private bool fwdPCRPrimerLocked;
		private bool revPCRPrimerLocked;
		private bool seqPrimerLocked;
		private bool analyzing;
		private int sortOrder;
		private bool filter;
		/// <summary>
		/// Selects which form the working sequence shows in CpG assays; saved as the Selected
		/// element under CpGSequence and read back by LoadXml.
		/// </summary>
		public enum CpGSequence { Original, ConvertedUpper, ConvertedLower };
		private CpGSequence cpgCurrentSequence = CpGSequence.ConvertedUpper;
		/// <summary>
		/// Unconverted CpG sequence; CpGConvertedBases compares it with the working sequence, and
		/// polymorphism renames are mirrored between the two.
		/// </summary>
		private CSequence cpgOriginalSequence;

		private Region displayedSequenceRegion;
		private bool meltTempGraphChecked;
		private bool gibbsGraphChecked;
		private bool pcrRegionsChecked;

		/// <summary>
		/// Alignment offset kept as a decimal string; each analysis call parses it with int.Parse,
		/// so it must always hold an integer.
		/// </summary>
		private string alignOffset;

		/// <summary>
		/// Builds a new, empty assay. The name goes straight into the field, so no NameChanged
		/// event fires and the assay starts unedited. The default settings file and the warnings
		/// file must both load; otherwise the thrown exception names the path that failed and keeps
		/// the cause.
		/// </summary>
		public CAssay(CProject parent, string assayName)
		{
			InitializeComponent();

			// Create name of new assay
			this.name = assayName;
			this.parent = parent;
			notes = "";
			description = "";
			sequence = new CSequence();
			results = new CResults();

			HookupSequenceEvents();
			HookupResultsEvents();

			// LoadDefaultSettings reports the path it tried through xmlPath, so the message can
			// name the file even when loading fails part way.
			XmlDocument doc;
			string xmlPath = null;
			try
			{
				doc = CAssayXMLUtils.LoadDefaultSettings(out xmlPath);
			}
			catch (Exception x)
			{
				throw new Exception("Cannot load " + (xmlPath == null ? "<null>" : xmlPath), x);
			}
			warningsDoc = new XmlDocument();
			try
			{
				warningsDoc.Load(Application.StartupPath + "/XML/Warnings.xml");
			}
			catch (Exception x)
			{
				throw new Exception("Cannot load " + Application.StartupPath + "/XML/Warnings.xml", x);
			}
			// Only the root of the defaults is imported, so currentSettingsDoc holds that element
			// alone, without an XML declaration or other top-level nodes.
			currentSettingsDoc.RemoveAll();
			currentSettingsDoc.AppendChild(currentSettingsDoc.ImportNode(doc.DocumentElement, true));

			// The design objects are created only now, after the settings document has been
			// filled.
			RecreateSettings();

			// Save the settings used in the run in the Xml document.
			SaveSettingsBeforeRun();
			SaveSettingsAfterRun();
		}

		/// <summary>
		/// Each design object is built with this assay as its owner; LoadXml calls this again after
		/// it has replaced the settings.
		/// </summary>
		private void RecreateSettings()
		{
			sequencingPrimerDesign = new CSequencingPD(this);
			pcrPrimerDesign = new CPCRPrimerDesign(this);
			primerSetDesign = new CPrimerSetDesign(this);
		}

		/// <summary>
		/// Opens an assay file. LoadAssay sets the sequence, settings, results, path and name, and
		/// leaves the assay marked unedited.
		/// </summary>
		public CAssay(string assayPath, CProject parent)
		{
			InitializeComponent();

			this.parent = parent;
			// Open assay file with XmlTextReader
			LoadAssay(assayPath);

			// Save the settings used in the run in the Xml document.
			SaveSettingsBeforeRun();
			SaveSettingsAfterRun();
		}

		/// <summary>
		/// Copies another assay into a project. The other assay is written by SaveAssayXml into a
		/// string and read back with LoadXml, so everything the file format holds is duplicated as
		/// new objects. Results are optional here: if they cannot be read the copy goes on without
		/// them.
		/// </summary>
		public CAssay(CAssay other, CProject project)
		{
			InitializeComponent();

			parent = project;
			warningsDoc = (XmlDocument)other.warningsDoc.Clone();

			XmlDocument doc = new XmlDocument();
			using (StringWriter sw = new StringWriter())
			{
				XmlWriter w = XmlWriter.Create(sw);
				other.SaveAssayXml(w);
				w.Flush();
				doc.LoadXml(sw.ToString());
			}
			LoadXml(doc, false);

			// Must run before the lock properties below, because each lock setter stores false
			// while its active primer is null.
			CopyActivePrimers(other);

			ActiveFwdPrimerLocked = other.ActiveFwdPrimerLocked;
			ActiveSeqPrimerLocked = other.ActiveSeqPrimerLocked;
			ActiveRevPrimerLocked = other.ActiveRevPrimerLocked;

			// Handlers are attached only now because LoadXml creates the sequence and results
			// objects that they bind to.
			HookupSequenceEvents();
			HookupResultsEvents();

			// Save the settings used in the run in the Xml document.
			SaveSettingsBeforeRun();
			SaveSettingsAfterRun();
		}

		/// <summary>
		/// Makes this assay's active primers match another's. With an active set, the set with the
		/// same Id is looked up in this assay's own combination results and its three primers
		/// become active; if none matches, the choice LoadXml made stays. Without an active set,
		/// each active primer is rebuilt on this assay's template and activated through its setter,
		/// which analyzes it, while a null primer clears that leg instead.
		/// </summary>
		private void CopyActivePrimers(CAssay other)
		{
			// Copy active primers from clone but find matches in results list (we do not need them to be the same objects).
			if (other.ActivePrimerSet != null)
			{
				if (results.CombinationResults != null)
				{
					int id = other.ActivePrimerSet.Id;
					int i = results.CombinationResults.IndexOf(
						new Predicate<object>(delegate(object p)
						{
							PrimerSet ps = p as PrimerSet;
							return ps != null && ps.Id == id;
						}
						)
						);
					if (i != -1)
					{
						activePrimerSet = (PrimerSet)results.CombinationResults[i];
						activeFwdPCRPrimer = activePrimerSet.PCRPrimers.ForwardPrimer;
						activeRevPCRPrimer = activePrimerSet.PCRPrimers.ReversePrimer;
						activeSequencingPrimer = activePrimerSet.SequencingPrimer;
					}
				}
			}
			else
			{
				// If the other assay didn't have an active primerset then copy primer objects directly 
				// instead of looking for them in the results list (we have copied all primerset stuff).
				SetActiveFwdPCRPrimer(ClonePrimer(other.ActiveFwdPCRPrimer));
				SetActiveRevPCRPrimer(ClonePrimer(other.ActiveRevPCRPrimer));
				SetActiveSequencingPrimer(ClonePrimer(other.ActiveSequencingPrimer));

				// Only the representations are kept as the latest primers; a missing source primer
				// leaves its field as it was.
				if (other.ActiveFwdPCRPrimer != null)
					latestForwardPCRPrimer = other.ActiveFwdPCRPrimer.Representation;

				if (other.ActiveRevPCRPrimer != null)
					latestReversePCRPrimer = other.ActiveRevPCRPrimer.Representation;

				if (other.ActiveSequencingPrimer != null)
					latestSequencePrimer = other.ActiveSequencingPrimer.Representation;
			}
		}

		/// <summary>
		/// Rebuilds a PCR primer on this assay's template from its representation, direction and
		/// name. The global position is the priming target's position plus its offset; for example,
		/// a target at 120 with offset 3 gives 123.
		/// </summary>
		private PCRPrimer ClonePrimer(PCRPrimer otherPrimer)
		{
			if (otherPrimer == null)
				return null;
			int globalPrimingPosition = otherPrimer.PrimingPosition.Target.Position + otherPrimer.PrimingPosition.Offset;
			PCRPrimer primer = new PCRPrimer(otherPrimer.Representation, globalPrimingPosition, this.Sequence.TemplateSequence, otherPrimer.Reverse);
			primer.Name = otherPrimer.Name;
			return primer;
		}

		/// <summary>
		/// Same rebuild for a sequencing primer, which already exposes its global priming position.
		/// </summary>
		private SequencingPrimer ClonePrimer(SequencingPrimer otherPrimer)
		{
			if (otherPrimer == null)
				return null;
			SequencingPrimer primer = new SequencingPrimer(otherPrimer.Representation, otherPrimer.GlobalPrimingPosition, this.Sequence.TemplateSequence, otherPrimer.Reverse);
			primer.Name = otherPrimer.Name;
			return primer;
		}

		// Open an assay.
		//	The assay file is written in xml.
		public void LoadAssay(string assayPath)
		{
			// Reads the file into a DOM with no resolver, so external references in it are not
			// fetched, then loads it through the Xml setter. That setter requires readable
			// results, so unlike the copy constructor a damaged results block makes the open fail.
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			try
			{
				doc.Load(assayPath);
			}
			catch
			{
				throw new Exception("Cannot load " + assayPath);
			}
			// A fresh warnings document is loaded on every open, and a failure here stops the load
			// before the assay is changed.
			warningsDoc = new XmlDocument();
			try
			{
				warningsDoc.Load(Application.StartupPath + "/XML/Warnings.xml");
			}
			catch
			{
				throw new Exception("Cannot load " + Application.StartupPath + "/XML/Warnings.xml");
			}

			// Load xml
			this.Xml = doc.OuterXml;

			path = assayPath;
			// Setting the name raises NameChanged, which marks the assay edited; the flag is reset
			// on the next line.
			AssayName = PathToName();

			AssayEdited = false;

			// Hook after setting all above attributes to avoid unnecessary events
			HookupSequenceEvents();
			HookupResultsEvents();
		}

		/// <summary>
		/// Sets the defaults that all constructors share. It wires the name, description,
		/// application, notes, user, created-date and primer-count events to OnAssayEdit, so
		/// changing any of these marks the assay edited. The changed-date, path, display, offset
		/// and lock events are not wired and leave the flag alone.
		/// </summary>
		private void InitializeComponent()
		{
			CpGOriginalSequence = new CSequence();
			displayedSequenceRegion = new Region();
			meltTempGraphChecked = true;
			gibbsGraphChecked = true;
			isEdited = false;
			alignOffset = "0";
			entryImport = new XmlDocument();

			createdDate = DateTime.Now;
			changedDate = DateTime.Now;

			NameChanged += new AssayHandler(OnAssayEdit);
			DescriptionChanged += new AssayHandler(OnAssayEdit);
			ApplicationChanged += new AssayHandler(OnAssayEdit);
			NotesChanged += new AssayHandler(OnAssayEdit);
			UserChanged += new AssayHandler(OnAssayEdit);
			createdDateChanged += new AssayHandler(OnAssayEdit);
			AssayNrPCRPrimersChanged += new AssayHandler(OnAssayEdit);
			AssayNrSeqPrimersChanged += new AssayHandler(OnAssayEdit);
			AssayNrCompletePrimersChanged += new AssayHandler(OnAssayEdit);
		}

		/// <summary>
		/// Edits to the sequence, target and PCR regions mark the assay edited; polymorphism
		/// renames are mirrored to the CpG original sequence.
		/// </summary>
		private void HookupSequenceEvents()
		{
			sequence.SequenceChanged += new SequenceHandler(OnSequenceEdit);
			sequence.TargetRegionChanged += new SequenceHandler(OnSequenceEdit);
			sequence.ForwardPCRPrimerRegionChanged += new SequenceHandler(OnSequenceEdit);
			sequence.ReversePCRPrimerRegionChanged += new SequenceHandler(OnSequenceEdit);
			sequence.PolymorphismNameChanged += new SequenceHandler(Sequence_OnPolyNameChanged);
		}

		/// <summary>
		/// Changes to the combination list or the final primer set mark the assay edited.
		/// </summary>
		private void HookupResultsEvents()
		{
			results.CombinationResultsChanged += new ResultHandler(OnResultsChanged);
			results.FinalPrimerSetChanged += new ResultHandler(results_FinalPrimerSetChanged);
		}

		// Trigger the run complete event of the assay
		// This function populates the ExpModule lists with the results from the run
		public void RunComplete()
		{
			// Full design run. An assay with no subsequences returns at once; otherwise the target
			// is checked, the primer sets are generated, numbered and stored, the first set
			// becomes active and PrimerDesignComplete fires.
			if (Empty() == true)
				return;

			if(ApplicationType != AssayType.SQA)
			{
				// Outside SQA, an empty target region is allowed only if at least one
				// polymorphism that is not an unknown sequence exists. SetTargetRegion later
				// derives the target from that polymorphism.
				if(Sequence.TargetRegion.Length <= 0)
				{
					CPolymorphismCollection polymorphisms = Sequence.GetPolymorphisms();
					bool found = false;

					foreach(CPolymorphism p in polymorphisms)
					{
						if(!(p.Polymorphism is UnknownSequence))
						{
							found = true;
							break;
						}
					}

					if(!found)	// Check if target region is set when "All sequence except unknown" option is set.
						throw new PyroException("Before running the analysis, target area or polymorphism has to be defined.");
				}
			}
			else
			{
				// In SQA mode an unknown sequence can stand in for the target, and
				// SetTargetRegion picks the first one.
				if(Sequence.TargetRegion.Length <= 0 && Sequence.UnknownSequences.Count == 0)	// Check if target region or polymorphism is set in SQA mode.
					throw new PyroException("Before running the analysis, target area or unknown sequence has to be defined.");
			}

			try
			{
				// Analyzing stays true through generation, and the finally block clears it on
				// every exit, including a throw.
				Analyzing = true;

				// Save settings
				PrepareForCompleteAnalysis();

				// Initiate primer set analysis
				PrimerCollection primerSets = RunPrimerSetsGeneration();

				// Split output results into seq/PCR primers
				PrimerCollection sequencingPrimers = new PrimerCollection();
				PrimerCollection pcrPrimers        = new PrimerCollection();
				// Splits the sets into separate lists of sequencing primers and PCR pairs,
				// assigning IDs and names as it goes.
				SeparatePCRAndSequencePrimers(primerSets, sequencingPrimers, pcrPrimers);
				GC.Collect();

				// Save settings
				SaveSettingsAfterRun();

				// The sequencing primers, PCR pairs and sets replace the previous results in one
				// call.
				results.SetResults(sequencingPrimers, pcrPrimers, primerSets);

				// GeneratePrimerSets has already sorted the sets, so index 0 is the first by its
				// comparer and becomes the active set.
				if (results.CombinationResults.Count > 0)
					SetActivePrimerSet((PrimerSet)results.CombinationResults[0]);

				Analyzing = false;
				PostPrimerDesignCompleteEvent();
			}
			catch (Exception x)
			{
				// An aborted analysis thread ends without a report; every other failure is
				// rethrown wrapped, with its message added.
				if (x.GetBaseException() is System.Threading.ThreadAbortException == false)
					throw new PyroException("Could not run Assay Design:\n" + x.Message, x);
				// NOTE: Do not inform about FormStop...
			}
			finally
			{
				Analyzing = false;
			}
		}

		/// <summary>
		/// Raises PrimerDesignFailed with the message wrapped in PyroExceptionArgs; nothing happens
		/// when no handler is attached.
		/// </summary>
		public void SignalDesignFailed(string errorMessage)
		{
			if (PrimerDesignFailed != null)
			{
				PyroExceptionArgs e = new PyroExceptionArgs(errorMessage);
				PrimerDesignFailed(this, e);
			}
		}

		/// <summary>
		/// Function used to analyze the sequencing primer data from PCIS.
		/// </summary>
		/// <param name="sequencingPrimer">The sequencing primer to be analyzed.</param>
		/// 
		public void AnalyzeSequencingPrimer(SequencingPrimer sequencingPrimer, bool autoPosition)
		{
			// Skips primers that already have results, so callers clear AnalysisResult first to
			// force a new analysis. The length limit comes from the sequencing design settings,
			// and a fresh parse of their XML configures the controller.
			if (sequencingPrimer != null && 
				sequencingPrimer.AnalysisResult.Count == 0)
			{
				// Throws before any work when the primer is longer than the configured maximum.
				CheckPrimerLength(sequencingPrimer, sequencingPrimerDesign.MaxPrimerLengthToAnalyze);

				
				PrimerCollection primerArray = new PrimerCollection();
			
				primerArray.Add(sequencingPrimer);

				XmlDocument doc = new XmlDocument();
				doc.LoadXml(this.sequencingPrimerDesign.Xml);

				AnalysisController analyzer = new AnalysisController(doc.DocumentElement, warningsDoc.SelectSingleNode("Warnings/SequencingPrimerDesign"), ApplicationType);

				// The template must be non-empty; otherwise the method throws once the controller
				// has been set up.
				if (this.Sequence.TemplateSequence.Representation.Length > 0)
				{
					Region targetSource = new Region();
					Template templateSource = this.Sequence.TemplateSequence;

					// The target is mapped from converted space to source space.
					// IncludeAdjacent.No at the start and Right at the end widen the region to
					// whole alleles at its end.
					if (this.Sequence.TargetRegion != null)
					{
						// Get region in source-space
						targetSource.Start = templateSource.AlleleSpecificPositionMapper(Sequence.TargetRegion.Start, SequenceOutputNotation.PreferredAllele, SequenceOutputNotation.Expanded, IncludeAdjacent.No);
						targetSource.Length = templateSource.AlleleSpecificPositionMapper(Sequence.TargetRegion.End, SequenceOutputNotation.PreferredAllele, SequenceOutputNotation.Expanded, IncludeAdjacent.Right) - targetSource.Start;
					}
					// Get region in template-space
					int tmplStart = this.Sequence.TemplateSequence.PositionMapper(targetSource.Start, SequenceOutputNotation.Expanded, SequenceOutputNotation.AsTyped);
					int tmplEnd = this.Sequence.TemplateSequence.PositionMapper(targetSource.End, SequenceOutputNotation.Expanded, SequenceOutputNotation.AsTyped);

					// The target slice is cut from the typed representation and labelled with its
					// expanded source start; for example, typed ends 100 and 130 give a
					// 30-character slice.
					Template templ = new Template(templateSource.Representation.Substring(tmplStart, tmplEnd - tmplStart), targetSource.Start);

					// The target is passed with its start and length as stored, next to the sliced
					// target template; the offset string must parse as an integer.
					analyzer.AnalyzeSequencingPrimers(primerArray, this.Sequence.TemplateSequence, autoPosition, Sequence.TargetRegion.Start, Sequence.TargetRegion.Length, int.Parse(AlignOffset), templ);
				}
				else
					throw new Exception("No template sequence set.");
			}
		}

		/// <summary>
		/// A primer exactly maxLength long passes; one longer throws. For example, with a maximum
		/// of 40 a 40-base primer passes and a 41-base one throws.
		/// </summary>
		private void CheckPrimerLength(Primer p, int maxLength)
		{
			if (p.Length > maxLength)
			{
				throw new PyroException("The primer is too long to analyze");
			}
		}

		/// <summary>
		/// Function used to analyze the PCR primer data from PCIS (fwd).
		/// </summary>
		/// <param name="forwardPrimer">The PCR primer to be analyzed.</param>
		/// 
		public void AnalyzeFwdPCRPrimer(PCRPrimer forwardPrimer, bool autoPosition)
		{
			// Follows the same pattern as the sequencing primer path, with the PCR design settings
			// and warnings; here the whole template is analyzed, with no target slice.
			if (forwardPrimer != null && 
				forwardPrimer.AnalysisResult.Count == 0)
			{
				CheckPrimerLength(forwardPrimer, pcrPrimerDesign.MaxPrimerLengthToAnalyze);

				PrimerCollection primerArray = new PrimerCollection();

				primerArray.Add(forwardPrimer);

				XmlDocument doc = new XmlDocument();
				doc.LoadXml(this.pcrPrimerDesign.Xml);

				AnalysisController analyzer = new AnalysisController(doc.DocumentElement, warningsDoc.SelectSingleNode("Warnings/PCRPrimerDesign"), ApplicationType);

				if (this.Sequence.TemplateSequence.Representation.Length > 0)
					analyzer.AnalyzePCRPrimers(primerArray, this.Sequence.TemplateSequence, autoPosition, int.Parse(AlignOffset));
				else
					throw new Exception("No template sequence set.");
			}
		}

		/// <summary>
		/// Function used to analyze the PCR primer data from PCIS (rev).
		/// </summary>
		/// <param name="reversePrimer">The PCR primer to be analyzed.</param>
		public void AnalyzeRevPCRPrimer(PCRPrimer reversePrimer, bool autoPosition)
		{
			// Identical to the forward path apart from the primer passed in.
			if (reversePrimer != null && 
				reversePrimer.AnalysisResult.Count == 0)
			{
				CheckPrimerLength(reversePrimer, pcrPrimerDesign.MaxPrimerLengthToAnalyze);

				PrimerCollection primerArray = new PrimerCollection();

				primerArray.Add(reversePrimer);

				XmlDocument doc = new XmlDocument();
				doc.LoadXml(this.pcrPrimerDesign.Xml);

				AnalysisController analyzer = new AnalysisController(doc.DocumentElement, warningsDoc.SelectSingleNode("Warnings/PCRPrimerDesign"), ApplicationType);

				if (this.Sequence.TemplateSequence.Representation.Length > 0)
					analyzer.AnalyzePCRPrimers(primerArray, this.Sequence.TemplateSequence, autoPosition, int.Parse(AlignOffset));
				else
					throw new Exception("No template sequence set.");
			}
		}

		/// <summary>
		/// Function used to analyze PCR primer pairs.
		/// </summary>
		/// 
		public PCRPrimerPair AnalyzePCRPrimerPair(PCRPrimer forwardPCRPrimer, bool autoPosFwdPCRPrimer, PCRPrimer reversePCRPrimer, bool autoPosRevPCRPrimer)
		{
			// Analyzes two PCR primers and combines them into a pair. A null primer on either side
			// returns null without analysis; an empty template throws.
			PCRPrimerPair res = null;

			if (forwardPCRPrimer != null && reversePCRPrimer != null)
			{
				CheckPrimerLength(forwardPCRPrimer, pcrPrimerDesign.MaxPrimerLengthToAnalyze);
				CheckPrimerLength(reversePCRPrimer, pcrPrimerDesign.MaxPrimerLengthToAnalyze);

				if (this.Sequence.TemplateSequence.Representation.Length > 0)
				{
					// Fwd
					PrimerCollection fwdPrimerArray = new PrimerCollection();
					fwdPrimerArray.Add(forwardPCRPrimer);

					// Rev
					PrimerCollection revPrimerArray = new PrimerCollection();
					revPrimerArray.Add(reversePCRPrimer);

					XmlDocument doc = new XmlDocument();
					doc.LoadXml(this.pcrPrimerDesign.Xml);

					AnalysisController analyzer = new AnalysisController(doc.DocumentElement, warningsDoc.SelectSingleNode("Warnings/PCRPrimerDesign"), ApplicationType);

					// Results are cleared so both primers are always analyzed again here, unlike
					// the single-primer methods, which skip primers that already have results.
					forwardPCRPrimer.AnalysisResult.Clear();
					reversePCRPrimer.AnalysisResult.Clear();

					analyzer.AnalyzePCRPrimers(fwdPrimerArray, this.Sequence.TemplateSequence, autoPosFwdPCRPrimer, int.Parse(AlignOffset));
					analyzer.AnalyzePCRPrimers(revPrimerArray, this.Sequence.TemplateSequence, autoPosRevPCRPrimer, int.Parse(AlignOffset));

					// Fwd + Rev
					PrimerCollection primerArray = analyzer.CombinePCRPrimers(fwdPrimerArray, revPrimerArray);

					// Returns the first combination, or null when the controller produces none;
					// PCRPrimerAnalysisComplete fires in both cases.
					res = primerArray.Count > 0 ? (PCRPrimerPair)primerArray[0] : null;

					PostPCRPrimerAnalysisCompleteEvent();

				}
				else
					throw new Exception("No template sequence set.");

			}
			return res;
		}

		#region NewCode
		// NOTE: From FacadeOutputModule..
		public void AnalyzePrimerSet(SequencingPrimer sequencingPrimer, bool autoPosSeqPrimer, PCRPrimer forwardPrimer, bool autoPosFwdPCRPrimer, PCRPrimer reversePrimer, bool autoPosRevPCRPrimer)
		{
			// Three-primer analysis: the sequencing primer alone, then the PCR pair, then the
			// combination, which becomes the active set. A missing primer makes the call do
			// nothing; any failure is rethrown wrapped, and Analyzing is cleared on every exit.
			try
			{
				if (sequencingPrimer != null && forwardPrimer != null && reversePrimer != null)
				{
					SaveSettingsBeforeRun();

					Analyzing = true;

					// Cleared first because AnalyzeSequencingPrimer skips primers that already
					// have results.
					if (sequencingPrimer.AnalysisResult != null)
						sequencingPrimer.AnalysisResult.Clear();
					AnalyzeSequencingPrimer(sequencingPrimer, autoPosSeqPrimer);
					

					PCRPrimerPair res = AnalyzePCRPrimerPair(forwardPrimer, autoPosFwdPCRPrimer, reversePrimer, autoPosRevPCRPrimer);

					// Analyzing is cleared before the combination step, so handlers of the set
					// change already see it as false.
					Analyzing = false;

					// SetActivePrimerSet takes all three active primers from the combined set and
					// raises ActivePrimerSetChanged.
					SetActivePrimerSet(CombinePrimers(sequencingPrimer, res, autoPosSeqPrimer));

					// An auto-positioned sequencing primer has its results cleared and is analyzed
					// once more with positioning switched off.
					if (autoPosSeqPrimer)
					{
						sequencingPrimer.AnalysisResult.Clear();
						AnalyzeSequencingPrimer(sequencingPrimer, false);
					}

					SaveSettingsAfterRun();

					PostSequenceCombinationAnalysisCompleteEvent();
				}
			}
			catch (Exception x)
			{
				throw new PyroException("Could not run Assay Design:\n" + x.Message, x);
			}
			finally
			{
				Analyzing = false;
			}
		}

		/// <summary>
		/// Reruns analysis on whatever active primers exist. The sequencing primer recalculates its
		/// analyzed region first. The pair is analyzed only when both PCR primers exist, and a new
		/// active set is built only when a pair result and a sequencing primer both exist. A
		/// sequencing primer that still holds results is skipped; ImportAlgorithmSettings clears
		/// results before it calls this.
		/// </summary>
		public void ReAnalyzeActivePrimerSet()
		{
			try
			{
				SaveSettingsBeforeRun();

				Analyzing = true;

				if (ActiveSequencingPrimer != null)
				{
					ActiveSequencingPrimer.CalculateSequenceToAnalyze(true);
					AnalyzeSequencingPrimer(ActiveSequencingPrimer, false);
				}

				PCRPrimerPair res = null;

				if (ActiveFwdPCRPrimer != null && ActiveRevPCRPrimer != null)
					res = AnalyzePCRPrimerPair(ActiveFwdPCRPrimer, false, ActiveRevPCRPrimer, false);

				Analyzing = false;

				if (res != null && ActiveSequencingPrimer != null)
					SetActivePrimerSet(CombinePrimers(ActiveSequencingPrimer, res, false));

				SaveSettingsAfterRun();

				PostSequenceCombinationAnalysisCompleteEvent();
			}
			catch (Exception x)
			{
				throw new PyroException("Could not run Assay Design:\n" + x.Message, x);
			}
			finally
			{
				Analyzing = false;
			}
		}

		/// <summary>
		/// Forwards controller progress with this assay as the sender.
		/// </summary>
		public void CAssay_AnalysisProgress(ProgressObject ac, string currentAnalysis, EventArgs args)
		{
			if (AnalysisProgress != null)
				AnalysisProgress(this, ac, currentAnalysis, args);
		}

		/// <summary>
		/// Forwards a partial result batch unchanged.
		/// </summary>
		public void CAssay_AnalysisProgressResults(PrimerCollection p)
		{
			if (AnalysisProgressResults != null)
				AnalysisProgressResults(p);
		}

		/// <summary>
		/// Generate the combinations from PCIS.
		/// </summary>
		public PrimerCollection GeneratePrimerSets()
		{
			// Builds the scan regions for primer set generation and runs it. Regions are worked
			// out in expanded source coordinates, then mapped in place to preferred-allele
			// coordinates for the controller. With all three primers locked, only the active set
			// is analyzed; otherwise the controller generates sets around the target. The result
			// is sorted, and any exception other than PyroException is wrapped in one.
			try
			{
				Template tmpl = Sequence.TemplateSequence;
				int totalSourceLength = tmpl.ExpandedSequence.Length;

				#region Setup
				// Target in source-space
				//
				Region targetSource = new Region();
				// An empty target is rejected. RunComplete normally fills it first through
				// SetTargetRegion, but not in CPG mode, where this message asks the user to mark
				// it.
				if (Sequence.TargetRegion == null || Sequence.TargetRegion.IsEmpty)
				{
					if (ApplicationType == AssayType.CPG)
						throw new PyroException(
							"Please specify target region in the Converted Sequence or the Graphic View."
						);
					else
						throw new PyroException(
							"Please specify target region."
						);
				}
				// The target is converted from preferred-allele to expanded notation; the end uses
				// IncludeAdjacent.Right, so an allele at the end is taken whole.
				targetSource.Start = tmpl.AlleleSpecificPositionMapper(Sequence.TargetRegion.Start, SequenceOutputNotation.PreferredAllele, SequenceOutputNotation.Expanded, IncludeAdjacent.No);
				targetSource.Length = tmpl.AlleleSpecificPositionMapper(Sequence.TargetRegion.End, SequenceOutputNotation.PreferredAllele, SequenceOutputNotation.Expanded, IncludeAdjacent.Right) - targetSource.Start;

				
				// Target bounderies in source-space
				int expSeqPrimerTargetStartInSource = Math.Max(0, targetSource.Start - sequencingPrimerDesign.MinDistance);
				// Example: target 400 to 420 in a 1000-base source, with MinDistance 1 and
				// MinPrimerLength 18, gives an expanded target of 399 to 421 and scan bounds of
				// 381 to 439. Each bound is clamped to 0 and to totalSourceLength - 1.
				int expSeqPrimerTargetEndInSource = Math.Min(totalSourceLength - 1, targetSource.End + sequencingPrimerDesign.MinDistance);

				// Increase span to be large enough to allow primers of minmal scored length to (bio-)physically fit inside the scan-region.
				int seqPrimerScanFwdStartInSource = Math.Max(0, expSeqPrimerTargetStartInSource - SequencingPrimerDesign.MinPrimerLength);
				int seqPrimerScanRevEndInSource = Math.Min(totalSourceLength - 1, expSeqPrimerTargetEndInSource + SequencingPrimerDesign.MinPrimerLength);
				#endregion

				#region Locked primers
				// Take care of 5' coordinate for scans if primers are locked
				//
				Region pcrRegFwdPrimerInSource;
				Region pcrRegRevPrimerInSource;

				// A locked positive-strand sequencing primer pins the forward scan start to its
				// priming position; that value bounds the derived reverse PCR region below.
				if (seqPrimerLocked && activeSequencingPrimer != null && !activeSequencingPrimer.Reverse)
				{
					seqPrimerScanFwdStartInSource = activeSequencingPrimer.GlobalPrimingPosition;
					pcrRegFwdPrimerInSource = CalculateForwardPCRRegion(seqPrimerScanRevEndInSource, targetSource.Start);
				}
				// A locked negative-strand sequencing primer pins the reverse scan end to its
				// priming position plus its length; that value bounds the derived forward PCR
				// region below.
				if (seqPrimerLocked && activeSequencingPrimer != null && activeSequencingPrimer.Reverse)
				{
					seqPrimerScanRevEndInSource = activeSequencingPrimer.GlobalPrimingPosition + activeSequencingPrimer.Length;
					pcrRegRevPrimerInSource = CalculateReversePCRRegion(seqPrimerScanFwdStartInSource, targetSource.End, totalSourceLength);
				}

				// If user has explicitly set the PCR primer regions respect those dimensions..
				if (Sequence.IsForwardPCRPrimerRegionSet)
					pcrRegFwdPrimerInSource = Sequence.ForwardPCRPrimerRegion;
				else	
					pcrRegFwdPrimerInSource = CalculateForwardPCRRegion(seqPrimerScanRevEndInSource, targetSource.Start);

				// Each PCR region is the user's own when one is set; otherwise it is derived from
				// the opposite scan bound and the target, and a derived region that is too short
				// throws.
				if (Sequence.IsReversePCRPrimerRegionSet)
					pcrRegRevPrimerInSource = Sequence.ReversePCRPrimerRegion;
				else	
					pcrRegRevPrimerInSource = CalculateReversePCRRegion(seqPrimerScanFwdStartInSource, targetSource.End, totalSourceLength);

				// Check that max amplicon size and target region will fit..
				int expectedAmpliconLength =
					pcrRegRevPrimerInSource.Start - (pcrRegFwdPrimerInSource.Start + pcrRegFwdPrimerInSource.Length)
					+ PCRPrimerDesign.MinPrimerLength * 2;

				// The estimate is the gap between the two PCR regions plus two minimum-length
				// primers. For example, a forward region at 200 of length 150 (ending at 350), a
				// reverse region starting at 500 and a minimum primer length of 18 give 150 + 36 =
				// 186, which must not exceed MaxAmpliconLength.
				if (expectedAmpliconLength > pcrPrimerDesign.MaxAmpliconLength)
				{
					throw new PyroException(
						"Could not generate primer pairs with current amplicon length settings (max amplicon length = " +
						pcrPrimerDesign.MaxAmpliconLength.ToString() + ")."
						);
				}
				#endregion

				#region Calculate scan regions
				// Calculate sequencing scan-regions in soure-space
				//
				Region seqRegFwdPrimerInSource = CalculateForwardSequencingPrimerRegion(targetSource, totalSourceLength);
				Region seqRegRevPrimerInSource = CalculateReverseSequencingPrimerRegion(targetSource, totalSourceLength);
				#endregion

				#region Convert coordinates to template-space
				// Convert scan-regions to template space
				//
				MapForwardSequencingPrimerRegion(tmpl, seqRegFwdPrimerInSource);
				MapReverseSequencingPrimerRegion(tmpl, seqRegRevPrimerInSource);

				// Convert PCR candidate and PCR primer target-regions to template space
				//
				MapForwardPCRPrimerRegion(tmpl, pcrRegFwdPrimerInSource);
				MapReversePCRPrimerRegion(tmpl, pcrRegRevPrimerInSource);
				#endregion

				// Prepare for analysis..
				PCRPrimer fwdLocked = null, revLocked = null;
				SequencingPrimer seqLocked = null;
				
				// Locked primers that have no results yet are analyzed first at their own
				// position, then handed to the controller as fixed primers.
				if (fwdPCRPrimerLocked)
				{
					if (activeFwdPCRPrimer!=null && activeFwdPCRPrimer.AnalysisResult.Count==0)
						AnalyzeFwdPCRPrimer(activeFwdPCRPrimer, false);
					fwdLocked = activeFwdPCRPrimer;
				}
				if (revPCRPrimerLocked)
				{
					if (activeRevPCRPrimer!=null && activeRevPCRPrimer.AnalysisResult.Count==0)
						AnalyzeRevPCRPrimer(activeRevPCRPrimer, false);
					revLocked = activeRevPCRPrimer;
				}
				if (seqPrimerLocked)
				{
					if (activeSequencingPrimer!=null && activeSequencingPrimer.AnalysisResult.Count==0)
						AnalyzeSequencingPrimer(activeSequencingPrimer, false);
					seqLocked = activeSequencingPrimer;
				}
				
				bool generateSeqPrimerOnPos = true;
				bool generateSeqPrimerOnNeg = true;
				// A biotinylated forward PCR primer allows only sequencing primers on the negative
				// strand, and a biotinylated reverse one only on the positive strand. With no
				// biotinylation, the design settings decide.
				switch (BiotinylatedPrimer)
				{
					case PrimerType.ForwardPCRPrimer:
						generateSeqPrimerOnPos = false;
						generateSeqPrimerOnNeg = true;
						break;
					case PrimerType.ReversePCRPrimer:
						generateSeqPrimerOnPos = true;
						generateSeqPrimerOnNeg = false;
						break;
					default:
						generateSeqPrimerOnPos = this.sequencingPrimerDesign.GenerateForwardPrimers;
						generateSeqPrimerOnNeg = this.sequencingPrimerDesign.GenerateReversePrimers;
						break;
				}

				PrimerCollection primerSets = new PrimerCollection();

				// Analyze only the active primer set if all primers are locked..
				//
				if (fwdPCRPrimerLocked == true &&
					revPCRPrimerLocked == true &&
					seqPrimerLocked == true)
				{
					// With all three primers locked, the IDs are reset to 0 so
					// SeparatePCRAndSequencePrimers numbers them, and the result is the active set
					// after a fresh three-primer analysis.
					activeSequencingPrimer.ID = 0;
					activeFwdPCRPrimer.ID = 0;
					ActiveRevPCRPrimer.ID = 0;
					AnalyzePrimerSet(activeSequencingPrimer, false, activeFwdPCRPrimer, false, activeRevPCRPrimer, false);
					primerSets.Add(activePrimerSet);
				}
				// Otherwise analyze the whole area
				//
				else
				{
					// The target slice is cut from the typed representation as in
					// AnalyzeSequencingPrimer, but here it is labelled with its typed start.
					int targetTemplateStart = Sequence.TemplateSequence.PositionMapper(targetSource.Start, SequenceOutputNotation.Expanded, SequenceOutputNotation.AsTyped);
					int targetTemplateEnd = Sequence.TemplateSequence.PositionMapper(targetSource.End, SequenceOutputNotation.Expanded, SequenceOutputNotation.AsTyped);
				
					Template targetTemplate = new Template(tmpl.Representation.Substring(targetTemplateStart, targetTemplateEnd - targetTemplateStart), targetTemplateStart);

					// Settings for the current application type are taken from the whole settings
					// document, and the whole warnings root is passed rather than one section.
					XmlDocument doc = this.AllSettings();
					XmlNode settings = CAssayXMLUtils.GetSettingsFor(doc.DocumentElement, this.ApplicationType);

					AnalysisController analyzer = new AnalysisController(settings, warningsDoc.DocumentElement, this.ApplicationType);
					// Progress from the controller goes out through this assay's own events while
					// generation runs.
					analyzer.AnalysisProgress += new AnalysisProgressEventHandler(CAssay_AnalysisProgress);
					analyzer.AnalysisProgressResults += new AnalysisProgressResultsEventHandler(CAssay_AnalysisProgressResults);
					primerSets = analyzer.GenerateAndAnalyzePrimerSets(
												tmpl, fwdLocked, revLocked, seqLocked, pcrRegFwdPrimerInSource, 
												pcrRegRevPrimerInSource, seqRegFwdPrimerInSource, seqRegRevPrimerInSource, 
												generateSeqPrimerOnPos, generateSeqPrimerOnNeg, Sequence.TargetRegion, 
												targetTemplate, int.Parse(alignOffset)
					);
				}

				// Sorted by score, position and length relative to the target; RunComplete
				// activates the first set.
				ScorePosLenghtComparer comparer = new ScorePosLenghtComparer(Sequence.TargetRegion);
				primerSets.Sort(comparer);

				return primerSets;

			}
			catch (PyroException)
			{
				// A PyroException keeps its original message; any other exception is wrapped with
				// its message.
				throw;
			}
			catch (Exception x)
			{
				throw new PyroException(x.Message, x);
			}
		}

		/// <summary>
		/// Stores the chosen set as the final set in the results; SaveAssayXml writes the entry
		/// node only while one is set.
		/// </summary>
		public void SetFinalPrimerSet(PrimerSet primerSet)
		{
			this.results.FinalPrimerSet = primerSet;
		}

		/// <summary>
		/// Function used to combine sequencing and PCR primer pairs into combinations.
		/// </summary>
		private PrimerSet CombinePrimers(SequencingPrimer seqPrimer, PCRPrimerPair PCRPrimers, bool autoPosSeqPrimer)
		{
			// Wraps the pair and the sequencing primer in one PrimerSet, analyzes it with the
			// primer-set settings, then checks positions against the target. Missing primers or a
			// null template representation throw, and a failed position check throws its messages.
			if (PCRPrimers != null && seqPrimer != null)
			{
				PrimerCollection primerSets = new PrimerCollection();
			
				primerSets.Add(new PrimerSet(PCRPrimers, seqPrimer));

				XmlDocument doc = new XmlDocument();
				doc.LoadXml(primerSetDesign.Xml);

				AnalysisController analyzer = new AnalysisController(doc.DocumentElement, warningsDoc.SelectSingleNode("Warnings/PrimerSetDesign"), ApplicationType);

				// Initialize the SequencingPrimerDesign settings so the ComputeDecreasedScore works, since we call AnalyzePrimerSet directly without AnalyzeSequencingPrimer
				XmlDocument docseq = new XmlDocument();
				docseq.LoadXml(sequencingPrimerDesign.Xml);
				analyzer.InitializeSequencingPrimerDesign(docseq.SelectSingleNode("SequencingPrimerDesign"), warningsDoc.SelectSingleNode("Warnings/SequencingPrimerDesign"), ApplicationType);

				if (Sequence.TemplateSequence.Representation != null)
				{
					analyzer.AnalyzePrimerSet(primerSets, Sequence.TemplateSequence, autoPosSeqPrimer);

					// The position check uses the assay's stored target region, not the one used
					// during analysis.
					string checkMessage = this.CheckPrimerValidity(
						seqPrimer, PCRPrimers.ForwardPrimer, 
						PCRPrimers.ReversePrimer, Sequence.TargetRegion);

					if (checkMessage.Length > 0)
					{
						throw new PyroException(
							checkMessage);
					}
					// The analyzed set is the only element in the list.
					return (PrimerSet)primerSets[0];
				}
				else
					throw new Exception("Can't run combination analysis because no template sequence is set.");
			}
			else
			{
				throw new Exception("Can't run combination analysis because all primers are not set.");
			}
		}


		/// <summary>
		/// Function used to compare two primers.
		/// </summary>
		/// <param name="seqPrimer">The sequencing primer.</param>
		/// <param name="fwdPCRPrimer">The forward PCR primer.</param>
		/// <param name="revPCRPrimer">The reverse PCR primer.</param>
		/// <param name="targetRegion">The target region.</param>
		/// <returns>String with error message, empty if there is no errors.</returns>
		public string CheckPrimerValidity(SequencingPrimer seqPrimer, PCRPrimer fwdPCRPrimer, PCRPrimer revPCRPrimer, Region targetRegion)
		{
			// Collects one line per problem, so several problems give several lines; an empty
			// string means every primer given fits. Null primers are skipped, and the amplicon
			// check runs only when all three are given.
			string message = string.Empty;

			if (seqPrimer != null)
			{
				if (seqPrimer.Reverse)	// Negative sequencing primer
				{
					// A negative-strand primer must prime at or after the target end; for example,
					// with the target ending at 150, priming at 149 fails and at 150 passes.
					if (seqPrimer.GlobalPrimingPosition < targetRegion.End)
						message = message + "The sequencing primer will not read the target region." + "\n";
				}
				else	// Positive sequencing primer
				{
					// A positive primer's 3' end must not pass the target start; for example, with
					// target start 100, a 20-base primer at 80 ends at 100 and passes, while one
					// at 81 fails.
					if (seqPrimer.GlobalPrimingPosition + seqPrimer.Length > targetRegion.Start)
						message = message + "The sequencing primer will not read the target region." + "\n";
				}
			}

			bool pcrresult = false;

			// Either PCR primer overlapping the target gives the same single message.
			if (fwdPCRPrimer != null && fwdPCRPrimer.GlobalPrimingPosition + fwdPCRPrimer.Length > targetRegion.Start)
				pcrresult = true;

			if (revPCRPrimer != null && revPCRPrimer.GlobalPrimingPosition < targetRegion.End)
				pcrresult = true;

			if (pcrresult)
				message = message + "The target region must be within the area between the forward and reverse PCR primers." + "\n";

			if (seqPrimer != null && fwdPCRPrimer != null && revPCRPrimer != null)
			{	// Check that the sequencing primer lies on the amplicon
				// Example: forward PCR primer at 50 and reverse PCR primer at 300 with length 20,
				// so the amplicon ends at 320; a sequencing primer at 310 with length 15 ends at
				// 325 and fails.
				int spStart = seqPrimer.GlobalPrimingPosition;						// 5' end of SP
				int spEnd   = seqPrimer.GlobalPrimingPosition + seqPrimer.Length;	// 3' end of SP

				int pcrfStart = fwdPCRPrimer.GlobalPrimingPosition;				// 5' end of fwd-PCR
				int pcrrEnd   = revPCRPrimer.GlobalPrimingPosition + revPCRPrimer.Length;  // 3' end of rev-PCR

				if (spEnd > pcrrEnd || spStart < pcrfStart)
					message = message + "The sequencing primer is not completely on the amplicon." + "\n";

			}

			return message;
		}

		/// <summary>
		/// Function used to save the assay as a xml file.
		/// </summary>
		private void SaveAssayXml()
		{
			// Writes the file at Path as UTF-8; the writer is disposed even if writing throws.
			using (XmlTextWriter writer = new XmlTextWriter(Path, Encoding.UTF8))
				SaveAssayXml(writer);
		}

		/// <summary>
		/// Writes the full assay file under a pdex root carrying version attributes: header fields,
		/// regions, offset, CpG data, parsed sequence, settings, compressed results and, for a
		/// final set outside SQA, an entry node. LoadXml reads this layout back.
		/// </summary>
		private void SaveAssayXml(XmlWriter writer)
		{
			writer.WriteStartElement("pdex");
			writer.WriteAttributeString(null, "type", null, "PSQ Assay Design");
			writer.WriteAttributeString(null, "major_version", null, "2");
			writer.WriteAttributeString(null, "minor_version", null, "0");

			// Name
			writer.WriteStartElement("Name");
			
			// When a path exists, the file name is written instead of the stored name.
			string tempName = PathToName();
			if (tempName != null)
				writer.WriteString(tempName);
			else
				writer.WriteString(this.name);
			writer.WriteEndElement();

			// User
			writer.WriteStartElement("User");
			writer.WriteString(this.User);
			writer.WriteEndElement();

			// Description
			writer.WriteStartElement("Description");
			writer.WriteString(this.Description);
			writer.WriteEndElement();

			// CreatedDate
			writer.WriteStartElement("CreatedDate");
			// Dates use the current culture's short date and time formats, and LoadXml parses them
			// back with DateTime.Parse.
			writer.WriteString(this.createdDate.ToShortDateString() + " " + this.createdDate.ToShortTimeString());
			writer.WriteEndElement();
				

			// ChangedDate
			writer.WriteStartElement("ChangedDate");
			writer.WriteString(this.changedDate.ToShortDateString() + " " + this.changedDate.ToShortTimeString());
			writer.WriteEndElement();

			// TargetPoly
			writer.WriteStartElement("TargetPoly");
			writer.WriteString(this.Sequence.PolyNames);
			writer.WriteEndElement();

			// Notes
			writer.WriteStartElement("Notes");
			// Notes longer than 2000 characters are cut to their first 2000 in the file only; the
			// notes in memory keep their full length.
			if (notes.Length > 2000)
				writer.WriteString(notes.Substring(0, 2000));
			else
				writer.WriteString(notes);
			writer.WriteEndElement();

			// Application
			writer.WriteStartElement("Application");
			writer.WriteString(this.application.ToString());
			writer.WriteEndElement();

			// ForwardPCRPrimerRegion
			writer.WriteStartElement("ForwardPCRPrimerRegion");

			// Start
			writer.WriteStartElement("Start");
			writer.WriteString(sequence.ForwardPCRPrimerRegion.Start.ToString());
			writer.WriteEndElement();

			// Length
			writer.WriteStartElement("Length");
			writer.WriteString(sequence.ForwardPCRPrimerRegion.Length.ToString());
			writer.WriteEndElement();

			writer.WriteEndElement();

			// ReversePCRPrimerRegion
			writer.WriteStartElement("ReversePCRPrimerRegion");

			// Start
			writer.WriteStartElement("Start");
			writer.WriteString(sequence.ReversePCRPrimerRegion.Start.ToString());
			writer.WriteEndElement();

			// Length
			writer.WriteStartElement("Length");
			writer.WriteString(sequence.ReversePCRPrimerRegion.Length.ToString());
			writer.WriteEndElement();

			writer.WriteEndElement();

			// TargetRegion
			writer.WriteStartElement("TargetRegion");

			// Start
			writer.WriteStartElement("Start");
			writer.WriteString((sequence.TargetRegion.Start).ToString());
			writer.WriteEndElement();

			// Length
			writer.WriteStartElement("Length");
			writer.WriteString(sequence.TargetRegion.Length.ToString());
			writer.WriteEndElement();

			writer.WriteEndElement();

			// AlignOffset
			writer.WriteStartElement("AlignOffset");
			writer.WriteString(alignOffset);
			writer.WriteEndElement();

			//CpG
			writer.WriteStartElement("CpGSequence");
			writer.WriteStartElement("Original");
			// The CpG original is written as the parsed XML of its sequence; LoadXml tells it
			// apart from plain text by whether the first child has children.
			XmlDocument tmp = new XmlDocument();
			tmp.LoadXml(this.CpGOriginalSequence.Xml);
			tmp.WriteContentTo(writer);
			writer.WriteEndElement();
			writer.WriteStartElement("Selected");
			writer.WriteString(cpgCurrentSequence.ToString());
			writer.WriteEndElement();
			writer.WriteEndElement();

			// Sequence
			using (XmlTextReader reader = new XmlTextReader(this.sequence.Xml, XmlNodeType.Element, null))
				writer.WriteNode(reader, true);

			// Setup
			writer.WriteNode(currentSettingsDoc.DocumentElement.CreateNavigator(), true);

			// Results
			byte[] buf = this.results.WriteToStream();
			// Results are serialized to bytes, deflated, then base64 encoded. BaseLength is the
			// raw length and Length the compressed one; for example, 5000 raw bytes deflated to
			// 1200 give BaseLength 5000 and Length 1200, and LoadXml sizes its buffers from these.
			int base_len = buf.GetLength(0);

			using (MemoryStream zipped = new MemoryStream())
			{
				using (DeflateStream deflated = new DeflateStream(zipped, CompressionMode.Compress))
				{
					deflated.Write(buf, 0, base_len);
					// The deflate stream is closed before ToArray so its final block reaches the
					// memory stream.
					deflated.Close();
				}
				zipped.Flush();
				buf = zipped.ToArray();
			}

			writer.WriteStartElement("AssayResults");
			writer.WriteAttributeString(null, "BaseLength", null, base_len.ToString());
			writer.WriteAttributeString(null, "Length", null, buf.GetLength(0).ToString());
			writer.WriteBase64(buf, 0, buf.GetLength(0));
			writer.WriteEndElement();///Results

			// The entry node is built only for a final set outside SQA mode, using the
			// EntryImport stylesheet from the application folder.
			if (this.results.FinalPrimerSet != null && this.ApplicationType != AssayType.SQA)
			{
				// Entry
				XmlDocument doc = this.CreateEntryNode();
				if (doc.HasChildNodes)
				{
					// The root of the transformed entry document is parsed back as an element and
					// copied into the output.
					using (XmlTextReader reader = new XmlTextReader(doc.DocumentElement.OuterXml, XmlNodeType.Element, null))
						writer.WriteNode(reader, true);
				}
				writer.WriteEndElement(); ///Entry
			}
			writer.Close();
		}

		/// <summary>
		/// Function used to save the assay as a xml file.
		/// The file is saved using the path property of this object.
		/// </summary>
		/// <returns>True if the assay is saved.</returns>
		public bool SaveAssay()
		{
			// Saves only when Path is set. ChangedDate is stamped first so the file records it;
			// that change is not wired to OnAssayEdit. The edited flag is cleared after a
			// successful write, so a failing write leaves it unchanged.
			bool savedAssay = false;
			if (this.Path != null)
			{
				this.ChangedDate = System.DateTime.Now;
				SaveAssayXml();
				this.AssayEdited = false;
				savedAssay = true;
			}

			return savedAssay;
		}

		/// <summary>
		/// Function used to save the assay as a xml file.
		/// The file is saved using the the path given as argument.
		/// </summary>
		/// <param name="assayPath">The path to where to save the assay.</param>
		/// <returns>True if the assay is saved.</returns>
		public bool SaveAssayAs(string assayPath)
		{
			bool savedAssay = false;

			// The parent project must report the path as unused, unless it is this assay's own
			// path; otherwise nothing is saved and false is returned.
			if (parent.UniqueAssayPath(assayPath) || this.Path == assayPath )
			{
				// Setting Path raises AssayPathChanged when the path differs; the name is then
				// taken from the file name.
				this.Path = assayPath;
				this.AssayName = PathToName();
				savedAssay = this.SaveAssay();
			}
			return savedAssay;
		}


		/// <summary>
		/// Reads GenBank text. Header lines starting with the listed keywords are kept as notes,
		/// and the lines after ORIGIN up to a // line form the sequence. Reading stops at the end
		/// of the stream or at the first empty line. The notes replace the assay's notes, and the
		/// raw sequence text goes through PreParseInput.
		/// </summary>
		public string ImportGenBank(StreamReader sr)
		{
			string inputLine = string.Empty;
			string notes = string.Empty;

			StringBuilder builder = new StringBuilder();
			try
			{
				while ((inputLine = sr.ReadLine()) != null && inputLine.Length > 0)
				{
					if (inputLine.StartsWith("LOCUS") || 
						inputLine.StartsWith("DEFINITION") ||
						inputLine.StartsWith("ACCESSION") ||
						inputLine.StartsWith("VERSION") ||
						inputLine.StartsWith("SOURCE") ||
						inputLine.StartsWith("ORGANISM"))
					{
						notes = notes + inputLine + "\r\n";		//Add sequence information entries to Notes
					}

					// When the inner loop stops at //, the outer loop keeps reading, so any later
					// ORIGIN block is appended as well.
					if (inputLine.StartsWith("ORIGIN"))
					{
						inputLine = sr.ReadLine();
						// A missing // line ends the block at the end of the stream.
						while (inputLine != null && !inputLine.StartsWith("//"))
						{
							builder.Append(inputLine + "\r\n");
							inputLine = sr.ReadLine();
						}
					}
				}
			}
				
			catch (Exception e)
			{
				// A read error comes back as PyroException with the reader's message, and the
				// notes are not touched.
				throw new PyroException("Could not import sequence: " + e.Message, e);
			}
			this.Notes = notes;	//Assign associated information to Notes property
			return Telvonix.SequenceFramework.Sequence.Sequence.PreParseInput(builder.ToString());
		}

		/// <summary>
		/// Same reader for EMBL text: ID, AC, SV, DE and OS lines become notes, and the lines after
		/// SQ up to // form the sequence. Lines are matched by prefix only.
		/// </summary>
		public string ImportEMBL(StreamReader sr)
		{
			string inputLine = string.Empty;
			string notes = string.Empty;

			StringBuilder builder = new StringBuilder();

			try
			{
				while ((inputLine = sr.ReadLine()) != null && inputLine.Length > 0)
				{
					if (inputLine.StartsWith("ID") || inputLine.StartsWith("AC") || inputLine.StartsWith("SV") ||
						inputLine.StartsWith("DE") || inputLine.StartsWith("OS"))
					{
						notes = notes + inputLine + "\r\n";		//Add sequence information entries to Notes
					}

					if (inputLine.StartsWith("SQ"))
					{
						inputLine = sr.ReadLine();
						while (inputLine != null && !inputLine.StartsWith("//"))
						{
							builder.Append(inputLine + "\r\n");
							inputLine = sr.ReadLine();
						}
					}
				}
			}

			catch (Exception e)
			{
				throw new PyroException("Could not import sequence: " + e.Message, e);
			}
			this.Notes = notes;	//Assign associated information to Notes property
			return Telvonix.SequenceFramework.Sequence.Sequence.PreParseInput(builder.ToString());
		}

		/// <summary>
		/// Reads only the first FASTA record. Its header text without the &gt; becomes the notes
		/// and, if asked, the name (cut to 50 characters). Its lines are joined without line
		/// breaks, with '.', '-' and '_' removed. A second &gt; stops reading, and any text before
		/// the first header is dropped when the header resets the builder.
		/// </summary>
		public string ImportFASTA(StreamReader sr, bool import_name)
		{

			string inputLine = string.Empty;
			char nextChar;
			StringBuilder builder = new StringBuilder();
			bool foundStart = false;
			string fileShortName = "";

			try
			{
				while (sr.Peek() != -1)
				{
					nextChar = (char)sr.Peek();


					if (nextChar == '>')
					{
						if (foundStart)
						{
							break;
						}
						foundStart = true;

						inputLine = sr.ReadLine();
						// For example, the header ">seq1 demo" gives "seq1 demo".
						fileShortName = inputLine.Substring(1, inputLine.Length-1);
						builder = new StringBuilder();
						continue;
					}

					inputLine = sr.ReadLine();
					builder.Append(inputLine);
					// The removal runs over the whole builder after each line; the result is the
					// same as removing the characters once at the end.
					builder.Replace(".", "");
					builder.Replace("-", "");
					builder.Replace("_", "");

				}

			}
			catch (Exception e)
			{
				throw new PyroException("Could not import sequence: " + e.Message, e);
			}
			// With no header line at all, the notes become empty.
			this.Notes = fileShortName;

			if (import_name)
			{
				if (Notes.Length > 50)
					this.AssayName = Notes.Substring(0, 50);
				else
					this.AssayName = Notes;
			}

			return builder.ToString();
		}

		/// <summary>
		/// Function to check if the object is empty
		/// </summary>
		/// <returns>True if the object is empty</returns>
		public bool Empty()
		{
			// An assay counts as empty when its template has no subsequences; RunComplete then
			// does nothing.
			if (this.Sequence.TemplateSequence.Subsequences.Count == 0)
				return true;

			return false;
		}

		public int AddActivePrimerSetToList(Telvonix.SequenceFramework.Analysis.SortOrder sortOrder, bool uniqueSeqPrimer)
		{
			// With uniqueSeqPrimer a position filter is passed, otherwise null; the comparer
			// orders by the given sort order relative to the target region.
			SequencingPrimerPositionFilter filter = uniqueSeqPrimer ? new SequencingPrimerPositionFilter() : null;
			return results.AddPrimerSetToList(activePrimerSet,
				new ScoreComparer(sortOrder, this.Sequence.TargetRegion), filter, true);
		}

		public void RemoveActivePrimerSetFromList(Telvonix.SequenceFramework.Analysis.SortOrder sortOrder, bool uniqueSeqPrimer)
		{
			// Uses the same comparer and filter as adding, so removal works against the order the
			// list was built in.
			SequencingPrimerPositionFilter filter = uniqueSeqPrimer ? new SequencingPrimerPositionFilter() : null;
			results.RemovePrimerSetFromList(activePrimerSet,
				new ScoreComparer(sortOrder, this.Sequence.TargetRegion), filter);
		}

		public void SortPrimerSetResults(Telvonix.SequenceFramework.Analysis.SortOrder sortOrder, bool uniqueSeqPrimer)
		{
			// Re-sorts the stored sets with the same comparer and the same optional filter.
			SequencingPrimerPositionFilter filter = uniqueSeqPrimer ? new SequencingPrimerPositionFilter() : null;
			results.SortPrimerSetResults(
				new ScoreComparer(sortOrder, this.Sequence.TargetRegion), filter);
			#endregion
		}

		/// <summary>
		/// Function to extract the path from the path variable.
		/// </summary>
		/// <returns>The assay name.</returns>
		public string PathToName()
		{
			// Returns null when Path is null; the save and report code then fall back to the
			// stored name.
			string res = null;
			if (Path != null)
			{
				// Backslashes and slashes are treated as separators, and only a trailing ".xml" (any
				// case) is removed. For example, "C:\a\b.v2.xml" gives "b.v2".
				string[] pathParts = Path.Split(new char[] { '\\', '/' });
				string fileName = pathParts[pathParts.Length - 1];
				string[] nameParts = fileName.Split(new char[] { '.' });
				if (nameParts.Length > 1 && nameParts[nameParts.Length - 1].ToLower() == "xml")
					res = string.Join(".", nameParts, 0, nameParts.Length - 1);
				else
					res = fileName;
			}
			return res;
		}

		/// <summary>
		/// Checks if the assay has one or more unlocked and not empty primers.
		/// </summary>
		public bool HaveUnlockedPrimers
		{
			// True when at least one active primer exists and is unlocked. For example, a locked
			// forward primer, no reverse primer and an unlocked sequencing primer give true; three
			// null legs give false.
			get 
			{ 
				return 
				(ActiveFwdPCRPrimer == null || ActiveFwdPrimerLocked == true) &&
				(ActiveRevPCRPrimer == null || ActiveRevPrimerLocked == true) &&
				(ActiveSequencingPrimer == null || ActiveSeqPrimerLocked == true) 
				? false : true ;
			}
		}

		/// <summary>
		/// Checks if there are any analysis results that may need to be cleared before
		/// the target region or PCR primer regions can be modified.
		/// </summary>
		/// <param name="message">The question message shown to the user on the pop-up (if needed)</param>
		/// <returns>Returns true if there are no conflicting analysis results which must be purged from
		/// the GUI.
		/// <para>
		/// Returns false if the action should be aborted (i.e. either no changes to the reg-ions can be
		/// made since it would break the analyses or because the user has elected not to clear the analyses).
		/// </para>
		/// </returns>
		[Flags]
		public enum WhatToClear
		{
			None = 0,
			UnlockedPrimers = 0x1,
			TargetRegion = 0x4,
			ForwardPCRRegion = 0x8,
			ReversePCRRegion = 0x10,
			/// <summary>
			/// AllRegions combines the three region flags; ClearAnalysisResults tests each flag on
			/// its own.
			/// </summary>
			AllRegions = TargetRegion | ForwardPCRRegion | ReversePCRRegion,
			ActivePrimerSet = 0x20,
			AnalysisResults = 0x40,
		}

		/// <summary>
		/// Prompts only when one of the requested items actually exists; for example, TargetRegion
		/// alone with no target set returns true without asking. On Yes, each requested item is
		/// cleared and true is returned; on No, nothing changes and false is returned.
		/// </summary>
		public bool ClearAnalysisResults(string message, WhatToClear what)
		{
			bool needCleanup = false;

			needCleanup |= ((what & WhatToClear.UnlockedPrimers) != 0) && this.HaveUnlockedPrimers;
			needCleanup |= ((what & WhatToClear.TargetRegion) != 0) && Sequence.IsTargetRegionSet;
			needCleanup |= ((what & WhatToClear.ForwardPCRRegion) != 0) && Sequence.IsForwardPCRPrimerRegionSet;
			needCleanup |= ((what & WhatToClear.ReversePCRRegion) != 0) && Sequence.IsReversePCRPrimerRegionSet;
			needCleanup |= ((what & WhatToClear.ActivePrimerSet) != 0) && (ActiveFwdPCRPrimer != null || ActiveRevPCRPrimer != null || ActiveSequencingPrimer != null);
			needCleanup |= ((what & WhatToClear.AnalysisResults) != 0) && Results.CombinationResults != null && Results.CombinationResults.Count > 0;

			if (needCleanup)
			{
				// Yes is the only answer that clears anything.
				if (MessageBox.Show(message, POPUPCAPTION, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
				{
					// Handle user response appropriately..
					if ((what & WhatToClear.UnlockedPrimers) != 0)
						this.ClearUnlockedPrimers();

					if ((what & WhatToClear.TargetRegion) != 0)
						Sequence.TargetRegion = Region.Empty;
					if ((what & WhatToClear.ForwardPCRRegion) != 0)
						Sequence.ForwardPCRPrimerRegion = Region.Empty;
					if ((what & WhatToClear.ReversePCRRegion) != 0)
						Sequence.ReversePCRPrimerRegion = Region.Empty;

					// Results are removed when either flag is given; the active primers are
					// dropped only when ActivePrimerSet was requested, otherwise they only lose
					// their results.
					bool forceRemovalOfActivePrimerSet = (what & WhatToClear.ActivePrimerSet) != 0;
					if ((what & (WhatToClear.ActivePrimerSet | WhatToClear.AnalysisResults)) != 0)
						ForceRemovalOfAnalysisResults(forceRemovalOfActivePrimerSet);

					return true;
				}
				else
				{
					return false;
				}
			}
			else
			{
				return true;
			}
		}

		/// <summary>
		/// Acts only when there are combination results or an active primer: it clears the results
		/// and the final set, then strips or drops the active primers.
		/// </summary>
		public void ForceRemovalOfAnalysisResults(bool forceRemovalOfActivePrimerSet)
		{
			if (
				(Results.CombinationResults != null && Results.CombinationResults.Count > 0) ||
				(ActiveFwdPCRPrimer != null || ActiveRevPCRPrimer != null || ActiveSequencingPrimer != null)
				)
			{
				this.Results.ClearResults();
				this.Results.FinalPrimerSet = null;
				RemoveAnalysisResultFromActivePrimers(forceRemovalOfActivePrimerSet);
			}
		}

		/// <summary>
		/// True only for a non-null primer whose template compares equal to the given one.
		/// </summary>
		private static bool HaveTemplate(Primer p, Template t)
		{
			return p != null && p.Template == t;
		}

		// NOTE: This should be renamed... doesn't *only* remove analysis results...
		public void RemoveAnalysisResultFromActivePrimers(bool ForceRemovalOfActivePrimerSet)
		{
			// Each active leg is kept, with its results cleared, only when removal is not forced
			// and the primer sits on the current template; otherwise its setter clears it, which
			// also drops the active set. The sequencing primer also clears the results of its S2A.
			bool keepPrimers;

			// If we need to rerun the primers, remove the analysis result
			keepPrimers = !ForceRemovalOfActivePrimerSet;
			if (HaveTemplate(this.ActiveSequencingPrimer, this.Sequence.TemplateSequence) && keepPrimers != false)
			{
				if (this.ActiveSequencingPrimer.AnalysisResult != null)
					this.ActiveSequencingPrimer.AnalysisResult.Clear();
				if (this.ActiveSequencingPrimer.S2A.AnalysisResult != null)
					this.ActiveSequencingPrimer.S2A.AnalysisResult.Clear();
			}
			else
				this.SetActiveSequencingPrimer(null);

			keepPrimers = !ForceRemovalOfActivePrimerSet;
			if (HaveTemplate(this.ActiveFwdPCRPrimer, this.Sequence.TemplateSequence) && keepPrimers != false)
			{
				if (this.ActiveFwdPCRPrimer.AnalysisResult != null)
					this.ActiveFwdPCRPrimer.AnalysisResult.Clear();
			}
			else
				this.SetActiveFwdPCRPrimer(null);

			keepPrimers = !ForceRemovalOfActivePrimerSet;
			if (HaveTemplate(this.ActiveRevPCRPrimer, this.Sequence.TemplateSequence) && keepPrimers != false)
			{
				if (this.ActiveRevPCRPrimer.AnalysisResult != null)
					this.ActiveRevPCRPrimer.AnalysisResult.Clear();
			}
			else
				this.SetActiveRevPCRPrimer(null);

			// Whatever active set is left loses its own results and those of its pair.
			if (this.ActivePrimerSet != null)
			{
				if (this.ActivePrimerSet.AnalysisResult != null)
				{
					this.ActivePrimerSet.AnalysisResult.Clear();
				}
				if (this.ActivePrimerSet.PCRPrimers != null &&
					this.ActivePrimerSet.PCRPrimers.AnalysisResult != null)
				{
					this.ActivePrimerSet.PCRPrimers.AnalysisResult.Clear();
				}
			}
		}

		/// <summary>
		/// Returns the live document, not a copy, so changes made through it change the settings
		/// that get saved.
		/// </summary>
		public XmlDocument AllSettings()
		{
			return this.currentSettingsDoc;
		}
		/// <summary>
		/// Builds the assay as a DOM with the same header and regions as the file, but the notes
		/// are not cut, the CpG data is left out, and the results appear as XML only when
		/// binaryFormat is false.
		/// </summary>
		public XmlDocument ToXml(bool binaryFormat)
		{
			XmlDocument doc = new XmlDocument();
			doc.AppendChild(doc.CreateElement("pdex"));

			// Name
			XmlElement element = doc.CreateElement("Name");
			string assayName = PathToName();
			element.InnerText = (assayName != null) ? assayName : name;
			doc.DocumentElement.AppendChild(element);

			// User
			element = doc.CreateElement("User");
			element.InnerText = this.user;
			doc.DocumentElement.AppendChild(element);

			// Description
			element = doc.CreateElement("Description");
			element.InnerText = this.description;
			doc.DocumentElement.AppendChild(element);

			// CreatedDate
			element = doc.CreateElement("CreatedDate");
			element.InnerText = this.createdDate.ToShortDateString() + " " + this.createdDate.ToShortTimeString();
			doc.DocumentElement.AppendChild(element);
			
			// ChangedDate
			element = doc.CreateElement("ChangedDate");
			element.InnerText = this.changedDate.ToShortDateString() + " " + this.changedDate.ToShortTimeString();
			doc.DocumentElement.AppendChild(element);

			// TargetPoly
			element = doc.CreateElement("TargetPoly");
			element.InnerText = this.Sequence.PolyNames;
			doc.DocumentElement.AppendChild(element);

			// Notes
			element = doc.CreateElement("Notes");
			element.InnerText = this.notes;
			doc.DocumentElement.AppendChild(element);

			// Application
			element = doc.CreateElement("Application");
			element.InnerText = this.application.ToString();
			doc.DocumentElement.AppendChild(element);

			// ForwardPCRPrimerRegion
			XmlElement regionElement = doc.CreateElement("ForwardPCRPrimerRegion");
			doc.DocumentElement.AppendChild(regionElement);

			XmlElement child = doc.CreateElement("Start");
			child.InnerText = this.sequence.ForwardPCRPrimerRegion.Start.ToString();
			regionElement.AppendChild(child);

			child = doc.CreateElement("Length");
			child.InnerText = this.sequence.ForwardPCRPrimerRegion.Length.ToString();
			regionElement.AppendChild(child);

			// ReversePCRPrimerRegion
			regionElement = doc.CreateElement("ReversePCRPrimerRegion");
			doc.DocumentElement.AppendChild(regionElement);

			child = doc.CreateElement("Start");
			child.InnerText = this.sequence.ReversePCRPrimerRegion.Start.ToString();
			regionElement.AppendChild(child);

			child = doc.CreateElement("Length");
			child.InnerText = this.sequence.ReversePCRPrimerRegion.Length.ToString();
			regionElement.AppendChild(child);

			// TargetRegion
			regionElement = doc.CreateElement("TargetRegion");
			doc.DocumentElement.AppendChild(regionElement);

			child = doc.CreateElement("Start");
			child.InnerText = (this.sequence.TargetRegion.Start).ToString();
			regionElement.AppendChild(child);

			child = doc.CreateElement("Length");
			child.InnerText = this.sequence.TargetRegion.Length.ToString();
			regionElement.AppendChild(child);

			// AlignOffset
			element = doc.CreateElement("AlignOffset");
			element.InnerText = alignOffset;
			doc.DocumentElement.AppendChild(element);

			XmlDocument seqdoc = new XmlDocument();
			seqdoc.LoadXml(this.sequence.Xml);

			doc.DocumentElement.AppendChild(doc.ImportNode(seqdoc.SelectSingleNode("ParsedSequence"), true));
			doc.DocumentElement.AppendChild(doc.ImportNode(this.AllSettings().DocumentElement, true));

			if (!binaryFormat)
			{
				seqdoc = new XmlDocument();
				seqdoc.LoadXml(results.Xml);
				doc.DocumentElement.AppendChild(doc.ImportNode(seqdoc.DocumentElement, true));
			}

			return doc;
		}

		/// <summary>
		/// Reads until dest is full because Read may return fewer bytes than asked for; for
		/// example, a 10-byte read finishes after reads of 6 and 4, while a 0 before that throws.
		/// </summary>
		private void ReadAll(Stream s, byte[] dest)
		{
			int index = 0;
			int remaining = dest.Length;
			while (remaining > 0)
			{
				int ret = s.Read(dest, index, remaining);
				if (ret == 0)
					throw new Exception("Failed to read all data from stream");
				index += ret;
				remaining -= ret;
			}
		}

		/// <summary>
		/// Thrown by LoadXml when the document is not in the latest format version.
		/// </summary>
		public class OldFileVersionException : PyroException
		{
			public OldFileVersionException()
			{
			}
		}

		/// <summary>
		/// Fills the assay from a pdex document. Header fields are optional and keep their earlier
		/// values when missing. Application type, sequence, settings and the three regions are
		/// required, and each throws its own message. Results are required only when
		/// force_results_present is true; otherwise an unreadable block is skipped.
		/// </summary>
		private void LoadXml(XmlDocument inputDoc, bool force_results_present)
		{
			if (!CAssayXMLUtils.IsLatestVersion(inputDoc))
				throw new OldFileVersionException();

			sequence = new CSequence();
			if (inputDoc.DocumentElement.Name != "pdex")
				throw new PyroException("Invalid xml format");

			// A missing node makes InnerText throw a NullReferenceException, which the empty catch
			// absorbs.
			try { this.name = inputDoc.SelectSingleNode("pdex/Name").InnerText; }
			catch {}
			try { this.user = inputDoc.SelectSingleNode("pdex/User").InnerText; }
			catch {}
			try { this.description = inputDoc.SelectSingleNode("pdex/Description").InnerText; }
			catch {}
			try { this.notes = inputDoc.SelectSingleNode("pdex/Notes").InnerText; }
			catch {}
			try { this.Sequence.PolyNames = inputDoc.SelectSingleNode("pdex/TargetPoly").InnerText; }
			catch {}
			try { this.createdDate = DateTime.Parse(inputDoc.SelectSingleNode("pdex/CreatedDate").InnerText); }
			catch {}
			try { this.changedDate = DateTime.Parse(inputDoc.SelectSingleNode("pdex/ChangedDate").InnerText); }
			catch {}
			try { this.alignOffset = inputDoc.SelectSingleNode("pdex/AlignOffset").InnerText; }
			catch {}
		
			try
			{
				XmlNode original = inputDoc.SelectSingleNode("pdex/CpGSequence/Original");
				// Parsed sequence XML has nested children under the first child; otherwise the
				// content is taken as plain sequence text. A missing CpGSequence section leaves
				// the defaults in place.
				if (original.FirstChild.HasChildNodes)
				{
					this.CpGOriginalSequence.Xml = original.InnerXml;
				}
				else
				{	// Old file format, just store text.
					this.CpGOriginalSequence.SetSequence(original.InnerText);
				}
				cpgCurrentSequence = (CpGSequence)Enum.Parse(typeof(CpGSequence), inputDoc.SelectSingleNode("pdex/CpGSequence/Selected").InnerText);
			}	// catch do nothing with this, might not be set before first run...
			catch {	}

			// Application type
			try
			{
				// Enum.Parse needs an AssayType name; any other text, or a missing node, fails the
				// load.
				string appType = inputDoc.SelectSingleNode("pdex/Application").InnerText;
				application = (AssayType)Enum.Parse(typeof(AssayType), appType);
			}
			catch (Exception x)
			{
				throw new PyroException("Application type invalid", x);
			}

			// Sequence
			try
			{
				// A fresh sequence object receives the parsed sequence, and the regions below are
				// applied to it.
				sequence = new CSequence();
				sequence.Xml = inputDoc.SelectSingleNode("pdex/ParsedSequence").OuterXml;
			}
			catch (Exception x)
			{
				throw new PyroException("Could not load sequence", x);
			}

			// Setup
			try
			{
				XmlNode setup = inputDoc.SelectSingleNode("pdex/Setup");
				CAssayXMLUtils.GetSettingsFor(setup, application);
				// The defaults are loaded first and only the editable settings from the file are
				// imported over them; the design objects are then rebuilt on the result.
				currentSettingsDoc = CAssayXMLUtils.LoadDefaultSettings();
				CAssayXMLUtils.ImportEditableSettings(currentSettingsDoc.DocumentElement, setup);
				RecreateSettings();
			}
			catch (PyroException)
			{
				throw;
			}
			catch (Exception x)
			{
				throw new PyroException(x.Message, x);
			}

			// PCR PrimerRegion 1
			int start, len;
			try
			{
				// Start and Length must both parse as integers, or the region's own message is
				// thrown.
				start = int.Parse(inputDoc.SelectSingleNode("pdex/ForwardPCRPrimerRegion/Start").InnerText);
				len = int.Parse(inputDoc.SelectSingleNode("pdex/ForwardPCRPrimerRegion/Length").InnerText);
				sequence.ForwardPCRPrimerRegion = new Region(start, len);
			}
			catch (Exception x)
			{
				throw new PyroException("Forward PCR region invalid", x);
			}

			// PCR PrimerRegion 2
			try
			{
				start = int.Parse(inputDoc.SelectSingleNode("pdex/ReversePCRPrimerRegion/Start").InnerText);
				len = int.Parse(inputDoc.SelectSingleNode("pdex/ReversePCRPrimerRegion/Length").InnerText);
				sequence.ReversePCRPrimerRegion = new Region(start, len);
			}
			catch (Exception x)
			{
				throw new PyroException("Reverse PCR region invalid", x);
			}

			// TargetRegion
			try
			{
				start = int.Parse(inputDoc.SelectSingleNode("pdex/TargetRegion/Start").InnerText);
				len = int.Parse(inputDoc.SelectSingleNode("pdex/TargetRegion/Length").InnerText);
				sequence.TargetRegion = new Region(start, len);
			}
			catch (Exception x)
			{
				throw new PyroException("Target region invalid", x);
			}

			// AssayResults
			try
			{
				// The element is read with a reader so that ReadBase64 can decode its text into a
				// buffer of the stated Length.
				XmlTextReader reader = new XmlTextReader(inputDoc.SelectSingleNode("pdex/AssayResults").OuterXml, XmlNodeType.Element, null);
				reader.Read();
				int final_buflen = int.Parse(reader.GetAttribute("Length", string.Empty));
				int base_buflen = int.Parse(reader.GetAttribute("BaseLength", string.Empty));
				byte[] final_buffer = new byte[final_buflen];
				reader.ReadBase64(final_buffer, 0, final_buflen);
				MemoryStream zipped = new MemoryStream(final_buffer);

				byte[] base_buffer = new byte[base_buflen];

				// If inflating to BaseLength bytes or parsing them fails, the decoded bytes are
				// parsed directly as uncompressed results.
				DeflateStream deflated = new DeflateStream(zipped, CompressionMode.Decompress);
				try
				{
					ReadAll(deflated, base_buffer);
					results = new CResults();
					results.Template = sequence.TemplateSequence;
					results.ReadFromStream(base_buffer, sequence.TemplateSequence);
				}
				catch (Exception)
				{
					results = new CResults();
					results.Template = sequence.TemplateSequence;
					results.ReadFromStream(final_buffer, sequence.TemplateSequence);
				}
				
				// A final set is activated through SetActivePrimerSet, which raises
				// ActivePrimerSetChanged; the first combination is set on the fields alone, with
				// no event.
				if (this.results.FinalPrimerSet != null)
				{
					this.SetActivePrimerSet(this.results.FinalPrimerSet);
				}
				else if (this.results.CombinationResults != null && this.results.CombinationResults.Count > 0)
				{
					activePrimerSet = (PrimerSet)results.CombinationResults[0];
					activeFwdPCRPrimer = activePrimerSet.PCRPrimers.ForwardPrimer;
					activeRevPCRPrimer = activePrimerSet.PCRPrimers.ReversePrimer;
					activeSequencingPrimer = activePrimerSet.SequencingPrimer;
				}
			}
			catch (Exception x)
			{
				if (force_results_present)
					throw new PyroException("Could not load results", x);
			}
		}

		/// <summary>
		/// Transforms the final primer set document with EntryImport.xsl from the application's XML
		/// folder and returns the output as a document. Any failure is rethrown with its message
		/// only.
		/// </summary>
		private XmlDocument CreateEntryNode()
		{
			XmlDocument sourceFile = new XmlDocument();
			XmlDocument doc = new XmlDocument();

			XslTransform x = new XslTransform();
			try 
			{
				sourceFile = this.FinalPrimerSetXml();
				x.Load(Application.StartupPath + "/XML/EntryImport.xsl");

				MemoryStream oStream = new MemoryStream();
				x.Transform(sourceFile, new XsltArgumentList(), oStream, null);

				oStream.Position = 0;
				doc.Load(oStream);
			}
			catch (Exception x1) 
			{
				throw new Exception("Failed to create Entry node in XML: " + x1.Message); 
			}

			return doc;
		}

		/// <summary>
		/// Sets the target from the first polymorphism that matches pred; with no match the target
		/// stays as it was.
		/// </summary>
		private void SetTargetRegion(Predicate<CPolymorphism> pred)
		{
			CPolymorphismCollection polymorphisms = Sequence.GetPolymorphisms();
			CPolymorphism p = polymorphisms.Find(pred);
			if (p != null)
			{
				Subsequence seq = p.Polymorphism;
				SetTargetRegion(seq);
			}
		}

		/// <summary>
		/// Fills an empty target before a run: SQA takes the first unknown sequence, CPG leaves it
		/// empty, and other types take the first polymorphism that is not unknown. A target that is
		/// already set is kept.
		/// </summary>
		public void SetTargetRegion()
		{
			if (Sequence.TargetRegion == null || Sequence.TargetRegion.IsEmpty)
			{
				if (ApplicationType == AssayType.SQA)
				{
					SetTargetRegion(
						new Predicate<CPolymorphism>(
							delegate(CPolymorphism poly)
							{
								return poly.Polymorphism is UnknownSequence;
							}
						)
					);
				}
				else if (ApplicationType == AssayType.CPG)
				{
					;//already checked, do nothing..
				}
				else	// Default to first non-unknown found
				{
					SetTargetRegion(
						new Predicate<CPolymorphism>(
							delegate(CPolymorphism poly)
							{
								return !(poly.Polymorphism is UnknownSequence);
							}
						)
					);
				}
			}
		}

		/// <summary>
		/// A SNP target spans the subsequence text plus three positions on each side, with the
		/// start clamped at 0; other types use the subsequence's own span. For example, a SNP at 10
		/// whose text has 5 characters gives start 7 and length 11, and at position 2 the start is
		/// 0 with the same length. Active primers are checked against the new target before it is
		/// stored, and a conflict throws.
		/// </summary>
		public void SetTargetRegion(Subsequence s)
		{
			int start = 0;
			int length = 0;

			if (s.Type == SubsequenceType.SNP)
			{
				length = s.ToString().Length + 6;
				// Get 3 N's before the subsequence
				if (s.Position < 3)
				{
					start = 0;
				}
				else
				{
					start = s.Position - 3;
				}
			}
			else
			{
				start = s.Position;
				length = s.Length;
			}

			Region targetRegionTest = new Region(start, length);
			string checkMessage = this.CheckPrimerValidity(
				this.ActiveSequencingPrimer,
				this.ActiveFwdPCRPrimer, this.ActiveRevPCRPrimer,
				targetRegionTest);
			if (checkMessage.Length > 0)
				throw new PyroException(checkMessage);

			Sequence.TargetRegion = targetRegionTest;
		}

		/// <summary>
		/// This function is used to save the settings in the Settings class before
		/// a run is initiated.
		/// </summary>
		private void SaveSettingsBeforeRun()
		{
		}

		/// <summary>
		/// This function is used to save the settings in the Settings class after
		/// a run is initiated.
		/// </summary>
		private void SaveSettingsAfterRun()
		{
		}

		/// <summary>
		/// Function used when the user wants to use a sequencing primer in the assay.
		/// </summary>
		/// <param name="seqPrimer">The sequencing primer to use in the assay.</param>
		/// 
		public void SetActiveSequencingPrimer(SequencingPrimer seqPrimer)
		{
			this.SetActiveSequencingPrimer(seqPrimer, false);
		}
		/// <summary>
		/// Activates a sequencing primer. An unnamed primer gets a name from the results. Its
		/// strand picks the biotinylated primer: a reverse sequencing primer marks the forward PCR
		/// primer. With both PCR primers active, a three-primer analysis runs and its combined set
		/// becomes active; otherwise only this primer is analyzed and made active.
		/// </summary>
		public void SetActiveSequencingPrimer(SequencingPrimer seqPrimer, bool AutoPosition)
		{
			if (seqPrimer != null)
			{
				if (seqPrimer.Name == null)
				{
					seqPrimer.Name = Results.GetSequencingPrimerName(seqPrimer);
				}

				BiotinylatedPrimer = seqPrimer.Reverse ? PrimerType.ForwardPCRPrimer : PrimerType.ReversePCRPrimer;

				if (activeFwdPCRPrimer != null && activeRevPCRPrimer != null)
				{
					// Three leg combination analysis
					this.AnalyzePrimerSet(seqPrimer, AutoPosition, activeFwdPCRPrimer, false, activeRevPCRPrimer, false);
				}
				else
				{
					// Sequencing primer only analysis
					this.AnalyzeSequencingPrimer(seqPrimer, AutoPosition);
					activeSequencingPrimer = seqPrimer;
					this.PostActiveSequencingPrimerChangedEvent();
				}
			}
			else
			{
				// Biotinylation is reset only when no PCR primer is left; the lock is released and
				// the active set dropped in every case.
				if (activeFwdPCRPrimer == null && activeRevPCRPrimer == null)
				{
					this.BiotinylatedPrimer = PrimerType.None;
				}

				ActiveSeqPrimerLocked = false;
				activeSequencingPrimer = null;
				activePrimerSet = null;
				this.PostActiveSequencingPrimerChangedEvent();
			}
		}

		/// <summary>
		/// Function used when the user wants to use a Forward PCR primer in the assay.
		/// </summary>
		/// <param name="fwdPCRPrimer">The Forward PCR primer to use in the assay.</param>
		/// 
		public void SetActiveFwdPCRPrimer(PCRPrimer fwdPCRPrimer)
		{
			this.SetActiveFwdPCRPrimer(fwdPCRPrimer, false);
		}
		/// <summary>
		/// Activates a forward PCR primer in the same way as the sequencing primer, but leaves
		/// biotinylation alone when the primer is non-null. An ArgumentOutOfRangeException from the
		/// analysis is reported as the selected area being too short.
		/// </summary>
		public void SetActiveFwdPCRPrimer(PCRPrimer fwdPCRPrimer, bool AutoPosition)
		{
			if (fwdPCRPrimer != null)
			{
				if (fwdPCRPrimer.Name == null)
				{
					fwdPCRPrimer.Name = Results.GetForwardPCRPrimerName(fwdPCRPrimer);
				}

				try
				{
					// The three-primer path ends in SetActivePrimerSet, so the new primer becomes
					// active through the combined set and ActivePrimerSetChanged, not through the
					// single-primer event.
					if (activeSequencingPrimer != null && activeRevPCRPrimer != null)
					{
						// Three leg combination analysis
						this.AnalyzePrimerSet(activeSequencingPrimer, false, fwdPCRPrimer, AutoPosition, activeRevPCRPrimer, false);
					}
					else
					{
						// Single leg primer analysis
						this.AnalyzeFwdPCRPrimer(fwdPCRPrimer, AutoPosition);
						activeFwdPCRPrimer = fwdPCRPrimer;
						this.PostActiveFwdPCRPrimerChangedEvent();
					}
				}
				catch (ArgumentOutOfRangeException x)
				{
					throw new PyroException("The selected area is too short for placing a PCR primer", x);
				}
			}
			else
			{
				// Same clearing rules as for the sequencing primer.
				if (activeRevPCRPrimer == null && activeSequencingPrimer == null)
				{
					this.BiotinylatedPrimer = PrimerType.None;
				}
				
				ActiveFwdPrimerLocked = false;
				activeFwdPCRPrimer = null;
				activePrimerSet = null;
				this.PostActiveFwdPCRPrimerChangedEvent();
			}
		}
		/// <summary>
		/// Function used when the user wants to use a Reverse PCR primer in the assay.
		/// </summary>
		/// <param name="revPCRPrimer">The Reverse PCR primer to use in the assay.</param>
		/// 
		public void SetActiveRevPCRPrimer(PCRPrimer revPCRPrimer)
		{
			this.SetActiveRevPCRPrimer(revPCRPrimer, false);
		}
		/// <summary>
		/// Mirror of the forward setter for the reverse PCR primer.
		/// </summary>
		public void SetActiveRevPCRPrimer(PCRPrimer revPCRPrimer, bool AutoPosition)
		{
			if (revPCRPrimer != null)
			{
				if (revPCRPrimer.Name == null)
				{
					revPCRPrimer.Name = Results.GetReversePCRPrimerName(revPCRPrimer);
				}

				try
				{
					if (activeSequencingPrimer != null && activeFwdPCRPrimer != null)
					{
						// Three leg combination analysis
						this.AnalyzePrimerSet(activeSequencingPrimer, false, activeFwdPCRPrimer, false, revPCRPrimer, AutoPosition);
					}
					else
					{
						// Single leg primer analysis
						this.AnalyzeRevPCRPrimer(revPCRPrimer, AutoPosition);
						activeRevPCRPrimer = revPCRPrimer;
						this.PostActiveRevPCRPrimerChangedEvent();
					}
				}
				catch (ArgumentOutOfRangeException x)
				{
					throw new PyroException("The selected area is too short for placing a PCR primer", x);
				}
			}
			else
			{
				if (activeFwdPCRPrimer == null && activeSequencingPrimer == null)
				{
					this.BiotinylatedPrimer = PrimerType.None;
				}
				ActiveRevPrimerLocked = false;
				activeRevPCRPrimer = null;
				activePrimerSet = null;
				this.PostActiveRevPCRPrimerChangedEvent();
			}
		}


		/// <summary>
		/// Function used to set the primer set to use in the assay.
		/// </summary>
		/// <param name="primerSet">The primer set to use in the assay.</param>
		public void SetActivePrimerSet(PrimerSet primerSet)
		{
			// A non-null set supplies all three active primers directly, with no analysis and no
			// per-primer events; its sequencing primer must be set because its strand picks the
			// biotinylated primer. Null unlocks everything and clears each leg through its setter,
			// which raises the three primer events before ActivePrimerSetChanged.
			activePrimerSet = primerSet;

			if (activePrimerSet != null)
			{
				this.activeFwdPCRPrimer = this.activePrimerSet.PCRPrimers.ForwardPrimer;
				this.activeRevPCRPrimer = this.activePrimerSet.PCRPrimers.ReversePrimer;
				this.activeSequencingPrimer = this.activePrimerSet.SequencingPrimer;
				BiotinylatedPrimer = this.activeSequencingPrimer.Reverse ? PrimerType.ForwardPCRPrimer : PrimerType.ReversePCRPrimer;
			}
			else
			{
				BiotinylatedPrimer = PrimerType.None;
				this.ActiveFwdPrimerLocked = false;
				this.ActiveRevPrimerLocked = false;
				this.ActiveSeqPrimerLocked = false;
				this.SetActiveFwdPCRPrimer(null);
				this.SetActiveRevPCRPrimer(null);
				this.SetActiveSequencingPrimer(null);
			}
			PostActivePrimerSetChangedEvent();
		}

		/// <summary>
		/// Function used to change the name of the primer that is part of the final primer set.
		/// </summary>
		/// <param name="primer">The primer to change the name of</param>
		/// <param name="newName">New name of the primer</param>
		public void ChangeFinalPrimerSetPrimerName(Primer primer, string newName)
		{
			// Matches the primer by reference against the final set's three primers; an unmatched
			// primer changes nothing. A final set must exist.
			if (primer == results.FinalPrimerSet.PCRPrimers.ForwardPrimer)
			{
				results.FinalPrimerSet.PCRPrimers.ForwardPrimer.Name = newName;
			}
			else if (primer == results.FinalPrimerSet.PCRPrimers.ReversePrimer)
			{
				results.FinalPrimerSet.PCRPrimers.ReversePrimer.Name = newName;
			}
			else if (primer == results.FinalPrimerSet.SequencingPrimer)
			{
				results.FinalPrimerSet.SequencingPrimer.Name = newName;
			}
			else
				return;

			// A rename marks the assay edited and raises ActivePrimerSetNameChanged.
			AssayEdited = true;
			if (ActivePrimerSetNameChanged != null)
				ActivePrimerSetNameChanged(this, EventArgs.Empty);
		}


		/// <summary>
		/// Each unlocked leg is cleared through its setter, so the active set is dropped if any leg
		/// is cleared; locked legs stay.
		/// </summary>
		public void ClearUnlockedPrimers()
		{
			if (!this.ActiveSeqPrimerLocked)
				this.SetActiveSequencingPrimer(null);
			if (!this.ActiveFwdPrimerLocked)
				this.SetActiveFwdPCRPrimer(null);
			if (!this.ActiveRevPrimerLocked)
				this.SetActiveRevPCRPrimer(null);
		}

		/// <summary>
		/// Gets the active sequencing primer.
		/// </summary>
		public SequencingPrimer ActiveSequencingPrimer
		{
			get { return activeSequencingPrimer; }
		}

		/// <summary>
		/// Gets the active Forward PCR primer.
		/// </summary>
		public PCRPrimer ActiveFwdPCRPrimer
		{
			get { return activeFwdPCRPrimer; }
		}

		/// <summary>
		/// Gets the active Reverse PCR primer.
		/// </summary>
		public PCRPrimer ActiveRevPCRPrimer
		{
			get { return activeRevPCRPrimer; }
		}


		/// <summary>
		/// Gets the active primer set.
		/// </summary>
		public PrimerSet ActivePrimerSet
		{
			get { return activePrimerSet; }
		}

		private XmlDocument EntryImport
		{
			get {return this.entryImport;}
			set {this.entryImport = value;}
		}

		/// <summary>
		/// Gets and sets the DisplayedSequenceRegion parameter and fires
		/// the DisplayedSequenceRegionChanged event when it has been set.
		/// </summary>
		public Region DisplayedSequenceRegion
		{
			// Every assignment raises the change event, even when the value is equal, and the
			// edited flag is not touched; the graph and PCR region flags below behave the same
			// way.
			get { return displayedSequenceRegion; }
			set 
			{
				displayedSequenceRegion = value;
				PostDisplaySequenceRegionChangedEvent();
			}
		}

		public bool MeltTempGraphChecked
		{
			get { return meltTempGraphChecked; }
			set 
			{
				meltTempGraphChecked = value;
				PostMeltTempGraphCheckedChangedEvent();
			}
		}

		public bool GibbsGraphChecked
		{
			get { return gibbsGraphChecked; }
			set 
			{
				gibbsGraphChecked = value;
				PostGibbsGraphCheckedChangedEvent();
			}
		}

		public bool PCRRegionsChecked
		{
			get { return pcrRegionsChecked; }
			set 
			{
				pcrRegionsChecked = value;
				PostPCRRegionCheckedChangedEvent();
			}
		}


		/// <summary>
		/// The setter adds the given value to the current offset instead of replacing it. For
		/// example, from "0", setting "5" gives "5", and setting "-2" after that gives "3". Both
		/// strings must be decimal integers, or Convert.ToInt32 throws.
		/// </summary>
		public string AlignOffset
		{
			get { return alignOffset; }
			set 
			{
				alignOffset = Convert.ToString(Convert.ToInt32(alignOffset, 10) + Convert.ToInt32(value, 10));
				PostAlignOffsetChangedEvent();
			}
		}

		/// <summary>
		/// Gets a CSequence reference.
		/// </summary>
		public CSequence Sequence
		{
			get	{ return sequence;}
		}
	
		/// <summary>
		/// Gets a CPCRPrimerDesign reference.
		/// </summary>
		public CPCRPrimerDesign PCRPrimerDesign
		{
			get	{ return pcrPrimerDesign;}
		}


		/// <summary>
		/// Gets a CSequencingPrimerDesign reference.
		/// </summary>
		public CSequencingPD SequencingPrimerDesign
		{
			get	{ return sequencingPrimerDesign;}
		}

		/// <summary>
		/// Gets a CPrimerSetDesign reference.
		/// </summary>
		public CPrimerSetDesign PrimerSetDesign
		{
			get	{ return primerSetDesign;}
		}


		/// <summary>
		/// Gets and sets the AssayEdited flag.
		/// </summary>
		public bool AssayEdited
		{
			// Plain flag; no event is raised when it changes.
			get { return isEdited; }
			set 
			{ 
				isEdited = value;
			}
		}

		/// <summary>
		/// Gets and sets the path parameter and fires the PathPropertyChanged event.
		/// </summary>
		public string Path
		{
			get
			{ return path; }
			set 
			{ 
				// Only a different path is stored and announced.
				if (path != value)
				{
					path = value;
					this.PostAssayPathChangedEvent();
				}
			}
		}

		/// <summary>
		/// Gets and sets the name parameter and fires the AssayNameChanged event.
		/// </summary>
		public string AssayName
		{
			set
			{
				// The characters |, \, ", :, *, ?, <, >, / and . become spaces; for example,
				// "v1.2/a" becomes "v1 2 a". The comparison uses the raw value, so a value that
				// differs only in those characters still counts as a change.
				if (name != value)
				{
					// Replace restricted characters
					name = value.Replace('|', ' ');
					name = name.Replace('\\', ' ');
					name = name.Replace('"',' ');
					name = name.Replace(':', ' ');
					name = name.Replace('*', ' ');
					name = name.Replace('?', ' ');
					name = name.Replace('<', ' ');
					name = name.Replace('>', ' ');
					name = name.Replace('/', ' ');
					name = name.Replace('.', ' ');
					this.PostNameChangedEvent();
				}
			}
			get
			{ return name; }
		}

		/// <summary>
		/// Gets and sets the application parameter and fires the ApplicationChanged event.
		/// </summary>
		public AssayType ApplicationType
		{
			set
			{
				// The value is stored even when unchanged, but ApplicationChanged fires only on a
				// real change.
				bool differs = application != value;
				application = value;
				if (differs)
				{
					this.PostApplicationChangedEvent();
				}
			}
			get
			{ return application; }
		}

		/// <summary>
		/// Gets and sets the Description parameter and fires the DescriptionChanged event.
		/// </summary>
		public string Description
		{
			get { return description; }
			set
			{
				if (description != value)
				{
					description = value;
					this.PostDescriptionChangedEvent();
				}
			}
		}

		/// <summary>
		/// Gets and sets the Notes parameter and fires the NotesChanged event.
		/// </summary>
		public string Notes
		{
			get { return notes; }
			set 
			{ 
				if (notes != value)
				{
					notes = value;
					this.PostNotesChangedEvent();
				}
			}
		}

		/// <summary>
		/// Gets and sets the date and time when the file was edited and fires the
		/// changedDateChanged event.
		/// </summary>
		public DateTime ChangedDate
		{
			get { return changedDate; }
			set 
			{
				// A change raises changedDateChanged, which is not wired to OnAssayEdit, so
				// stamping the date leaves the edited flag alone.
				if (changedDate != value)
				{
					changedDate = value;
					this.PostChangeDateChangedEvent();
				}
			}
		}

		/// <summary>
		/// Gets and sets the date and time when the file was created and fires the
		/// createdDateChanged event.
		/// </summary>
		public DateTime CreatedDate
		{
			get { return createdDate; }
			set 
			{
				if (createdDate != value)
				{
					createdDate = value;
					this.PostCreatedDateChangedEvent();
				}
			}
		}

		/// <summary>
		/// Gets and sets the User name parameter and fires the UserChanged event.
		/// </summary>
		public string User
		{
			get {return user;}
			set 
			{
				if (user != value)
				{
					user = value;
					this.PostUserChangedEvent();
				}
			}
		}
		
		public CResults Results
		{
			get 
			{
				return results;
			}
		}
	
		/// <summary>
		/// Gets and sets the locked state of the sequencing primer when
		/// analyzing a sequence.
		/// </summary>
		public bool ActiveSeqPrimerLocked
		{
			get { return seqPrimerLocked; }
			set 
			{
				// A lock can only be set while a non-empty primer is active; the event fires on
				// every assignment, even when the value stays the same.
				if (this.ActiveSequencingPrimer == null || this.ActiveSequencingPrimer.Length == 0)
				{
					seqPrimerLocked = false;
				}
				else
				{
					seqPrimerLocked = value;
				}
				if (ActiveSeqPrimerLockedChanged != null)
					ActiveSeqPrimerLockedChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Gets and sets the locked state of the forward PCR primer when
		/// analyzing a sequence.
		/// </summary>
		public bool ActiveFwdPrimerLocked
		{
			get { return fwdPCRPrimerLocked; }
			set 
			{
				// Same rule for the forward PCR primer, and below for the reverse one.
				if (this.ActiveFwdPCRPrimer == null || this.ActiveFwdPCRPrimer.Length == 0)
				{
					fwdPCRPrimerLocked = false;
				}
				else
				{
					fwdPCRPrimerLocked = value;
				}
				if (ActiveFwdPrimerLockedChanged != null)
					ActiveFwdPrimerLockedChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Gets and sets the locked state of the reverse PCR primer when
		/// analyzing a sequence.
		/// </summary>
		public bool ActiveRevPrimerLocked
		{
			get { return revPCRPrimerLocked; }
			set 
			{
				if (this.ActiveRevPCRPrimer == null || this.ActiveRevPCRPrimer.Length == 0)
				{
					revPCRPrimerLocked = false;
				}
				else
				{
					revPCRPrimerLocked = value;
				}
				if (ActiveRevPrimerLockedChanged != null)
					ActiveRevPrimerLockedChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Gets and sets a flag which indicates whether the assay is running or not.
		/// </summary>
		public bool Analyzing
		{
			get { return analyzing; }
			set { analyzing = value;}
		}


		public PrimerType BiotinylatedPrimer
		{
			get { return biotinylatedPrimer; }
			set 
			{
				// Only None and the two PCR primer types are accepted; the event fires only on a
				// real change.
				if (value != PrimerType.ForwardPCRPrimer && value != PrimerType.ReversePCRPrimer && value != PrimerType.None)
					throw new PyroException("Only forward or reverse PCR Primers can be biotinylated");
				if (this.BiotinylatedPrimer != value)
				{
					biotinylatedPrimer = value;
					if (BiotinylatedPrimerChanged != null)
						BiotinylatedPrimerChanged(this, EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Gets and sets the sort order parameter.
		/// </summary>
		public int SortOrder
		{
			get { return sortOrder; }
			set { sortOrder = value;}
		}

		/// <summary>
		/// Gets and sets the filter parameter.
		/// </summary>
		public bool Filter
		{
			get { return filter; }
			set { filter = value;}
		}

		public string LatestForwardPCRPrimer
		{
			get { return latestForwardPCRPrimer; }
			set { latestForwardPCRPrimer = value; }
		}

		public string LatestReversePCRPrimer
		{
			get { return latestReversePCRPrimer; }
			set { latestReversePCRPrimer = value; }
		}

		public string LatestSequencePrimer
		{
			get { return latestSequencePrimer; }
			set { latestSequencePrimer = value; }
		}

		public CSequence CpGOriginalSequence
		{
			get { return this.cpgOriginalSequence; }
			set
			{
				// The rename handler moves with the object: it is removed from the old sequence
				// and added to the new one, so only the current original mirrors names.
				if (this.cpgOriginalSequence != null)
				{
					this.cpgOriginalSequence.PolymorphismNameChanged -= new SequenceHandler(OriginalSeq_OnPolyNameChanged);
				}
				this.cpgOriginalSequence = value;
				if (this.cpgOriginalSequence != null)
				{
					this.cpgOriginalSequence.PolymorphismNameChanged += new SequenceHandler(OriginalSeq_OnPolyNameChanged);
				}
			}
		}

		public CpGSequence CpGCurrentSequence
		{
			get
			{
				return cpgCurrentSequence;
			}
			set
			{
				this.cpgCurrentSequence = value;
			}
		}

		public List<int> CpGConvertedBases
		{
			get
			{
				// Returns null when the original and working sequences differ in length, and an
				// empty list outside CPG mode or while the original is shown. For ConvertedLower,
				// the original is reverse-complemented first. An index is listed where the working
				// base is T and the original base is C; for example, original ACGC and working
				// ATGT give 1 and 3.
				string orig = this.CpGOriginalSequence.IUPACRepresentation;
				string cur = this.sequence.IUPACRepresentation;
				if (orig.Length != cur.Length)
					return null;

				List<int> ret = new List<int>();
				if (this.ApplicationType == AssayType.CPG && this.cpgCurrentSequence != CpGSequence.Original)
				{
					if (this.cpgCurrentSequence != CpGSequence.ConvertedUpper)
						orig = Telvonix.SequenceFramework.Sequence.Sequence.GetReverseComplementarySequence(this.CpGOriginalSequence.IUPACRepresentation);
					for (int i = 0; i < orig.Length; i++)
						if (cur[i] == 'T' && orig[i] == 'C')
							ret.Add(i);
				}
				return ret;
			}
		}

		public List<int> CpGConvertedBasesReversed
		{
			get {
				// Each index i becomes i - L - 1 for an original of length L; for example, with L
				// = 4, the indices 1 and 3 become -4 and -2. A null list passes through, and each
				// call gets a new list, so changing it in place affects nothing else.
				List<int> ret = this.CpGConvertedBases;
				if (ret == null)
					return null;
				for (int i = 0; i < ret.Count; i++)
					ret[i] = ret[i] - this.CpGOriginalSequence.IUPACRepresentation.Length - 1;
				return ret;
			}
		}

		#region Event handling methods

		/// <summary>
		/// Event handling method used to catch the changes in the assay.
		/// </summary>
		/// <param name="assay">The CAssay object.</param>
		/// <param name="e">Parameters.</param>
		private void OnAssayEdit(CAssay assay, EventArgs e)
		{
			AssayEdited = true;
		}

		/// <summary>
		/// Event handling method used to catch the changes in the sequence object.
		/// </summary>
		/// <param name="sequence">The CSequence object that fired the event.</param>
		/// <param name="e">Parameters.</param>
		private void OnSequenceEdit(CSequence sequence, EventArgs e)
		{
			AssayEdited = true;
		}

		private void OnResultsChanged(CResults results, EventArgs e)
		{
			AssayEdited = true;
		}

		private void results_FinalPrimerSetChanged(CResults results, EventArgs e)
		{
			AssayEdited = true;
		}
		
		public void ImportAlgorithmSettings(XmlNode inputDoc)
		{
			// Replaces the settings with the Setup child of inputDoc. A change is detected by
			// comparing the XML text; it marks the assay edited, drops unlocked primers, clears
			// results while keeping locked primers, and reanalyzes the remaining active primers
			// under the new settings. Equal text only copies the node.
			XmlNode setupNode = inputDoc.SelectSingleNode("Setup");
			bool changed = this.currentSettingsDoc.OuterXml != setupNode.OuterXml;

			this.AssayEdited = this.AssayEdited || changed;
			this.currentSettingsDoc.RemoveAll();
			this.currentSettingsDoc.AppendChild(this.currentSettingsDoc.ImportNode(setupNode, true));
			if (changed)
			{
				ClearUnlockedPrimers();
				ForceRemovalOfAnalysisResults(false);
				ReAnalyzeActivePrimerSet();
			}
		}

		#endregion Event handling methods



		/// <summary>
		/// Settings section for the current application type, read from the live settings document.
		/// </summary>
		public XmlNode CurrentApplicationSettings
		{
			get
			{
				return CAssayXMLUtils.GetSettingsFor(this.currentSettingsDoc.DocumentElement, this.ApplicationType);
			}
		}

		public string Xml
		{
			get
			{
				// The getter returns the full XML with results; the setter parses without a
				// resolver and loads with results required.
				return this.ToXml(false).OuterXml;
			}
			set
			{
				XmlDocument doc = new XmlDocument();
				doc.XmlResolver = null;
				doc.LoadXml(value);
				this.LoadXml(doc, true);
			}
		}

		public XmlDocument ActivePrimerSetXml()
		{
			// Builds a report document for the active set: header fields, the target with its
			// sequence text, the annealing report, the polymorphism names read by the active
			// sequencing primer, CpG data, the parsed sequence, settings and the set's own XML.
			// Polymorphism names and the set's XML are left out when they cannot be read.
			XmlDocument doc = new XmlDocument();
			doc.AppendChild(doc.CreateElement("pdex"));

			// Name
			XmlElement element = doc.CreateElement("Name");
			string assayName = PathToName();
			element.InnerText = (assayName != null) ? assayName : name;
			doc.DocumentElement.AppendChild(element);

			// User
			element = doc.CreateElement("User");
			element.InnerText = this.user;
			doc.DocumentElement.AppendChild(element);

			// Description
			element = doc.CreateElement("Description");
			element.InnerText = this.description;
			doc.DocumentElement.AppendChild(element);

			// CreatedDate
			element = doc.CreateElement("CreatedDate");
			element.InnerText = this.createdDate.ToShortDateString() + " " + this.createdDate.ToShortTimeString();
			doc.DocumentElement.AppendChild(element);
			
			// ChangedDate
			element = doc.CreateElement("ChangedDate");
			element.InnerText = this.changedDate.ToShortDateString() + " " + this.changedDate.ToShortTimeString();
			doc.DocumentElement.AppendChild(element);

			// Notes
			element = doc.CreateElement("Notes");
			element.InnerText = this.notes;
			doc.DocumentElement.AppendChild(element);

			// Application
			element = doc.CreateElement("Application");
			element.InnerText = this.application.ToString();
			doc.DocumentElement.AppendChild(element);

			// TargetPoly
			element = doc.CreateElement("TargetPoly");
			element.InnerText = this.Sequence.PolyNames;
			doc.DocumentElement.AppendChild(element);

			// AllignOffset
			element = doc.CreateElement("AlignOffset");
			element.InnerText = alignOffset;
			doc.DocumentElement.AppendChild(element);

			// TargetRegion
			XmlElement regionElement = doc.CreateElement("TargetRegion");
			doc.DocumentElement.AppendChild(regionElement);

			XmlElement child = doc.CreateElement("Start");
			child.InnerText = (this.sequence.TargetRegion.Start).ToString();
			regionElement.AppendChild(child);

			child = doc.CreateElement("Length");
			child.InnerText = (this.sequence.TargetRegion.Length).ToString();
			regionElement.AppendChild(child);

			child = doc.CreateElement("Representation");
			// The target text is cut from Representation by its start and length, so a target that
			// runs past the end makes Substring throw.
			child.InnerText = this.Sequence.Representation.Substring(this.Sequence.TargetRegion.Start, this.Sequence.TargetRegion.Length);
			regionElement.AppendChild(child);

			// ReportSequence
			element = doc.CreateElement("ReportSequence");
			element.InnerText = Template.TemplateAndPrimerAnnealing(this.Sequence.TemplateSequence, this.ActivePrimerSet, this.CpGConvertedBases, 90, 10);
			doc.DocumentElement.AppendChild(element);


			// Polymorphisms
			XmlElement polyElement = doc.CreateElement("PolyNames");
			doc.DocumentElement.AppendChild(polyElement);

			try
			{
				List<Subsequence> subs = ActivePrimerSet.SequencingPrimer.S2A.Subsequences;
				// Only subsequences that are Polymorphism instances are listed, in the primer's
				// order.
				foreach (Subsequence sq in subs)
				{
					if (sq is Polymorphism)
					{
						CPolymorphism cp = new CPolymorphism((Polymorphism)sq);
						XmlElement pairElement = doc.CreateElement("PolyName");
						pairElement.InnerText = cp.Name;
						polyElement.AppendChild(pairElement);
					}
				}
			}
			catch
			{
			}
			XmlElement cpgElement = doc.CreateElement("CpGSequence");
			XmlElement ncpgElement = doc.CreateElement("Original");
			XmlElement cpgSelElement = doc.CreateElement("Current");
			ncpgElement.InnerText = this.CpGOriginalSequence.Representation;
			cpgSelElement.InnerText = cpgCurrentSequence.ToString();
			cpgElement.AppendChild(ncpgElement);
			cpgElement.AppendChild(cpgSelElement);
			doc.DocumentElement.AppendChild(cpgElement);

			XmlDocument seqdoc = new XmlDocument();
			seqdoc.LoadXml(this.sequence.Xml);
			doc.DocumentElement.AppendChild(doc.ImportNode(seqdoc.SelectSingleNode("ParsedSequence"), true));
			doc.DocumentElement.AppendChild(doc.ImportNode(this.AllSettings().DocumentElement, true));

			try
			{
				seqdoc = new XmlDocument();
				seqdoc.LoadXml(this.ActivePrimerSet.Xml);
				doc.DocumentElement.AppendChild(doc.ImportNode(seqdoc.DocumentElement, true));
			}
			catch {}
			return doc;
		}

		public XmlDocument FinalPrimerSetXml()
		{
			// Builds the same kind of report for the final set; CreateEntryNode feeds it to the
			// entry stylesheet. It has no target text and no CpG section, and polymorphisms come
			// as pairs of name and position.
			XmlDocument doc = new XmlDocument();
			doc.AppendChild(doc.CreateElement("pdex"));

			// Name
			XmlElement element = doc.CreateElement("Name");
			string assayName = PathToName();
			element.InnerText = (assayName != null) ? assayName : name;
			doc.DocumentElement.AppendChild(element);

			// User
			element = doc.CreateElement("User");
			element.InnerText = this.user;
			doc.DocumentElement.AppendChild(element);

			// Description
			element = doc.CreateElement("Description");
			element.InnerText = this.description;
			doc.DocumentElement.AppendChild(element);

			// CreatedDate
			element = doc.CreateElement("CreatedDate");
			element.InnerText = this.createdDate.ToShortDateString() + " " + this.createdDate.ToShortTimeString();
			doc.DocumentElement.AppendChild(element);

			// ChangedDate
			element = doc.CreateElement("ChangedDate");
			element.InnerText = this.changedDate.ToShortDateString() + " " + this.changedDate.ToShortTimeString();
			doc.DocumentElement.AppendChild(element);

			// TargetPoly
			element = doc.CreateElement("TargetPoly");
			element.InnerText = this.Sequence.PolyNames;
			doc.DocumentElement.AppendChild(element);

			// Notes
			element = doc.CreateElement("Notes");
			element.InnerText = this.notes;
			doc.DocumentElement.AppendChild(element);

			// Application
			element = doc.CreateElement("Application");
			element.InnerText = this.application.ToString();
			doc.DocumentElement.AppendChild(element);

			// TargetRegion
			XmlElement regionElement = doc.CreateElement("TargetRegion");
			doc.DocumentElement.AppendChild(regionElement);

			XmlElement child = doc.CreateElement("Start");
			child.InnerText = (this.sequence.TargetRegion.Start).ToString();
			regionElement.AppendChild(child);

			child = doc.CreateElement("Length");
			child.InnerText = this.sequence.TargetRegion.Length.ToString();
			regionElement.AppendChild(child);

			// Include AlignOffset
			XmlElement offsetElement = doc.CreateElement("AlignOffset");
			offsetElement.InnerText = alignOffset;
			doc.DocumentElement.AppendChild(offsetElement);

			// ReportSequence
			element = doc.CreateElement("ReportSequence");
			element.InnerText = Template.TemplateAndPrimerAnnealing(this.Sequence.TemplateSequence, results.FinalPrimerSet, CpGConvertedBases, 90, 10);
			doc.DocumentElement.AppendChild(element);

			// PolymorphismPairs
			XmlElement polyPairElement = doc.CreateElement("Polymorphisms");
			doc.DocumentElement.AppendChild(polyPairElement);

			try
			{
				List<Subsequence> subs = Results.FinalPrimerSet.SequencingPrimer.S2A.Subsequences;
				// PositionIndex counts polymorphisms only, starting from 1; for example, a
				// polymorphism, a plain subsequence and another polymorphism give 1 and 2.
				int index = 1;
				foreach (Subsequence sq in subs)
				{
					if (sq is Polymorphism)
					{
						CPolymorphism cp = new CPolymorphism((Polymorphism)sq);
						XmlElement pairElement = doc.CreateElement("Pair");

						XmlElement nameElement = doc.CreateElement("PolyName");
						nameElement.InnerText = cp.Name;
						pairElement.AppendChild(nameElement);
						XmlElement posElement = doc.CreateElement("PositionIndex");
						posElement.InnerText = index.ToString();
						pairElement.AppendChild(posElement);

						index++;
						polyPairElement.AppendChild(pairElement);
					}
				}
			}
			catch
			{
			}

			XmlDocument seqdoc = new XmlDocument();
			seqdoc.LoadXml(this.sequence.Xml);
			doc.DocumentElement.AppendChild(doc.ImportNode(seqdoc.SelectSingleNode("ParsedSequence"), true));
			doc.DocumentElement.AppendChild(doc.ImportNode(this.AllSettings().DocumentElement, true));

			try
			{
				seqdoc = new XmlDocument();
				seqdoc.LoadXml(results.FinalPrimerSet.Xml);
				doc.DocumentElement.AppendChild(doc.ImportNode(seqdoc.DocumentElement, true));
			} catch {} // Not critical
			return doc;
		}



		#region Event definitions
			
		/// <summary>
		/// Each Post method raises its event only when a handler is attached.
		/// </summary>
		private void PostUserChangedEvent()
		{
			if (UserChanged != null)
				UserChanged(this, EventArgs.Empty);
		}

		private void PostPrimerDesignStartedEvent()
		{
			if (PrimerDesignStarted != null)
				PrimerDesignStarted(this, EventArgs.Empty);
		}

		private void PostPrimerDesignCompleteEvent()
		{
			if (PrimerDesignComplete != null)
				PrimerDesignComplete(this, EventArgs.Empty);
		}

		private void PostPCRPrimerAnalysisCompleteEvent()
		{
			if (PCRPrimerAnalysisComplete != null)
				PCRPrimerAnalysisComplete(this, EventArgs.Empty);
		}

		private void PostSequenceCombinationAnalysisCompleteEvent()
		{
			if (SequenceCombinationAnalysisComplete != null)
				SequenceCombinationAnalysisComplete(this, EventArgs.Empty);
		}

		private void PostAssayPathChangedEvent()
		{
			if (AssayPathChanged != null)
				AssayPathChanged(this, EventArgs.Empty);
		}

		private void PostActiveSequencingPrimerChangedEvent()
		{
			if (ActiveSequencingPrimerChanged != null)
				ActiveSequencingPrimerChanged(this, EventArgs.Empty);
		}

		private void PostActiveFwdPCRPrimerChangedEvent()
		{
			if (ActiveFwdPCRPrimerChanged != null)
				ActiveFwdPCRPrimerChanged(this, EventArgs.Empty);
		}

		private void PostActiveRevPCRPrimerChangedEvent()
		{
			if (ActiveRevPCRPrimerChanged != null)
				ActiveRevPCRPrimerChanged(this, EventArgs.Empty);
		}

		private void PostActivePrimerSetChangedEvent()
		{
			if (ActivePrimerSetChanged != null)
				ActivePrimerSetChanged(this, EventArgs.Empty);
		}

		private void PostDisplaySequenceRegionChangedEvent()
		{
			if (DisplayedSequenceRegionChanged != null)
				DisplayedSequenceRegionChanged(this, EventArgs.Empty);
		}

		private void PostMeltTempGraphCheckedChangedEvent()
		{
			if (MeltTempGraphCheckedChanged != null)
				MeltTempGraphCheckedChanged(this, EventArgs.Empty);
		}

		private void PostGibbsGraphCheckedChangedEvent()
		{
			if (GibbsGraphCheckedChanged != null)
				GibbsGraphCheckedChanged(this, EventArgs.Empty);
		}

		private void PostPCRRegionCheckedChangedEvent()
		{
			if (PCRRegionCheckedChanged != null)
				PCRRegionCheckedChanged(this, EventArgs.Empty);
		}

		private void PostAlignOffsetChangedEvent()
		{
			if (AlignOffsetChanged != null)
				AlignOffsetChanged(this, EventArgs.Empty);
		}

		private void PostNameChangedEvent()
		{
			if (NameChanged != null)
				NameChanged(this, EventArgs.Empty);
		}
		
		private void PostApplicationChangedEvent()
		{
			if (ApplicationChanged != null)
				ApplicationChanged(this, EventArgs.Empty);
		}

		private void PostDescriptionChangedEvent()
		{
			if (DescriptionChanged != null)
				DescriptionChanged(this, EventArgs.Empty);
		}

		private void PostNotesChangedEvent()
		{
			if (NotesChanged != null)
				NotesChanged(this, EventArgs.Empty);
		}
		
		private void PostChangeDateChangedEvent()
		{
			if (changedDateChanged != null)
				changedDateChanged(this, EventArgs.Empty);
		}
		
		private void PostCreatedDateChangedEvent()
		{
			if (createdDateChanged != null)
				createdDateChanged(this, EventArgs.Empty);
		}
		/// <summary>
		/// Counter that guards against re-entry while a polymorphism name is copied between the
		/// working and CpG original sequences.
		/// </summary>
		private int _polyNameChangeInProgress = 0;

		private void DoPolyNameReplication(CSequence destSeq, EventArgs e)
		{
			// A rename raised while a copy is in progress is ignored, so a copied name does not
			// bounce back to the sequence it came from.
			if (_polyNameChangeInProgress > 0)
			{
				// Ignore the name change events we trigger ourselves
				return;
			}
			CSequence.PolymorphismNameChangedEventArgs args = e as CSequence.PolymorphismNameChangedEventArgs;
			if (args == null)
			{
				// Did not trigger from editing single sequence but rather other param or something else
				return;
			}
			// The counter is decremented in finally, so an exception cannot leave mirroring
			// switched off.
			_polyNameChangeInProgress++;
			try
			{
				// The flag tells the copy whether the working sequence is the lower converted
				// strand.
				destSeq.CopyPolymorphismNameFrom(
					args.Polymorphism,
					this.CpGCurrentSequence == CpGSequence.ConvertedLower
				);
			}
			finally
			{
				_polyNameChangeInProgress--;
			}
		}
		/// <summary>
		/// Renames in the original go to the working sequence, and renames in the working sequence
		/// go to the original.
		/// </summary>
		private void OriginalSeq_OnPolyNameChanged(CSequence sequence, EventArgs e)
		{
			DoPolyNameReplication(this.Sequence, e);
		}

		private void Sequence_OnPolyNameChanged(CSequence sequence, EventArgs e)
		{
			DoPolyNameReplication(this.CpGOriginalSequence, e);
		}

		#endregion Event definitions

		# region Analysis Methods

		/// <summary>
		/// Raises PrimerDesignStarted, fills an empty target, then checks only the locked primers
		/// against it; a conflict throws before generation starts.
		/// </summary>
		private void PrepareForCompleteAnalysis()
		{
			// Save settings
			this.SaveSettingsBeforeRun();

			this.PostPrimerDesignStartedEvent();

			// Set target region if necessary
			this.SetTargetRegion();

			PCRPrimer fwdPCRPrimer = this.ActiveFwdPrimerLocked ? ActiveFwdPCRPrimer : null;
			PCRPrimer revPCRPrimer = this.ActiveRevPrimerLocked ? ActiveRevPCRPrimer : null;
			SequencingPrimer seqPrimer = this.ActiveSeqPrimerLocked ? ActiveSequencingPrimer : null;

			string checkMessage = this.CheckPrimerValidity(
				seqPrimer, 
				fwdPCRPrimer, revPCRPrimer, Sequence.TargetRegion);
			if (checkMessage.Length > 0)
				throw new PyroException(checkMessage);
		}

		private PrimerCollection RunPrimerSetsGeneration()
		{
			// Run primerset generator, may be stopped/aborted due to exception..
			PrimerCollection primerSets = this.GeneratePrimerSets();
			// An empty result throws, so RunComplete never replaces the stored results with an
			// empty run.
			if (primerSets.Count == 0)
			{
				throw new PyroException("No primers set could be generated due to low quality primers.");
			}
			return primerSets;
		}

		private void SeparatePCRAndSequencePrimers(PrimerCollection primerSets, 
			PrimerCollection sequencingPrimers, PrimerCollection pcrPrimers)
		{
			// Numbers and names the generated sets. Sets get Id 1 to n in list order. Each primer
			// or pair still at ID 0 is named if it has no name, given the next ID of its kind and
			// listed once; an object shared with an earlier set already has an ID and is not
			// listed again.
			int idSequence = 1;
			int idPCR = 1;
			int fwdPcrId = 1;
			int revPcrId = 1;

			NameSet usedPrimerNames = new NameSet();
			UniquePrimerNameGenerator seq_ng = new UniquePrimerNameGenerator('S', usedPrimerNames);
			UniquePrimerNameGenerator rev_ng = new UniquePrimerNameGenerator('R', usedPrimerNames);
			UniquePrimerNameGenerator fwd_ng = new UniquePrimerNameGenerator('F', usedPrimerNames);

			if (primerSets.Count > 0)
			{
				// Locked primers are taken from the first set: their names are reserved so
				// generated names skip them, and their IDs are reset so they are numbered along
				// with the rest.
				PrimerSet first = (PrimerSet)primerSets[0];
				if (fwdPCRPrimerLocked)
				{
					usedPrimerNames.Add(first.PCRPrimers.ForwardPrimer.Name);
					first.PCRPrimers.ForwardPrimer.ID = 0;
				}
				if (revPCRPrimerLocked)
				{
					usedPrimerNames.Add(first.PCRPrimers.ReversePrimer.Name);
					first.PCRPrimers.ReversePrimer.ID = 0;
				}
				if (seqPrimerLocked)
				{
					usedPrimerNames.Add(first.SequencingPrimer.Name);
					first.SequencingPrimer.ID = 0;
				}
			}

			int primerSetId = 1;
			foreach (PrimerSet primerSet in primerSets)
			{
				primerSet.Id = primerSetId++;

				if (primerSet.SequencingPrimer.ID == 0)
				{
					seq_ng.SetName(primerSet.SequencingPrimer);
					primerSet.SequencingPrimer.ID = idSequence++;
					sequencingPrimers.Add(primerSet.SequencingPrimer);
				}

				// A pair is numbered as a unit; its primers are numbered and named only when the
				// pair itself is new.
				if (primerSet.PCRPrimers.ID == 0)
				{
					primerSet.PCRPrimers.ID = idPCR++;

					if (primerSet.PCRPrimers.ForwardPrimer.ID == 0)
					{
						fwd_ng.SetName(primerSet.PCRPrimers.ForwardPrimer);
						primerSet.PCRPrimers.ForwardPrimer.ID = fwdPcrId++;
					}

					if (primerSet.PCRPrimers.ReversePrimer.ID == 0)
					{
						rev_ng.SetName(primerSet.PCRPrimers.ReversePrimer);
						primerSet.PCRPrimers.ReversePrimer.ID = revPcrId++;
					}
				
					(pcrPrimers).Add(primerSet.PCRPrimers);
				}
			}
		}

		/// <summary>
		/// The forward PCR region runs from MaxAmpliconLength before the given bound up to the
		/// target start. For example, bound 500, maximum 300 and target start 350 give start 200
		/// and length 150. With a target start of 210 and a minimum primer length of 18, the length
		/// of 10 is too short and the method throws.
		/// </summary>
		private Region CalculateForwardPCRRegion(int revSeqPrimer5PrimerEnd, int targetStart)
		{
			int regionStart = Math.Max(0, revSeqPrimer5PrimerEnd - pcrPrimerDesign.MaxAmpliconLength);
			int regionEnd = targetStart;

			int regionLength = Math.Max(0, regionEnd - regionStart);

			if (regionLength < PCRPrimerDesign.MinPrimerLength)
			{
				throw new PyroException(
					"Could not generate primer pairs with current amplicon length settings (max amplicon length = " +
					pcrPrimerDesign.MaxAmpliconLength.ToString() + ")."
					);
			}

			return new Region(regionStart, regionLength);
		}
  
		/// <summary>
		/// The reverse region starts one past the target end and ends MaxAmpliconLength after the
		/// given start bound, clamped to the sequence. For example, length 1000, target end 400,
		/// bound 200 and maximum 300 give start 401, end 500 and length 99.
		/// </summary>
		private Region CalculateReversePCRRegion(int fwdSeqPrimer5PrimeEnd, int targetEnd, int length)
		{
			int regionStart = Math.Min(length - 1, targetEnd + 1);

			int regionEnd = Math.Min(length, fwdSeqPrimer5PrimeEnd + pcrPrimerDesign.MaxAmpliconLength);
			int regionLength = Math.Max(0, regionEnd - regionStart);

			if (regionLength < PCRPrimerDesign.MinPrimerLength)
			{
				throw new PyroException(
					"Could not generate primer pairs with current amplicon length settings (max amplicon length = " +
					pcrPrimerDesign.MaxAmpliconLength.ToString() + ")."
					);
			}

			return new Region(regionStart, regionLength);
		}

		/// <summary>
		/// Example: target end 400, distances 1 to 50 and length 1000 give start 401, end 450 and
		/// length 50; both ends are clamped to the last position.
		/// </summary>
		private Region CalculateReverseSequencingPrimerRegion(Region expandedTargetRegion, int length)
		{
			int seqPrimerStartPos = Math.Min(length - 1, expandedTargetRegion.End + sequencingPrimerDesign.MinDistance);
			int seqPrimerEndPos = Math.Min(length - 1, expandedTargetRegion.End + sequencingPrimerDesign.MaxDistance);

			int seqPrimerLength = Math.Min(length, seqPrimerEndPos) - seqPrimerStartPos + 1;

			return new Region(seqPrimerStartPos, seqPrimerLength);
		}

		/// <summary>
		/// Example: target start 400 with distances 1 to 50 gives start 350 and end 399; the start
		/// steps back one to 349, for a length of 50. Near the sequence start both values clamp at
		/// 0, so the length can be 0.
		/// </summary>
		private Region CalculateForwardSequencingPrimerRegion(Region expandedTargetRegion, int length)
		{
			int seqPrimerStartPos = Math.Max(0 , expandedTargetRegion.Start - sequencingPrimerDesign.MaxDistance);
			int seqPrimerEndPos = Math.Max(0, expandedTargetRegion.Start - sequencingPrimerDesign.MinDistance);

			int startPoint = Math.Max(0, seqPrimerStartPos - 1);
			int seqPrimerLength = Math.Max(0, seqPrimerEndPos - startPoint);

			return new Region(startPoint, seqPrimerLength);
		}

		private void MapForwardPCRPrimerRegion(Template t, Region forwardPCRPrimerRegion)
		{
			// The old end is kept before Start changes, so the length can be recomputed from the
			// mapped end. With IncludeAdjacent.Right, whole alleles are included at both ends.
			int oldEnd = forwardPCRPrimerRegion.End;

			int start = t.AlleleSpecificPositionMapper(forwardPCRPrimerRegion.Start, SequenceOutputNotation.Expanded, SequenceOutputNotation.PreferredAllele, IncludeAdjacent.Right);
			forwardPCRPrimerRegion.Start = start;
			forwardPCRPrimerRegion.Length = t.AlleleSpecificPositionMapper(oldEnd, SequenceOutputNotation.Expanded, SequenceOutputNotation.PreferredAllele, IncludeAdjacent.Right) - start;
		}

		/// <summary>
		/// The reverse region and both sequencing regions use the same in-place mapping, so the
		/// caller's Region object is the one that changes.
		/// </summary>
		private void MapReversePCRPrimerRegion(Template t, Region reversePCRPrimerRegion)
		{
			int oldEnd = reversePCRPrimerRegion.End;

			int start = t.AlleleSpecificPositionMapper(reversePCRPrimerRegion.Start, SequenceOutputNotation.Expanded, SequenceOutputNotation.PreferredAllele, IncludeAdjacent.Right);
			reversePCRPrimerRegion.Start = start;
			reversePCRPrimerRegion.Length = t.AlleleSpecificPositionMapper(oldEnd, SequenceOutputNotation.Expanded, SequenceOutputNotation.PreferredAllele, IncludeAdjacent.Right) - start;
		}

		private void MapForwardSequencingPrimerRegion(Template t, Region forwardSequencingPrimerRegion)
		{
			int oldEnd = forwardSequencingPrimerRegion.End;

			int start = t.AlleleSpecificPositionMapper(forwardSequencingPrimerRegion.Start, SequenceOutputNotation.Expanded, SequenceOutputNotation.PreferredAllele, IncludeAdjacent.Right);
			forwardSequencingPrimerRegion.Start = start;
			forwardSequencingPrimerRegion.Length = t.AlleleSpecificPositionMapper(oldEnd, SequenceOutputNotation.Expanded, SequenceOutputNotation.PreferredAllele, IncludeAdjacent.Right) - start;
		}

		private void MapReverseSequencingPrimerRegion(Template t, Region reverseSequencingPrimerRegion)
		{
			int oldEnd = reverseSequencingPrimerRegion.End;

			int start = t.AlleleSpecificPositionMapper(reverseSequencingPrimerRegion.Start, SequenceOutputNotation.Expanded, SequenceOutputNotation.PreferredAllele, IncludeAdjacent.Right);
			reverseSequencingPrimerRegion.Start = start;
			reverseSequencingPrimerRegion.Length = t.AlleleSpecificPositionMapper(oldEnd, SequenceOutputNotation.Expanded, SequenceOutputNotation.PreferredAllele, IncludeAdjacent.Right) - start;
		}

		/// <summary>
		/// Set of names stored as SortedList keys; null and duplicate names are ignored.
		/// </summary>
		class NameSet
		{
			SortedList<string, bool> _usedNames = new SortedList<string, bool>();

			public NameSet() {}

			public void Add(string n)
			{
				if (n != null && !_usedNames.ContainsKey(n))
					_usedNames.Add(n, false);
			}

			public bool Contains(string name)
			{
				return _usedNames.ContainsKey(name);
			}
		}

		/// <summary>
		/// Produces names made of the prefix and a counter, skipping names in the shared set. For
		/// example, prefix F with F1 reserved yields F2, then F3. Generated names are not added to
		/// the set, so they stay unique among themselves only through the counter.
		/// </summary>
		class UniquePrimerNameGenerator
		{
            char _prefix;
            NameSet _usedNames;
            int _count = 1;

			public UniquePrimerNameGenerator(char prefix, NameSet ns)
			{
				_prefix = prefix;
				_usedNames = ns;
			}

			public string GetNext()
			{
				string n;
				do
				{
					n = String.Format("{0}{1}", _prefix, _count);
					_count++;
				} while (_usedNames.Contains(n));
				return n;
			}

			/// <summary>
			/// A primer that already has a name keeps it; only a null name is replaced.
			/// </summary>
			public void SetName(Primer p)
			{
				if (p.Name == null)
				{
					p.Name = GetNext();
				}
			}
		}
		#endregion
    }
}
