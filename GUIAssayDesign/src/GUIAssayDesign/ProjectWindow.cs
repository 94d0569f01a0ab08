/*
 * Puts a Windows Forms window in front of one CProject. Its public methods hand assay creation,
 * opening, saving and removal to the project or to each CAssay, and add message boxes and
 * save-file dialogs around those calls. The project is given once to the constructor and read back
 * through ProjectObject. The constructor registers the window with SingletonEventManager, and
 * SaveProject saves through the main window that this manager holds. Entering the form raises
 * ProjectActivated with the project.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Telvonix.SequenceFramework.Analysis;
using FrameworkAssayDesign;

namespace GUIAssayDesign
{
    public class ProjectWindow : System.Windows.Forms.Form
    {

			
        /// <summary>
        /// Raised only from OnProjectWindowEntered, each time the form is entered.
        /// </summary>
        public event FrameworkAssayDesign.ProjectHandler ProjectActivated;
        private ListView lvAssayList;
        private TabControl tcAssayTab;
        private TabPage tbSimplex;
        private TabPage tbMultiplex;

        private System.ComponentModel.Container components = null;
        /// <summary>
        /// Set only by the constructor, and read by every public method, so a null project makes
        /// those methods throw.
        /// </summary>
        private CProject project;

        #region Constructors

        /// <summary>
        /// The controls are built first; then the project is stored and the window is registered
        /// with the shared event manager.
        /// </summary>
        public ProjectWindow(CProject project)
        {
            InitializeComponent();

            this.project = project;
            SingletonEventManager.Instance.Register(this);
        }

        /// <summary>
        /// The designer container is disposed only when disposing is true; the base Form then
        /// releases the rest.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }


        /// <summary>
        /// Builds a tab control docked at the bottom with Simplex and Multiplex pages. Only the
        /// Simplex page holds the assay list view, and the Multiplex page stays empty. Layout is
        /// suspended while the controls are added and resumed at the end. This is also where the
        /// Enter handler is wired.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProjectWindow));
            this.lvAssayList = new System.Windows.Forms.ListView();
            this.tcAssayTab = new System.Windows.Forms.TabControl();
            this.tbSimplex = new System.Windows.Forms.TabPage();
            this.tbMultiplex = new System.Windows.Forms.TabPage();
            this.tcAssayTab.SuspendLayout();
            this.tbSimplex.SuspendLayout();
            this.SuspendLayout();
            // 
            // lvAssayList
            // 
            this.lvAssayList.Location = new System.Drawing.Point(0, 0);
            this.lvAssayList.Name = "lvAssayList";
            this.lvAssayList.Size = new System.Drawing.Size(800, 408);
            this.lvAssayList.TabIndex = 0;
            this.lvAssayList.UseCompatibleStateImageBehavior = false;
            // 
            // tcAssayTab
            // 
            this.tcAssayTab.Controls.Add(this.tbSimplex);
            this.tcAssayTab.Controls.Add(this.tbMultiplex);
            this.tcAssayTab.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.tcAssayTab.Location = new System.Drawing.Point(0, 86);
            this.tcAssayTab.Name = "tcAssayTab";
            this.tcAssayTab.SelectedIndex = 0;
            this.tcAssayTab.Size = new System.Drawing.Size(936, 504);
            this.tcAssayTab.TabIndex = 1;
            // 
            // tbSimplex
            // 
            this.tbSimplex.Controls.Add(this.lvAssayList);
            this.tbSimplex.Location = new System.Drawing.Point(4, 22);
            this.tbSimplex.Name = "tbSimplex";
            this.tbSimplex.Size = new System.Drawing.Size(928, 478);
            this.tbSimplex.TabIndex = 0;
            this.tbSimplex.Text = "Simplex";
            // 
            // tbMultiplex
            // 
            this.tbMultiplex.Location = new System.Drawing.Point(4, 22);
            this.tbMultiplex.Name = "tbMultiplex";
            this.tbMultiplex.Size = new System.Drawing.Size(928, 478);
            this.tbMultiplex.TabIndex = 1;
            this.tbMultiplex.Text = "Multiplex";
            // 
            // ProjectWindow
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(936, 590);
            this.Controls.Add(this.tcAssayTab);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "ProjectWindow";
            this.Text = "Project window";
			this.Enter += new System.EventHandler(this.OnProjectWindowEntered);
			this.tcAssayTab.ResumeLayout(false);
			this.tbSimplex.ResumeLayout(false);
			this.ResumeLayout(false);

        }

        #endregion

		#region Public methods
		/// <summary>
		/// The overload without a type lets the project choose what kind of assay to add.
		/// </summary>
		public CAssay AddNewAssay()
		{
            return project.AddNewAssay();
		}

		public CAssay AddNewAssay(AssayType type)
		{
			return project.AddNewAssay(type);
		}

		public CAssay AddExistingAssay(string assayPath)
		{
			CAssay assay;
			// A null result means the path is already open; the message is shown and null is still
			// returned to the caller.
			if((assay=project.AddExistingAssay(assayPath))==null)
			{
				MessageBox.Show("Assay \"" + assayPath + "\" is already open!", 
					"Assay Design", 
					MessageBoxButtons.OK, 
					MessageBoxIcon.Asterisk);
			}
			return assay;
		}	

		public void SaveAssay(CAssay assay)
		{
            // When the assay reports it could not save in place, fall back to asking for a file
            // name.
            if(!assay.SaveAssay())
			{
				SaveAssayAs(assay);
			}
		}

		/// <summary>
		/// Checks the chosen path against the project's paths with UniqueAssayPath before saving.
		/// SaveAssays instead lets assay.SaveAssayAs decide whether a name is taken.
		/// </summary>
		public void SaveAssayAs(CAssay assay)
		{
			string assayName;
			SaveFileDialog saveDialog=new SaveFileDialog();
			saveDialog.InitialDirectory="C:\\" ;
			saveDialog.Filter = "XML files (*.xml)|*.xml|All files (*.*)|*.*";
			saveDialog.FilterIndex = 1;
			saveDialog.Title = "Save Assay As";
			bool nameOK = false;
			do
			{     
				// Start each pass as accepted, so cancelling the dialog ends the loop without
				// saving and only a path already in the project asks again.
				nameOK=true;
				if(saveDialog.ShowDialog() == DialogResult.OK)
				{
					assayName=saveDialog.FileName;
					nameOK=project.UniqueAssayPath(assayName);
					if(nameOK)
					{
                        project.SaveAssayAs(assayName,assay);
					}
					else
					{
						MessageBox.Show("Assay already exist in project!");
					}
				}
			}while(!nameOK);
		}

		public void RemoveAssay(CAssay assay)
		{
            string message = "Save Assay before removing" ;
            // Only an edited assay asks about saving; an unedited one is removed at once.
            if(assay.AssayEdited)
			{
				if(MessageBox.Show(message,message, MessageBoxButtons.YesNo)== DialogResult.Yes)
				{
					assay.SaveAssay();
				}
            }
            // The assay is removed whatever the answer, and whether or not its save succeeded.
            project.RemoveAssay(assay);
		}


		/// <summary>
		/// Tries an in-place save for every assay in the project, edited or not. Each assay whose
		/// save fails gets a new dialog of its own.
		/// </summary>
		public void SaveAssays()
		{
			string assayName;
            CAssayCollection assays=project.AssayList;
			foreach(CAssay assay in assays)
			{    
                if(!assay.SaveAssay())
				{
                    SaveFileDialog saveDialog=new SaveFileDialog();
                    saveDialog.InitialDirectory="C:\\" ;
                    saveDialog.Filter = "XML files (*.xml)|*.xml|All files (*.*)|*.*";
                    saveDialog.FilterIndex = 1;
                    saveDialog.Title = "Save Assay As";
                    bool nameOK = false;
                    do
                    {
                        // Only a false result from assay.SaveAssayAs repeats the dialog;
                        // cancelling leaves this assay unsaved and moves on to the next one.
                        nameOK=true;
                        if(saveDialog.ShowDialog() == DialogResult.OK)
                        {
                            assayName=saveDialog.FileName;
                            nameOK=assay.SaveAssayAs(assayName);
                            if(!nameOK)
                            {
                                MessageBox.Show("Assay with that name already exist");
                            }
                        }
                    }while(!nameOK);
				}
			}
		}


		/// <summary>
		/// Returns true only when every edited assay was either saved or skipped with No. For
		/// example, with three edited assays answered Yes, No and Cancel, the first is saved, the
		/// second is skipped, and false is returned at the third.
		/// </summary>
		public bool SaveProject()
		{
            CAssayCollection assays=project.AssayList;
            for(int i=0;i <  assays.Count;i++)
			{    
                 CAssay assay=assays[i];
				 if(assay.AssayEdited)
				 {
				    DialogResult result = MessageBox.Show(this, "Do you want to save " + assay.AssayName +" before closing?", "Unsaved data", 
                             MessageBoxButtons.YesNoCancel, 
                             MessageBoxIcon.Question);
				    // Cancel or a failed save stops at this assay and returns false, but assays
				    // answered earlier stay saved; No skips the assay and keeps going.
				    if(result == DialogResult.Cancel) 
				    {
                        return false;
				    }
				    else if(result == DialogResult.Yes) 
				    {
                       if(!SingletonEventManager.Instance.MainWindowInstance.SaveAssay(assay))
						{
							return false;
						}				
                    }
				 }
			}     
            return true;
		}
		#endregion

		#region events

		private void OnProjectWindowEntered(object sender, EventArgs e)
		{
            // With no subscribers the event is null, so raising it unchecked would throw.
            if(ProjectActivated!=null)
			{
				// The project, not this window, is passed as the sender, so handlers receive the
				// CProject.
				ProjectActivated(ProjectObject, new EventArgs());
            }
        }	
	#endregion

	#region Properties
        /// <summary>
        /// Read-only. It is also passed as the sender when ProjectActivated is raised.
        /// </summary>
        public CProject ProjectObject
        {
            get
            {
                return project;
            }
        }


	#endregion
 }
}
