/*
 * Implements the main window's menu and panel commands for a Windows Forms MDI application that
 * designs assays. It creates, opens, converts, saves, clones and closes assays and projects. Most
 * commands act on the active assay window or on the active project window, and never treat the
 * shared free-assays window as a project. Assay and project "save as" dialogs repeat until a name
 * is accepted or the user cancels. The Assay menu's enabled states come from the active window's
 * flags each time the menu pops up, and stay fixed while an analysis runs.
 */
namespace GUIAssayDesign
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
    using System.Drawing.Imaging;
	using System.Xml;

	using System.Windows.Forms;

    using Telvonix.SequenceFramework.Exceptions;
    using Telvonix.SequenceFramework.Sequence;
    using Telvonix.SequenceFramework.Analysis;

    using FrameworkAssayDesign;

    using Telvonix.Gui;
    using Sellezo.PyroSmart.Exceptions;

    /// <summary>
    /// GUIAssayDesign is the main class for AssayDesign.
    /// </summary>
    public partial class MainWindow : System.Windows.Forms.Form
	{
        /// <summary>
        /// The main entry point for the MainWindow.
        /// </summary>
        [STAThread]
		static void Main(string [] args)
		{
            // The error log path is set first, so any failure during startup or during the run can
            // be logged under the common application data folder.
            ErrorLog.Path = System.Windows.Forms.Application.CommonAppDataPath + "\\ErrorLog.txt";
            // An empty string means no file was named on the command line; only the first argument
            // is used and any others are ignored.
            string startupFile = "";
            if (args.Length > 0)
            {
                startupFile = args[0];
            }
            // The unhandled exception handler is registered before the main form is built, so
            // exceptions thrown from the form constructor are also routed through it.
            Sellezo.PyroSmart.Exceptions.UnhandledExceptionManager.AddHandler();

            try
            {
                // Blocks until the main window closes, running the message loop on this STA
                // thread.
                System.Windows.Forms.Application.Run(new MainWindow(startupFile));
            }
            catch (MainWindow.InvalidLicenseException)
            {
                //normal
            }
        }
        #region EventHandlers and Helper Functions
        
        #region File Menu
        /// <summary>
        /// Creates an assay of the current default type; the overload rethrows after logging, and
        /// this handler swallows that exception, so a failed creation leaves the UI unchanged.
        /// </summary>
        private void mnNewAssay_Click(object sender, System.EventArgs e)
        {
            try
            {
                NewAssay();
            }
            catch
            {
			}
		} // End mnNewAssay_Click =================================================================
        
        /// <summary>
        /// The four typed "New" handlers differ only in the assay type they pass; each hides the
        /// rethrown creation failure, which NewAssay has already logged.
        /// </summary>
        private void menuItemNewGenotyping_Click(object sender, System.EventArgs e)
        {
            try
            {
                NewAssay(AssayType.Genotyping);
            } 
            catch { }
        }
        
        private void menuItemNewAQ_Click(object sender, EventArgs e)
        {
            try
            {
                NewAssay(AssayType.AQ);
            }
            catch { }
        }

        private void menuItemNewSQA_Click(object sender, EventArgs e)
        {
            try
            {
                NewAssay(AssayType.SQA);
            }
            catch { }
        }

        private void menuItemNewCpG_Click(object sender, EventArgs e)
        {
            try
            {
                NewAssay(AssayType.CPG);
            }
            catch { }
        }

        /// <summary>
        /// Runs each time the File menu opens and marks the item for the default assay type as the
        /// default, so it is drawn in bold; CPG and any type not listed in the switch fall to the
        /// CpG item.
        /// </summary>
        private void mnFile_Popup(object sender, System.EventArgs e)
        {
            switch (DefaultAssayType)
            {
                case AssayType.AQ:
                    menuItemNewAQ.DefaultItem = true;
                    break;
                case AssayType.Genotyping:
                    menuItemNewGenotyping.DefaultItem = true;
                    break;
                case AssayType.SQA:
                    menuItemNewSQA.DefaultItem = true;
                    break;
                default:
                    menuItemNewCpG.DefaultItem = true;
                    break;
            }
        }

        /// <summary>
        /// Used by the plain "New Assay" command, so that item always matches the item marked as
        /// default in the File menu popup.
        /// </summary>
        private void NewAssay()
        {
            NewAssay(DefaultAssayType);
        }

        /// <summary>
        /// Adds the new assay to the free-assays window, sets it up, and opens an MDI child window
        /// for it. Failures are logged with the assay type and rethrown to the caller.
        /// </summary>
        private void NewAssay(AssayType type)
        {
            try
            {
                CAssay assay = freeAssays.AddNewAssay(type);

                assay.ApplicationType = type;
                // A new assay starts as unedited, so closing it straight away does not count as
                // losing changes.
                assay.AssayEdited = false;

                AssayWindow window = new AssayWindow(assay, this.freeAssays);
                window.MdiParent = this;
                // The size leaves room for panel1 plus a 10 pixel margin; it is the restore size,
                // since the window is maximized on the next line.
                window.Size = new System.Drawing.Size(this.ClientSize.Width - this.panel1.Width - 10, this.ClientSize.Height - 10);
                window.WindowState = FormWindowState.Maximized;
                window.RefreshAssayBackground();
                window.Show();

                // Turns on the assay-related UI now that at least one assay window exists.
                this.AssayEnabled = true;
            }
            catch (Exception e)
            {
                ErrorLog.LogException("Failed to create new assay of type " + type.ToString(), e);
                throw;
            }
        }
        #endregion // File menu


        #region Import sequence
        /// <summary>
        /// The typed import handlers each forward a fixed assay type to ImportSequence, with no
        /// error handling of their own.
        /// </summary>
        private void menuItemImportGenotyping_Click(object sender, EventArgs e)
        {
            ImportSequence(AssayType.Genotyping);
        }

        private void menuItemImportAQ_Click(object sender, EventArgs e)
        {
            ImportSequence(AssayType.AQ);
        }

        private void menuItemImportSQA_Click(object sender, EventArgs e)
        {
            ImportSequence(AssayType.SQA);
        }

        private void menuItemImportCpG_Click(object sender, EventArgs e)
        {
            ImportSequence(AssayType.CPG);
        }

        /// <summary>
        /// Mirrors the File menu popup: the item for the default assay type becomes the bold
        /// default, and anything besides AQ, Genotyping and SQA falls to CpG.
        /// </summary>
        private void mnImportSequence_Popup(object sender, EventArgs e)
        {
            switch (DefaultAssayType)
            {
                case AssayType.AQ:
                    menuItemImportAQ.DefaultItem = true;
                    break;
                case AssayType.Genotyping:
                    menuItemImportGenotyping.DefaultItem = true;
                    break;
                case AssayType.SQA:
                    menuItemImportSQA.DefaultItem = true;
                    break;
                default:
                    menuItemImportCpG.DefaultItem = true;
                    break;
            }
        }
        #endregion


        /// <summary>
        /// Opens a window for a new, empty project object; any exception is swallowed, so a failure
        /// simply leaves no window open.
        /// </summary>
        private void mnNewProject_Click(object sender, System.EventArgs e)
        {
            try
            {
                CProject projectObj = new CProject();
                ProjectWindow window = new ProjectWindow(projectObj);
                window.MdiParent = this;
                window.Show();
                this.ProjectEnabled = true;
            }
            catch
            {
			}
		}
		
        /// <summary>
        /// Opens each file chosen in a multi-select dialog. A failure on one file asks whether to
        /// go on: Yes moves to the next file and No skips all the files that remain.
        /// </summary>
        private void mnOpenAssay_Click(object sender, System.EventArgs e)
        {
            try
            {
                // throws exceptions
                string [] selectedFiles = SaveOpenXMLPopup("Open Assay", true);
							
                // must iterate through all selected files and import	
                for (int i = 0; i < selectedFiles.Length; i++)
                {
                    try
                    {
                        // OpenAssay shows its own message for most load errors, so this catch sees
                        // only exceptions that escape it, such as those thrown while the window is
                        // built.
                        OpenAssay(selectedFiles[i]);
                    }
                    catch (Exception ex)
                    {
                        DialogResult dr = MessageBox.Show("Failed to open " + selectedFiles[i] + ": " + ex.Message + "\nContinue ?", MainWindow.POPUPCAPTION,
                            MessageBoxButtons.YesNo, MessageBoxIcon.Error);
                        if (dr == DialogResult.No)
                        {
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Reached when the open dialog itself throws, before any file is processed.
                MessageBox.Show(ex.Message, POPUPCAPTION);
            }
        }

        /// <summary>
        /// If the file is created in an old version of the software then ask the user if its ok to convert it
        /// to the new format.
        /// </summary>
        string ConvertAssayFile(string filePath)
        {
            // Conversion needs two confirmations: the OK/Cancel prompt and then a save dialog for
            // the target path. Cancelling either one returns null.
            DialogResult result = MessageBox.Show("The specified assay is created in an old version of the software.\n" +
              "It must be converted to be opened. Proceed ?", "Convert to current file format?",
              MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
            if (result == DialogResult.OK)
            {
                System.Windows.Forms.SaveFileDialog saveFileDialog1 = CreateSaveAssayAsDialog();
                // The save dialog starts on the original path, so accepting it unchanged writes
                // the converted file over the original.
                saveFileDialog1.FileName = filePath;
                result = saveFileDialog1.ShowDialog();
                if (result == DialogResult.OK)
                {
                    try
                    {
                        string convertedFilePath = saveFileDialog1.FileName;
                        XmlDocument doc = new XmlDocument();
                        // With no resolver, the loader does not fetch external DTDs or entities
                        // that the XML refers to.
                        doc.XmlResolver = null;
                        doc.Load(filePath);
                        // The converted document is a new XmlDocument built from the loaded root
                        // element; it is written out with indentation to the path the user chose.
                        XmlDocument converted = CAssayXMLUtils.ConvertAssayToLatest(doc.DocumentElement);
                        XmlWriterSettings settings = new XmlWriterSettings();
                        settings.Indent = true;
                        using (XmlWriter writer = XmlWriter.Create(convertedFilePath, settings))
                        {
                            converted.Save(writer);
                        }
                        // The caller opens this returned path, not the original file.
                        return convertedFilePath;
                    }
                    catch (Exception ex)
                    {
                        // A failed conversion is logged and shown here, and the method then
                        // returns null, so the caller opens nothing.
                        ErrorLog.LogException("File format conversion failed", ex);
                        MessageBox.Show("Failed to convert the file: " + ex.Message);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Opens an assay file if possible
        /// </summary>
        void OpenAssay(string filePath)
        {
            // Stays null unless the direct load succeeds; the window is created at the end only in
            // that case.
            CAssay assayObj = null;
            try
            {
                //open an assay
                assayObj = this.freeAssays.AddExistingAssay(filePath);
            }
            catch (CAssay.OldFileVersionException)
            {
                // For an old-format file the assay is converted and the new file is opened by a
                // recursive call, which creates its own window. This call's assayObj stays null,
                // so no second window appears.
                string newFile = ConvertAssayFile(filePath);
                if (newFile != null)
                {
                    OpenAssay(newFile);
                }
            }
            catch (Exception ex)
            {
                // Any other load error is logged and shown, and no window is created.
                ErrorLog.LogException("Open assay", ex);
                MessageBox.Show("Could not open the specified assay due to the following reason:\n" + ex.Message,
                    POPUPCAPTION, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            if (assayObj != null)
            {
                CreateWindowForAssay(assayObj, this.freeAssays);
            }
        }

        /// <summary>
        /// Creates a window for the assay.
        /// </summary>
        void CreateWindowForAssay(CAssay assay, ProjectWindow projectWindow)
        {
            // Creates the MDI child for an assay that is already loaded. It is used for opened
            // assays and for clones, and the project window decides which project the assay window
            // works with.
            AssayWindow window = new AssayWindow(assay, projectWindow);
            window.MdiParent = this;
            // Calls the window's primer-set-changed handler once with a null second argument
            // before the window is first shown.
            window.OnSelectedPrimerSetChanged(assay, null);
            window.Show();

            this.AssayEnabled = true;
            // The target region is copied into the sequence editor only after Show, once the
            // window and its editor are live.
            window.SequenceEditTextBox.TargetRegion = assay.Sequence.TargetRegion;
		}
		
        /// <summary>
        /// Opens a project file only if no open project already uses that path, so the same project
        /// cannot be open in two windows.
        /// </summary>
        private void mnOpenProject_Click(object sender, System.EventArgs e)
        {
            try
            {
                string selectedFile = "";
                // An empty string from the open dialog means nothing was selected.
                if ((selectedFile = SaveOpenXMLPopup("Open Project")) != "")
                {
                    // must check for no window with this filename of the avtive project
                    if (UniqueProjectPath(selectedFile))
                    {
                        ProjectWindow projectWindow = new ProjectWindow(new CProject(selectedFile));
                        projectWindow.MdiParent = this;
                        projectWindow.Show();
                        this.ProjectEnabled = true;
                    }
                    else
                    {
                        // Duplicate paths are refused with an information message, and no second
                        // window is created.
                        MessageBox.Show("Project \"" + selectedFile + "\" already open!", MainWindow.POPUPCAPTION, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    }
                }
            }
            catch
            {
            }
        }
		
        #region Save assay

        private void mnSaveAssay_Click(object sender, System.EventArgs e)
        {
            FlushAndSaveAssay(false);
        }

        private void mnSaveAssayAs_Click(object sender, System.EventArgs e)
        {
            FlushAndSaveAssay(true);
        }

        /// <summary>
        /// Saves the active assay, either to its current file or through a "save as" dialog. It
        /// returns false when input errors block the save, when the save is cancelled, or when it
        /// fails.
        /// </summary>
        public bool FlushAndSaveAssay(bool save_as)
        {
            try
            {
		        CAssay assayObj = activeAssay;

				// Must commit any changes made to the active assay bfore it is saved!
				string errorInfo = FlushInfoToAssay();
				if (errorInfo != string.Empty)
				{
                    MessageBox.Show(this, "Before saving the assay, resolve the following errors:\n" + errorInfo,
                        POPUPCAPTION, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					return false;
				}
		
                // Both save items are disabled during the save so they cannot be used again while
                // the dialogs or file writes are running. The finally block turns them back on
                // even if the save throws.
                mnSaveAssay.Enabled = false;
                mnSaveAssayAs.Enabled = false;
                
                try
                {
                    if (save_as)
                    {
                        return SaveAssayAs(assayObj);
                    }
                    else
                    {
                        return SaveAssay(assayObj);
                    }
                }
                finally
                {
                    mnSaveAssay.Enabled = true;
                    mnSaveAssayAs.Enabled = true;
                }
            }
            catch (Exception ex)
            {
                // Exceptions from either save path end up here: they are logged, reported, and the
                // method returns false.
                ErrorLog.LogException("Error during assay save:", ex);
                MessageBox.Show("A serious error occured when saving the assay.\nInformation: " + ex.Message,
                        "Save failed", System.Windows.Forms.MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

        /// <summary>
        /// Saves the current assay.
        /// </summary>
        /// <returns>False if the save operation is cancelled.</returns>
        public bool SaveAssay(CAssay assayObj)
        {
            try
            {
                // An assay that has combination results but no final primer set cannot be saved.
                // An assay with no results can be saved without one.
                if (assayObj.Results.CombinationResults.Count > 0 && assayObj.Results.FinalPrimerSet == null)
                {
                    MessageBox.Show("Please set one of the primer sets to final before saving",
                        "Assay Design Save Problem");
                    return false;
                }

                // When the assay's own save returns false, control falls through to the "save as"
                // dialog, and its result (false on cancel) becomes this method's result.
                if (!assayObj.SaveAssay())
                {
                    Cursor = Cursors.WaitCursor;
					try
					{
						return SaveAssayAs(assayObj);
					}
					finally
					{
						Cursor = Cursors.Default;
					}
                }
            }
            catch (System.UnauthorizedAccessException except)
            {
                // Access denied errors are reported with the exception text in both the title and
                // the body, and they count as an unsaved result.
                MessageBox.Show(except.Message, "Couldn't Save Assay " + except.Message, MessageBoxButtons.OK,
                    MessageBoxIcon.Exclamation);
                return false;
            }

			// Also returned when the direct save succeeds without needing the dialog.
			return true;
		} // End SaveAssay =========================================================================

		/// <summary>
        /// Saves the current assay under a new name.
        /// </summary>
        /// <returns>False if save is canceled.</returns>
        public bool SaveAssayAs(CAssay assayObj)
        {
            // One dialog instance is reused across retries. Each pass resets the suggested file
            // name to the assay name.
            SaveFileDialog saveFileDialog1 = CreateSaveAssayAsDialog();
            bool assayUnique;
            string filename;

            do
            {
                // The final primer set rule is checked again on every pass, so a retry cannot get
                // around it.
                if (assayObj.Results.CombinationResults.Count > 0 && assayObj.Results.FinalPrimerSet == null)
                {
                    MessageBox.Show("Please set one of the primer sets to final before saving",
                        "Assay Design Save Problem");
                    return false;
                }

                assayUnique = true;
                saveFileDialog1.FileName = assayObj.AssayName;

                DialogResult dialogResult = saveFileDialog1.ShowDialog();
                if (dialogResult == DialogResult.OK)
                {
                    // The current cursor is restored afterwards instead of forcing the default,
                    // because a caller such as SaveAssay may already show the wait cursor.
                    Cursor previousCursor = this.Cursor;
                    this.Cursor = Cursors.WaitCursor;
                    try
                    {
                        filename = saveFileDialog1.FileName;
                        // A false return from the assay means the chosen name clashes with an
                        // existing assay. The loop then shows the dialog again.
                        assayUnique = assayObj.SaveAssayAs(filename);
                    }
                    finally
                    {
                        this.Cursor = previousCursor;
                    }

                    if (!assayUnique)
                    {
                        MessageBox.Show("Assay with that name already exist", MainWindow.POPUPCAPTION, MessageBoxButtons.OK,
                            MessageBoxIcon.Asterisk);
                    }
                }
                else if (dialogResult == DialogResult.Cancel)
                {
                    // Cancel leaves the loop at once, and the caller sees false.
                    return false;
                }
            }
            while(!assayUnique);

			return true;
        }

        /// <summary>
        /// Shared by "save as" and format conversion, so both offer the same XML-first filter;
        /// FilterIndex 1 selects the xml entry.
        /// </summary>
        private static SaveFileDialog CreateSaveAssayAsDialog()
        {
            SaveFileDialog saveFileDialog1 = new SaveFileDialog();

            saveFileDialog1.Filter = "xml files (*.xml)|*.xml|All files (*.*)|*.*";
            saveFileDialog1.FilterIndex = 1;
            saveFileDialog1.Title = "Save Assay As";
            return saveFileDialog1;
        }
        #endregion
        #region Save project
         /// <summary>
         /// Saves only the active project window; nothing happens when there is none or when it is
         /// the free-assays window.
         /// </summary>
         private void mnSaveProject_Click(object sender, System.EventArgs e)
        {
            try
            {
                // Save active project current project only
                // This shuold save just the active project only
                ProjectWindow projectWin = SingletonEventManager.Instance.ActiveProjectWindow;
                if (projectWin != null && projectWin != this.freeAssays)
                {
                    SaveProject(projectWin);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// The assays inside the project are saved first and then the project file under a new
        /// name. Errors, including a missing active window, are swallowed.
        /// </summary>
        private void mnSaveProjectAs_Click(object sender, System.EventArgs e)
        {
            try
            {
                // Save active project current project only
                ProjectWindow projectWin = SingletonEventManager.Instance.ActiveProjectWindow;
                CProject projectObj = projectWin.ProjectObject;
                if (projectWin != null && projectWin != this.freeAssays)
                {
                    projectWin.SaveAssays();
                    SaveProjectAs(projectObj);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// The project's assays are saved before the project itself. If the project's own save
        /// returns false, the user is sent to the "save as" dialog.
        /// </summary>
        void SaveProject(ProjectWindow activeProjectWin)
        {
            activeProjectWin.SaveAssays();
            CProject projectObj = activeProjectWin.ProjectObject;
            if (!projectObj.SaveProject())
            {
                SaveProjectAs(projectObj);
            }
        }

        /// <summary>
        /// Saves the current project under a new name.
        /// The project will be saved and registered as a new project
        /// </summary>
        void SaveProjectAs(CProject projectObj)
        {
			// The dialog starts in the root of drive C and suggests the project name. It repeats
			// only when the chosen path belongs to a project that is already open; Cancel leaves
			// projUnique true and exits without saving.
			string filePath;
            System.Windows.Forms.SaveFileDialog saveFileDialog1 = new SaveFileDialog();
		
            saveFileDialog1.InitialDirectory = "C:\\" ;
            saveFileDialog1.Filter = "XML files (*.xml)|*.xml|All files (*.*)|*.*" ;
            saveFileDialog1.FilterIndex = 1 ;
            saveFileDialog1.Title = "Save Project As";
			bool projUnique;
			do
			{
				projUnique = true;
				saveFileDialog1.FileName = projectObj.ProjectName;
				if (saveFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
				{
					filePath = saveFileDialog1.FileName;
					projUnique = UniqueProjectPath(filePath);
					if (projUnique)
					{
						projectObj.SaveProjectAs(filePath);
					}
					else
					{ 
						MessageBox.Show("Project with that name already exist", MainWindow.POPUPCAPTION, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
					}
				}
			} while (!projUnique);
		}
        #endregion

        #region Close Assay or Project

        private void mnCloseAssay_Click(object sender, System.EventArgs e)
        {
            try
            {
                // Does nothing when no assay window is active. After closing, AssayList is called
                // and a full garbage collection is forced.
                if (activeAssayWindow != null)
                {
                    activeAssayWindow.Close();
                    AssayList();

                    System.GC.Collect();
                }
			}
            catch
			{
			}
		} // End mnCloseAssay_Click ===============================================================

		private void mnCloseProject_Click(object sender, System.EventArgs e)
		{
            try
            {
                // Only real projects are closed; the free-assays window is never closed here.
                ProjectWindow projectWin = SingletonEventManager.Instance.ActiveProjectWindow;
                CProject projectObj = projectWin.ProjectObject;
                if (projectWin != null && projectWin != this.freeAssays)
                {
                    string message = "Do you want to save your project before closing?";
                    // The save prompt appears only when the project is marked as edited. Answering
                    // No, or an unedited project, closes the window without saving.
                    if (projectObj.ProjectEdited)
                    {
                        // Ask user about saveing
                        if (MessageBox.Show(message, MainWindow.POPUPCAPTION, MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.Yes)
                        {
                            SaveProject(projectWin);
                        }
                    }
                    projectWin.Close();
                }
            }
            catch
            {
            }
        }
        #endregion

        #region Clone Assay

        /// <summary>
        /// Clones an assay to the active project.
        /// </summary>
        public CAssay CloneAssay(CAssay assay)
        {
            // Only for the active assay, text typed in the sequence editor is written into the
            // assay object first, so the clone includes it.
            if (assay == this.activeAssay)
            {
                activeAssayWindow.WriteSequenceInfoToAssay();
            }
            // This overload always clones into the free-assays window, whichever project holds the
            // source assay.
            return CloneAssay(assay, this.freeAssays);
        }

        /// <summary>
        /// Clones an assay to the specified project.
        /// </summary>
        public CAssay CloneAssay(CAssay assay, ProjectWindow project)
        {
            // The project object makes the copy, and a window is opened for it under the given
            // project window.
            CAssay cloned = project.ProjectObject.CloneAssay(assay);
            CreateWindowForAssay(cloned, project);
            return cloned;
        }

		/// <summary>
		/// Nothing happens when no assay is active. CloneAssay exceptions are not caught here.
		/// </summary>
		private void mnCloneAssay_Click(object sender, System.EventArgs e)
		{
			if (this.activeAssay != null)
			{
                CloneAssay(this.activeAssay);
			}
		}
        #endregion

        #region Add and remove assays from a project

        /// <summary>
        /// Adds a new assay to the active project window; the free-assays window and a missing
        /// project are skipped.
        /// </summary>
        private void mnAddNewAssay_Click(object sender, System.EventArgs e)
        {
            try
            {
                ProjectWindow projectWin = SingletonEventManager.Instance.ActiveProjectWindow;
			    if (projectWin != null && projectWin != this.freeAssays)
			    {
					projectWin.AddNewAssay();
				}
            }
            catch
            {
            }
        }

        /// <summary>
        /// The chosen file is added to the active project window. This handler does not check
        /// whether that window is the free-assays window, and any failure is swallowed.
        /// </summary>
        private void mnAddExistingAssay_Click(object sender, System.EventArgs e)
        {
            try
            {
                ProjectWindow projectWin = SingletonEventManager.Instance.ActiveProjectWindow;
			    string selectedFile;
			    if ((selectedFile = SaveOpenXMLPopup("Open File")) != "")
			    {
				    projectWin.AddExistingAssay(selectedFile);
				}
            }
            catch
            {
            }
		}

        /// <summary>
        /// Removes the active assay from the active project; it needs both a real project window
        /// and an active assay.
        /// </summary>
        private void mnRemoveAssay_Click(object sender, System.EventArgs e)
        {
            try
            {
                ProjectWindow projectWin = SingletonEventManager.Instance.ActiveProjectWindow;
                if (projectWin != null && projectWin != this.freeAssays && this.activeAssay != null)
                {
                    projectWin.RemoveAssay(this.activeAssay);
                }
            }
            catch
            {
            }
        }

        #endregion
        #region Assay menu event handlers and associated functions
        /// <summary>
        /// Menu states are recomputed each time the Assay menu opens, so they reflect the active
        /// window at that moment.
        /// </summary>
        private void mnAssay_Popup(object sender, System.EventArgs e)
        {
            UpdateAssayMenu();
        } // End mnAssay_Popup =====================================================================

        private void UpdateAssayMenu()
        {
            // This flag is true while the active assay is analyzing, so the Stop
            // item is enabled and the Run and batch items are disabled during analysis.
            bool isAnalyzing = activeAssay != null && activeAssay.Analyzing;

            if (activeAssayWindow != null)
            {
				// Exactly one of Stop and Run is enabled for an open assay window, depending on
				// whether the active assay is analyzing.
				mnStopAnalysis.Enabled = isAnalyzing;
				mnRunComplete.Enabled = !isAnalyzing;
                mnViewReport.Enabled = activeAssayWindow.EnableReportButton;
                mnViewRegions.Enabled = activeAssayWindow.ViewPCRRegionsEnabled;
                mnView.Enabled = activeAssayWindow.PrimerViewOptionsMenuEnabled;
                mnSetForwardPCRRegion.Enabled = activeAssayWindow.SetForwardPCRRegionEnabled;
                mnSetReversePCRRegion.Enabled = activeAssayWindow.SetReversePCRRegionEnabled;
                mnClearPCRRegion.Enabled = activeAssayWindow.ClearPCRRegionsEnabled;
                // Each parent submenu is enabled only if at least one of its child items is
                // enabled; the target region submenu follows the same rule.
                mnPCRRegions.Enabled = mnSetForwardPCRRegion.Enabled || mnSetReversePCRRegion.Enabled || mnClearPCRRegion.Enabled;
                mnSetTargetRegion.Enabled = activeAssayWindow.SetTargetRegionEnabled;
                mnClearTragetRegion.Enabled = activeAssayWindow.ClearTargetRegionEnabled;
                mnTargetRegion.Enabled = mnSetTargetRegion.Enabled || mnClearTragetRegion.Enabled;
                mnSetSeqPrimer.Enabled = activeAssayWindow.SetSeqPrimerEnabled;
                mnBiotinPCRPrimer.Enabled = activeAssayWindow.SetBiotinPCRPrimerEnabled;
                mnNoBiotinPCRPrimer.Enabled = activeAssayWindow.SetNoBiotinPCRPrimerEnabled;
                mnSetPCRPrimer.Enabled = activeAssayWindow.PCRPrimerMenuEnabled;
                mnZoomIn.Enabled = activeAssayWindow.ZoomMenuEnabled;
                // Zoom out always matches zoom in; the two size limits are checked in the click
                // handlers instead.
                mnZoomOut.Enabled = mnZoomIn.Enabled;
            }
            else
            {
				// With no assay window, the main items are disabled. Items not listed here, such
				// as Run and the PCR primer sub-items, keep their previous states.
				mnStopAnalysis.Enabled = false;
                mnViewReport.Enabled = false;
                mnView.Enabled = false;
				mnPCRRegions.Enabled = false;
				mnTargetRegion.Enabled = false;
                mnSetSeqPrimer.Enabled = false;
                mnSetPCRPrimer.Enabled = false;
                mnZoomIn.Enabled = false;
                mnZoomOut.Enabled = false;
            }

			// These four items are set whether or not an assay window exists; with no active assay
			// they are enabled.
			mnAlignPosition.Enabled = !isAnalyzing;
            mnCloneAssay.Enabled = !isAnalyzing;
            mnSetupBatch.Enabled = !isAnalyzing;
            mnRunBatch.Enabled = !isAnalyzing;
        }

        /// <summary>
        /// The complete design run is started on the active assay window with true as its argument;
        /// any error is swallowed.
        /// </summary>
        private void mnRunComplete_Click(object sender, System.EventArgs e)
        {
            try
            {
                if (activeAssayWindow != null)
                {
                    activeAssayWindow.StartCompleteDesign(true);
                }
            }
            catch
            {
            }
        }

        private void mnStopAnalysis_Click(object sender, System.EventArgs e)
        {
            try
            {
                if (activeAssayWindow != null)
                {
                    // The assay window's own stop handler is reused with the menu's sender and
                    // event arguments. The default settings item is enabled again afterwards, even
                    // when there is no assay window.
                    activeAssayWindow.OnStopClick(sender, e);
                }
                mnDefaultSettings.Enabled = true;
            }
            catch
            {
            }
        }

        /// <summary>
        /// A report window is opened for the active assay when it has results.
        /// </summary>
        private void mnViewReport_Click(object sender, System.EventArgs e)
        {
            if ((activeAssayWindow.AssayObject.Results != null) && (activeAssay != null))
            {
                Report report = new Report(activeAssay);
                report.Show();
            }
        }

        /// <summary>
        /// These region handlers forward the click to the handler with the same purpose in the
        /// active assay window, and do nothing when no window is active.
        /// </summary>
        private void mnSetReversePCRRegion_Click(object sender, System.EventArgs e)
        {
            if (activeAssayWindow != null)
            {
                activeAssayWindow.mnSetReversePCRRegion_Click(sender, e);
            }
        }

        private void mnSetForwardPCRRegion_Click(object sender, System.EventArgs e)
        {
            if (activeAssayWindow != null)
            {
                activeAssayWindow.mnSetForwardPCRRegion_Click(sender, e);
            }
        }

        private void mnClearPCRRegions_Click(object sender, System.EventArgs e)
        {
            if (activeAssayWindow != null)
            {
                activeAssayWindow.mnClearPCRRegions_Click(sender, e);
            }
        }

        private void mnSetTargetRegion_Click(object sender, System.EventArgs e)
        {
            if (activeAssayWindow != null)
            {
                activeAssayWindow.mnSetTarget_Click(sender, e);
            }
        }

        private void mnSetupBatch_Click(object sender, System.EventArgs e)
        {
            // The folder dialog starts at the last chosen batch folder, or in the user's Personal
            // folder if none has been set. Cancel keeps the previous BatchDirectory.
            FolderBrowserDialog dialog = new FolderBrowserDialog();
            if (BatchDirectory != null)
            {
                dialog.SelectedPath = BatchDirectory;
            }
            else
            {
                dialog.SelectedPath = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }
            dialog.ShowNewFolderButton = true;
            dialog.Description = "Batch Assay Design Results Folder";
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                BatchDirectory = dialog.SelectedPath;
            }
        }

        private void mnClearTargetRegion_Click(object sender, System.EventArgs e)
        {
            if (activeAssayWindow != null)
            {
                activeAssayWindow.mnClearTargetRegion_Click(sender, e);
            }
        }

        /// <summary>
        /// The three primer handlers report PyroException messages as warnings. Other exception
        /// types are not caught here.
        /// </summary>
        private void mnSetSequencingPrimer_Click(object sender, System.EventArgs e)
        {
            try
            {
                if (activeAssayWindow != null)
                {
                    activeAssayWindow.SetSequencingPrimer();
                }
            }
            catch (PyroException except)
            {
                MessageBox.Show(this, except.Message, MainWindow.POPUPCAPTION, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }

        private void mnBiotinPCRPrimer_Click(object sender, System.EventArgs e)
        {
            try
            {
                if (activeAssayWindow != null)
                {
                    // True asks for the biotinylated variant of the PCR primer, and the handler
                    // below passes false for the non-biotinylated one.
                    activeAssayWindow.SetPCRPrimer(true);
                }
            }
            catch (PyroException except)
            {
                MessageBox.Show(this, except.Message, MainWindow.POPUPCAPTION, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }

        private void mnNoBiotinPCRPrimer_Click(object sender, System.EventArgs e)
        {
            try
            {
                if (activeAssayWindow != null)
                {
                    activeAssayWindow.SetPCRPrimer(false);
                }
            }
            catch (PyroException except)
            {
                MessageBox.Show(this, except.Message, MainWindow.POPUPCAPTION, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }

        /// <summary>
        /// Opens the active assay window's alignment dialog; exceptions are swallowed.
        /// </summary>
        private void mnAlignPositions_Click(object sender, System.EventArgs e)
        {
            try
            {
                if (activeAssayWindow != null)
                {
                    activeAssayWindow.ShowAlignDialog();
                }
            }
            catch
            {
            }
        }
        #endregion
        #region View menu functions and event handlers

        /// <summary>
        /// Toggles the graph flag to the opposite of the menu item's current check state; the
        /// item's Checked value itself is not changed here. With no active assay the resulting
        /// exception is swallowed.
        /// </summary>
        private void mnFreeEnergy_Click(object sender, System.EventArgs e)
        {
            try
            {
                if (mnFreeEnergy.Checked)
                {
                    activeAssay.GibbsGraphChecked = false;
                }
                else
                {
                    activeAssay.GibbsGraphChecked = true;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Same toggling as the free energy item, applied to the melting temperature graph flag.
        /// </summary>
        private void mnMeltingTemp_Click(object sender, System.EventArgs e)
        {
            try
            {
                if (mnMeltingTemp.Checked)
                {
                    activeAssay.MeltTempGraphChecked = false;
                }
                else
                {
                    activeAssay.MeltTempGraphChecked = true;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Same toggling pattern, applied to the active assay's PCR regions display flag.
        /// </summary>
        private void mnViewRegions_Click(object sender, System.EventArgs e)
        {
            try
            {
                if (mnViewRegions.Checked)
                {
                    this.activeAssay.PCRRegionsChecked = false;
                }
                else
                {
                    this.activeAssay.PCRRegionsChecked = true;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Grows the primer view font by one point while it is under 18 points, keeping the family.
        /// For example, 10 becomes 11 and 18 stays 18; a fractional 17.5 becomes 18.5.
        /// </summary>
        private void mnZoomIn_Click(object sender, System.EventArgs e)
        {
            try
            {
                if (activeAssayWindow != null)
                {
                    Font font = activeAssayWindow.PrimerView.Font;
                    if (font.SizeInPoints < 18)
                    {
                        float size = font.SizeInPoints + 1;
                        activeAssayWindow.PrimerView.Font = new Font(font.FontFamily, size);
                        activeAssayWindow.PrimerView.Refresh();
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Shrinks the font by one point while it is above 6 points. For example, 7 becomes 6, and
        /// 6 is left as it is.
        /// </summary>
        private void mnZoomOut_Click(object sender, System.EventArgs e)
        {
            try
            {
                if (activeAssayWindow != null)
                {
                    Font font = activeAssayWindow.PrimerView.Font;
                    if (font.SizeInPoints > 6)
                    {
                        float size = font.SizeInPoints - 1;
                        activeAssayWindow.PrimerView.Font = new Font(font.FontFamily, size);
                        activeAssayWindow.PrimerView.Refresh();
                    }
                }
            }
            catch
            {
            }
        }
        #endregion

        #region Panel event handlers
        /// <summary>
        /// Sets which panel fields can be edited, based on whether the active assay has template
        /// sequence text. The input fields are enabled only while no analysis is running.
        /// </summary>
        private void SetEnabledTextFields()
        {
            if (activeAssay.Sequence.TemplateSequence.Length > 0)
            {
                this.CompleteForwardPCRPrimerTextBox.Enabled = true;
                this.CompleteReversePCRPrimerTextBox.Enabled = true;
                // The sequence primer box is disabled while no PCR primer carries the biotin,
                // since that type is chosen through the selection dialog.
                if (activeAssay.BiotinylatedPrimer == PrimerType.None)
                {
                    this.CompleteSequencePrimerTextBox.Enabled = false;
                }       
                else
                {
                    this.CompleteSequencePrimerTextBox.Enabled = true;
                }
                bool isNotAnalyzing = !activeAssay.Analyzing;
                tbPolyName.Enabled = isNotAnalyzing;
                tbPosition.Enabled = isNotAnalyzing;
                tbVariation.Enabled = isNotAnalyzing;
                cbAlleles.Enabled = isNotAnalyzing;
                lblTarget.Enabled = isNotAnalyzing;
            }

            else
            {
                this.CompleteForwardPCRPrimerTextBox.Enabled = false;
                this.CompleteReversePCRPrimerTextBox.Enabled = false;
                this.CompleteSequencePrimerTextBox.Enabled = false;
                this.PolyNameTextBox.Enabled = false;

                // With no sequence, the arrow pictures go back to fixed entries of the image
                // lists: images 0 and 1 of the PCR arrow list and image 2 of the sequence arrow
                // list.
                this.pbCompleteForwardPCRPrimer.Image = imlLargePCRArrows.Images[0];
                this.pbCompleteReversePCRPrimer.Image = imlLargePCRArrows.Images[1];
                this.pbCompleteSequencePrimer.Image = imlLargeSequenceArrows.Images[2];
            }
        }

		/// <summary>
		/// Adds the active primer set to the result list using the chosen sort order and the unique
		/// sequencing primer option. The sign of the returned value tells whether the set was new
		/// or a duplicate.
		/// </summary>
		private void lblSave_Click(object sender, System.EventArgs e)
		{
			try
			{
				if (this.activeAssay.ActivePrimerSet != null)
				{
					int result = activeAssay.AddActivePrimerSetToList(ConvertSortOrder(cboSortOrder.SelectedItem.ToString()),
						cbUniqueSeqPrimer.Checked);
					
					// A non-negative result is the index of an identical set that already exists;
					// it is scrolled into view and reported by its Id.
					if (result >= 0)
					{
						PrimerSet newPset = (PrimerSet) activeAssay.Results.CombinationResults[result];
						plPCRandSeqPrimersList.EnsureVisible(newPset);
						MessageBox.Show("The new primer set already exists in result list as #" + newPset.Id,
							MainWindow.POPUPCAPTION, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
					}
                    else
                    {
                        try
                        {
                            // A negative result encodes the new set's index as -1 - result. For
                            // example, -3 maps to index 2, and -1 maps to index 0.
                            plPCRandSeqPrimersList.EnsureVisible(
                                (PrimerSet)activeAssay.Results.CombinationResults[-1 - result]);
                        }
                        catch{}
                    }
				}
			}
			catch
			{
			}
		}

        /// <summary>
        /// Clears the active primer set by setting it to null, but only while the forward PCR
        /// primer field is enabled.
        /// </summary>
        private void lblNew_Click(object sender, System.EventArgs e)
        {
            try
            {
                // As it is implemented now new primer sets are added to an already existing list. There will never be  need to
				// clear the list
                if (this.tbCompleteForwardPCRPrimer.Enabled)
                {
                    activeAssay.SetActivePrimerSet(null);
                }
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// The biotin choice can be made only while no sequencing primer is active and the forward
        /// primer field is enabled. The selection dialog opens just below and to the left of the
        /// mouse pointer.
        /// </summary>
        private void lblBio_Click(object sender, System.EventArgs e)
        {
			try
			{
				if (activeAssay.ActiveSequencingPrimer == null)
				{
					if (this.tbCompleteForwardPCRPrimer.Enabled)
					{
						primerSetSelection = new PrimerSetSelection();
						primerSetSelection.Left = System.Windows.Forms.Control.MousePosition.X - 48;
						primerSetSelection.Top = System.Windows.Forms.Control.MousePosition.Y + 5;
						DialogResult result = primerSetSelection.ShowDialog(this.lblNew);

						// Ignore means no biotinylated primer, No means the forward primer and OK
						// means the reverse primer. Yes, or any other result, leaves the current
						// choice unchanged.
						switch (result)
						{
							case DialogResult.Ignore:
								activeAssay.BiotinylatedPrimer = PrimerType.None;
								break;
							case DialogResult.No:
								activeAssay.BiotinylatedPrimer = PrimerType.ForwardPCRPrimer;
								break;
							case DialogResult.OK:
								activeAssay.BiotinylatedPrimer = PrimerType.ReversePCRPrimer;
								break;
							case DialogResult.Yes:
								break;
						}
                        // Field enabled states are recomputed because the biotin choice controls
                        // the sequencing primer box, and the score label's background is cleared.
                        SetEnabledTextFields();
                    	lblCompleteScore.BackColor = Color.Transparent;
					}
				}
			}
			catch
			{
			}
        }
        #endregion Panel event handlers
        #region Help menu event handlers

        private void mnShowHelp_Click(object sender, System.EventArgs e)
        {
            try
            {
                // Opens the help file named by the window's help provider namespace; errors are
                // swallowed.
                Help.ShowHelp(this, mainWindowHelpProvider.HelpNamespace);
            }
            catch
            {
            }
        }

        private void mnShowAbout_Click(object sender, System.EventArgs e)
        {
            try
            {
                // Each About request builds a new modal About window and keeps the reference in
                // aboutWindow.
                aboutWindow = new About();
                
                aboutWindow.ShowDialog();
            }
            catch
            {
            }
        }
        #endregion

		private void mnDefaultSettings_Click(object sender, System.EventArgs e)
		{
            try
            {
                // The default settings dialog edits the free-assays window's project object and is
                // shown modally; Activate runs after the dialog has closed.
                AssaySettings defaultSettingsWindow = new AssaySettings(freeAssays.ProjectObject, false);
                
                defaultSettingsWindow.ShowDialog();
                defaultSettingsWindow.Activate();
            }
            catch
            {
            }
		}

        private void mnCut_Click(object sender, EventArgs e)
        {
            try
            {
                // Cut works on whichever control last had focus, as tracked by the event manager.
                // Controls other than a TextBox or ExtendedRichTextBox are ignored.
                object obj = SingletonEventManager.Instance.LastFocusedObject;
                if (obj is TextBox)
                {
                    ((TextBox) obj).Cut();
                }
                else if (obj is Telvonix.Gui.Controls.ExtendedRichTextBox)
                {
                    ((Telvonix.Gui.Controls.ExtendedRichTextBox) obj).Cut();
                }
            }
            catch
            {
            }
        }
        #endregion
	} // End MainWindow ==========================================================================
}
