/******************************************************************************\
*	AssayWindow.cs
\******************************************************************************/

using System;
using System.Windows.Forms;
using System.Threading;
using System.Drawing;
using System.Drawing.Imaging;
using System.Collections.Generic;
using System.Security.Principal;
using System.ComponentModel;

using Telvonix.Gui;
using Telvonix.Gui.Controls;
using Telvonix.SequenceFramework.Sequence;
using Telvonix.SequenceFramework.Analysis;
using FrameworkAssayDesign;

// Necessary to use toolbox from Dialog Editor.
using System.ComponentModel.Design;

/// @brief The namespace GUIAssayDesign contains classes used for the GUI of the Assay Design Software
/// @ingroup grp_AssayDesign_GUI
namespace GUIAssayDesign
{
	/// <summary>
	/// Contains all the methods and events for the main assay window
	/// </summary>
	public partial class AssayWindow : Form
	{
		#region Constants

		/// <summary>
		/// The four names are added to cbAssayType in the constructor in this order, so combo box
		/// indices 0 to 3 stand for Genotyping, AQ, SQA and CpG.
		/// </summary>
		private const string AssayTypeName_Genotyping = "Genotyping (SNP)";
		private const string AssayTypeName_AQ = "Allele Quantification (AQ)";
		private const string AssayTypeName_SQA = "Sequence Analysis (SQA)";
		private const string AssayTypeName_CPG = "Methylation Analysis (CpG)";

		/// <summary>
		/// The constructor joins this name to Application.UserAppDataPath with a backslash and
		/// navigates to the result, for example &lt;UserAppDataPath&gt;\info.html.
		/// </summary>
		private const string TEMPHTMLNAME = "info.html";
		private const string POPUPCAPTION = "Assay Design";

		/// <summary>
		/// Lucida Console is a fixed-width font, so each base takes the same width in the three
		/// sequence editors that get this font at 10 em.
		/// </summary>
		private const string BASEFONT = "Lucida Console";
		private const int EMSIZE = 10;

		#endregion

		#region Color

		/// <summary>
		/// These are instance fields rather than constants because C# does not allow a Color struct
		/// to be declared const.
		/// </summary>
		private Color
			TARGETCOLOR = Color.Green,
			FWDAMPLIFICATIONCOLOR = Color.Blue,
			REVAMPLIFICATIONCOLOR = Color.Blue,
			ERRORCOLOR = Color.Red;

		#endregion

		#region Events

		/// <summary>
		/// Public events, so other objects can subscribe to focus changes of the primer view; the
		/// constructor separately hooks primerView.GotFocus and LostFocus to this window's own
		/// handlers.
		/// </summary>
		public event System.EventHandler	PrimerViewGotFocus,
											PrimerViewLostFocus;

		#endregion

		#region Variables

		// Needed when choosing "find what"
		private string findString = string.Empty;

		/// <summary>
		/// Both fields start as Mode.Edit, so prevMode equals mode until something changes one of
		/// them.
		/// </summary>
		private Mode mode = Mode.Edit;
		private Mode prevMode = Mode.Edit;

		/// <summary>
		/// Set from the constructor argument and kept as a back reference to the owning project
		/// window.
		/// </summary>
		private ProjectWindow parentProject = null;

		/// <summary>
		/// Assigned in the constructor before any event subscription, because the handlers are
		/// attached to this object, its Sequence, its Results and its PCRPrimerDesign; Dispose sets
		/// it to null.
		/// </summary>
		private CAssay assay;

		/// <summary>
		/// Both start as empty strings rather than null, so they can be read or compared before any
		/// sequence has been set.
		/// </summary>
		private string representationSequence = string.Empty;
		private string representationOriginalSequence = string.Empty;
		private bool supressReParse = false;

		/// <summary>
		/// Captured in the constructor from tpTextEdit.Text and the main editor's BackColor before
		/// anything else changes them, so later code can put the original tab caption and colour
		/// back.
		/// </summary>
		private string sequenceEditorOriginalName;
		private Color sequenceEditorOriginalColor;

		private string parsedSequence = null;
		private Template parsedOriginalSequence = null;

		/// <summary>
		/// Used to find the corresponding bisulfite position in the parsed template of the original sequence
		/// for the bisulfite converted sequence instead of using a FindPosition call.
		/// This means that, instead of searching for an index in the original sequence, we just look it up in an directory.
		/// </summary>
		private Dictionary<int, int> bisulfiteTreatmentPositionsCache = new Dictionary<int, int>();

		/// <summary>
		/// Blend(4) allocates four-entry arrays; the constructor replaces both arrays with its own
		/// four values. The upper blend starts at factor 0.9 and falls to 0 by 60% of the gradient,
		/// and the lower blend mirrors it, rising from 0 at 40% to 0.9 at the end.
		/// </summary>
		private System.Drawing.Drawing2D.Blend upperSequenceBlend = new System.Drawing.Drawing2D.Blend( 4 );
		private System.Drawing.Drawing2D.Blend lowerSequenceBlend = new System.Drawing.Drawing2D.Blend( 4 );

		/// <summary>
		/// Starts as MouseTarget.None, meaning no target is active until the mouse handlers set
		/// one.
		/// </summary>
		private MouseTarget activeMouseTarget = MouseTarget.None;

		/// <summary>
		/// Null until an analysis thread is created; imgBtnStop is disabled at the end of the
		/// constructor to match this idle state.
		/// </summary>
		private Thread analysisThread = null;

		private Report report;

		#endregion

		#region Controls

		/// <summary>
		/// Holds designer-created components and is disposed in Dispose when it is not null.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Panel plPolymorphism;
		private System.Windows.Forms.ContextMenu cmPrimerViewPrimerClick;
		private System.Windows.Forms.MenuItem mnDelete;
		/// <summary>
		/// Its width is copied to pbAnalys in the constructor, so the progress bar fills this
		/// status bar panel.
		/// </summary>
		private System.Windows.Forms.StatusBarPanel sbpProgress;
		private System.Windows.Forms.StatusBar sbPCRPrimers;
		private System.Windows.Forms.ToolTip ttPoly;
		private System.Windows.Forms.TabControl tcSequence;
		private System.Windows.Forms.TabPage tpSequence;
		private System.Windows.Forms.TabPage tpTextEdit;
		/// <summary>
		/// The main sequence editor; it and seqEdOriginalSequence share the cmAssayMenu context
		/// menu.
		/// </summary>
		private SequenceEditControl sequenceEditor;
		private System.Windows.Forms.TabPage tpNotes;
		private System.Windows.Forms.TextBox tbNotes;
		private System.Windows.Forms.Panel pnlWizard;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Label lbName;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.ComboBox cbAssayType;
		/// <summary>
		/// The constructor moves this bar into sbPCRPrimers and gives it an empty 0 to 0 range.
		/// </summary>
		private System.Windows.Forms.ProgressBar pbAnalys;
		private System.Windows.Forms.StatusBarPanel sbpErrorText;
		private System.Windows.Forms.ImageList imgListBig;
		private System.Windows.Forms.ImageList imgListMedium;
		private System.Windows.Forms.ImageList imgListSmall;
		private PyroButton imgBtnSave;
		private PyroButton imgBtnReport;
		/// <summary>
		/// Disabled at the end of the constructor.
		/// </summary>
		private PyroButton imgBtnStop;
		private PyroButton imgBtnAnalyse;
		private PyroButton imgBtnSettings;
		private PyroButton imgBtnImport;
		private System.Windows.Forms.Label lblModifiedDate;
		private System.Windows.Forms.StatusBarPanel sbpBasePosition;
		private System.Windows.Forms.ToolTip ttButtons;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label lblCreateDate;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label lblUserName;
		private System.Windows.Forms.TextBox txtUserName;
		private System.Windows.Forms.Label label1;
		private PrimerViewControl primerView;
		private System.Windows.Forms.Splitter spltWebView;
		private System.Windows.Forms.WebBrowser wbInfo;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.PictureBox picSequencingPrimer;
		private System.Windows.Forms.PictureBox picReversePrimer;
		private System.Windows.Forms.Label lblFinalSequencingPrimerTm;
		private System.Windows.Forms.Label lblFinalReversePrimerTm;
		private System.Windows.Forms.Label lblFinalSequencingPrimerGC;
		private System.Windows.Forms.Label lblFinalReversePrimerGC;
		private System.Windows.Forms.Label lblFinalSequencingPrimerLength;
		private System.Windows.Forms.Label lblFinalReversePrimerLength;
		private System.Windows.Forms.Label lblFinalSequencingPrimerPosition;
		private System.Windows.Forms.Label lblFinalReversePrimerPosition;
		private System.Windows.Forms.TextBox txtFinalSequencingPrimerComment;
		private System.Windows.Forms.TextBox txtFinalReversePrimerComment;
		private System.Windows.Forms.PictureBox picForwardPrimer;
		private System.Windows.Forms.Label lblFinalForwardPrimerTm;
		private System.Windows.Forms.Label lblFinalForwardPrimerGC;
		private System.Windows.Forms.Label lblFinalForwardPrimerLength;
		private System.Windows.Forms.Label lblFinalForwardPrimerPosition;
		private System.Windows.Forms.TextBox txtFinalForwardPrimerComment;
		private System.Windows.Forms.Panel panel3;
		private System.Windows.Forms.Label label25;
		private System.Windows.Forms.Label label24;
		private System.Windows.Forms.Label label20;
		private System.Windows.Forms.Label label19;
		private System.Windows.Forms.Label label18;
		private System.Windows.Forms.Label label17;
		private System.Windows.Forms.ImageList imgListPrimers;
		private System.Windows.Forms.TextBox tbDescription;
		private System.Windows.Forms.MenuItem menuItem15;
		private System.Windows.Forms.Button btnPrevious;
		private System.Windows.Forms.Button btnClose;
		private System.Windows.Forms.Button btnNext;
		private System.Windows.Forms.TextBox txtFind;
		private System.Windows.Forms.Label lblFindWhat;
		private System.Windows.Forms.Panel pnlFind;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.TextBox lblS2A;
		private System.Windows.Forms.TextBox lblFinalForwardPrimerSequence;
		private System.Windows.Forms.TextBox lblFinalReversePrimerSequence;
		private System.Windows.Forms.TextBox lblFinalSequencingPrimerSequence;
		/// <summary>
		/// Cleared to an empty string in the constructor.
		/// </summary>
		private System.Windows.Forms.Label tmp_version;
		/// <summary>
		/// The constructor selects index 0, so a search direction is always selected when the
		/// window opens.
		/// </summary>
		private System.Windows.Forms.ComboBox cbSearchDirection;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.TableLayoutPanel pnlAssayTableLayout;
		private System.Windows.Forms.Panel pnlSelectSequence;
		/// <summary>
		/// This page can be absent from tcSequence; Dispose handles that case separately.
		/// </summary>
		private System.Windows.Forms.TabPage tpOriginalTextEdit;
		private System.Windows.Forms.SplitContainer splitContainer1;
		/// <summary>
		/// The two original-sequence editors get the same fixed font as the main editor, so their
		/// bases line up.
		/// </summary>
		private SequenceEditControl seqEdOriginalSequence;
		private SequenceEditControl seqEdOriginalCompSequence;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Panel originalEditorPanel;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.Panel originalCompEditorPanel;
		private PyroCheckbox selectLowerChkBox;
		private System.Windows.Forms.Label labelLowerSelected;
		private System.Windows.Forms.Label labelUpperSelected;
		private PyroCheckbox selectUpperChkBox;
		/// <summary>
		/// Shared by sequenceEditor.SequenceEdit and seqEdOriginalSequence.SequenceEdit;
		/// seqEdOriginalCompSequence is not given this menu.
		/// </summary>
		private System.Windows.Forms.ContextMenu cmAssayMenu;
		private System.Windows.Forms.MenuItem mnuRevertChanges;
		private System.Windows.Forms.MenuItem mnuRevertChangesSeparator;
		private System.Windows.Forms.MenuItem mnuCut;
		private System.Windows.Forms.MenuItem mnuCopy;
		private System.Windows.Forms.MenuItem mnuCopyEnteredSequence;
		private System.Windows.Forms.MenuItem mnuCopyConvertedSequence;
		private System.Windows.Forms.MenuItem mnuPaste;
		private System.Windows.Forms.MenuItem mnuViewSeparator;
		private System.Windows.Forms.MenuItem mnuSelectAll;
		private System.Windows.Forms.MenuItem mnuSelectAllSeparator;
		private System.Windows.Forms.MenuItem mnuPCRRegions;
		private System.Windows.Forms.MenuItem mnuSetForwardPCRRegion;
		private System.Windows.Forms.MenuItem mnuSetReversePCRRegion;
		private System.Windows.Forms.MenuItem mnuClearPCRRegions;
		private System.Windows.Forms.MenuItem mnuSetTargetRegion;
		private System.Windows.Forms.MenuItem mnuClearTargetRegion;
		private System.Windows.Forms.MenuItem mnuSetPrimerSeparator;
		private System.Windows.Forms.MenuItem mnuAlignPosition;
		private System.Windows.Forms.MenuItem mnuZoomSeparator;
		private System.Windows.Forms.MenuItem mnuCloneAssay;
		private System.Windows.Forms.MenuItem mnuView;
		private System.Windows.Forms.MenuItem mnuRegionsSeparator;
		private System.Windows.Forms.MenuItem mnuSetAsPCRPrimer;
		private System.Windows.Forms.MenuItem mnuSetAsSequencingPrimer;
		private System.Windows.Forms.MenuItem mnuAlignPositionSeparator;
		private System.Windows.Forms.MenuItem mnuZoomIn;
		private System.Windows.Forms.MenuItem mnuZoomOut;
		private System.Windows.Forms.MenuItem mnuViewMeltingTemperature;
		private System.Windows.Forms.MenuItem mnuViewGibbsFreeEnergy;
		private System.Windows.Forms.MenuItem mnuViewPCRRegions;
		private System.Windows.Forms.MenuItem mnuSetBiotinylatedPCRPrimer;
		private System.Windows.Forms.MenuItem mnuSetNotBiotinylatedPCRPrimer;
		private System.Windows.Forms.MenuItem mnuTargetRegion;
		private System.Windows.Forms.HelpProvider assayWindowHelpProvider;

		#endregion

		#region Constructor

		/// <summary>
		/// Initializes a new instance of the AssayWindow class.
		/// </summary>
		/// <param name="current"></param>
		/// <param name="parentProject"></param>
		public AssayWindow( CAssay current, ProjectWindow parentProject )
		{
			// Required for Windows Form Designer support
			InitializeComponent();

			// This is what we need the control to draw up!
			this.cbAssayType.Items.AddRange( new object[] {
				AssayTypeName_Genotyping, AssayTypeName_AQ, AssayTypeName_SQA, AssayTypeName_CPG } );


			// Clears the designer text of the version label, so it shows nothing.
			tmp_version.Text = "";

			// Both values must be read here, before SetSequenceAtStartup and the other setup calls
			// below run.
			this.sequenceEditorOriginalName = this.tpTextEdit.Text;
			this.sequenceEditorOriginalColor = this.sequenceEditor.SequenceEdit.BackColor;

			this.parentProject = parentProject;
			// This must be assigned before the subscriptions below, which dereference this.assay
			// and this.assay.Sequence; a null argument would throw there.
			this.assay = current;
			Navigate( Application.UserAppDataPath + "\\" + TEMPHTMLNAME );

			// The deletion menu item, the form's Load and Closed events, tab switching and the
			// assay-type combo box are wired to their handlers here.
			this.mnDelete.Click +=
				new System.EventHandler(this.mnDelete_Click);
			this.Load +=
				new System.EventHandler( this.AssayWindow_Load );
			this.Closed +=
				new System.EventHandler( this.CloseAssay_Click );

			this.tcSequence.SelectedIndexChanged +=
				new System.EventHandler( this.SelectedTabChanged );
			
			this.cbAssayType.SelectedIndexChanged +=
				new System.EventHandler( this.AssayTypeSelectedIndexChanged );
			this.imgBtnSettings.Click +=
				new EventHandler( this.OnSettingsClick );

			// The free-text boxes get Leave handlers, so their handlers run when focus moves away
			// rather than on each keystroke.
			this.tbDescription.Leave +=
				new System.EventHandler( this.tbDescription_Leave );

			this.txtUserName.Leave +=
				new System.EventHandler( this.txtUserName_Leave );			
			this.tbNotes.Leave +=
				new System.EventHandler( this.tbNotes_Leave );
			this.txtFinalSequencingPrimerComment.Leave +=
				new System.EventHandler( this.txtFinalSequencingPrimerComment_Leave );
			this.txtFinalReversePrimerComment.Leave +=
				new System.EventHandler( this.txtFinalReversePrimerComment_Leave );
			this.txtFinalForwardPrimerComment.Leave +=
				new System.EventHandler( this.txtFinalForwardPrimerComment_Leave );

			// Open report when pressing the <ReportButton>.
			this.imgBtnReport.Click +=
				new EventHandler( this.OnReportClick );
			// The report and import buttons are wired here alongside the settings button above.
			this.imgBtnImport.Click +=
				new EventHandler( this.OnImportClick );


			// The form's own GotFocus is handled separately from the primer view focus events
			// below.
			this.GotFocus +=
				new EventHandler( this.OnGotFocus );

			// Add eventhandlers to the additional primerView events
			this.primerView.GotFocus +=
				new EventHandler( this.primerView_GotFocus );

			// The primer view's LostFocus is routed to primerView_LostFocus, paired with its
			// GotFocus handler above.
			this.primerView.LostFocus +=
				new EventHandler( this.primerView_LostFocus );

			// Registers this window with the shared SingletonEventManager instance.
			SingletonEventManager.Instance.Register( this );

			// Add eventhandlers to the Assay events
			this.assay.MeltTempGraphCheckedChanged +=
				InvokeProxy.Proxy( this, new AssayHandler(this.OnMeltingTempChanged) );
			// Every assay, sequence and results event is wrapped with InvokeProxy.Proxy and this
			// window, unlike the editor and primer view events further down, which are attached as
			// plain delegates.
			this.assay.GibbsGraphCheckedChanged +=
				InvokeProxy.Proxy( this, new AssayHandler(this.OnFreeEnergyChanged) );
			this.assay.PCRRegionCheckedChanged +=
				InvokeProxy.Proxy( this, new AssayHandler(this.OnPCRRegionChanged) );
			
			this.assay.Sequence.SequenceChanged +=
				InvokeProxy.Proxy( this, new SequenceHandler(this.OnSequenceChanged) );
			// PreferredAllelesChanged goes to the same OnSequenceChanged handler as
			// SequenceChanged, so a change in preferred alleles is handled like a change in the
			// sequence.
			this.assay.Sequence.PreferredAllelesChanged +=
				InvokeProxy.Proxy( this, new SequenceHandler(this.OnSequenceChanged) );
			this.assay.Sequence.ForwardPCRPrimerRegionChanged +=
				InvokeProxy.Proxy( this, new SequenceHandler(this.OnForwardPCRRegionChanged) );
			this.assay.Sequence.ReversePCRPrimerRegionChanged +=
				InvokeProxy.Proxy( this, new SequenceHandler(this.OnReversePCRRegionChanged) );
			this.assay.Sequence.TargetRegionChanged +=
				InvokeProxy.Proxy( this, new SequenceHandler(this.OnTargetRegionChanged) );
			this.assay.Sequence.PolymorphismNameChanged +=
				InvokeProxy.Proxy( this, new SequenceHandler(this.OnPolymorphismNameChanged) );

			this.assay.DescriptionChanged +=
				InvokeProxy.Proxy( this, new AssayHandler(this.OnAssayDescriptionChanged) );
			this.assay.NameChanged +=
				InvokeProxy.Proxy( this, new AssayHandler(this.OnAssayPathChanged) );
			this.assay.AlignOffsetChanged +=
				InvokeProxy.Proxy( this, new AssayHandler(this.OnAlignOffsetChanged) );
			this.assay.ActiveFwdPCRPrimerChanged +=
				InvokeProxy.Proxy( this, new AssayHandler(this.assay_ActiveFwdPCRPrimerChanged) );
			this.assay.ActiveRevPCRPrimerChanged +=
				InvokeProxy.Proxy( this, new AssayHandler(this.assay_ActiveRevPCRPrimerChanged) );
			this.assay.ActiveSequencingPrimerChanged +=
				InvokeProxy.Proxy( this, new AssayHandler(this.assay_ActiveSequencingPrimerChanged) );

			// Routes the assay's changedDateChanged event to updateChangedDateLabel.
			this.assay.changedDateChanged +=
				InvokeProxy.Proxy( this, new AssayHandler(this.updateChangedDateLabel) );
			this.assay.NotesChanged +=
				InvokeProxy.Proxy( this, new AssayHandler(this.OnNotesChanged) );
			this.assay.ActivePrimerSetChanged +=
				InvokeProxy.Proxy( this, new AssayHandler(this.OnSelectedPrimerSetChanged) );

			// Progress uses CAssay's own AnalysisProgress_ delegate type rather than AssayHandler.
			this.assay.AnalysisProgress +=
				InvokeProxy.Proxy( this, new CAssay.AnalysisProgress_(this.OnAnalysisProgress) );

			// Subscribes to the assay's Results object, which the constructor also passes straight
			// to OnFinalPrimerSetChanged further down to fill the fields once.
			this.assay.Results.FinalPrimerSetChanged +=
				InvokeProxy.Proxy(this, new ResultHandler(this.OnFinalPrimerSetChanged));
			this.assay.BiotinylatedPrimerChanged +=
				InvokeProxy.Proxy(this, new AssayHandler(this.OnBiotinylatedPrimerChanged));

			this.assay.PrimerDesignComplete +=
				InvokeProxy.Proxy(this, new AssayHandler(this.OnPrimerDesignComplete));
			// PrimerDesignComplete and PrimerDesignFailed each get their own handler.
			this.assay.PrimerDesignFailed +=
				InvokeProxy.Proxy(this, new AssayHandler(this.OnPrimerDesignFailed));
			

			// Add eventhandlers to the sequenceEditor events
			this.sequenceEditor.NewSelection +=
				new System.EventHandler( this.OnNewSelection );
			// The main editor's selection, return key, mouse index, revert and initial-text events
			// are wired here; its NewSelection handler OnNewSelection is also used by the primer
			// view and both original-sequence editors.
			this.sequenceEditor.ReturnPressed +=
				new System.EventHandler( this.OnTextBoxReturn );
			this.sequenceEditor.MouseIdxChanged +=
				new MouseEventHandler( this.OnMouseIdxChanged );
			this.sequenceEditor.SelectionChanged +=
				new System.EventHandler( this.OnSelectionChanged );
			this.sequenceEditor.RevertPressed +=
				new System.EventHandler( this.OnRevertPressed );
			this.sequenceEditor.InitialTextSet +=
				new System.EventHandler( this.OnInitialTextSet );

			// Routes the main editor's Leave event to sequenceEditor_Leave.
			this.sequenceEditor.Leave +=
				new EventHandler( this.sequenceEditor_Leave );

			// Add eventhandlers to the PrimerView events
			this.primerView.SelectionChanged +=
				new System.EventHandler( this.OnNewSelection );
			// Each primer change and PCR region change in the primer view has its own handler
			// here.
			this.primerView.ForwardPrimerChanged +=
				new System.EventHandler( this.primerView_FwdPCRPrimerChanged );
			this.primerView.ReversePrimerChanged +=
				new System.EventHandler( this.primerView_RevPCRPrimerChanged );
			this.primerView.SequencingPrimerChanged +=
				new System.EventHandler( this.primerView_SequencingPrimerChanged );
			this.primerView.VisibleRegionChanged +=
				new System.EventHandler( this.VisibleSequenceRegionChanged );
			this.primerView.ForwardPCRPrimerRegionChanged +=
				new System.EventHandler( this.primerView_ForwardPCRPrimerRegionChanged );
			this.primerView.ReversePCRPrimerRegionChanged +=
				new System.EventHandler( this.primerView_ReversePCRPrimerRegionChanged );
			// PolymorphismClick and RightMouseButtonUp use delegate types declared by
			// PrimerViewControl rather than EventHandler.
			this.primerView.PolymorphismClick +=
				new Telvonix.Gui.Controls.PrimerViewControl.PolymorphismClickDelegate( this.primerView_PolymorphismClick );
			this.primerView.RightMouseButtonUp +=
				new Telvonix.Gui.Controls.PrimerViewControl.RightMouseButtonUpOnPrimer( this.primerView_RightMouseButtonUp );


			// New colors.
			upperSequenceBlend.Factors = new float[] { 0.9f, 0.3f, 0.0f, 0.0f };
			// Upper blend: factor 0.9 at position 0, 0.3 at 0.2, and 0 from 0.6 to 1.0.
			upperSequenceBlend.Positions = new float[] { 0.0f, 0.2f, 0.6f, 1.0f };
			
			// Lower blend: factor 0 from position 0 to 0.4, 0.3 at 0.8, and 0.9 at 1.0, the
			// reverse of the upper blend.
			lowerSequenceBlend.Factors = new float[] { 0.0f, 0.0f, 0.3f, 0.9f };
			lowerSequenceBlend.Positions = new float[] { 0.0f, 0.4f, 0.8f, 1.0f };


			// Set fonts.
			this.seqEdOriginalSequence.Font = new Font( AssayWindow.BASEFONT, AssayWindow.EMSIZE );
			// A separate Font object is created for each editor.
			this.seqEdOriginalCompSequence.Font = new Font( AssayWindow.BASEFONT, AssayWindow.EMSIZE );

			// The inner edit box of the complementary editor takes its container's colours.
			this.seqEdOriginalCompSequence.SequenceEdit.BackColor = this.seqEdOriginalCompSequence.BackColor;
			this.seqEdOriginalCompSequence.SequenceEdit.ForeColor = this.seqEdOriginalCompSequence.ForeColor;
			// The original-sequence editor gets the same context menu as the main editor; the
			// complementary editor does not.
			this.seqEdOriginalSequence.SequenceEdit.ContextMenu = cmAssayMenu;

			// Attached directly, without InvokeProxy, unlike the other assay events.
			this.assay.PCRPrimerDesign.TmAlgorithmChanged += new TmEventHandler( this.OnTmAlgorithmChanged );
			// The analysis reads its settings from the MeltingTemperatureAnalysis node of the
			// primer candidate generator, with null as the second argument.
			this.primerView.MeltingTemperatureAnalysis = new MeltingTemperatureAnalysis( assay.PCRPrimerDesign.PrimerCandidateGenerator.SelectSingleNode( "MeltingTemperatureAnalysis" ), null, assay.ApplicationType
				, new PenaltyMaxLinLinMax() ); // The function does not matter. We only need the annealing temperature.

			this.sequenceEditor.SequenceEdit.ContextMenu = cmAssayMenu;
			this.sequenceEditor.Font = new Font( AssayWindow.BASEFONT, AssayWindow.EMSIZE );

			// Automatic word selection is turned off on all three editors, so a drag selects exact
			// base positions rather than snapping to whole words.
			this.sequenceEditor.SequenceEdit.AutoWordSelection = false;
			this.seqEdOriginalCompSequence.SequenceEdit.AutoWordSelection = false;
			this.seqEdOriginalSequence.SequenceEdit.AutoWordSelection = false;

			// With KeyPreview on, the form receives key events before the focused control does.
			KeyPreview = true; // important to override e.g. Ctrl + C for copy.

			// The title, description, notes and user name are copied from the assay before the
			// sequence is set.
			UpdateWindowTitle();
			this.tbDescription.Text = assay.Description;
			this.tbNotes.Text = assay.Notes;
			this.txtUserName.Text = assay.User;

			// Any exception while reading the Windows identity is caught and ignored, which leaves
			// the user name box empty.
			try
			{
				if( this.txtUserName.Text.Length == 0 )
				{
					this.txtUserName.Text = WindowsIdentity.GetCurrent().Name.ToString();
				}
			}
			catch {}
			

			// submit dates
			this.lblCreateDate.Text = assay.CreatedDate.ToShortDateString() + " " + assay.CreatedDate.ToShortTimeString();
			// Each date is shown as its short date, a space and its short time, both formatted for
			// the current culture.
			this.lblModifiedDate.Text = assay.ChangedDate.ToShortDateString() + " " + assay.ChangedDate.ToShortTimeString();

			// This runs after the editors are configured and before the region handlers below,
			// which draw on the sequence it sets.
			this.SetSequenceAtStartup(); // set the sequence at the startup of the assay window

			// Check the melting temp and free energy in the menu
			this.primerView.MeltingTemperatureGraph = true;
			// Both graphs are switched on for every newly opened window.
			this.primerView.FreeEnergyGraph = true;

			// When the assay has no active primer set, the primer view keeps its default primers.
			if( this.assay.ActivePrimerSet != null )
			{
				this.primerView.ForwardPCRPrimer = this.assay.ActivePrimerSet.PCRPrimers.ForwardPrimer;
				this.primerView.ReversePCRPrimer = this.assay.ActivePrimerSet.PCRPrimers.ReversePrimer;
				this.primerView.SequencingPrimer = this.assay.ActivePrimerSet.SequencingPrimer;
			}


			// Initiate the PCR and Target regions
			this.OnForwardPCRRegionChanged( assay.Sequence, System.EventArgs.Empty );
			// The region handlers are called directly, with assay.Sequence as the sender and
			// EventArgs.Empty, so the current regions are drawn once at startup through the same
			// handlers the change events use.
			this.OnReversePCRRegionChanged( assay.Sequence, System.EventArgs.Empty );
			this.OnTargetRegionChanged( assay.Sequence, System.EventArgs.Empty );


			// Add the progress bar to the status bar panel
			this.sbPCRPrimers.Controls.Add( this.pbAnalys );
			// The bar is moved into the status bar, placed 2 pixels from the top left, sized to
			// sbpProgress and 16 pixels high; Minimum and Maximum both 0 leave it empty until a
			// range is set.
			this.pbAnalys.Parent = this.sbPCRPrimers;
			this.pbAnalys.BringToFront();
			this.pbAnalys.Left = 2;
			this.pbAnalys.Top = 2;
			this.pbAnalys.Width = this.sbpProgress.Width;
			this.pbAnalys.Height = 16;
			this.pbAnalys.Minimum = 0;
			this.pbAnalys.Maximum = 0;


			// EnableControls and HideCpGOriginalSequenceTab run before SetAssayType.
			EnableControls();
			HideCpGOriginalSequenceTab();


			SetAssayType();

			// Passes assay.Results as the sender, as the FinalPrimerSetChanged event does, to fill
			// the final primer fields at startup.
			OnFinalPrimerSetChanged( this.assay.Results, EventArgs.Empty ); // Update the final primer set fields.

			// Puts the caret in the main sequence editor when the window opens.
			this.sequenceEditor.SequenceEdit.Focus();


			// These original-sequence handlers are attached only after the startup calls above, so
			// none of them run during that setup.
			this.seqEdOriginalSequence.NewSelection +=
				new System.EventHandler( this.OnNewSelection );
			// Return in the original-sequence editor goes to its own handler rather than
			// OnTextBoxReturn.
			this.seqEdOriginalSequence.ReturnPressed +=
				new System.EventHandler( this.seqEdOriginalSequence_ReturnPressed );
			this.seqEdOriginalSequence.SelectionChanged +=
				new System.EventHandler( this.OnSelectionChanged );
			this.seqEdOriginalSequence.InitialTextSet +=
				new System.EventHandler( this.seqEdOriginalSequence_InitialTextSet );
			this.seqEdOriginalSequence.TextUpdated +=
				new System.EventHandler( this.seqEdOriginalSequence_TextUpdated );
			
			this.seqEdOriginalSequence.Leave +=
				new EventHandler( this.seqEdOriginalSequence_Leave );
				
			// The complementary editor only reports selection events; it has no return, text or
			// leave handlers.
			this.seqEdOriginalCompSequence.NewSelection +=
				new System.EventHandler( this.OnNewSelection );
			this.seqEdOriginalCompSequence.SelectionChanged +=
				new System.EventHandler( this.OnSelectionChanged );


			// No analysis is running when the window opens, so Stop starts disabled.
			this.imgBtnStop.Enabled = false;

			// Index 0 is the first entry of the search direction list.
			this.cbSearchDirection.SelectedIndex = 0;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Managed resources are released only when disposing is true; base.Dispose runs in
			// both cases.
			if( disposing )
			{
				// A tab page that has been removed from tcSequence is no longer a child control of
				// the form, so it is not disposed along with the other controls and is disposed
				// here.
				if( this.tpOriginalTextEdit != null && !this.tcSequence.TabPages.Contains( this.tpOriginalTextEdit ) )
				{
					this.tpOriginalTextEdit.Dispose();
					this.tpOriginalTextEdit = null;
				}

				if( components != null )
				{
					components.Dispose();
				}
				// Drops the reference to the assay.
				assay = null;
			}
			base.Dispose( disposing );
		}
		#endregion

		/// <summary>
		/// These fields keep their default values (the enum's zero value, null, false, 0, 0, 0 and
		/// null) until code elsewhere in the class assigns them.
		/// </summary>
		private AssayWindow.ConvertStatus conversionStatus;
		private TabPage currentTab;
		private bool ignoreTabChange;
		private int isSettingSelection;
		private int mainSelectionStart;
		private int mainSelectionLength;
		private string assayType;
		
	}
}
