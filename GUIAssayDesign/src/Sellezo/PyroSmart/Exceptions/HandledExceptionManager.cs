using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace Sellezo.PyroSmart.Exceptions
{
	/// <summary>
	/// Wrapper class used to process controlled/handled exceptions.
	/// </summary>
	public class HandledExceptionManager : BaseExceptionManager
	{
		/// <summary>
		/// The constructor is private; every member is static.
		/// </summary>
		private HandledExceptionManager() {}

		/// <summary>
		/// Processes a handled exception.
		/// </summary>
		/// <param name="generalMessage">The general message to display.</param>
		/// <param name="caption">the caption to of the dialog.</param>
		/// <param name="exception">The exception that was caught.</param>
		/// <returns>A DialogResult value indicating which button was clicked.</returns>
		public static DialogResult HandleException(string generalMessage, string caption, Exception exception)
		{
			// The overloads fill in defaults: the Hand icon, SaveContinueQuit buttons, and writing
			// to the event log.
			return HandleException(generalMessage, caption, exception, MessageBoxIcon.Hand, 
				ErrorDialogButtons.SaveContinueQuit);
		}

		/// <summary>
		/// Processes a handled exception.
		/// </summary>
		/// <param name="generalMessage">The general message to display.</param>
		/// <param name="caption">the caption to of the dialog.</param>
		/// <param name="exception">The exception that was caught.</param>
		/// <param name="saveToEventLog">Whether or not to save the exception to the Windows Application EventLog.</param>
		/// <returns>A DialogResult value indicating which button was clicked.</returns>
		public static DialogResult HandleException(string generalMessage, string caption, Exception exception,
			bool saveToEventLog)
		{
			return HandleException(generalMessage, caption, exception, MessageBoxIcon.Hand, 
				ErrorDialogButtons.SaveContinueQuit, saveToEventLog);
		}

		/// <summary>
		/// Processes a handled exception.
		/// </summary>
		/// <param name="generalMessage">The general message to display.</param>
		/// <param name="caption">the caption to of the dialog.</param>
		/// <param name="exception">The exception that was caught.</param>
		/// <param name="icon">A MessageBoxIcon indicating which icon to display on the dialog.</param>
		/// <returns>A DialogResult value indicating which button was clicked.</returns>
		public static DialogResult HandleException(string generalMessage, string caption, Exception exception,
			MessageBoxIcon icon)
		{
			return HandleException(generalMessage, caption, exception, icon, 
				ErrorDialogButtons.SaveContinueQuit);
		}

		/// <summary>
		/// Processes a handled exception.
		/// </summary>
		/// <param name="generalMessage">The general message to display.</param>
		/// <param name="caption">the caption to of the dialog.</param>
		/// <param name="exception">The exception that was caught.</param>
		/// <param name="buttons">A ErrorDialogButtons value indicating which buttons to display on the dialog.</param>
		/// <returns>A DialogResult value indicating which button was clicked.</returns>
		public static DialogResult HandleException(string generalMessage, string caption, Exception exception,
			ErrorDialogButtons buttons)
		{
			return HandleException(generalMessage, caption, exception, MessageBoxIcon.Hand,	buttons);
		}

		/// <summary>
		/// Processes a handled exception.
		/// </summary>
		/// <param name="generalMessage">The general message to display.</param>
		/// <param name="caption">the caption to of the dialog.</param>
		/// <param name="exception">The exception that was caught.</param>
		/// <param name="icon">A MessageBoxIcon indicating which icon to display on the dialog.</param>
		/// <param name="buttons">A ErrorDialogButtons value indicating which buttons to display on the dialog.</param>
		/// <returns>A DialogResult value indicating which button was clicked.</returns>
		public static DialogResult HandleException(string generalMessage, string caption, Exception exception,
			MessageBoxIcon icon, ErrorDialogButtons buttons)
		{
			return HandleException(generalMessage, caption, exception, icon, buttons, true);
		}

		/// <summary>
		/// Processes a handled exception.
		/// </summary>
		/// <param name="generalMessage">The general message to display.</param>
		/// <param name="caption">The caption to of the dialog.</param>
		/// <param name="exception">The exception that was caught.</param>
		/// <param name="icon">A MessageBoxIcon indicating which icon to display on the dialog.</param>
		/// <param name="buttons">A ErrorDialogButtons value indicating which buttons to display on the dialog.</param>
		/// <param name="saveToEventLog">Whether or not to save the exception to the Windows Application EventLog.</param>
		/// <returns>A DialogResult value indicating which button was clicked.</returns>
		public static DialogResult HandleException(string generalMessage, string caption, Exception exception,
			MessageBoxIcon icon, ErrorDialogButtons buttons, bool saveToEventLog)
		{
            // The exception is logged first, because the receipt text it returns is what both the
            // dialog and the event log show.
            string receipt = GUIAssayDesign.ErrorLog.LogException(generalMessage, exception);
			ExceptionDialog dlg = new ExceptionDialog(generalMessage, receipt, icon, buttons);
			dlg.Text = caption;
			// The screenshot is taken before the dialog opens, so it shows the screen as it was
			// when the error was handled.
			dlg.ScreenShot = TakeScreenshot();

			if (saveToEventLog)
			{
				SaveErrorToEventLog(receipt);
			}

            // This blocks until the user picks a button.
            DialogResult result = dlg.ShowDialog(); 

            // Abort ends the process at once, so nothing after this call in the caller runs, and
            // unsaved work is lost.
            if (result == DialogResult.Abort)
            {
                Process.GetCurrentProcess().Kill();
                Application.Exit();
            }

            return result;
		}
	}
}
