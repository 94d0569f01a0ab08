/*
 * Keeps one shared record of the active project, project window, assay window and last focused
 * input control in an MDI interface, and re-raises changes as its own events. Register hooks each
 * window's Enter, Closed and focus events. The activation handlers update the active fields and
 * then raise change events, and the close handlers unhook and clear them. The main window must be
 * registered before its MdiChildActivate fires, because that handler reads the stored main window.
 */
using System;
using System.Windows.Forms;
using FrameworkAssayDesign;

namespace GUIAssayDesign
{

	/// <summary>
	/// Custom MDI-event handler
	/// </summary>
	
	internal sealed class SingletonEventManager
	{
		//============
		// PROPERTIES
		//============
		public static readonly SingletonEventManager Instance =
			new SingletonEventManager();

		/// <summary>
		/// These fields are written only by the handlers below, and null means nothing is active.
		/// </summary>
		private CProject activeProject = null;
		private AssayWindow activeAssayWindow = null;
		private ProjectWindow activeProjectWindow = null;
		/// <summary>
		/// Set on every focus report and never cleared here.
		/// </summary>
		private object lastFocusedObject = null;
		/// <summary>
		/// Assigned only when a MainWindow is registered.
		/// </summary>
		private MainWindow mainWindowInstance = null;

		//=========
		// EVENTS
		//=========
		public event EventHandler FocusedObjectChanged;

		/// <summary>
		/// Raised with the assay object as sender, or with null when the active assay window or
		/// project window closes.
		/// </summary>
		public event AssayHandler ActiveAssayChanged;

		public event ProjectHandler ActiveProjectChanged;

		public event AssayWindowHandler ActiveAssayWindowChanged;

		public event ProjectWindowHandler ActiveProjectWindowChanged;


		//=====================
		// CTORs, METHODS ETC.
		//=====================
		private SingletonEventManager()
		{
		}

		/// <summary>
		/// Dispatches on the runtime type, and any other type throws. Registering the same window
		/// twice subscribes each handler twice, so its events would be raised twice.
		/// </summary>
		public void Register(object window)
		{
		    //===================
            // ASSAY DESIGN FORM
            //===================
            if (window is AssayWindow)
            {
                ((AssayWindow)window).Enter += OnAssayWindowActivated;
                ((AssayWindow)window).Closed += OnAssayWindowClose;
                ((AssayWindow)window).PrimerView.GotFocus += OnObjectGotFocus;
                // Walks the window's control tree so that leaf combo boxes and text boxes report
                // focus too.
                RegisterControls((AssayWindow) window);
            }
            //==============
            // PROJECT FORM
            //==============
            else if (window is ProjectWindow)
            {
                ((ProjectWindow)window).Enter += OnProjectWindowActivated;
                ((ProjectWindow)window).Closed += OnProjectWindowClose;
                ((ProjectWindow)window).ProjectObject.ActiveAssayChanged += OnAssayChanged;

            }
            //==============
            // MAIN WINDOW
            //==============
            else if (window is MainWindow)
            {
                ((MainWindow)window).MdiChildActivate += MainWindowMdiChildActivate;
                // Stored before the handler can run, since MainWindowMdiChildActivate reads
                // ActiveMdiChild from it.
                mainWindowInstance = (MainWindow)window;
                RegisterControls((MainWindow)window);
            }
            else
            {
                throw new Exception("Cannot register " + window + ". Wrong type");
            }
		}


        /// <summary>
        /// A control that has children is only descended into and is never hooked itself. Only
        /// childless ComboBox or TextBoxBase controls subscribe. For example, a Panel holding a
        /// TextBox and a Label hooks just the TextBox.
        /// </summary>
        private void RegisterControls(Control c)
        {
             Control.ControlCollection col = c.Controls;
             if (col.Count > 0)
             {
                 foreach (Control con in col)
                 {
                     RegisterControls(con);
                 }
             }
             else
             {
                 //OK, Control con is really a control
                 //that we want to register

                 if (c is ComboBox || 
                     c is TextBoxBase)
                 {
                     c.GotFocus += OnObjectGotFocus;
                 }

             }
        }


        /// <summary>
        /// Walks the same tree as RegisterControls so that the same leaves are unhooked. Removing a
        /// handler that was never added does nothing.
        /// </summary>
        private void UnRegisterControls(Control c)
        {
            Control.ControlCollection col = c.Controls;
            if (col.Count > 0)
            {
                foreach (Control con in col)
                {
                    UnRegisterControls(con);
                }
            }
            else
            {
                //OK, Control con is really a control
                //that we want to unregister

                if (c is ComboBox ||
                    c is TextBoxBase
                    )
                {
                    c.GotFocus -= OnObjectGotFocus;
                }

            }
        }



        /// <summary>
        /// Forwards MDI activation to the per-type handlers. A null ActiveMdiChild, which can occur
        /// after the last child closes, or any other form type, is ignored.
        /// </summary>
        void MainWindowMdiChildActivate(object sender, EventArgs e)
        {
            Form f = mainWindowInstance.ActiveMdiChild;
            //if actice child is of AssayWindow type
            if (f is AssayWindow)
            {
                OnAssayWindowActivated(f, EventArgs.Empty);
            }
            else if (f is ProjectWindow)
            {
                OnProjectWindowActivated(f, EventArgs.Empty);
            }
        }






		/// <summary>
		/// Raises nothing when the same window is entered again. Otherwise it sets all three active
		/// fields from the window's parent project and raises events in the order assay window,
		/// assay, project window, project. A sender that is not an AssayWindow throws.
		/// </summary>
		private void OnAssayWindowActivated(object sender, EventArgs e)
		{
			if (sender is AssayWindow && (this.activeAssayWindow != sender))
			{
				AssayWindow win = (AssayWindow)sender;

                //=================================
			    // Update map of active Assay/Form
                //=================================
                activeAssayWindow = win;
			    // ParentProject is dereferenced on the next line, so an activated assay window
			    // needs a parent project window.
			    activeProjectWindow = win.ParentProject;
                activeProject = win.ParentProject.ProjectObject;
                
                //=============
                // FIRE EVENTS
                //=============
                if (ActiveAssayWindowChanged != null)
                {
                    //Registered in "routing procedures"
                    ActiveAssayWindowChanged(activeAssayWindow, new EventArgs());
                }

                if (ActiveAssayChanged != null)
                {
                    //Registered in "routing procedures"
                    ActiveAssayChanged(win.AssayObject, new EventArgs());
                }

                if (ActiveProjectWindowChanged != null)
                {
                    //Registered in "routing procedures"
                    ActiveProjectWindowChanged(this.activeProjectWindow, new EventArgs());
                }

                if (ActiveProjectChanged != null)
                {
                    //Registered in "routing procedures"
                    ActiveProjectChanged(activeProject, new EventArgs());
                }




            }
            else if (!(sender is AssayWindow))
            {
                throw new Exception("Wrong indata to event OnAssayWindowActivated");
            }

		}

		/// <summary>
		/// First unhooks the closing window's own handlers and its leaf focus handlers. Only if it
		/// was the active window does it then clear activeAssayWindow and raise null for the assay
		/// window and the assay. The project fields stay as they are.
		/// </summary>
		private void OnAssayWindowClose(object sender, EventArgs e)
		{

            if (sender is AssayWindow)
            {
                AssayWindow win = (AssayWindow) sender;

                if (sender != null)
                {
                    win.Enter -= OnAssayWindowActivated;
                    win.Closed -= OnAssayWindowClose;
                    UnRegisterControls(win);
                }


                // Closing a background assay window raises no events.
                if (activeAssayWindow != win)
                {
                    return;
                }

                activeAssayWindow = null;

                 if (ActiveAssayWindowChanged != null)
                    {
                        //Registered in "routing procedures"
                        ActiveAssayWindowChanged(null, new EventArgs());
                    }

                    if (ActiveAssayChanged != null)
                    {
                        //Registered in "routing procedures"
                        ActiveAssayChanged(null, new EventArgs());
                    }



            }
		}

		/// <summary>
		/// Follows the same pattern as assay activation but updates only the project fields, so
		/// activeAssayWindow keeps whatever value it had.
		/// </summary>
		private void OnProjectWindowActivated(object sender, EventArgs e)
		{
            if (sender is ProjectWindow && (ActiveProjectWindow != sender))
            {
				ProjectWindow win = (ProjectWindow)sender;
                activeProjectWindow = win;
                activeProject = win.ProjectObject;


                if (ActiveProjectWindowChanged != null) //if any, ergo not in C# 1.1
                {
                    //Registered in "routing procedures"
                    ActiveProjectWindowChanged(this.activeProjectWindow, new EventArgs());
                }

                if (ActiveProjectChanged != null) //if any, ergo not in C# 1.1
                {
                    //Registered in "routing procedures"
                    ActiveProjectChanged(activeProject, new EventArgs());
                }
                

            }
            else if (!(sender is ProjectWindow))
            {
                throw new Exception("Wrong indata to event OnProjectWindowActivated");
            }



		}

		/// <summary>
		/// Acts on the stored activeProjectWindow and activeProject rather than on the sender, so
		/// both must be non-null when this runs.
		/// </summary>
		private void OnProjectWindowClose(object sender, EventArgs e)
		{
            activeProjectWindow.Enter -= OnProjectWindowActivated;
            activeProjectWindow.Closed -= OnProjectWindowClose;
            activeProject.ActiveAssayChanged -= OnAssayChanged;

            activeProjectWindow = null;

            activeProject = null;

            // Both fields were cleared just above, so subscribers receive null as the sender.
            if (ActiveProjectWindowChanged != null) 
            {
                //Registered in "routing procedures"
                ActiveProjectWindowChanged(this.activeProjectWindow, new EventArgs());
            }

            if (ActiveProjectChanged != null) 
            {
                //Registered in "routing procedures"
                ActiveProjectChanged(activeProject, new EventArgs());
            }


            if (ActiveAssayChanged != null) 
            {
                //Registered in "routing procedures"
                ActiveAssayChanged(null, new EventArgs());
            }



		}


		/// <summary>
		/// Subscribed to each registered project's ActiveAssayChanged. It relays every change
		/// without storing or comparing the assay, so a repeated assay is forwarded again.
		/// </summary>
		public void OnAssayChanged(CAssay assay, EventArgs e)
		{
		    if (this.ActiveAssayChanged != null)
		    {
			this.ActiveAssayChanged(assay, new EventArgs());
		    }
			
		}



		/// <summary>
		/// Updates activeProject and raises only when the project differs. activeProjectWindow is
		/// left unchanged.
		/// </summary>
		public void OnProjectChanged(CProject project, EventArgs e)
		{
		    if (this.activeProject != project)
		    {
		        this.activeProject = project;
		        if (this.ActiveProjectChanged != null)
		        {
		            this.ActiveProjectChanged(project, new EventArgs());
		        }
		    }
		}



		/// <summary>
		/// Receives GotFocus from the leaf controls and from an assay window's PrimerView, records
		/// the sender and passes it on with EventArgs.Empty.
		/// </summary>
		public void OnObjectGotFocus(object o, EventArgs e)
		{
		    this.lastFocusedObject = o;
		    if (this.FocusedObjectChanged != null)
		    {
		        this.FocusedObjectChanged(o, EventArgs.Empty);
		    }
		}

        /// <summary>
        /// These read-only views return null until the matching activation or registration has
        /// happened, and again after the corresponding close.
        /// </summary>
        public AssayWindow ActiveAssayWindow
        {
            get { return this.activeAssayWindow; }
        }

        public ProjectWindow ActiveProjectWindow
        {
            get { return this.activeProjectWindow; }
        }

        public MainWindow MainWindowInstance
        {
            get { return this.mainWindowInstance; }
        }

        public object LastFocusedObject
        {
            get { return this.lastFocusedObject; }
        }
	} // SingletonEventManager

} // Namespace
