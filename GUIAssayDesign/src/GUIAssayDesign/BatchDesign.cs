/*
 * Runs primer design for each assay in a collection on a background thread and shows the progress
 * in a modal window. The constructor builds the worker thread, and the Shown event starts it.
 * RunBatch takes the shared analysis mutex before RunBatchAssays walks the list. Each assay is
 * designed, sorted and saved as XML into BatchDirectory, and its window is then closed or left
 * open. Worker code reaches the controls only through Invoke, and the design events go to
 * OnDesignComplete and OnDesignFailed through InvokeProxy wrappers. The static batchStatus ties
 * the stop button, OnClosing and ReportBatchEnd together: RUNNING, then STOPPING on a stop, then
 * STOPPED once the end has been reported and the log offered for saving.
 */
using System;
using System.Drawing;
using System.IO;
using System.Runtime;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;
using System.Globalization;

using FrameworkAssayDesign;
using Telvonix.SequenceFramework.Sequence;
using Telvonix.SequenceFramework.Analysis;
using Telvonix.SequenceFramework.Exceptions;
using Telvonix.Gui.Controls;
using Telvonix.SequenceFramework;

namespace GUIAssayDesign
{
    public class BatchDesign : Form
    {
        private ProgressBar prgAnalysis;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// RUNNING while assays are processed, STOPPING from a stop request until the end is
        /// reported, and STOPPED afterwards; OnClosing decides by it whether the window may close.
        /// </summary>
        private enum Status {RUNNING, STOPPING, STOPPED};
        MainWindow _mainWindow;
        
        private TextBox txtStatus;
        private PyroButton btClose;
        private Label logLabel;
        private GroupBox groupBox1;
        /// <summary>
        /// The assays to design, read by index from the worker thread; the loop re-reads its Count
        /// on every pass.
        /// </summary>
        private CAssayCollection assaylist;

        private string batchDirectory;
        private PyroButton btRunning;
        private PyroButton btSaveLog;
        private ToolTip toolTipBatch;
        /// <summary>
        /// Folder that receives each saved assay XML and that the log save dialog opens in.
        /// </summary>
        public string BatchDirectory
        {
            get
            {
                return batchDirectory;
            }
            set
            {
                batchDirectory = value;
            }
        }
        /// <summary>
        /// This is static, so every BatchDesign shares one status. The constructor resets it to
        /// RUNNING.
        /// </summary>
        private static Status batchStatus;
        /// <summary>
        /// Set only when the user confirms closing during a run; ReportBatchEnd then closes the
        /// window itself.
        /// </summary>
        private bool _closeWindowOnBatchFinish;

        /// <summary>
        /// Runs RunBatch; StopBatch aborts it, and ShowDialog aborts it again when the dialog
        /// returns.
        /// </summary>
        private Thread _batchThread;

        public BatchDesign(MainWindow mainWindow, CAssayCollection assays, String batchDirectory)
        {
            InitializeComponent();
            _mainWindow = mainWindow;
            assaylist = assays;
            this.BatchDirectory = batchDirectory;
            btClose.Enabled = true;
            // Saving the log is enabled only by ReportBatchEnd, once the log text is complete.
            btSaveLog.Enabled = false;
            BatchDesign.batchStatus = Status.RUNNING;

			_batchThread = new Thread( new ThreadStart(RunBatch) );
            _batchThread.Name = "batchThread";
            // Below-normal priority lets the UI thread be scheduled ahead of the design work.
            _batchThread.Priority = ThreadPriority.BelowNormal;
            // Started only once the form is shown, because the worker calls Invoke on this form
            // right away and that needs a window handle.
            Shown += delegate(object sender, EventArgs ea) { _batchThread.Start(); };
        }

        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }
        /// <summary>
        /// Layout from the form designer. btRunning has no click handler and is only hidden by
        /// ReportBatchEnd, while btClose calls StopBatch under its "Stop Batch" tooltip.
        /// </summary>
        private void InitializeComponent()
        {
			this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BatchDesign));
            this.prgAnalysis = new System.Windows.Forms.ProgressBar();
            this.txtStatus = new System.Windows.Forms.TextBox();
            this.btClose = new Telvonix.Gui.Controls.PyroButton();
            this.logLabel = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.btSaveLog = new Telvonix.Gui.Controls.PyroButton();
            this.btRunning = new Telvonix.Gui.Controls.PyroButton();
            this.toolTipBatch = new System.Windows.Forms.ToolTip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.btClose)).BeginInit();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.btSaveLog)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btRunning)).BeginInit();
            this.SuspendLayout();
            // 
            // prgAnalysis
            // 
            this.prgAnalysis.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.prgAnalysis.Location = new System.Drawing.Point(8, 296);
            this.prgAnalysis.Name = "prgAnalysis";
            this.prgAnalysis.Size = new System.Drawing.Size(424, 23);
            this.prgAnalysis.TabIndex = 0;
            // 
            // txtStatus
            // 
            this.txtStatus.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.txtStatus.BackColor = System.Drawing.SystemColors.Window;
            this.txtStatus.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.txtStatus.Location = new System.Drawing.Point(8, 48);
            this.txtStatus.Multiline = true;
            this.txtStatus.Name = "txtStatus";
            this.txtStatus.ReadOnly = true;
            this.txtStatus.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtStatus.Size = new System.Drawing.Size(520, 224);
            this.txtStatus.TabIndex = 4;
            // 
            // btClose
            // 
            this.btClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btClose.AnimatedImage = ((System.Drawing.Image)(resources.GetObject("btClose.AnimatedImage")));
            this.btClose.BackColor = System.Drawing.SystemColors.Window;
            this.btClose.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btClose.Image = ((System.Drawing.Image)(resources.GetObject("btClose.Image")));
            this.btClose.InactiveImage = ((System.Drawing.Image)(resources.GetObject("btClose.InactiveImage")));
            this.btClose.Location = new System.Drawing.Point(496, 296);
            this.btClose.MouseDownImage = ((System.Drawing.Image)(resources.GetObject("btClose.MouseDownImage")));
            this.btClose.MouseUpImage = ((System.Drawing.Image)(resources.GetObject("btClose.MouseUpImage")));
            this.btClose.Name = "btClose";
            this.btClose.Size = new System.Drawing.Size(36, 33);
            this.btClose.TabIndex = 65;
            this.btClose.TabStop = false;
            this.toolTipBatch.SetToolTip(this.btClose, "Stop Batch");
            this.btClose.Click += new System.EventHandler(this.btClose_Click);
            // 
            // logLabel
            // 
            this.logLabel.Location = new System.Drawing.Point(8, 8);
            this.logLabel.Name = "logLabel";
            this.logLabel.Size = new System.Drawing.Size(202, 18);
            this.logLabel.TabIndex = 66;
            this.logLabel.Text = "Batch Design Output";
            this.logLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.BackColor = System.Drawing.SystemColors.Window;
            this.groupBox1.Controls.Add(this.btSaveLog);
            this.groupBox1.ForeColor = System.Drawing.SystemColors.WindowText;
            this.groupBox1.Location = new System.Drawing.Point(0, 280);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(552, 56);
            this.groupBox1.TabIndex = 68;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Batch Progress";
            // 
            // btSaveLog
            // 
            this.btSaveLog.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btSaveLog.AnimatedImage = ((System.Drawing.Image)(resources.GetObject("btSaveLog.AnimatedImage")));
            this.btSaveLog.BackColor = System.Drawing.SystemColors.Window;
            this.btSaveLog.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btSaveLog.Image = ((System.Drawing.Image)(resources.GetObject("btSaveLog.Image")));
            this.btSaveLog.InactiveImage = ((System.Drawing.Image)(resources.GetObject("btSaveLog.InactiveImage")));
            this.btSaveLog.Location = new System.Drawing.Point(456, 16);
            this.btSaveLog.MouseDownImage = ((System.Drawing.Image)(resources.GetObject("btSaveLog.MouseDownImage")));
            this.btSaveLog.MouseUpImage = ((System.Drawing.Image)(resources.GetObject("btSaveLog.MouseUpImage")));
            this.btSaveLog.Name = "btSaveLog";
            this.btSaveLog.Size = new System.Drawing.Size(36, 33);
            this.btSaveLog.TabIndex = 70;
            this.btSaveLog.TabStop = false;
            this.toolTipBatch.SetToolTip(this.btSaveLog, "Save Log as Text File");
            this.btSaveLog.Click += new System.EventHandler(this.btSaveLog_Click);
            // 
            // btRunning
            // 
            this.btRunning.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btRunning.AnimatedImage = ((System.Drawing.Image)(resources.GetObject("btRunning.AnimatedImage")));
            this.btRunning.BackColor = System.Drawing.SystemColors.Control;
            this.btRunning.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btRunning.Image = ((System.Drawing.Image)(resources.GetObject("btRunning.Image")));
            this.btRunning.InactiveImage = ((System.Drawing.Image)(resources.GetObject("btRunning.InactiveImage")));
            this.btRunning.Location = new System.Drawing.Point(496, 8);
            this.btRunning.MouseDownImage = ((System.Drawing.Image)(resources.GetObject("btRunning.MouseDownImage")));
            this.btRunning.MouseUpImage = ((System.Drawing.Image)(resources.GetObject("btRunning.MouseUpImage")));
            this.btRunning.Name = "btRunning";
            this.btRunning.Size = new System.Drawing.Size(36, 33);
            this.btRunning.TabIndex = 69;
            this.btRunning.TabStop = false;
            // 
            // BatchDesign
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size(536, 334);
            this.Controls.Add(this.btRunning);
            this.Controls.Add(this.logLabel);
            this.Controls.Add(this.btClose);
            this.Controls.Add(this.txtStatus);
            this.Controls.Add(this.prgAnalysis);
            this.Controls.Add(this.groupBox1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "BatchDesign";
            this.Text = "Batch Design Progress";
            ((System.ComponentModel.ISupportInitialize)(this.btClose)).EndInit();
            this.groupBox1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.btSaveLog)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btRunning)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// This hides Form.ShowDialog with new, so the abort in the finally runs only when the
        /// method is called through a BatchDesign reference, not through a Form-typed one.
        /// </summary>
        public new DialogResult ShowDialog()
        {
            try
            {
                return base.ShowDialog();
            }
            finally
            {
                // Whatever way the dialog ends, the worker is aborted so it does not outlive the
                // window.
                _batchThread.Abort();
            }
        }

        /// <summary>
        /// Calls from the worker are redirected to the UI thread with Invoke, which waits until the
        /// text has been added.
        /// </summary>
        private void AppendStatus(string msg)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(delegate() { AppendStatus(msg); }));
                return;
            }
            // On the UI thread the text is appended and the caret is moved to the end, so the box
            // scrolls to the newest line.
            txtStatus.AppendText(msg);
            txtStatus.SelectionStart = txtStatus.Text.Length;
            txtStatus.ScrollToCaret();
        }

        private void RunBatch()
        {
            // Tries the lock without waiting first, so the log only says "Waiting" when another
            // analysis really holds it.
            bool imediateLockObtained = MainWindow.AnalysisLock.WaitOne(0, false);

            if (!imediateLockObtained)
            {
                // The notice is written straight to the box through Invoke. The worker then blocks
                // on WaitOne with no time limit until the other analysis releases the mutex.
                this.Invoke(new MethodInvoker(delegate() { txtStatus.AppendText("Waiting for queued analysis"); }));
                MainWindow.AnalysisLock.WaitOne();
            }
            // An abort is caught here so it is not logged as an error, though the runtime raises
            // it again when the catch block ends. Other exceptions are written to ErrorLog and the
            // thread ends.
            try
            {
                RunBatchAssays();
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception ex)
            {
                ErrorLog.LogException("Batch thread caught", ex);
            }
            finally
            {
                // The mutex is owned by this thread, so it must be released here on the same
                // thread. The finally also runs after an abort.
                MainWindow.AnalysisLock.ReleaseMutex();
            }
        }

        private void RunBatchAssays()
        {
            // Invoke runs this synchronously on the UI thread, so the start line and the bar range
            // are set before the first assay is taken.
            this.Invoke(new MethodInvoker(delegate() {
                // Uses the fixed en-US long date pattern, so the log text does not depend on the
                // user's culture.
                DateTimeFormatInfo dfi = new CultureInfo("en-US", false).DateTimeFormat;
                string content = ("Batch design started " 
                    + System.DateTime.Now.ToString("F", dfi) + ".\r\n\r\n");
                txtStatus.AppendText(content);

                prgAnalysis.Minimum = 0;
                // Maximum is taken from the count at the start, and each pass of the loop moves
                // the bar by one.
                prgAnalysis.Maximum = assaylist.Count;}));

            // Each handler is wrapped once, and the same instance is used for every += and -=
            // below, since removing an event handler needs a delegate equal to the one that was
            // added.
            AssayHandler designCompleteDelegate = InvokeProxy.
                Proxy(this, new AssayHandler(OnDesignComplete));
            AssayHandler designFailedDelegate = InvokeProxy.
                Proxy(this, new AssayHandler(OnDesignFailed));
            try
            {
                // The index advances only on a skipped, failed or left-open assay. After a window
                // is closed it stays put, so the next assay must take this index in assaylist, or
                // the same assay is designed again.
                for (int i = 0; i < assaylist.Count && batchStatus == Status.RUNNING; )
                {
                    // The loop ends at the end of the list, or when batchStatus leaves RUNNING,
                    // which StopBatch sets before it aborts the thread.
                    CAssay assay = assaylist[i];

                    assay.PrimerDesignComplete += designCompleteDelegate;
                    assay.PrimerDesignFailed += designFailedDelegate;
                    try
                    {

                        // Empty assays are not designed; they are logged and passed over by moving
                        // the index on.
                        if (!assay.Empty())
                            i = BatchAnalyzeAssay(i, assay);
                        else
                        {
                            AppendStatus("\r\nSkipped empty or unintelligible assay '" +
                                assay.AssayName
                                + "'.\r\n");
                            ++i;
                        }
                    }
                    finally
                    {
                        // Detached in finally so the handlers never stay attached to an assay
                        // after its turn, even after an abort.
                        assay.PrimerDesignComplete -= designCompleteDelegate;
                        assay.PrimerDesignFailed -= designFailedDelegate;
                    }

                    // The bar moves one step on every pass, whether the assay was designed,
                    // skipped or failed, so with three passes the bar stands at 3.
                    this.Invoke(new MethodInvoker(delegate()
                    {
                        prgAnalysis.Increment(1);
                        txtStatus.SelectionStart = txtStatus.Text.Length;
                        txtStatus.ScrollToCaret();
                    }));
                }
            }
            catch (ThreadAbortException)
            {
                // After an abort the end is reported from here. The runtime raises the abort again
                // when this catch ends, so the ReportBatchEnd call below runs only when the loop
                // finishes normally, and RunBatch swallows the repeated abort.
                batchStatus = Status.STOPPING;
                this.ReportBatchEnd();
            }
            this.ReportBatchEnd();
        }

        private void ReportBatchEnd()
        {
            // Called from the worker, the method re-enters itself on the UI thread, and the worker
            // waits until it is done, including the save dialog.
            if (InvokeRequired)
            {
                this.Invoke(new MethodInvoker(delegate { this.ReportBatchEnd(); }));
                return;
            }
            DateTimeFormatInfo dfi = new CultureInfo("en-US", false).DateTimeFormat;
            string str = System.DateTime.Now.ToString("F", dfi);
            // STOPPING is set only by StopBatch or the abort handler, so any other end is reported
            // as finished.
            if (batchStatus == Status.STOPPING)
                this.AppendStatus("==== Batch stopped " + str + ", all above results saved ====\r\n\r\n");
            else
                this.AppendStatus("Batch finished " + str + ".");
            // Once STOPPED, OnClosing lets the window close. With _closeWindowOnBatchFinish set,
            // the close after the log prompt then goes through.
            batchStatus = Status.STOPPED;
			btRunning.Visible = false;
            btClose.Enabled = false;
            btSaveLog.Enabled = true;
            // SaveLog shows a modal file dialog, so the window cannot close itself until the user
            // saves or cancels.
            SaveLog();
            this.Refresh();
            if (_closeWindowOnBatchFinish)
                base.Close();
        }

        /// <summary>
        /// Returns the index the batch loop uses next: n when the assay's window was closed, and n
        /// + 1 when the window was left open or the design threw.
        /// </summary>
        private int BatchAnalyzeAssay(int n, CAssay assay)
        {
            try
            {
                this.AppendStatus("\r\nDesign of '" + assay.AssayName + "' started.\r\n");
                // Invoke on the main window blocks until the assay window has been activated, so
                // the design below starts only after that.
                _mainWindow.Invoke(new MethodInvoker(delegate() { _mainWindow.ActivateAssayWindow(assay); }));

                // Unlocked primers are cleared before each run in the batch.
                PrepareToRunBatchAssay(assay);
                // RunComplete runs here on the worker thread, after the window activation and
                // before the sort.
                assay.RunComplete();

                // Results are sorted by the assay's own sort order and filter before saving, with
                // the sort order cast to the analysis SortOrder type.
                assay.SortPrimerSetResults((Telvonix.SequenceFramework.Analysis.SortOrder)assay.SortOrder, assay.Filter);

                // The assay name becomes the file name inside BatchDirectory. UniqueXMLName adds "
                // ver N" so an earlier file is not overwritten, and ".xml" is appended here.
                string xmlname = UniqueXMLName(Path.Combine(this.BatchDirectory, assay.AssayName));

                assay.SaveAssayAs(xmlname + ".xml");
                this.AppendStatus("Assay saved to " + xmlname + ".xml\r\n\r\n");
                // A set scoring at least 40 has its window closed and keeps the index. Otherwise
                // the window stays open and the index moves past this assay.
                if (null != assay.ActivePrimerSet &&
                    assay.ActivePrimerSet.Score >= Scoring.QLowMin)
                    _mainWindow.Invoke(new MethodInvoker(delegate() { _mainWindow.CloseAssayWindow(assay); }));
                else
                {
                    this.AppendStatus("(Assay left open due to discard quality)\r\n\r\n");
                    ++n;
                }
            }
            catch (Exception ex)
            {
                // Any error is passed on as a design failure while the handlers are still
                // attached, so it is logged and the batch goes on to the next assay.
                assay.SignalDesignFailed(ex.Message);
                ++n;
            }
            return n;
        }

        /// <summary>
        /// Both design handlers write to txtStatus directly, so they must run on the UI thread.
        /// </summary>
        public void OnDesignFailed(CAssay assay, EventArgs e)
        {
            // The cast requires the failure args to be PyroExceptionArgs; any other EventArgs
            // throws InvalidCastException here.
            PyroExceptionArgs args = (PyroExceptionArgs)e;

            this.txtStatus.AppendText("'" + assay.AssayName + "':  " + args.errorMessage + "\r\n");
        }

        public void OnDesignComplete(CAssay assay, EventArgs e)
        {
            string report = "\r\n'" + assay.AssayName + "' done.\r\n";
            // Without a final primer set, only the "done" line is written.
            if (null != assay.Results.FinalPrimerSet)
            {
                // Math.Round rounds halves to even, so a score of 72.5 looks up 72 and a score of
                // 73.5 looks up 74.
                report += "  Best primer set:\r\n";
                // The score is rounded to the nearest whole number before its quality name is
                // looked up.
                report += "    Quality: " + Scoring.GetQualityName((int)Math.Round(assay.Results.FinalPrimerSet.Score)) + "\r\n";
				
                string fwdDesignation = "Forward";
                string revDesignation = "Reverse";

                // The tab counts pad labels of different length so the three primer sequences
                // start in the same column.
                Tabulator tab = Tabulator.NO_TAB;
                // Whenever the biotinylated primer is not the reverse primer, the forward primer
                // is labelled as biotinylated.
                if (assay.Results.FinalPrimerSet.BiotinylatedPrimer == assay.Results.FinalPrimerSet.PCRPrimers.ReversePrimer)
                {
                    revDesignation = "Reverse (biotinylated)";
                    tab = Tabulator.REV_TAB;
                }
                else
                {
                    fwdDesignation = "Forward (biotinylated)";
                    tab = Tabulator.FWD_TAB;
                }

                String forwardPrimerTab = "\t\t";
                String reversePrimerTab = "\t";
                String sequencingPrimerTab = "\t";
                // With the reverse primer biotinylated, the lines get three tabs after "Forward
                // primer:", one after "Reverse (biotinylated) primer:" and two after "Sequencing
                // primer:". With the forward primer biotinylated they get one, three and two.
                switch (tab)
                {
                    case Tabulator.FWD_TAB:
                        forwardPrimerTab = "\t";
                        reversePrimerTab = "\t\t\t";
                        sequencingPrimerTab = "\t\t";
                        break;
                    case Tabulator.REV_TAB:
                        forwardPrimerTab = "\t\t\t";
                        sequencingPrimerTab = "\t\t";
                        break;
                    case Tabulator.NO_TAB:
                    default:
                        break;
                }
                report += "    " + fwdDesignation + " primer:" + forwardPrimerTab + assay.Results.FinalPrimerSet.PCRPrimers.ForwardPrimer.ToString() + "\r\n";
                report += "    " + revDesignation + " primer:" + reversePrimerTab + assay.Results.FinalPrimerSet.PCRPrimers.ReversePrimer.ToString() + "\r\n";
                report += "    Sequencing primer:" + sequencingPrimerTab + assay.Results.FinalPrimerSet.SequencingPrimer.ToString() + "\r\n";

                // Genotyping and SQA assays label the S2A representation as the sequence to
                // analyze; every other type labels it as the target region.
                if (assay.ApplicationType == AssayType.Genotyping || assay.ApplicationType == AssayType.SQA)
                    report += "    Sequence to analyze:\t" + assay.Results.FinalPrimerSet.SequencingPrimer.S2A.Representation + "\r\n";
                else
                    report += "    Target region:\t" + assay.Results.FinalPrimerSet.SequencingPrimer.S2A.Representation + "\r\n";                
                report += "\r\n";
            }

            this.txtStatus.AppendText(report);
        }

        private void StopBatch()
        {
			// Runs on the UI thread, from the button or from OnClosing; disabling btClose blocks a
			// second stop request from the button.
			btClose.Enabled = false;
            this.txtStatus.AppendText("\r\n\r\n==== ABORTING BATCH, please wait ==== \r\n\r\n");
            // Set before the abort so ReportBatchEnd writes the "stopped" message instead of
            // "finished".
            batchStatus = Status.STOPPING;
            // Abort raises ThreadAbortException in the worker. The catch in RunBatchAssays then
            // reports the end, and RunBatch releases the mutex.
            _batchThread.Abort();
        }

        private void btClose_Click(object sender, EventArgs e)
        {
            StopBatch();
        }

        /// <summary>
        /// While RUNNING the close is always cancelled. A confirmed stop closes the window later
        /// from ReportBatchEnd. While STOPPING the close is refused until the worker thread has
        /// ended.
        /// </summary>
        protected override void OnClosing(CancelEventArgs args)
        {
            switch (batchStatus)
            {
                case Status.RUNNING:
                    args.Cancel = true;
                    if (MessageBox.Show("Closing this window will abort the current batch", "Abort Batch", 
                        MessageBoxButtons.OKCancel) == DialogResult.OK)
                    {
                        _closeWindowOnBatchFinish = true;
                        StopBatch();
                    }
                    break;
                case Status.STOPPING:
                    // A further close is refused while the worker is alive; once it has ended, the
                    // close goes through without a prompt.
                    if (_batchThread.IsAlive)
                    {
                        args.Cancel = true;
                        MessageBox.Show(this, "Please wait for the batch to terminate before closing this window", 
                            "Abort Batch", MessageBoxButtons.OK);
                    }
                    break;
                default:
                    // In STOPPED the close proceeds and the main window is brought to the front.
                    _mainWindow.Activate();
                    break;
            }
        }

        /// <summary>
        /// Used both at the end of a batch and from btSaveLog; it writes the whole text box
        /// contents to the chosen file.
        /// </summary>
        public bool SaveLog()
        {
            SaveFileDialog sfd = new SaveFileDialog();
            bool saveLogSuccess = true;
            // Asks again after a failed write. Only Cancel gives up. Returns true only after the
            // text has been written.
            do
            {
                saveLogSuccess = false;
                sfd.FileName = "Batch Log.txt";
                sfd.Filter = "Assay Design Log files (*.txt)|*.txt|All files (*.*)|*.*";
                sfd.FilterIndex = 1;
                sfd.RestoreDirectory = true;
                sfd.CheckPathExists = true;
                sfd.Title = "Save Batch Design Log As";
                sfd.InitialDirectory = this.BatchDirectory;

                // A result other than OK or Cancel leaves saveLogSuccess false, and the dialog is
                // shown again.
                DialogResult dlgResult = sfd.ShowDialog();
                if (dlgResult == DialogResult.OK)
                {
                    try
                    {
                        StreamWriter w = File.CreateText(sfd.FileName);
                        w.Write(txtStatus.Text);
                        w.Flush();
                        w.Close();
                        saveLogSuccess = true;
                    }
                    catch (Exception ex)
                    {
                        // The error message is shown, and the loop reopens the dialog.
                        MessageBox.Show(ex.Message);
                    }
                }
                else if (dlgResult == DialogResult.Cancel)
                {
                    return false;
                }
            } while (!saveLogSuccess);
            return true;
        }

        private void btSaveLog_Click(object sender, EventArgs e)
        {
            this.SaveLog();
        }


        /// <summary>
        /// Returns the name without ".xml". For example, if "A.xml" and "A ver 1.xml" both exist,
        /// the result is "A ver 2".
        /// </summary>
        public string UniqueXMLName(string suggestion)
        {
            // The versioned names are checked only when the plain name is already taken, and
            // numbering starts at 1.
            int iNum = 1;
            if (!File.Exists(suggestion + ".xml"))
                return suggestion;
            while (File.Exists(suggestion + " ver " + iNum.ToString() + ".xml"))
                ++iNum;
            return suggestion + " ver " + iNum.ToString();
        }

        /// <summary>
        /// Static, needing no form state; BatchAnalyzeAssay calls it before each RunComplete.
        /// </summary>
        public static void PrepareToRunBatchAssay( CAssay assay)
        {
            assay.ClearUnlockedPrimers();
        }

        /// <summary>
        /// Chooses the tab padding in OnDesignComplete according to which primer is biotinylated.
        /// </summary>
        enum Tabulator { NO_TAB, FWD_TAB, REV_TAB };
    }

}
