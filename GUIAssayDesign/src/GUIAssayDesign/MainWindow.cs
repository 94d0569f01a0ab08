/*
 * Builds and wires the application's main assay-design form. The constructor passes each framework
 * callback through InvokeProxy.Proxy, shows a splash screen, checks licences, writes a blank info
 * page to the per-user data folder, and builds the designer controls. It then hooks menus, labels,
 * text boxes and the primer list to their handlers. It registers with the shared
 * SingletonEventManager to follow which assay window, project window and assay are active. It
 * finishes by creating an empty free-assay project and opening the startup file if one exists.
 * Dispose releases the designer components before the base form.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Threading;

using Telvonix.SequenceFramework;
using Telvonix.SequenceFramework.Sequence;
using Telvonix.Gui.Controls;
using FrameworkAssayDesign;
using Telvonix.SequenceFramework.Analysis;

namespace GUIAssayDesign
{
	public partial class MainWindow : Form
	{
		/// <summary>
		/// Public constant caption text for dialogs raised by this application.
		/// </summary>
		public const String POPUPCAPTION = "Assay Design";
		/// <summary>
		/// Holds the splash screen that the constructor shows before the licence check and
		/// component setup.
		/// </summary>
		private splash splashScreen = null;
		private BatchDesign batchWindow = null;
		private About aboutWindow = null;
		/// <summary>
		/// Set once near the end of the constructor to a project window over a new, empty CProject.
		/// </summary>
		private ProjectWindow freeAssays = null;
		private CAssay activeAssay = null;
		private AssayWindow activeAssayWindow = null;
		private LicenseWindow licenseWindow = null;
		private PrimerSetSelection primerSetSelection = null;
		/// <summary>
		/// The three manual primer flags start as true.
		/// </summary>
		private bool manualFwdPCRPrimer = true;
		private bool manualRevPCRPrimer = true;
		private bool manualSeqPrimer = true;
		/// <summary>
		/// Starts false and is set false again in the constructor.
		/// </summary>
		private bool updatePreferredAllele = false;
		/// <summary>
		/// Starts at index 0.
		/// </summary>
		private int selectedPolymorphismIndex = 0;
		/// <summary>
		/// The constructor leaves this null.
		/// </summary>
		private ArrayList currentPolymorphisms;

		/// <summary>
		/// Set to false in the constructor alongside the other initial polymorphism state.
		/// </summary>
		private bool bNewPolymorphism;


		/// <summary>
		/// Each handler field keeps the delegate returned by InvokeProxy.Proxy, so the same
		/// delegate object is on hand each time it is added to or removed from an event.
		/// </summary>
		private FrameworkAssayDesign.AssayHandler OnMeltingTempChangedHandler;
		private FrameworkAssayDesign.AssayHandler OnFreeEnergyChangedHandler;

		private FrameworkAssayDesign.AssayHandler OnPCRRegionsChangedHandler;
		private FrameworkAssayDesign.AssayHandler OnDesignStartedHandler;
		private FrameworkAssayDesign.AssayHandler OnDesignCompleteHandler;
		private FrameworkAssayDesign.AssayHandler OnDesignFailedHandler;
		/// <summary>
		/// Uses the ResultHandler delegate type rather than AssayHandler.
		/// </summary>
		private FrameworkAssayDesign.ResultHandler OnSequenceCombinationChangedHandler;
		private FrameworkAssayDesign.AssayHandler OnAlignOffsetChangedHandler;
		private FrameworkAssayDesign.AssayHandler OnActivePrimerSetChangedHandler;
		private FrameworkAssayDesign.ResultHandler OnFinalPrimerSetChangedHandler;
		private FrameworkAssayDesign.AssayHandler OnActiveFwdPCRPrimerChangedHandler;
		private FrameworkAssayDesign.AssayHandler OnActiveRevPCRPrimerChangedHandler;
		private FrameworkAssayDesign.AssayHandler OnActiveSequencingPrimerChangedHandler;
		private FrameworkAssayDesign.AssayHandler OnActiveFwdPrimerLockedChangedHandler;
		private FrameworkAssayDesign.AssayHandler OnActiveRevPrimerLockedChangedHandler;
		private FrameworkAssayDesign.AssayHandler OnActiveSeqPrimerLockedChangedHandler;
		private FrameworkAssayDesign.AssayHandler OnBiotinylatedPrimerChangedHandler;
		/// <summary>
		/// These four fields use the SequenceHandler delegate type rather than AssayHandler.
		/// </summary>
		private FrameworkAssayDesign.SequenceHandler OnSequenceChangedHandler;
		private FrameworkAssayDesign.SequenceHandler OnCpGOriginalSequenceChangedHandler;
		private FrameworkAssayDesign.SequenceHandler OnPreferredAllelesChangedHandler;
		private FrameworkAssayDesign.SequenceHandler OnTemplateLengthChangedHandler;
		private FrameworkAssayDesign.AssayHandler OnActivePrimerSetNameChangedHandler;
		private FrameworkAssayDesign.AssayHandler OnPCRPrimerPairChangedHandler;
		private FrameworkAssayDesign.AssayHandler OnSequencingPrimerChangedHandler;
		private FrameworkAssayDesign.AssayHandler OnPrimerSetChangedHandler;

		/// <summary>
		/// Analysis progress callback, kept in a field and proxied in the same way as the assay
		/// handlers.
		/// </summary>
		private Telvonix.SequenceFramework.Analysis.AnalysisProgressResultsEventHandler activeAssay_AnalysisProgressResultsHandler;


		/// <summary>
		/// Exposes the static mutex analysis_mutex, so every caller shares one lock no matter which
		/// MainWindow instance it holds.
		/// </summary>
		public static Mutex AnalysisLock
		{
			get { return MainWindow.analysis_mutex; }
		}

		/// <summary>
		/// If fileName does not name an existing file, the form starts with nothing opened. If the
		/// licence check fails, construction ends with an exception instead of a form.
		/// </summary>
		public MainWindow(String fileName)
		{
			//Create event handlers for project events
			OnMeltingTempChangedHandler = new FrameworkAssayDesign.AssayHandler(OnMeltingTempChanged);
			// The plain delegate is replaced by the one InvokeProxy.Proxy returns for this form.
			// Every handler below repeats this create-then-proxy pattern, and the proxied version
			// is the one stored.
			OnMeltingTempChangedHandler = InvokeProxy.Proxy(this,OnMeltingTempChangedHandler);

			OnFreeEnergyChangedHandler = new FrameworkAssayDesign.AssayHandler(OnFreeEnergyChanged);
			OnFreeEnergyChangedHandler = InvokeProxy.Proxy(this,OnFreeEnergyChangedHandler);

			OnPCRRegionsChangedHandler = new FrameworkAssayDesign.AssayHandler(OnPCRRegionsChanged);
			OnPCRRegionsChangedHandler = InvokeProxy.Proxy(this,OnPCRRegionsChangedHandler);

			OnDesignStartedHandler = new FrameworkAssayDesign.AssayHandler(OnDesignStarted);
			OnDesignStartedHandler = InvokeProxy.Proxy(this,OnDesignStartedHandler);

			OnDesignCompleteHandler = new FrameworkAssayDesign.AssayHandler(OnDesignComplete);
			OnDesignCompleteHandler = InvokeProxy.Proxy(this,OnDesignCompleteHandler);

			OnDesignFailedHandler = new FrameworkAssayDesign.AssayHandler(OnDesignFailed);
			OnDesignFailedHandler = InvokeProxy.Proxy(this,OnDesignFailedHandler);

			OnSequenceCombinationChangedHandler = new FrameworkAssayDesign.ResultHandler(OnSequenceCombinationChanged);
			OnSequenceCombinationChangedHandler = InvokeProxy.Proxy(this,OnSequenceCombinationChangedHandler);

			OnAlignOffsetChangedHandler = new FrameworkAssayDesign.AssayHandler(OnAlignOffsetChanged);
			OnAlignOffsetChangedHandler = InvokeProxy.Proxy(this,OnAlignOffsetChangedHandler);

			OnActivePrimerSetChangedHandler = new FrameworkAssayDesign.AssayHandler(OnActivePrimerSetChanged);
			OnActivePrimerSetChangedHandler = InvokeProxy.Proxy(this,OnActivePrimerSetChangedHandler);

			OnFinalPrimerSetChangedHandler = new FrameworkAssayDesign.ResultHandler(OnFinalPrimerSetChanged);
			OnFinalPrimerSetChangedHandler = InvokeProxy.Proxy(this,OnFinalPrimerSetChangedHandler);

			OnActiveFwdPCRPrimerChangedHandler = new FrameworkAssayDesign.AssayHandler(OnActiveFwdPCRPrimerChanged);
			OnActiveFwdPCRPrimerChangedHandler = InvokeProxy.Proxy(this,OnActiveFwdPCRPrimerChangedHandler);

			OnActiveRevPCRPrimerChangedHandler = new FrameworkAssayDesign.AssayHandler(OnActiveRevPCRPrimerChanged);
			OnActiveRevPCRPrimerChangedHandler = InvokeProxy.Proxy(this,OnActiveRevPCRPrimerChangedHandler);

			OnActiveSequencingPrimerChangedHandler = new FrameworkAssayDesign.AssayHandler(OnActiveSequencingPrimerChanged);
			OnActiveSequencingPrimerChangedHandler = InvokeProxy.Proxy(this,OnActiveSequencingPrimerChangedHandler);

			OnActiveFwdPrimerLockedChangedHandler = new FrameworkAssayDesign.AssayHandler(OnActiveFwdPrimerLockedChanged);
			OnActiveFwdPrimerLockedChangedHandler = InvokeProxy.Proxy(this,OnActiveFwdPrimerLockedChangedHandler);

			OnActiveRevPrimerLockedChangedHandler = new FrameworkAssayDesign.AssayHandler(OnActiveRevPrimerLockedChanged);
			OnActiveRevPrimerLockedChangedHandler = InvokeProxy.Proxy(this,OnActiveRevPrimerLockedChangedHandler);

			OnActiveSeqPrimerLockedChangedHandler = new FrameworkAssayDesign.AssayHandler(OnActiveSeqPrimerLockedChanged);
			OnActiveSeqPrimerLockedChangedHandler = InvokeProxy.Proxy(this,OnActiveSeqPrimerLockedChangedHandler);

			OnBiotinylatedPrimerChangedHandler = new FrameworkAssayDesign.AssayHandler(OnBiotinylatedPrimerChanged);
			OnBiotinylatedPrimerChangedHandler = InvokeProxy.Proxy(this,OnBiotinylatedPrimerChangedHandler);

			OnSequenceChangedHandler = new FrameworkAssayDesign.SequenceHandler(OnSequenceChanged);
			OnSequenceChangedHandler = InvokeProxy.Proxy(this,OnSequenceChangedHandler);

			OnCpGOriginalSequenceChangedHandler = new FrameworkAssayDesign.SequenceHandler(OnCpGOriginalSequenceChanged);
			OnCpGOriginalSequenceChangedHandler = InvokeProxy.Proxy(this,OnCpGOriginalSequenceChangedHandler);

			OnPreferredAllelesChangedHandler = new FrameworkAssayDesign.SequenceHandler(OnPreferredAllelesChanged);
			OnPreferredAllelesChangedHandler = InvokeProxy.Proxy(this,OnPreferredAllelesChangedHandler);

			OnTemplateLengthChangedHandler = new FrameworkAssayDesign.SequenceHandler(OnTemplateLengthChanged);
			OnTemplateLengthChangedHandler = InvokeProxy.Proxy(this,OnTemplateLengthChangedHandler);

			OnActivePrimerSetNameChangedHandler = new FrameworkAssayDesign.AssayHandler(OnActivePrimerSetNameChanged);
			OnActivePrimerSetNameChangedHandler = InvokeProxy.Proxy(this,OnActivePrimerSetNameChangedHandler);

			// The analysis progress handler takes a different delegate type but goes through the
			// same Proxy step.
			activeAssay_AnalysisProgressResultsHandler = new AnalysisProgressResultsEventHandler(activeAssay_AnalysisProgressResults);
			activeAssay_AnalysisProgressResultsHandler = InvokeProxy.Proxy(this, activeAssay_AnalysisProgressResultsHandler);

			OnPCRPrimerPairChangedHandler = new FrameworkAssayDesign.AssayHandler(OnPCRPrimerPairChanged);
			OnPCRPrimerPairChangedHandler = InvokeProxy.Proxy(this, OnPCRPrimerPairChangedHandler);

			OnSequencingPrimerChangedHandler = new FrameworkAssayDesign.AssayHandler(OnSequencingPrimerChanged);
			OnSequencingPrimerChangedHandler = InvokeProxy.Proxy(this, OnSequencingPrimerChangedHandler);

			OnPrimerSetChangedHandler = new FrameworkAssayDesign.AssayHandler(OnPrimerSetChanged);
			OnPrimerSetChangedHandler = InvokeProxy.Proxy(this, OnPrimerSetChangedHandler);

			// The splash is shown before the licence check and InitializeComponent.
			// Application.DoEvents processes pending window messages so the splash can paint
			// before that slower work starts.
			splashScreen = new splash();
			splashScreen.Show();
			Application.DoEvents();

			// Check whether we have a valid license
            if (!checkLicenses())
            {
                // Application.Exit asks running message loops to close. The throw then aborts the
                // constructor, so no form is returned and the caller receives
                // InvalidLicenseException.
                Application.Exit();
                throw (new InvalidLicenseException());
            }

			//write the html info.html for info on main page
			try
			{
				// The page written here is a bare HTML document with a white background and no
				// content. Any exception from building the path or writing the file is swallowed
				// by the empty catch below, so startup goes on without the page.
				String targetFileName = "info.html";
				String infoText = "<html><body bgcolor=\"#ffffff\"></body></html>";

				FileStream fs;
				StreamWriter sw;

				// Application.UserAppDataPath is the per-user application data folder; the file
				// name is joined onto it with a backslash.
				String appRoot = Application.UserAppDataPath;
				String fileWithAppRoot = appRoot + @"\" + targetFileName;

				// FileMode.Create overwrites an existing info.html, so the page is reset on every
				// start.
				fs = new FileStream(fileWithAppRoot, FileMode.Create);
				sw= new StreamWriter(fs);
				sw.Write(infoText);
				// Closing the StreamWriter also closes the FileStream beneath it.
				sw.Close();
			}
			catch {;}
			// Every control reference used after this point is created here, so all wiring must
			// follow this call.
			InitializeComponent();

			//We want context-menu items Paste, Delete, Select All enabled always
			//so that what's enabled do not have to rely on whether there is sel text or not.
			//We thus need to disable initially here to get control over them since they
			//are not always enabled by the nature of the control.
			CompleteForwardPCRPrimerTextBox.Enabled = false;
			CompleteReversePCRPrimerTextBox.Enabled = false;
			CompleteSequencePrimerTextBox.Enabled = false;
			PolyNameTextBox.Enabled = false;

			// Observe active window
			SingletonEventManager.Instance.Register(this);
			// The form registers itself with the shared event manager, then subscribes to its
			// active assay-window, project-window and assay change events.
			SingletonEventManager.Instance.ActiveAssayWindowChanged += new AssayWindowHandler(OnAssayWindowActivated);
			SingletonEventManager.Instance.ActiveProjectWindowChanged += new ProjectWindowHandler(OnProjectWindowActivated);
			SingletonEventManager.Instance.ActiveAssayChanged += new FrameworkAssayDesign.AssayHandler(OnActiveAssayChanged);

			// The sequence overview raises ChangeOverviewCenter with its own CenterSequenceHandler
			// delegate type.
			sequenceOverview.ChangeOverviewCenter += new CenterSequenceHandler(OnChangeOverviewCenter);
			splitter1.DoubleClick += new EventHandler(splitter1_DoubleClick);
			lblSaveToList.Click += new EventHandler(lblSaveToList_Click);

			lblRemove.Click += new EventHandler(lblRemove_Click);
			
			lblFirst.Click += new EventHandler(lblFirst_Click);
			lblLast.Click += new EventHandler(lblLast_Click);
			lblNext.Click += new EventHandler(lblNext_Click);
			lblPrevious.Click += new EventHandler(lblPrevious_Click);
            lblSave.Click += new EventHandler(lblSave_Click);
            lblNew.Click += new EventHandler(lblNew_Click);
            // Written with an explicit namespace and this, but subscribes in the same way as the
            // lines around it.
            lblFinal.Click += new System.EventHandler(this.lblFinal_Click);
			lblDetails.Click += new EventHandler(lblDetails_Click);
			lblBio.Click +=new EventHandler(lblBio_Click);
			mnuFind.Click += new EventHandler(mnuFind_Click);
			mnZoomIn.Click += new EventHandler(mnZoomIn_Click);
			mnZoomOut.Click += new EventHandler(mnZoomOut_Click);

			// MenuItem.Popup is raised just before the Edit menu opens, which gives its handler a
			// chance to set the state of Cut, Copy, Paste and Select All.
			mnEdit.Popup += new EventHandler(mnEdit_Popup);
			mnCut.Click += new EventHandler(mnCut_Click);
			mnCopy.Click += new EventHandler(mnCopy_Click);
			mnPaste.Click += new EventHandler(mnPaste_Click);
			mnSelectAll.Click += new EventHandler(mnSelectAll_Click);

			mnOpenAssay.Click += new EventHandler(mnOpenAssay_Click);
			mnSaveProject.Click += new EventHandler(mnSaveProject_Click);
			mnSaveProjectAs.Click += new EventHandler(mnSaveProjectAs_Click);
			mnCloseProject.Click += new EventHandler(mnCloseProject_Click);
			mnSaveAssay.Click += new EventHandler(mnSaveAssay_Click);
			mnSaveAssayAs.Click += new EventHandler(mnSaveAssayAs_Click);
			mnCloseAssay.Click += new EventHandler(mnCloseAssay_Click);
			mnExit.Click += new EventHandler(mnExit_Click);
			mnFreeEnergy.Click += new System.EventHandler(mnFreeEnergy_Click);
			mnMeltingTemp.Click += new System.EventHandler(mnMeltingTemp_Click);

			mnAddNewAssay.Click += new EventHandler(mnAddNewAssay_Click);
			mnAddExistingAssay.Click += new EventHandler(mnAddExistingAssay_Click);
			mnRemoveAssay.Click += new EventHandler(mnRemoveAssay_Click);
			mnShowHelp.Click += new EventHandler(mnShowHelp_Click);
			mnShowAbout.Click += new EventHandler(mnShowAbout_Click);
			mnNewAssay.Click += new EventHandler(mnNewAssay_Click);
			mnViewOverview.Click += new System.EventHandler(mnViewOverview_Click);
			cbAlleles.Click += new System.EventHandler(cbAlleles_Click);

			// Make sure edits of fields are updated in variation
			cbAlleles.SelectedIndexChanged += new EventHandler(cbAlleles_SelectedIndexChanged);
			// The polymorphism name is handled when focus leaves the box, not on each keystroke.
			tbPolyName.Leave += new EventHandler(tbPolyName_Leave);

			// Make sure edits are synched to model
			cboSortOrder.SelectedIndexChanged += new EventHandler(cboSortOrder_SelectedIndexChanged);
			
			// The complete combination panel
			tbCompleteForwardPCRPrimer.Leave += new EventHandler(tbCompleteForwardPCRPrimer_Leave);
			// The complete-combination primer boxes react on Leave, whereas tbPosition reacts to
			// every text change.
			tbCompleteReversePCRPrimer.Leave += new EventHandler(tbCompleteReversePCRPrimer_Leave);
			tbCompleteSequencePrimer.Leave += new EventHandler(tbCompleteSequencePrimer_Leave);
			tbPosition.TextChanged += new EventHandler(tbPosition_TextChanged);

			mnDefaultSettings.Click += new EventHandler(mnDefaultSettings_Click);
			mnAlignPosition.Click += new System.EventHandler(mnAlignPositions_Click);
			mnViewRegions.Click += new System.EventHandler(mnViewRegions_Click);
			mnRunComplete.Click +=new EventHandler(mnRunComplete_Click);
			mnStopAnalysis.Click +=new EventHandler(mnStopAnalysis_Click);
			mnViewReport.Click +=new EventHandler(mnViewReport_Click);
			// The three lock images respond to MouseDown rather than Click.
			pcbCompleteLockPCRPrimerF.MouseDown += new MouseEventHandler(pcbCompleteLockPCRPrimerF_MouseDown);
			pcbCompleteLockPCRPrimerR.MouseDown += new MouseEventHandler(pcbCompleteLockPCRPrimerR_MouseDown);
			pcbCompleteLockSequencePrimer.MouseDown += new MouseEventHandler(pcbCompleteLockSequencePrimer_MouseDown);
			mnSetReversePCRRegion.Click += new EventHandler(mnSetReversePCRRegion_Click);
			mnSetForwardPCRRegion.Click += new EventHandler(mnSetForwardPCRRegion_Click);
			mnClearPCRRegion.Click += new EventHandler(mnClearPCRRegions_Click);
			mnSetTargetRegion.Click += new EventHandler(mnSetTargetRegion_Click);
			mnClearTragetRegion.Click += new EventHandler(mnClearTargetRegion_Click);
			mnSetSeqPrimer.Click += new EventHandler(mnSetSequencingPrimer_Click);
            mnBiotinPCRPrimer.Click += new EventHandler(mnBiotinPCRPrimer_Click);
            mnNoBiotinPCRPrimer.Click += new EventHandler(mnNoBiotinPCRPrimer_Click);

			// The primer list raises its own PrimerListHandler events for selection, double-click,
			// delete and marking an item final.
			plPCRandSeqPrimersList.Selected += new PrimerListHandler(OnCombinationItemSelected);
			plPCRandSeqPrimersList.DoubleClicked += new PrimerListHandler(OnCombinationItemDoubleClicked);
			plPCRandSeqPrimersList.Delete += new PrimerListHandler(OnCombinationItemDelete);
			plPCRandSeqPrimersList.Final += new PrimerListHandler(OnCombinationItemFinal);

			// Only the Previous label gets a tooltip here.
			ttGeneric.SetToolTip(lblPrevious, "Previous polymorphism");

			// Large arrows: forward PCR uses index 0 and reverse PCR index 1 of imlLargePCRArrows,
			// and the sequencing primer uses index 2 of imlLargeSequenceArrows. Those lists must
			// hold these indices or the lookups throw.
			pbCompleteForwardPCRPrimer.Image = imlLargePCRArrows.Images[0];
			pbCompleteReversePCRPrimer.Image = imlLargePCRArrows.Images[1];
			pbCompleteSequencePrimer.Image = imlLargeSequenceArrows.Images[2];

			// A fixed height of 715 pixels is applied after InitializeComponent, overriding the
			// designer's height.
			Height = 715;

			// imlArrows index map: 0 forward PCR, 1 reverse PCR, 2 forward sequencing, 3 reverse
			// sequencing, 4 forward PCR with biotin, 5 reverse PCR with biotin. The final marker
			// comes from index 3 of iml12by12.
			plPCRandSeqPrimersList.ForwardPCRPrimerBiotinImage = imlArrows.Images[4];
			plPCRandSeqPrimersList.ReversePCRPrimerImage = imlArrows.Images[1];
			plPCRandSeqPrimersList.ReverseSequencingPrimerImage = imlArrows.Images[3];
			plPCRandSeqPrimersList.ForwardPCRPrimerImage = imlArrows.Images[0];
			plPCRandSeqPrimersList.ReversePCRPrimerBiotinImage = imlArrows.Images[5];
			plPCRandSeqPrimersList.ForwardSequencingPrimerImage = imlArrows.Images[2];
			plPCRandSeqPrimersList.FinalImage = iml12by12.Images[3];

			// Add set-primer to context menu items
			AddCopyPrimerSetToContextMenu(tbCompleteForwardPCRPrimer);
			AddCopyPrimerSetToContextMenu(tbCompleteReversePCRPrimer);
			AddCopyPrimerSetToContextMenu(tbCompleteSequencePrimer);

			// The polymorphism controls start empty: no new polymorphism, the allele box disabled,
			// and a count display of 0 and 0.
			bNewPolymorphism = false;

			// Initial state for variation
			cbAlleles.Enabled = false;
			ShowCount(0,0);
			updatePreferredAllele = false;

			// The free-assay project window is created before any startup file is opened.
			freeAssays = new ProjectWindow(new CProject());

			//Open a file specified on startup:
			if (System.IO.File.Exists(fileName))
			{
				OpenAssay(fileName);
            }
		}

		/// <summary>
		/// disposing is true when called through Dispose and false from a finalizer. Managed
		/// components are released only in the first case.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// components stays null when the designer created no components that need
				// disposal.
				if (components != null) 
				{
					components.Dispose();
				}
			}
			// The base form's cleanup runs in both cases, after the components are released.
			base.Dispose( disposing );
		}
	}
}
