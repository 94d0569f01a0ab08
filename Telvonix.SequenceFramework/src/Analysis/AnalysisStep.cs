#region Using Directives

using System;
using System.Xml;
using System.Globalization;
using System.Collections;

#endregion

namespace Telvonix.SequenceFramework.Analysis
{
	/// <summary>
	/// Abstract class for analysis steps
	/// </summary>
	public abstract class AnalysisStep
	{
		protected AssayType assayType;

		private string type;
		private string name;
		private string description;
		private double scoreWeight;
		/// <summary>
		/// The en-US culture (LCID 1033) is used so that setup numbers always parse with '.' as the
		/// decimal separator, whatever the machine culture is.
		/// </summary>
		protected static CultureInfo xmlParsingCulture
			= new CultureInfo(1033, false);
		private ArrayList warningMessages;

		protected internal AnalysisStepResult result;

        protected AnalysisStep()
        {
        }

		/// <summary>
		/// Reads the XML representation and sets the analysis step
		/// </summary>
		/// <param name="xml">The node to read from</param>
		/// <param name="assayType">The assay type this analysis step is part of</param>
		public AnalysisStep(XmlNode xml, XmlNode warnings, AssayType assayType)
		{
			CultureInfo en = new CultureInfo(1033);
			this.assayType = assayType;
			this.Type = xml.Name;
			this.Name = xml.SelectSingleNode("Name").InnerText;
			this.Description = xml.SelectSingleNode("Description").InnerText;
			// ScoreWeight is required. A missing node throws, and the weight must use en-US number
			// format.
			this.ScoreWeight = Double.Parse(xml.SelectSingleNode("ScoreWeight").InnerText, en.NumberFormat);
			warningMessages = new ArrayList();
			// Warnings are optional. Without them, AddWarning never adds anything.
			if (warnings != null)
			{
				XmlNodeList messages = warnings.SelectNodes("Warning");
				// Warnings are kept in their XML order, and that order decides which warning
				// AddWarning picks.
				foreach (XmlNode node in messages)
				{
					warningMessages.Add(new Warning(node));
				}
			}
		}
        /// <summary>
        /// Try to parse a parameter from the xml (setup data)
        /// If not found, the default will be returned
        /// </summary>
        /// <typeparam name="T">the type of parameter we're receiving</typeparam>
        /// <param name="setup">the xml document node</param>
        /// <param name="name">the name of the requested setting's node</param>
        /// <param name="result">the result of the parsing</param>
        /// <param name="def">the default value if no value was found</param>
        protected static void TryParseParameter<T>(XmlNode setup, string name, out T result, T def)
        {
            try
            {
                // A missing node makes GetParameterNode return null, which ends up as a
                // NullReferenceException here. That exception is mapped to the default, while a
                // present but malformed value still throws its format exception.
                ParseParameter<T>(setup, name, out result);
            }
            catch (NullReferenceException)
            {
                result = def;
            }
        }
        /// <summary>
        /// Try to parse a parameter from the xml (setup data)
        /// If not found, the default will be returned
        /// </summary>
        /// <param name="setup">the xml document node</param>
        /// <param name="name">the name of the requested setting's node</param>
        /// <param name="result">the result of the parsing</param>
        /// <param name="def">the default value if no value was found</param>
        protected static void TryParseParameter(XmlNode setup, string name,
            out MathFunctions.Function result, MathFunctions.Function def)
        {
            try
            {
                // As with the generic version, only a missing node falls back to the default.
                ParseParameter(setup, name, out result);
            }
            catch (NullReferenceException)
            {
                result = def;
            }
        }
        /// <summary>
        /// Parses a function from its xml representation in setup.
        /// If the xml representation was a simple number, then a constant function is created.
        /// </summary>
        /// <param name="setup">the setup document</param>
        /// <param name="name">the name of the function's node</param>
        /// <param name="result">the parsing result</param>
		protected static void ParseParameter(XmlNode setup, string name, out MathFunctions.Function result)
        {
            XmlNode paramNode = GetParameterNode(setup, name);
            double d;
            // Plain numbers become constant functions, so a setting can be given either as a
            // single value or as a full function element.
            if (double.TryParse(paramNode.InnerText,System.Globalization.NumberStyles.Float, xmlParsingCulture, out d))
            {
                result = MathFunctions.Constant(d);
            }
            else
            {
                result = MathFunctions.Parse(paramNode);
            }
        }

        /// <summary>
        /// Parses from setup document XMLNode its child with name=""name""
        /// </summary>
        /// <typeparam name="T">the type of the param (must be convertible to some basic .NET type)
        /// </typeparam>
        /// <param name="setup">setup document node</param>
        /// <param name="name">the name of the child node</param>
        /// <param name="result">the result (if successful)</param>
        protected static void ParseParameter<T>(XmlNode setup, string name, out T result)
        {
            XmlNode paramNode = GetParameterNode(setup, name);
            // The node text is converted to T using en-US formatting. Text that does not convert
            // throws rather than falling back.
            result = (T)(paramNode.InnerText as IConvertible).ToType(typeof(T), AnalysisStep.xmlParsingCulture);
        }

        protected static XmlNode GetParameterNode(XmlNode setup, string name)
        {
            // The name is treated as an XPath relative to setup. The result is null when nothing
            // matches.
            return setup.SelectSingleNode(name);
        }

		/// <summary>
		/// Results go to the result object of the current step, which must be assigned before this
		/// is called.
		/// </summary>
		protected void AddResult(string key, object aResult, bool includeInBrief)
		{ result.AddResult(key, aResult, includeInBrief); }

		protected void AddWarning(double penalty)
		{
			AddWarning(result, penalty);
		}
		protected void AddWarning(AnalysisStepResult result, double penalty)
		{
			// Only the first active warning whose limit the penalty reaches is added. For example,
			// with limits 80 and 50 in that order, a penalty of 90 adds only the first warning.
			foreach (Warning warn in warningMessages)
			{
				if (warn.Active && penalty >= warn.PenaltyLimit)
				{
					result.AddWarning(warn.Message, true);
					break;
				}
			}
		}


		/// <summary>
		/// Gets all warning messages for the this AnalysisStep. These messages are subsequently
		/// evaluated so that messages are only displayed when their specified Penalty Limit is met.
		/// </summary>
		public ArrayList Warnings
		{
			get
			{
				return warningMessages;
			}
		}

		#region Properties

		/// <summary>
		/// Gets or sets the score weight of this specific analysis step within an assay.
		/// </summary>
		public double ScoreWeight
		{
			set
			{
				this.scoreWeight = value;
			}
			get
			{
				return this.scoreWeight;
			}
		}

		public string Type
		{
			set
			{
				this.type = value;
			}
			get
			{
				return this.type;
			}
		}
		public string Name
		{
			set
			{
				this.name = value;
			}
			get
			{
				return this.name;
			}
		}
		public string Description
		{
			set
			{
				this.description = value;
			}
			get
			{
				return this.description;
			}
		}
		#endregion
	}
}
