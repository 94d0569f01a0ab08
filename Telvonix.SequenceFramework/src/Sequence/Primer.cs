/*
 * Models a primer placed on a template. It records where its 3' end sits (a template subsequence
 * plus an offset), its priming and mispriming sites, and the per-step analysis results from which
 * a penalty and a 0 to 100 score are derived. AddAnalysisResult recomputes the penalty as soon as
 * each result arrives. The primer converts to and from XML and to and from a binary block made of
 * length-prefixed parts. Positions are resolved against the template, which the Xml setter takes
 * from the Template property and ReadFromStream takes from its argument.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using Telvonix.SequenceFramework.Sequence;
using Telvonix.SequenceFramework.Analysis;
using Telvonix.SequenceFramework.Interfaces;

namespace Telvonix.SequenceFramework.Sequence
{
	/// <summary>Summary description for Primer.</summary>
	public class Primer:ConservedSequence,IAnalyzable, IComparable, IResult  {
		
		/// <summary>
		/// Template whose subsequences the priming position and the priming sites refer to.
		/// </summary>
		private Template template;
		/// <summary>
		/// Locates the 3' end as a template subsequence plus an offset, so that end3 =
		/// Target.Position + Offset.
		/// </summary>
		private PrimingPosition primingPosition;
		private ArrayList primingSites = new ArrayList();
		private ArrayList misprimingSites = new ArrayList();
		private PrimerType type;
		private AnalysisResult analysisResults;
		/// <summary>
		/// CalculatePenalty leaves this between 0 and 100.
		/// </summary>
		protected double penalty;

		public Primer() : this("", false) {}		


		public Primer(string seq, bool reverse) : this(seq, 0, reverse) {}
		public Primer(string seq, int pos, bool reverse) : this(seq, pos, null, reverse) {}
		/// <summary>
		/// Finds the template subsequence at pos+1, including the adjacent one on the left, and
		/// stores pos relative to that subsequence's start; for pos 120 in a subsequence starting
		/// at 100, Offset is 20.
		/// </summary>
		public Primer(string seq, int pos, Template templ, bool reverse): base(seq,pos) {
			template = templ;
			this.Reverse = reverse;
			analysisResults = new AnalysisResult();
			if (template != null) {
				int phasedPositionAtPrimerStart;
				Subsequence primingTarget = template.SubsequenceAtPosition(pos + 1, SequenceOutputNotation.PreferredAllele, IncludeAdjacent.Left, out phasedPositionAtPrimerStart);
				this.PrimingPosition = new PrimingPosition(primingTarget, pos - primingTarget.Position);
			}
			CalculatePenalty();
		}

		/// <summary>
		/// Leaves PrimingPosition null, and GlobalPrimingPosition, BriefXml, the Xml getter and
		/// WriteToStream all dereference it, so it must be assigned before any of them is used.
		/// </summary>
		public Primer(string seq, Template templ, bool reverse) : base(seq, 0) 
		{
			template = templ;
			this.Reverse = reverse;
			analysisResults = new AnalysisResult();
			CalculatePenalty();
		}

		/// <summary>
		/// Replaces the analysis results with an empty set, so results computed for the previous
		/// sequence are not kept.
		/// </summary>
		public override void  SetSequence(string seq)
		{
			base.SetSequence(seq);
			analysisResults = new AnalysisResult();
		}
		
		public virtual PrimerType TypeOfPrimer
		{
			get
			{
				return type;
			}
			
			set
			{
				type = value;
			}
			
		}
		
		/// <summary>
		/// o must be a PCRPrimer, or the cast throws.
		/// </summary>
		public override int CompareTo(object o) 
		{
			return CompareTo((PCRPrimer)o);
		}

		/// <summary>
		/// Orders primers by how far each melting temperature lies from its optimum, rounding the
		/// difference; distances of 2.4 and 0.9 give Round(1.5) = 2, and distances within 0.5 of
		/// each other compare equal.
		/// </summary>
		public virtual int CompareTo(PCRPrimer primer)
		{
			double deltaMeltingTemperature = Math.Abs(this.MeltingTemperature - this.optimalMeltingTemperature);
			double primerDeltaMeltingTemperature = Math.Abs(primer.MeltingTemperature - primer.OptimalMeltingTemperature);
			return (int) (Math.Round(deltaMeltingTemperature - primerDeltaMeltingTemperature));
		}

		/// <summary>
		/// Recomputes the penalty right away, so Penalty and Score always reflect every result
		/// added this way.
		/// </summary>
		public void AddAnalysisResult(AnalysisStepResult result)
		{
			analysisResults.AddAnalysisResult(result);

			CalculatePenalty();
		}

		public AnalysisResult AnalysisResult
		{
			get {return analysisResults;}
		}

		public virtual double Penalty
		{
			get
			{
				return penalty;
			}
		}

		/// <summary>
		/// Combines the results as a weighted Euclidean norm: for penalties 30 and 40 at weight 1,
		/// sqrt(900+1600) gives 50. Any result at exactly 100 with a positive weight forces 100 at
		/// once, the total is capped at 100, zero-weight results add nothing, and a null or empty
		/// result set gives 0.
		/// </summary>
		public virtual void CalculatePenalty()
		{
			penalty = 0;

			if (analysisResults != null && analysisResults.Count > 0)
			{
				double euclideanDistance = 0;

				foreach(AnalysisStepResult result in analysisResults.Values)
				{
					if(result.Penalty == 100 && result.ScoreWeight > 0)
					{
						penalty = 100;
						return;
					}
                    euclideanDistance += Math.Pow(result.Penalty * result.ScoreWeight, 2);
				}

				penalty = Math.Sqrt(euclideanDistance);

				if (penalty > 100)
				{
					penalty = 100;
				}
			}
		}

		/// <summary>
		/// Mirrors Penalty, so a penalty of 50 yields a score of 50.
		/// </summary>
		public virtual double Score
		{
			get
			{
				return 100 - Penalty;
			}
		}

		public virtual Template Template
		{
			get
			{
				return template;
			}

			set
			{
				template = value;
			}
		}
		
		public ArrayList PrimingSites
		{
			get
			{
				return primingSites;
			}
			
			set
			{
				primingSites = value;
			}
			
		}

		/// <summary>
		/// Returns the first site, in list order, that is valid for the profile, or null when none
		/// is.
		/// </summary>
		public PrimingSite PrimingSite(AlleleSpecificityProfile alleleSpecificityProfile)
		{
			foreach(PrimingSite primingSite in primingSites )
			{
				if(primingSite.ValidAlleleSpecificity(alleleSpecificityProfile) )
				{
					return primingSite;
				}
			}
			return null;
		}

		public ArrayList AllMisprimingSites
		{
			get
			{
				return this.misprimingSites;
			}

			set
			{
				this.misprimingSites = value;
			}
		}

		/// <summary>
		/// Builds a new list on each call and leaves the stored list unchanged; an empty list means
		/// no site matched.
		/// </summary>
		public ArrayList MisprimingSites(AlleleSpecificityProfile alleleSpecificityProfile)
		{
			ArrayList returnValues = new ArrayList();
			foreach(PrimingSite primingSite in misprimingSites)
			{
				if(primingSite.ValidAlleleSpecificity(alleleSpecificityProfile) )
					returnValues.Add(primingSite);
			}
			return returnValues;
		}
		
		public virtual PrimingPosition PrimingPosition
		{
			get
			{
				return primingPosition;
			}

			set
			{
				primingPosition = value;
			}
		}

        /// <summary>
        /// Yields the lowest template coordinate the primer covers. A reverse primer's 3' end
        /// already lies there, while a forward primer reaches back from its 3' end: with 3' end 150
        /// and length 20, that gives 131.
        /// </summary>
        public virtual int GlobalPrimingPosition
        {
            get
            {
                if (reverse)
                    return primingPosition.Target.Position + this.primingPosition.Offset;
                else
                    return primingPosition.Target.Position + this.primingPosition.Offset - this.Length + 1;
            }
        }

		/// <summary>
		/// Writes compact XML by string concatenation, formatting numbers with a fixed culture so
		/// the decimal separator does not depend on the thread's culture.
		/// </summary>
		public virtual string BriefXml 
		{
			get
			{
				NumberFormatInfo numFormat = new CultureInfo(0x409, false).NumberFormat;
				StringBuilder builder = new StringBuilder();

				builder.Append("<ParsedSequence type='Conserved'>");

				builder.Append("<Sequence>");
				builder.Append(this.ToString());
				builder.Append("</Sequence>");

				builder.Append("<Name>");
				builder.Append(this.name != null ? this.name : string.Empty);
				builder.Append("</Name>");

				builder.Append("<Reverse>");
				builder.Append(this.reverse);
				builder.Append("</Reverse>");

				builder.Append("<End3PrimingPosition>");
				builder.Append(this.PrimingPosition.Target.Position + this.PrimingPosition.Offset);
				builder.Append("</End3PrimingPosition>");

				builder.Append("<End5PrimingPosition>");
				// A forward primer's 5' end lies length-1 below its 3' end and a reverse primer's
				// lies above it: with 3' end 100 and length 20, that is 81 forward and 119
				// reverse.
				int end5 = 0;
				if(this.Reverse)
                    end5 = this.PrimingPosition.Target.Position + this.PrimingPosition.Offset + (this.length - 1);
				else
					end5 = this.PrimingPosition.Target.Position + this.PrimingPosition.Offset - (this.length - 1);
				builder.Append(end5);
				builder.Append("</End5PrimingPosition>");

				builder.Append("<MeltingTemperature>");
				builder.AppendFormat(numFormat, "{0:0.0}", this.MeltingTemperature);
				builder.Append("</MeltingTemperature>");

				builder.Append("<GCContent>");
				builder.AppendFormat(numFormat, "{0:0.0}", this.GCContent);
				builder.Append("</GCContent>");

				builder.Append(AnalysisResult.BriefXml);

				builder.Append("</ParsedSequence>");

				return builder.ToString();
			}
		}

		public override string Xml
		{
			get
			{
				// Starts from the base class's XML and then adds attributes and child elements to
				// its root.
				string baseXml = base.Xml;

				XmlDocument document = new XmlDocument();
				document.LoadXml(baseXml);
				XmlElement rootElement = document.DocumentElement;

				rootElement.SetAttribute("type", this.Type.ToString());
				rootElement.SetAttribute("primerType", this.TypeOfPrimer.ToString());

				NumberFormatInfo numFormat = new CultureInfo(0x409, false).NumberFormat;

				// rootElement is reused to hold each new child element, while
				// document.DocumentElement stays the root.
				rootElement = document.CreateElement("Score");
				rootElement.InnerText = string.Format(numFormat, "{0:0}", this.Score);
				document.DocumentElement.AppendChild(rootElement);

				rootElement = document.CreateElement("End3PrimingPosition");
				int end3 = this.PrimingPosition.Target.Position + this.PrimingPosition.Offset;
				rootElement.InnerText = end3.ToString();
				document.DocumentElement.AppendChild(rootElement);

				rootElement = document.CreateElement("End5PrimingPosition");
				int end5 = 0;
				if(this.Reverse)
                    end5 = this.PrimingPosition.Target.Position + this.PrimingPosition.Offset + (this.length - 1);
				else
					end5 = this.PrimingPosition.Target.Position + this.PrimingPosition.Offset - (this.length - 1);
				rootElement.InnerText = end5.ToString();
				document.DocumentElement.AppendChild(rootElement);

				rootElement = document.CreateElement("GCContent");
				rootElement.InnerText = string.Format(numFormat, "{0:0.0}", this.GCContent);
				document.DocumentElement.AppendChild(rootElement);


				// The container element is written even when it is empty, which the setter depends
				// on when it selects it.
				rootElement = document.CreateElement("PrimingSites");
				foreach(PrimingSite primingSite in this.PrimingSites)
				{
					// Each site's XML is parsed into its own document and must be imported before
					// it can be appended here.
					XmlDocument primingDoc = new XmlDocument();
					primingDoc.LoadXml(primingSite.Xml);
					rootElement.AppendChild(document.ImportNode(primingDoc.DocumentElement, true));
				}

				document.DocumentElement.AppendChild(rootElement);

				rootElement = document.CreateElement("MisprimingSites");
				foreach(PrimingSite misprimingSite in this.misprimingSites)
				{
					XmlDocument misprimingDoc = new XmlDocument();
					misprimingDoc.LoadXml(misprimingSite.Xml);
					rootElement.AppendChild(document.ImportNode(misprimingDoc.DocumentElement, true));
				}

				document.DocumentElement.AppendChild(rootElement);


				if (this.analysisResults != null)	
				{
					string analysisXml = this.analysisResults.Xml;
					XmlDocument analysisDocument = new XmlDocument();
					analysisDocument.LoadXml(analysisXml);
					XmlNode importedAnalysisResults = document.ImportNode(analysisDocument.DocumentElement, true);
					document.DocumentElement.AppendChild(importedAnalysisResults);
				}

				return document.OuterXml;
			}

			// Loads the base state first, then the sequence. Because SetSequence clears the
			// analysis results, those are restored only after it. Template must already be set,
			// since the 3' end is resolved through it.
			set
			{
				XmlDocument document = new XmlDocument();
				document.LoadXml(value);

				base.Xml = document.OuterXml;

				string seq = document.DocumentElement.SelectSingleNode("Sequence").InnerText;
				this.SetSequence(seq);

				primingPosition = new PrimingPosition();
				int end3 = Int32.Parse(document.DocumentElement.SelectSingleNode("End3PrimingPosition").InnerText);
				primingPosition.Target = this.Template.SubsequenceAtPosition(end3, SequenceOutputNotation.PreferredAllele);
				// Reverses the getter's end3 sum, so a round trip restores the same target and
				// offset.
				primingPosition.Offset = end3 - primingPosition.Target.Position;

				XmlNode analysisXmlNode = document.DocumentElement.SelectSingleNode("AnalysisStepResults");
				if (analysisXmlNode != null)
				{
					this.analysisResults.Xml = analysisXmlNode.OuterXml;
				}

				XmlNode primingSiteNodes = document.DocumentElement.SelectSingleNode("PrimingSites");
				primingSites = new ArrayList();
				foreach(XmlNode primingSiteNode in primingSiteNodes.ChildNodes)
				{
					PrimingSite primingSite = new PrimingSite(primingSiteNode, template);
					primingSites.Add(primingSite);
				}

				primingSiteNodes = document.DocumentElement.SelectSingleNode("MisprimingSites");
				this.misprimingSites = new ArrayList();
				foreach(XmlNode misprimingSiteNode in primingSiteNodes.ChildNodes)
				{
					PrimingSite misprimingSite = new PrimingSite(misprimingSiteNode, template);
					misprimingSites.Add(misprimingSite);
				}
			}
		}

		/// <summary>
		/// Reads the layout WriteToStream produces: sized base block, 16-bit subsequence index and
		/// offset, a 16-bit count of sized priming-site blocks, the same for mispriming sites, then
		/// a sized analysis block. Sites are added to the lists the primer already holds.
		/// </summary>
		public override void  ReadFromStream(byte[] data, Telvonix.SequenceFramework.Sequence.Template template)
		{
			// Assigned first, because the base block, the subsequence index and the site blocks
			// are resolved against it.
			this.template = template;

			MemoryStream ms = new MemoryStream(data);
			PDEXBinaryReader r = new PDEXBinaryReader(ms);

			int size = r.ReadInt32();
			byte[] buffer = r.ReadBytes(size);
			base.ReadFromStream(buffer, template);

			primingPosition = new PrimingPosition();
			int templateSubsequencePosition = r.ReadInt16();
			// The index is the one WriteToStream obtained from Subsequences.IndexOf.
			primingPosition.Target = this.template.Subsequences[templateSubsequencePosition];
			primingPosition.Offset = r.ReadInt16();

			int count = r.ReadInt16();
			for (int index = 0; index < count; index++)
			{
				size = r.ReadInt32();
				buffer = r.ReadBytes(size);
				PrimingSite primingSite = new PrimingSite(buffer, this.template);
				primingSite.ReadFromStream(buffer, template);
				primingSites.Add(primingSite);
			}

			count = r.ReadInt16();
			for (int index = 0; index < count; index++)
			{
				size = r.ReadInt32();
				buffer = r.ReadBytes(size);
				PrimingSite misprimingSite = new PrimingSite(buffer, this.template);
				this.misprimingSites.Add(misprimingSite);
			}

			size = r.ReadInt32();
			// A size of 0 is what the writer emits when there were no analysis results.
			if (size > 0)
			{
				buffer = r.ReadBytes(size);
				analysisResults.ReadFromStream(buffer, template);
			}

			r.Close();
			ms.Close();
		}

		/// <summary>
		/// Every field is written in the order ReadFromStream expects, and the index, offset and
		/// counts are narrowed to 16 bits.
		/// </summary>
		public override byte[] WriteToStream()
		{
			int size;

			MemoryStream ms = new MemoryStream();
			PDEXBinaryWriter w = new PDEXBinaryWriter(ms);

			byte[] buffer = base.WriteToStream();
			size = buffer.GetLength(0);
			w.Write(size);
			w.Write(buffer);

			int templateSubsequencePosition = template.Subsequences.IndexOf(this.PrimingPosition.Target);
			w.Write((Int16)templateSubsequencePosition);
			w.Write((Int16)this.PrimingPosition.Offset);

			w.Write((Int16)this.PrimingSites.Count);
			foreach (PrimingSite primingSite in this.PrimingSites)
			{
				buffer = primingSite.WriteToStream();
				size = buffer.GetLength(0);
				w.Write(size);
				w.Write(buffer);
			}

			w.Write((Int16)this.misprimingSites.Count);
			foreach (PrimingSite misprimingSite in this.misprimingSites)
			{
				buffer = misprimingSite.WriteToStream();
				size = buffer.GetLength(0);
				w.Write(size);
				w.Write(buffer);
			}

			// A zero size is still written when there are no results, so the reader always finds
			// the size field.
			if (analysisResults != null && analysisResults.Count > 0)
			{
				buffer = analysisResults.WriteToStream();
				size = buffer.GetLength(0);
				w.Write(size);
				w.Write(buffer);
			}
			else
			{
				size = 0;
				w.Write(size);
			}

			// Trimming capacity before closing makes GetBuffer return exactly the written bytes;
			// GetBuffer still works after the stream is closed, which setting Capacity does not.
			ms.Capacity = (int)ms.Length;
			w.Close();
			ms.Close();
			
			return ms.GetBuffer();
		}
	}
}
