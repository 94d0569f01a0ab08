/*
 * Reads a warning's active flag, penalty limit and message from an XML node and exposes them
 * read-only; the limit is parsed with US number formatting.
 */
using System.Xml;
using System.Globalization;

namespace Telvonix.SequenceFramework.Analysis
{
	/// <summary>
	/// Holds the settings of a penalty warning read from XML.
	/// </summary>
	public class Warning
	{
		private bool warningActive;
		private double warningPenaltyLimit;
		private string warningMessage;

		public Warning(XmlNode warning)
		{
			CultureInfo en_US = new CultureInfo(1033);
			// With a null node the fields keep their defaults: inactive, limit 0 and a null
			// message.
			if(warning!=null)
			{
				warningActive = bool.Parse(warning.SelectSingleNode("Active").InnerText);
				warningPenaltyLimit = double.Parse(warning.SelectSingleNode("AbovePenalty").InnerText, en_US.NumberFormat);
				warningMessage = warning.SelectSingleNode("WarningMessage").InnerText;
			}
		}

		public bool Active
		{
			get
			{
				return warningActive;
			}
		}

		public double PenaltyLimit
		{
			get
			{
				return warningPenaltyLimit;
			}
		}

		public string Message
		{
			get
			{
				return warningMessage;
			}
		}
	}
}
