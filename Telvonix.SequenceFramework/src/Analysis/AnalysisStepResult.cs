namespace Telvonix.SequenceFramework.Analysis
{
    using System;
	using System.Collections;
	using System.Globalization;
	using System.IO;
	using System.Security;
	using System.Text;
	using System.Xml;
	
	using Telvonix.SequenceFramework.Interfaces;
	using Telvonix.SequenceFramework.Sequence;

	/// <summary>
	/// Results of one analysis step: named intermediate values, some also kept for the brief
	/// output, plus warnings, a penalty and a score weight.
	/// </summary>
	public class AnalysisStepResult : IXml, IResult
	{
		private string type;
		private string name;
		private string description;
		private double penalty;
		private double scoreWeight;
		private bool hasWarning;

        private SortedList briefResults = null;
		private SortedList verboseResults = null;
		private System.Collections.ArrayList verboseWarnings = null;

		public AnalysisStepResult() : this("", "", "")
		{
		}

		public AnalysisStepResult(string type, string name, string description)
		{
			this.type = type;
			this.name = name;
			this.description = description;
            this.briefResults = new SortedList();
			this.verboseResults = new SortedList();
			this.verboseWarnings = new ArrayList();
		}
		
		public virtual string Type
		{
			get { return type; }
			set { type = value; }
		}

		public virtual string Name
		{
			get { return name; }
			set { name = value; }
		}

		public virtual string Description
		{
			get { return description; }
			set { description = value; }
		}

		public virtual double Penalty
		{
			get { return penalty; }
			set { penalty = value; }
		}
	
		public virtual double Score
		{
			// Score and Penalty are two views of one field: a penalty of 30 is a score of 70.
			get { return 100.0 - this.penalty; }
			set { this.penalty = 100.0 - value; }
		}

		public virtual double ScoreWeight
		{
			get { return scoreWeight; }
			set { scoreWeight = value; }
		}

		public virtual void AddResult(string key, object aResult, bool includeInBrief)
		{
            this.verboseResults.Add(key, aResult);
            // SortedList.Add throws on a duplicate key, and this happens before the brief entry is
            // added.
            if (includeInBrief) this.briefResults.Add(key, aResult);
		}

		public virtual void AddWarning(object aWarning, bool severeWarning)
		{
			// Once a severe warning has been added the severe flag stays set; non-severe
			// warnings do not clear it.
			this.hasWarning = this.hasWarning || severeWarning;
			verboseWarnings.Add(aWarning);
		}

		public ArrayList Warnings
		{
			get { return this.verboseWarnings; }
		}

		public virtual bool AnyWarnings
		{
			get { return hasWarning; }
		}

		public string BriefXml
		{
			get
			{
                // This culture is created but never used; brief values are written as they are.
                NumberFormatInfo nfi = new CultureInfo(1033, false).NumberFormat;
				StringBuilder x = new StringBuilder();

				x.Append("<");
				x.Append(this.Type);
				x.Append(">");

				foreach (string key in this.briefResults.Keys)
				{
					x.Append("<IntermediateResult name=\"");
					x.Append(SecurityElement.Escape(key));
					x.Append("\">");
					x.Append(SecurityElement.Escape(this.briefResults[key].ToString()));
					x.Append("</IntermediateResult>\n");
				}

				if (hasWarning)
                {
					// Every warning must be a string or this cast throws.
					foreach (String warning in this.verboseWarnings)
					{
						x.Append("<Warning>");
						x.Append(SecurityElement.Escape(warning));
                        x.Append("</Warning>\n");
					}
				}


				x.Append("<SevereWarning>");
				x.Append(hasWarning);
				x.Append("</SevereWarning>");

				x.Append("</");
				x.Append(this.Type);
				x.Append(">");

				return x.ToString();
			}
		}

		public string Xml
		{
			get
			{
                NumberFormatInfo nfi = new CultureInfo(1033, false).NumberFormat;
				StringBuilder x = new StringBuilder();

				x.Append("<");
				x.Append(this.Type);
				x.Append(">");

				foreach(string key in this.verboseResults.Keys) {
					x.Append("<IntermediateResult name=\"");
						x.Append(SecurityElement.Escape(key));
					x.Append("\" space=\"preserve\" brief=\"");
						// The brief attribute records membership in the brief set so the setter
						// can restore it.
						x.Append(this.briefResults.Contains(key));
					x.Append("\">");
						x.Append(SecurityElement.Escape(this.verboseResults[key].ToString()));
					x.Append("</IntermediateResult>\n");
				}

				foreach (String warning in this.verboseWarnings)
				{
					x.Append("<Warning>");
					x.Append(SecurityElement.Escape(warning));
                    x.Append("</Warning>\n");
				}
				x.Append("<SevereWarning>");
				x.Append(hasWarning);
				x.Append("</SevereWarning>");

				x.Append("<Penalty>");
				// The penalty is rounded to a whole number, so XML round-trips lose its fraction
				// while binary round-trips keep it.
				x.AppendFormat(nfi, "{0:0}", Math.Round(Penalty,0));
				x.Append("</Penalty>");
				x.Append("<ScoreWeight>");
				x.AppendFormat(nfi, "{0:0.00}", this.ScoreWeight);
				x.Append("</ScoreWeight>");

				x.Append("</");
				x.Append(this.Type);
				x.Append(">");

				return x.ToString();
			}

			set
			{
				string xml = value;

                CultureInfo ci = new CultureInfo(1033, false);
				XmlDocument doc = new XmlDocument();
	
				doc.LoadXml(xml);

				// The root element name becomes the Type, so a Type must be a valid XML element
				// name.
				this.Type = doc.DocumentElement.Name;
				
				XmlNodeList results = doc.DocumentElement.SelectNodes("IntermediateResult");

				foreach (XmlNode result in results)
				{
					string key = result.Attributes["name"].InnerText;
					string val = result.InnerText;
					bool brief = bool.Parse(result.Attributes["brief"].InnerText);
					// Values come back as strings whatever type was stored originally.
					this.AddResult(key, val, brief);
				}

				results = doc.DocumentElement.SelectNodes("Warning");

				foreach (XmlNode valueNode in results)
				{
					string val = valueNode.InnerText; 
					// Adding warnings here does not set the severe flag; the saved flag is restored
					// below, after all warnings are added.
					this.AddWarning(val, false);
				}

				// Parsing with a fixed culture matches the fixed format used by the getter.
				this.Penalty = double.Parse(doc.DocumentElement.SelectSingleNode("Penalty").InnerText, ci.NumberFormat);
				this.ScoreWeight = double.Parse(doc.DocumentElement.SelectSingleNode("ScoreWeight").InnerText, ci.NumberFormat);
				
				this.hasWarning = bool.Parse(doc.DocumentElement.SelectSingleNode("SevereWarning").InnerText);

			}
		}

		/// <summary>
		/// writes the step result to a binary form
		/// </summary>
		/// <returns>the data as an array of bytes</returns>
		public byte[] WriteToStream()
		{
			//Stream object where we write to
			using (MemoryStream os = new MemoryStream())
			{
				//the binarywriter that writes our data in binary form.
				using (PDEXBinaryWriter bw = new PDEXBinaryWriter(os))
				{
					// The order in which we write out the data to binary form:
					//   The type
					//	 The number of results as a short
					//    { string key, bool brief, string result }
					//   The number of warnings as a short, then each warning
					//   The severe warning flag, the penalty and the score weight

					bw.Write(this.Type);

					//first we write the amount of results we have (quite possibly 0).
					bw.Write((short)this.verboseResults.Keys.Count);

					// Only the string form of each result is saved.
					foreach(string key in this.verboseResults.Keys) {
                        bw.Write(key);
                        bw.Write(this.briefResults.Contains(key));
						bw.Write(this.verboseResults[key].ToString());
					}

					// write out all the warnings
					bw.Write((short)this.verboseWarnings.Count);
					// Warnings must be strings, both for this cast and for the BinaryWriter string
					// overload.
					foreach(string warning in this.verboseWarnings) {
						bw.Write(warning);
					}

					//Write out the severe warning flag, penalty and score weight
					bw.Write(hasWarning);
					bw.Write(this.Penalty);
					bw.Write(this.ScoreWeight);

					os.Capacity = (int)os.Length;
					bw.Close();
					os.Close();

					return os.GetBuffer();
				}
			}
		}

		/// <summary>
		/// reads the step result in binary form and places the information in this instance
		/// </summary>
		public void ReadFromStream(byte[] data, Template template)
		{
			using (MemoryStream istr = new MemoryStream(data))
			{
				//the binaryreader that reads our data in binary form.
				using (PDEXBinaryReader br = new PDEXBinaryReader(istr))
				{
					// We keep the binary objects in the exact same order as when we wrote them out!
					
					this.type = br.ReadString();

					//first read amount of entries in the results array, convert to int and loop through
					int nrOfResults = br.ReadInt16();
					//reading out the results
					for (int i=0; i<nrOfResults; i++)
					{
						//read the result from file
                        string key = br.ReadString();
                        // Fields must be read in the same order as written: key, brief flag,
                        // value.
                        bool brief = br.ReadBoolean();
						string resultstring = br.ReadString();
						this.AddResult(key, resultstring, brief);
					}

					nrOfResults = br.ReadInt16();
					//reading out the warnings
					for (int i=0; i<nrOfResults; i++)
					{
						//read the warning from file
						string resultstring = br.ReadString();
						// The severe flag is restored from the stream after this loop, overriding
						// these calls.
						this.AddWarning(resultstring, false);
					}

					this.hasWarning = br.ReadBoolean();
					this.penalty = br.ReadDouble();
					this.scoreWeight = br.ReadDouble();

					br.Close();				
					istr.Close();
				}
			}
		}
    }
}
