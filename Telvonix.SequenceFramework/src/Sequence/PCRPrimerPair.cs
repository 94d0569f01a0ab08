/*
 * Combines a forward and a reverse PCR primer into a scored pair: the amplicon between them is
 * derived from the forward primer's template, and a penalty is recomputed whenever either primer
 * is set or an analysis step result is added. The penalty merges weighted step results with both
 * primers' own penalties as a root of summed squares, and any single value of exactly 100 forces
 * the whole pair to 100. Score is 100 minus that penalty and drives CompareTo. Xml and BriefXml
 * write the pair with its primers and results, and setting Xml restores primers and results
 * without recomputing amplicon or penalty.
 */
using System;
using System.Globalization;
using System.Text;
using Telvonix.SequenceFramework.Analysis;
using Telvonix.SequenceFramework.Exceptions;
using Telvonix.SequenceFramework.Interfaces;
using System.Xml;

namespace Telvonix.SequenceFramework.Sequence
{
	public class PCRPrimerPair : IAnalyzable, IComparable, IXml
	{
		public PCRPrimerPair() : this(null, null)
		{

		}

		public PCRPrimerPair(PCRPrimer fwd, PCRPrimer rev)
		{
			// Created before CalculatePenalty runs at the end of the constructor, so that call
			// sees an empty result set and leaves the penalty at 0.
			analysisResults = new AnalysisResult();
			this.forwardPrimer = fwd;
			this.reversePrimer = rev;
			// The amplicon needs both primers; with either missing it stays null, and the Xml
			// getters then throw on reading its length.
			if (this.forwardPrimer != null && this.reversePrimer != null)
			{
				amplicon = this.forwardPrimer.Template.PCRAmplicon(this.forwardPrimer,this.reversePrimer);
			}
			CalculatePenalty();
		}

		#region IComparable Members

		/// <summary>
		/// Stored beside the pair only; CalculatePenalty never reads these loop results, so they
		/// leave Score unchanged.
		/// </summary>
		public AnalysisStepResult ReverseTemplateLoops
		{
			get { return reverseTemplateLoops; }
			set { reverseTemplateLoops = value; }
		}

		public AnalysisStepResult ForwardTemplateLoops
		{
			get { return forwardTemplateLoops; }
			set { forwardTemplateLoops = value; }
		}

		public virtual int CompareTo(object o)
		{
			// Throws InvalidCastException for any argument that is not a PCRPrimerPair.
			return CompareTo((PCRPrimerPair)o);
					
		}

		public virtual int CompareTo(PCRPrimerPair primerPair)
		{
			double score = this.Score;
			double pScore = primerPair.Score;
			// The score difference is truncated toward zero, so scores 80.7 and 80.2 compare
			// equal; lower scores sort first.
			return (int)(score - pScore);
		}
		#endregion

		public Template Amplicon
		{
			get
			{
				return this.amplicon;
			}
		}

		public PCRPrimer ForwardPrimer
		{
			get
			{
				return this.forwardPrimer;
			}
			set
			{
				this.forwardPrimer = value;
                // When either primer is null the earlier amplicon is kept; the penalty is
                // recomputed in every case.
                if (this.forwardPrimer != null && this.reversePrimer != null)
				{
                    this.amplicon = this.forwardPrimer.Template.PCRAmplicon(this.forwardPrimer, this.reversePrimer);
				}
                CalculatePenalty();
			}
		}

        public PCRPrimer ReversePrimer
        {
            get
            {
                return this.reversePrimer;
            }
            set
            {
                this.reversePrimer = value;
                if (this.forwardPrimer != null && this.reversePrimer != null)
                {
                    this.amplicon = this.forwardPrimer.Template.PCRAmplicon(this.forwardPrimer, this.reversePrimer);
                }
                CalculatePenalty();
            }
        }

		public AnalysisResult AnalysisResult
		{
			get
			{
				return this.analysisResults;
			}
		}

		public void AddAnalysisResult(AnalysisStepResult result)
		{
			this.analysisResults.AddAnalysisResult(result);
            // Recomputing at once keeps Penalty and Score in step with the result set.
            this.CalculatePenalty();
		}

		public int ID
		{
			get
			{
				return this.Id;
			}
			set
			{
				this.Id = value;
			}
		}

		public double Penalty
		{
			get
			{
				return this.penalty;
			}
		}

		public void CalculatePenalty()
		{
			// Without any analysis step results the pair penalty stays 0 and Score is 100,
			// whatever the primers' own penalties.
			this.penalty = 0;
			// Each primer refreshes its own penalty first, since the sum below reads those values.
			if (this.forwardPrimer != null)
				this.forwardPrimer.CalculatePenalty();
			if (this.reversePrimer != null)
				this.reversePrimer.CalculatePenalty();

            //calculate a general PCRPrimerpair penalty
            
            //are any hard contraints are fired
            if (analysisResults != null&& analysisResults.Count > 0)
            {
                // Sum of squares: each step penalty times its weight, squared, plus each primer
                // penalty squared.
                double pen = 0;
                foreach (AnalysisStepResult analysisResult in analysisResults.Values)
                {
                    // A step penalty of exactly 100 is a hard stop: the pair takes 100 at once and
                    // later steps are skipped.
                    if (analysisResult.Penalty == 100)
                    {
                        this.penalty = 100;
                        return;
                    }
                    pen += System.Math.Pow(analysisResult.Penalty*analysisResult.ScoreWeight, 2);
                }

                // Both primers must be set once results exist, as they are read here without a
                // null check; a primer penalty of 100 also forces the pair to 100.
                if (this.ForwardPrimer.Penalty == 100)
                {
                    this.penalty = 100;
                    return;
                }
                pen += System.Math.Pow(this.ForwardPrimer.Penalty, 2);
                if (this.ReversePrimer.Penalty == 100)
                {
                    this.penalty = 100;
                    return;
                }
                pen += System.Math.Pow(this.ReversePrimer.Penalty, 2);
                // Example: one step at 30 with weight 1, forward 40 and reverse 0 give
                // sqrt(900+1600+0)=50, so Score is 50.
                this.penalty = System.Math.Sqrt(pen);


                // Several moderate penalties can sum past 100, e.g. 80 and 80 give about 113,
                // hence the cap.
                if (this.penalty > 100)
                    this.penalty = 100;
            }
		}

		public double Score
		{
			get
			{
				// Penalty is never negative and is capped at 100, so Score stays between 0 and
				// 100.
				return 100 - this.Penalty;
			}
		}


		#region IXml Members

		public string BriefXml
		{
			get
			{
				// Fixed en-US formatting keeps a period as decimal separator under any current
				// culture.
				NumberFormatInfo fi = new CultureInfo("en-US", false).NumberFormat;
				StringBuilder sb = new StringBuilder();
				sb.Append("<PCRPrimerPair>");
				sb.Append("<Score>");
				// Score is written rounded to a whole number and GC content to one decimal.
				sb.AppendFormat(fi, "{0:0}", this.Score);
				sb.Append("</Score>");
				sb.Append("<AmpliconLength>");
				sb.Append(this.Amplicon.Length);
				sb.Append("</AmpliconLength>");
				sb.Append("<GCContent>");
				sb.AppendFormat(fi, "{0:0.0}", this.Amplicon.GCContent);
				sb.Append("</GCContent>");
				// Brief forms of both primers and the results are embedded, so both primers and
				// the amplicon must be set.
				sb.Append(this.forwardPrimer.BriefXml);
				sb.Append(this.reversePrimer.BriefXml);
				sb.Append(this.analysisResults.BriefXml);
				sb.Append("</PCRPrimerPair>");
				return sb.ToString();
			}
		}

		public string Xml
		{
			get
			{
				NumberFormatInfo fi = new CultureInfo("en-US", false).NumberFormat;
				StringBuilder sb = new StringBuilder("<PCRPrimerPair>");
				sb.Append("<Score>");
				sb.AppendFormat(fi, "{0:0}", this.Score);
				sb.Append("</Score>");
				sb.Append("<AmpliconLength>");
				sb.Append(this.Amplicon.Length);
				sb.Append("</AmpliconLength>");
				sb.Append("<GCContent>");
				sb.AppendFormat(fi, "{0:0.0}", this.Amplicon.GCContent);
				sb.Append("</GCContent>");
				// Full primer and result XML is nested here; Score, AmpliconLength and GCContent
				// are derived values that the setter ignores.
				sb.Append(this.forwardPrimer.Xml);
				sb.Append(this.reversePrimer.Xml);
				sb.Append(this.analysisResults.Xml);
				sb.Append("</PCRPrimerPair>");
				return sb.ToString();
			}
			// Fields are assigned directly, bypassing the primer setters, so Amplicon and Penalty
			// keep their earlier values until a primer is reassigned or CalculatePenalty is
			// called.
			set
			{
				XmlDocument document = new XmlDocument();
				document.LoadXml(value);
				// Only direct children of the root element are examined; unrecognized ones are
				// skipped.
				foreach (XmlNode node in document.DocumentElement.ChildNodes)
				{
					if (node.Name.Equals("AnalysisStepResults"))
					{
						// A fresh result set replaces the old one rather than merging into it.
						this.analysisResults = new AnalysisResult();
						this.analysisResults.Xml = node.OuterXml;
					}
					else if (node.Name.IndexOf("ParsedSequence") != -1)
					{
						PCRPrimer primer = new PCRPrimer();
						primer.Xml = node.OuterXml;
						// Direction comes from the parsed Reverse flag, so two primers with the
						// same flag leave only the later one.
						if (primer.Reverse==false)
                            this.forwardPrimer = primer;
						else
							this.reversePrimer = primer;
					}

						
				}
			}
		}
		#endregion

		/// <summary>
		/// Step results whose weighted penalties feed CalculatePenalty; replaced wholesale when Xml
		/// is set.
		/// </summary>
		private AnalysisResult analysisResults;
		private PCRPrimer forwardPrimer;
		private PCRPrimer reversePrimer;
		/// <summary>
		/// Cached PCRAmplicon of the two primers, refreshed only when both are present.
		/// </summary>
		private Template amplicon;
		/// <summary>
		/// Last value from CalculatePenalty, from 0 to 100.
		/// </summary>
		private double penalty;
		private int Id;
		private AnalysisStepResult reverseTemplateLoops;
		private AnalysisStepResult forwardTemplateLoops;
	}
}
