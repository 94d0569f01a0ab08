/*
 * Keeps a plain-text log at a settable file path and builds detailed exception reports for it.
 * Each entry is a marker line with date and time, the message and a blank line. After every append
 * the file is checked, and past MaxFileLength only about the last half is kept, starting at the
 * first whole entry. Exception reports list the type, message, source, stack, target and data of
 * each exception down the inner-exception chain, then the calling stack and system information.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using Sellezo.PyroSmart.Exceptions;

namespace GUIAssayDesign
{
	public class ErrorLog
	{
		/// <summary>
		/// Begins each entry's header line and lets truncation find an entry boundary; being a
		/// const literal, it is interned, so locking on it serialises all Log calls.
		/// </summary>
		const string MessagePrefix = "========>";

		/// <summary>
		/// Empty until set; writing to an empty path throws inside Log and is swallowed, so nothing
		/// is logged.
		/// </summary>
		static string filePath = "";
		public static string Path
		{
            get { return ErrorLog.filePath; }
			set { ErrorLog.filePath = value; }
		}


		public static long MaxFileLength
		{
			get { return _max_file_length; }
		}

		static long _max_file_length = 100000;

		public static void Log(string message)
		{
			try
			{
				// The lock covers both the append and the truncation, so no other Log call in this
				// process writes between them.
				lock (MessagePrefix)
				{
					// append the message to the log file
					StreamWriter w = new StreamWriter(Path, true);
					try 
					{
						DateTime t = DateTime.Now;
						
						w.WriteLine(MessagePrefix + t.ToShortDateString() + " " + t.ToLongTimeString());
						w.WriteLine(message);
						w.WriteLine();
						
					}
					finally
					{
						w.Close();
					}
					// check the length of the file and truncate it if it is too long.

					TruncateIfToLarge();
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Over the limit, reads the last MaxFileLength/2 bytes (e.g. a 100200-byte file is read
		/// from byte 50200), drops text before the first marker and rewrites the file with the
		/// rest.
		/// </summary>
		private static void TruncateIfToLarge()
		{
			FileInfo fileInfo = new FileInfo(Path);
			if (fileInfo.Length > MaxFileLength)
			{
				string log;
				using (Stream stream = fileInfo.OpenRead())
				{
					stream.Position = stream.Length - MaxFileLength/2;
					using (StreamReader reader = new StreamReader(stream))
					{
						log = reader.ReadToEnd();
					}
				}

				int pos = log.IndexOf(MessagePrefix);

				// With no marker in the tail, the whole tail is kept, cut mid-entry.
				if (pos != -1)
					log = log.Substring(pos);

				using (Stream stream = fileInfo.OpenWrite())
				{
					// OpenWrite does not shorten an existing file, so SetLength trims the old
					// content before the kept text is written.
					stream.SetLength(log.Length);
					using (StreamWriter writer = new StreamWriter(stream))
					{
						writer.Write(log);
					}
				}
			}
		}


		/// <summary>
		/// Returns the report it logged so callers can show the same text, as the
		/// unhandled-exception dialog does.
		/// </summary>
		public static string LogException(string message, Exception ex)
		{
			string msg = ExceptionMessage(message, ex);
			Log(msg);
			return msg;
		}

		public static string ExceptionMessage(string msg, Exception ex)
		{
			StringWriter wr = new StringWriter();
			wr.WriteLine(msg);
			GenerateExceptionDetails(ex, wr);

			// Skipping one frame starts the trace at whoever called ExceptionMessage.
			StackTrace t = new StackTrace(1);
			ExceptionDetail("Exception caught at", t.ToString(), wr);

			ExceptionDetail("System info", BaseExceptionManager.GetSystemInformation(), wr);

			wr.Flush();
			return wr.ToString();
		}

		static void ExceptionDetail(string desc, string data, TextWriter o)
		{
			o.WriteLine();
			o.WriteLine(string.Format("---{0}---", desc));
			// An empty value writes only the heading, which is how the InnerException separator is
			// produced.
			if (data != "")
				o.WriteLine(data);
		}


		static void GenerateExceptionDetails(Exception ex, TextWriter o)
		{
			// Ends the recursion, so every report's chain ends with a "null" line.
			if (ex == null) { o.WriteLine("null"); return; }

			ExceptionDetail("Exception Type", ex.GetType().FullName, o);
			ExceptionDetail("Message", ex.Message, o);
			ExceptionDetail("Source", ex.Source, o);
			ExceptionDetail("Stack trace", ex.StackTrace, o);
			ExceptionDetail("Target", ex.TargetSite.ToString(), o);
			ExceptionDetail("Data", String.Format("{0} entries", ex.Data.Count), o);
			foreach (DictionaryEntry entry in ex.Data)
				o.WriteLine("{0} ({1}) : ({2}) ({3})", entry.Key, entry.Key.GetType().FullName, entry.Value.GetType().FullName, entry.Value);

			ExceptionDetail("InnerException", "", o);

			GenerateExceptionDetails(ex.InnerException, o);
		}
	}
}
