#region Using Directives
using System;
using System.IO;
using System.Xml;
using Telvonix.SequenceFramework.Analysis;
#endregion

namespace Telvonix.SequenceFramework.Sequence
{
	/// <summary>
	/// A sequence with a target region and the analysis results recorded for it.
	/// </summary>
	public class SequenceToAnalyze : Sequence, IAnalyzable, ITestCase
	{

		private double score;															// A combined indigation about the "quality" of the sequnece (determined by sequence analysis)
		private AnalysisResult analysisResults;					// Best Practice analysis results are stored here
		private int targetStartPos = 0;								// The start position of the target subsequence
		private int targetEndPos = 0;									// The end position of the target subsequence
		protected double penalty;												// the penalty for this sequence

		
		#region Constructors
		/// <summary>
		/// Default constructor
		/// </summary>
		public SequenceToAnalyze() : base()
		{
			analysisResults = new AnalysisResult();
		}

		/// <summary>
		/// Constructs a new SequenceToAnalyze object with the given sequence.
		/// </summary>
		/// <param name="seq"></param>
		public SequenceToAnalyze(string seq) : base(seq)
		{	
			analysisResults = new AnalysisResult();
		}

		#endregion
		#region Properties
		public int TargetStartPos
		{
			get
			{
				return targetStartPos;
			}
			set
			{
				targetStartPos = value;
			}
		}
		public int TargetEndPos
		{
			get
			{
				return targetEndPos;
			}
			set
			{
				targetEndPos = value;
			}
		}
		public Subsequence LastOfTarget
			{
				get
				{
					return SubsequenceAtPosition(targetEndPos, SequenceOutputNotation.AsTyped);
				}
			}
			public Subsequence FirstOfTarget
			{
				get
				{
					return SubsequenceAtPosition(targetStartPos, SequenceOutputNotation.AsTyped);
				}
		}

		/// <summary>
		/// Get a string of analysis results stored within this sequence for
		/// brief printing
		/// </summary>
		public string BriefXml
		{
			get
			{
				return "<SequenceToAnalyze>"
					+ "<Sequence>" + this.Representation + "</Sequence>"
					+ this.analysisResults.BriefXml
					+ "</SequenceToAnalyze>";
			}
		}

		public override string Xml
		{
			get
			{
				// Sequence
				return "<SequenceToAnalyze>"
					+ "<Sequence>" + this.Representation + "</Sequence>"
					+ this.analysisResults.Xml
					+ "</SequenceToAnalyze>";
			}
			set
			{
				// Set up XML doc
                XmlDocument doc = new XmlDocument();
				doc.LoadXml(value);

				// SelectSingleNode returns null when the node is missing, so XML without a
				// Sequence or AnalysisStepResults element throws here.
				this.SetSequence(doc.SelectSingleNode("SequenceToAnalyze/Sequence").InnerText);

				this.analysisResults.Xml = doc.SelectSingleNode("SequenceToAnalyze/AnalysisStepResults").OuterXml;
			}
		}

		#endregion

		#region De- /Serialization
		/// <summary>
		/// Read the serialized stream in
		/// </summary>
		/// <param name="data">The stream to read</param>
		/// <param name="template">The template</param>
		public override void ReadFromStream(byte[] data, Template template)
		{
			MemoryStream mem = new MemoryStream(data);
			PDEXBinaryReader reader = new PDEXBinaryReader(mem);
			// The layout is a length-prefixed block holding the base sequence data, followed by
			// two Int16 target positions. It must match the write order in WriteToStream.
			int seqLength = reader.ReadInt32();
			byte[] seqData = reader.ReadBytes(seqLength);
			base.ReadFromStream(seqData, template);
			// Positions are read as 16-bit values and widened back to int.
			targetStartPos = reader.ReadInt16();
			targetEndPos = reader.ReadInt16();
			reader.Close();
			mem.Close();

		}

		/// <summary>
		/// Serialize this object
		/// </summary>
		public override byte[] WriteToStream()
		{
			MemoryStream mem = new MemoryStream();
			PDEXBinaryWriter writer = new PDEXBinaryWriter(mem);
			byte[] data = base.WriteToStream();
			int length = data.GetLength(0);
			// The length prefix lets ReadFromStream know how many bytes belong to the base
			// sequence before the target positions start.
			writer.Write(length);
			writer.Write(data);
			// Target positions are written as 16-bit values, so they round-trip unchanged only
			// within the short range.
			writer.Write((short)targetStartPos);
			writer.Write((short)targetEndPos);
			// Trimming the capacity to the written length makes GetBuffer return exactly the
			// serialized bytes, with no unused tail.
			mem.Capacity = (int)mem.Length;
			mem.Close();
			writer.Close();
			return mem.GetBuffer();
		}


		#endregion

		#region Analysis
		/// <summary>
		/// Add a result to the internal list of analysis results.
		/// </summary>
		/// <param name="result"></param>
		public void AddAnalysisResult(AnalysisStepResult result)
		{
			this.analysisResults.AddAnalysisResult(result);
			// The penalty is recalculated after every added result so that Penalty and Score
			// always reflect all stored results.
			CalculatePenalty();
		}


		/// <summary>
		/// Get the analysis results stored within this sequence
		/// </summary>
		public AnalysisResult AnalysisResult
		{
			get
			{
				return this.analysisResults;
			}
		}



		/// <summary>
		/// Determines the penalty of the sequence
		/// </summary>
		public double Penalty
		{
			get
			{
				return penalty;
			}
            set
            {
                penalty = value;
            }
		}

		/// <summary>
		/// Calculates the penalty of this sequence based on the
		/// penalty and weight of the analysis steps
		/// </summary>
		public void CalculatePenalty()
		{
            // A local sum of squares is built here while the stored penalty is written only at the
            // end, so a result list that is null or empty leaves the previous penalty as it was.
            double penalty = 0;
            if (AnalysisResult != null && AnalysisResult.Count > 0)
            {
                foreach (AnalysisStepResult res in AnalysisResult.Values)
                {
                    // Any weighted step with a penalty of exactly 100 forces the whole sequence to
                    // the maximum penalty. Steps with zero weight never do, and they add nothing
                    // to the sum below.
                    if (res.Penalty == 100 && res.ScoreWeight > 0)
                    {
                        this.penalty = 100;
                        return;
                    }
                    // Steps combine as the root of summed squares of weighted penalties. For
                    // example, penalties 30 and 40 at weight 1 give sqrt(900 + 1600) = 50.
                    penalty += Math.Pow(res.Penalty * res.ScoreWeight, 2);
                }
                this.penalty = Math.Sqrt(penalty);
            }
            // Clamp so that Score stays in the range 0 to 100. For example, penalties 80 and 90 at
            // weight 1 give about 120, which is stored as 100.
            if (this.penalty > 100)
            {
                this.penalty = 100;
            }
		}

		/// <summary>
		/// The sequence score is the inverse of the penalty
		/// </summary>
		public double Score
		{
			get
			{
				// Score is derived from the penalty, so it changes whenever CalculatePenalty runs.
				return 100-penalty;
			}
			set
			{
				score = value;
			}
		}

		/// <summary>
		/// Converts the XML data into the parameters that determine this test case
		/// </summary>
		public void Load(XmlNode xmlTestCase)
		{
			String seqString = xmlTestCase.SelectSingleNode("Sequence").InnerText;
			SetSequence(seqString);

			if (ToString().Length > 0)
			{
				// The target covers the whole sequence, 1-based. For example, a 20-letter sequence
				// gives a target from 1 to 20. An empty sequence gets 0 and 0.
				TargetStartPos = 1;
			    TargetEndPos = ToString().Length;
			}
			else
			{
				TargetStartPos = 0;
				TargetEndPos = 0;
			}
		}

		#endregion
	}
}
