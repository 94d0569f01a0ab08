using System;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Windows.Forms;
using System.Drawing;
using System.Reflection;
using System.Text;

namespace Sellezo.PyroSmart.Exceptions
{

	/// <summary>
	/// Provides base functionality for the ExceptionManager classes.
	/// </summary>
	public abstract class BaseExceptionManager
	{
		/// <summary>Wrapper for the BitBlt method.</summary>
        [DllImport("gdi32", EntryPoint = "BitBlt")]
		protected static extern int BitBlt(int hDestDC, int x, int y, int nWidth, int nHeight, int hSrcDC, int xSrc, int ySrc, int dwRop);

		/// <summary>Wrapper for the GetDC method.</summary>
        [DllImport("user32", EntryPoint = "GetDC")]
		protected static extern int GetDC(int hwnd);

		/// <summary>Wrapper for the ReleaseDC method.</summary>
        [DllImport("user32", EntryPoint = "ReleaseDC")]
		protected static extern int ReleaseDC(int hwnd, int hdc);

		/// <summary>
		/// Prevents a default instance of the <see cref="BaseExceptionManager"/> class from being created.
		/// </summary>
		protected BaseExceptionManager()
		{}

		/// <summary>Gets the current system information.</summary>
		/// <returns>Some basic data about the OS.</returns>
		public static string GetSystemInformation()
		{
			// build a string containing environment info.
			StringBuilder info = new StringBuilder();

			// Each field has its own try, so one failing lookup writes its error message in place
			// of the value and the rest of the report is still built.
			try
			{
				info.Append("Date and Time:         ");
				info.Append(DateTime.Now);
				info.AppendLine();

				info.Append("Machine Name:          ");
				try { info.Append(Environment.MachineName); }
				catch (Exception ex) { info.Append(ex.Message); }
				info.AppendLine();

				info.Append("Application Domain:    ");
				try { info.Append(AppDomain.CurrentDomain.FriendlyName); }
				catch (Exception ex) { info.Append(ex.Message); }

				// This is the assembly that called this method, not this library, so the report
				// describes the caller.
				Assembly assembly = Assembly.GetCallingAssembly();

				info.Append(Environment.NewLine);
				info.Append("Assembly Codebase:     ");
				try { info.Append(assembly.CodeBase); }
				catch (Exception ex) { info.Append(ex.Message); }

				info.AppendLine();
				info.Append("Assembly Full Name:    ");
				try { info.Append(assembly.FullName); }
				catch (Exception ex) { info.Append(ex.Message); }

				info.AppendLine();
				info.Append("Assembly Version:      ");
				try { info.Append(assembly.GetName().Version.ToString()); }
				catch (Exception ex) { info.Append(ex.Message); }
			}
			catch 
			{ 
				info.AppendLine("Failed to retieve system information"); 
			}

			return info.ToString();
		}

		/// <summary>Takes a screenshot of the primary monitor</summary>
		/// <returns>A Bitmap of the screenshot</returns>
		protected static Bitmap TakeScreenshot()
		{
			// The bitmap is sized from the origin to Right and Bottom, so it covers the primary
			// screen's bounds measured from 0,0.
			Rectangle screenDimensions = System.Windows.Forms.Screen.PrimaryScreen.Bounds;
			Bitmap image = new Bitmap(screenDimensions.Right, screenDimensions.Bottom);

			Graphics imgGraphics = null;

			imgGraphics = Graphics.FromImage(image);
			// A straight copy of the screen pixels into the bitmap, as BitBlt from GetDC(0) with
			// SRCCOPY did; that needed user32 and 32-bit handles, and crashed the process under Mono.
			// The caller owns the returned Bitmap and must dispose it.
			imgGraphics.CopyFromScreen(0, 0, 0, 0, image.Size);

			return image;
		}
  
		/// <summary>Saves the specified message to the application's EventLog.</summary>
		/// <param name="message">The message to save.</param>
		protected static void SaveErrorToEventLog(string message)
		{
			try
			{
				// The app domain's friendly name is used as the event source. Any failure, such as
				// lacking rights to create the source, is swallowed so that reporting one error
				// cannot raise another.
				EventLog.WriteEntry(AppDomain.CurrentDomain.FriendlyName, Environment.NewLine + message,
					EventLogEntryType.Error);
			}
			catch { } // fails silently.
		}
	}

}
