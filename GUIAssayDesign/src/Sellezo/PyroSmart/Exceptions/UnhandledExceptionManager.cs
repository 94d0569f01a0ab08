using System;
using System.Text;
using System.Windows.Forms;
using GUIAssayDesign;
namespace Sellezo.PyroSmart.Exceptions
{
    /// <summary>
    /// This class is used to change the default exceptions behaviour. 
    /// This class handle exceptions in the UI thread, in a additional threads and in any treads for any domains running in the current application.
    /// </summary>
    public class UnhandledExceptionManager : BaseExceptionManager
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UnhandledExceptionManager"/> class.
        /// </summary>
        private UnhandledExceptionManager()
        {
        }

        /// <summary>
        /// Creates AppDomain.UnhandledException and Application.ThreadException handlers. It should be enough to capture all exceptions.
        /// </summary>
        public static void AddHandler()
        {
            // Add the event handler for handling UI thread exceptions to the event.
            Application.ThreadException -= new System.Threading.ThreadExceptionEventHandler(ThreadExceptionHandler);
            // Removing before adding keeps AddHandler repeatable. Delegates to the same static
            // method compare equal, so a second call never registers a second handler or shows a
            // second dialog.
            Application.ThreadException += new System.Threading.ThreadExceptionEventHandler(ThreadExceptionHandler);

            // Add the event handler for handling non-UI thread exceptions to the event. 
            AppDomain.CurrentDomain.UnhandledException -= new UnhandledExceptionEventHandler(AppDomainUnhandledException);
            // Same pattern for exceptions raised on non-UI threads.
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(AppDomainUnhandledException);
        }

        #region Event Handlers

        /// <summary>
        /// Handles the ThreadException event of the current application.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Threading.ThreadExceptionEventArgs"/> instance containing the event data.</param>
        private static void ThreadExceptionHandler(object sender, System.Threading.ThreadExceptionEventArgs e)
        {
            if (e.Exception != null)
            {
                // A UI-thread exception can be survived, so the user is offered Continue as well
                // as Quit.
                ShowExceptionDialog(e.Exception, ErrorDialogButtons.SaveContinueQuit);
            }
        }

        /// <summary>
        /// Handles the UnhandledException event of the AppDomain.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.UnhandledExceptionEventArgs"/> instance containing the event data.</param>
        private static void AppDomainUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // After this event the runtime ends the process regardless, so only Save and OK are
            // offered. ExceptionObject need not be an Exception; the "as" cast then gives null.
            ShowExceptionDialog(e.ExceptionObject as Exception, ErrorDialogButtons.SaveOk);
        }

        /// <summary>
        /// Shows the exception dialog.
        /// </summary>
        /// <param name="e">The <see cref="System.Exception"/> instance containing the exception details.</param>
        /// <param name="buttons">The <see cref="ErrorDialogButtons"/> indicating which buttons should be displayed</param>
        private static void ShowExceptionDialog(Exception e, ErrorDialogButtons buttons)
        {
            StringBuilder tmp = new StringBuilder();
            tmp.AppendLine("An unhandled exception occurred in your application.");
            tmp.AppendLine(e.Message);
            tmp.AppendLine(e.GetType().ToString());

            // The log entry is written before the dialog opens, so the record exists even if the
            // dialog fails or the process is killed.
            string errorData = ErrorLog.LogException("Unhandled exception", e);

            ExceptionDialog dialog = new ExceptionDialog(tmp.ToString(), errorData, MessageBoxIcon.Error, buttons);
            dialog.Text = "Assay Design";
            // The screenshot is captured before ShowDialog, so it shows the application state
            // rather than the error dialog.
            dialog.ScreenShot = TakeScreenshot();
            SaveErrorToEventLog(errorData.ToString());
            
            DialogResult dialogResult = dialog.ShowDialog();
            // Only Abort ends the process; any other result returns and leaves the application
            // running.
            if (dialogResult != DialogResult.Abort)
            {
                return;
            }
            System.Diagnostics.Process.GetCurrentProcess().Kill();
            Application.Exit();
        }
        #endregion
    }
}
