/*
 * Combines two PCR primers, a sequencing primer and extra analysis results into one set whose
 * penalty drives Score and the XML output. Constructing the set or assigning either primer part
 * recomputes the penalty without the sequencing primer and rechecks whether the sequencing primer
 * lies inside the PCR product. Adding an analysis result only recomputes the penalty.
 * CalculatePenalty has to be called explicitly to include the sequencing primer and to band the
 * result by the worst weighted sub-penalty. Equality compares primer strings and the sequencing
 * direction.
 */
using System;
using System.Globalization;
using System.Text;
using Telvonix.SequenceFramework.Analysis;
using Telvonix.SequenceFramework.Interfaces;


namespace Telvonix.SequenceFramework.Sequence
{
	public class PrimerSet : IAnalyzable, IXml
	{
		private AnalysisResult		analysisResults;	//! additional analysis prformed in conjunction with the primer set
		private PCRPrimerPair		pcrPrimers;			//! the pair of PCR primers: they can be interchanged to achieve optimal score
		private SequencingPrimer	sequencingPrimer;	//! the sequencing primer
		private int					id;					//! id of primer set
		private Double				penalty;			//! penalty of primer set
		private bool				bManualEdited;		//! primer set was manually edited

		/// <summary>
		/// Default Constructor
		/// </summary>
		public PrimerSet() : this(null,null)
		{
		}
    
		/// <summary>
		/// Set by SetValidity, and stays true whenever either primer part is missing.
		/// </summary>
		private bool validSet = true;

		/// <summary>
		/// Either argument may be null; the default constructor passes null for both, and the
		/// penalty then comes only from the set's own analysis results.
		/// </summary>
		public PrimerSet(PCRPrimerPair pcr, SequencingPrimer seqPrim) 
		{
			analysisResults = new AnalysisResult();
			pcrPrimers		= pcr;
			sequencingPrimer= seqPrim;
			bManualEdited	= false;
			CalculatePenaltyWithoutSequencingPrimer();
			SetValidity();
		}
    
		/// <summary>
		/// Returns the PCR primer that does not share the sequencing primer's direction, so a
		/// reverse sequencing primer gives the forward PCR primer; the sequencing primer and the
		/// PCR pair must both be set.
		/// </summary>
		public PCRPrimer BiotinylatedPrimer 
		{
			get 
			{
				if (sequencingPrimer.Reverse)
					return pcrPrimers.ForwardPrimer;
				else
					return pcrPrimers.ReversePrimer;
			}
		}

		public PCRPrimerPair PCRPrimers 
		{
			set
			{
				pcrPrimers = value;
				CalculatePenaltyWithoutSequencingPrimer();
				SetValidity();
			}
			get
			{
				return pcrPrimers;
			}
		}

		/// <summary>
		/// sets the sequencing primer
		/// </summary>
		public SequencingPrimer SequencingPrimer
		{
			get 
			{
				return sequencingPrimer;
			}
			set
			{
				sequencingPrimer = value;
				CalculatePenaltyWithoutSequencingPrimer();
				SetValidity();
			}
		}

		/// <summary>
		/// Validity is not rechecked because the primers do not change, and the recomputed penalty
		/// leaves out the sequencing primer.
		/// </summary>
		public void AddAnalysisResult(AnalysisStepResult result)
		{
			analysisResults.AddAnalysisResult(result);
			CalculatePenaltyWithoutSequencingPrimer();
		}

		public AnalysisResult AnalysisResult
		{
			get 
			{
				return analysisResults;
			}
		}

		public Double Penalty
		{
			get
			{
				return penalty;
			}
		}

		/// <summary>
		/// Takes the root of a sum of squares of the sequencing penalty, the PCR penalty and each
		/// analysis penalty times its weight; for example, 30 and 40 with no results gives
		/// sqrt(900+1600)=50. Any single penalty of exactly 100 returns 100 at once.
		/// </summary>
		public void CalculatePenalty()
		{
			double totalPenalty = 0;
			double dSeqPenalty = 0;
			double dPcrPenalty = 0;

			if(SequencingPrimer != null)
			{
				SequencingPrimer.CalculatePenalty();
				dSeqPenalty = SequencingPrimer.Penalty;
			}
			if(PCRPrimers != null)
			{
				PCRPrimers.CalculatePenalty();
				dPcrPenalty = PCRPrimers.Penalty;
			}
			//If one of the primer got a penalty of 100, it means at least one
			//of the parameters scored zero, which means that it is bad: 
			//then there is no point in continuing: we set the penalty to 100
			if(dSeqPenalty == 100 || dPcrPenalty == 100)
			{
				penalty = 100;
				return;
			}
      
			totalPenalty = Math.Pow(dSeqPenalty, 2) + Math.Pow(dPcrPenalty, 2);
      
			if(AnalysisResult != null && AnalysisResult.Count > 0)
			{
				foreach(AnalysisStepResult aResult in AnalysisResult.Values)
				{
					if(aResult.Penalty == 100)
					{
						penalty = 100;
						return;
					}

					totalPenalty += Math.Pow(aResult.Penalty * aResult.ScoreWeight, 2);
				}
			}
            
			// set penalty and keep it sane
			penalty = Math.Sqrt(totalPenalty); 
      
			if(penalty > 100)
			{
				penalty = 100;
			}

			// Bands the result by the worst weighted sub-penalty: above 50 forces at least 13,
			// otherwise the cap is 39, and below 25 the cap drops to 11. For example, penalty 50
			// with worst 20 becomes 39 and then 11, and penalty 5 with worst 60 becomes 13.
			double mp = MaxPenalty();
			if (mp > 50)
			{
				if (penalty < 12) penalty = 13;
			}
			else
			{
				if (penalty >= 40) penalty = 39;
			}
			if (mp < 25 && penalty >= 12) penalty = 11;

		}

		public bool ValidSet
		{
			get 
			{
				return validSet;
			}
		}

		/// <summary>
		/// Marks the set invalid if the sequencing primer reaches outside the span from the forward
		/// primer's start to the reverse primer's end; with forward at 100 and reverse at 300 of
		/// length 20 the span is 100..320, so a sequencing primer at 310 of length 15 ends at 325
		/// and fails.
		/// </summary>
		private void SetValidity()
		{
			validSet = true;

			if(SequencingPrimer != null && PCRPrimers != null)
			{
				int seqPrimerEnd = SequencingPrimer.GlobalPrimingPosition + SequencingPrimer.Length; 
				int seqPrimerStart = SequencingPrimer.GlobalPrimingPosition;

				int reverseEnd = PCRPrimers.ReversePrimer.GlobalPrimingPosition + PCRPrimers.ReversePrimer.Length;
				int forwardStart = PCRPrimers.ForwardPrimer.GlobalPrimingPosition;

				if( seqPrimerEnd > reverseEnd || seqPrimerStart < forwardStart)
				{
					validSet = false;
				}
			}
		}

		/// <summary>
		/// Uses the same sum of squares as CalculatePenalty but drops the sequencing term and the
		/// banding step, so Penalty depends on which of the two ran last.
		/// </summary>
		public void CalculatePenaltyWithoutSequencingPrimer()
		{
			double totalPenalty = 0;
			double dPcrPenalty = 0;

			if(PCRPrimers != null)
			{
				PCRPrimers.CalculatePenalty();
				dPcrPenalty = PCRPrimers.Penalty;
			}

			if(dPcrPenalty == 100)
			{
				penalty = 100;
				return;
			}

			totalPenalty = Math.Pow(dPcrPenalty, 2);

			if(AnalysisResult != null && AnalysisResult.Count > 0)
			{
				foreach(AnalysisStepResult aResult in AnalysisResult.Values)
				{
					if(aResult.Penalty == 100)
					{
						penalty = 100;
						return;
					}

					totalPenalty += Math.Pow(aResult.Penalty*aResult.ScoreWeight, 2);
				}
			}
            
			// set penalty and keep it sane
			penalty = Math.Sqrt(totalPenalty); 
      
			if(penalty > 100)
			{
				penalty = 100;
			}
		}

		/// <summary>
		/// Results with a weight of zero or below are skipped, and a null or empty result set
		/// yields 0, which is neutral for the Math.Max chain in MaxPenalty.
		/// </summary>
		double MaxPenaltyFromAnalysisResult(AnalysisResult ar)
		{
			double max = 0;

			if(ar != null && ar.Count > 0)
			{
				foreach(AnalysisStepResult aResult in ar.Values)
				{
					// ignore no-weight primers
					if(aResult.ScoreWeight > 0) 
						max = Math.Max(max, aResult.Penalty);
				}
			}

			return max;

		}

		/// <summary>
		/// Collects the worst weighted penalty from the set's own results, the sequencing primer
		/// and its S2A, the PCR pair and both PCR primers; CalculatePenalty uses this value for
		/// banding.
		/// </summary>
		public double MaxPenalty()
		{
			double max = 0;
			max = Math.Max(max, MaxPenaltyFromAnalysisResult(analysisResults));
			if (SequencingPrimer != null)
			{
				max = Math.Max(max, MaxPenaltyFromAnalysisResult(SequencingPrimer.AnalysisResult));
				max = Math.Max(max, MaxPenaltyFromAnalysisResult(SequencingPrimer.S2A.AnalysisResult));
			}
			if (PCRPrimers != null)
			{
				max = Math.Max(max, MaxPenaltyFromAnalysisResult(PCRPrimers.AnalysisResult));
				max = Math.Max(max, MaxPenaltyFromAnalysisResult(PCRPrimers.ForwardPrimer.AnalysisResult));
				max = Math.Max(max, MaxPenaltyFromAnalysisResult(PCRPrimers.ReversePrimer.AnalysisResult));
			}
			return max;
		}


		/// <summary>
		/// Every computed penalty ends up between 0 and 100, so Score stays within 0..100 as well.
		/// </summary>
		public Double Score
		{
			get
			{
				return 100 - Penalty;
			}
		}

		/// <summary>
		/// Both primer parts must be set; the quality name is looked up from the rounded integer
		/// score.
		/// </summary>
		public string BriefXml
		{
			get
			{
				NumberFormatInfo numberFormat = new CultureInfo("en-US", false).NumberFormat;
				StringBuilder sb = new StringBuilder();
				sb.Append("<PrimerSet>");
				// Math.Round rounds halves to even by default, so 72.5 becomes 72.
				System.Int32 intScore = (System.Int32) System.Math.Round(Score);
				sb.Append("<Score>" + intScore + "</Score>");
				sb.Append("<Quality>" + Scoring.GetQualityName(intScore) + "</Quality>");
				sb.Append(pcrPrimers.BriefXml);
				sb.Append(sequencingPrimer.BriefXml);
				sb.Append(analysisResults.BriefXml);
				sb.Append("</PrimerSet>");
				return sb.ToString();
			}
  
		}

		/// <summary>
		/// Same layout as BriefXml but uses each part's full Xml.
		/// </summary>
		public string Xml
		{
			get
			{
				NumberFormatInfo numberFormat = new CultureInfo("en-US", false).NumberFormat;
				StringBuilder sb = new StringBuilder("<PrimerSet>");
				
				System.Int32 intScore = (System.Int32)System.Math.Round(Score);
				sb.Append("<Score>" + intScore + "</Score>");
				sb.Append("<Quality>" + Scoring.GetQualityName(intScore) + "</Quality>");

				sb.Append(pcrPrimers.Xml);
				sb.Append(sequencingPrimer.Xml);
				sb.Append(analysisResults.Xml);

				sb.Append("</PrimerSet>");

				return sb.ToString();
			}
			set 
			{
				throw new Exception("Method not implemented: PCRPrimerPair.Xml.Set");
			}
		}

		public bool ManualEdited
		{
			get
			{
				return bManualEdited;
			}
			set
			{
				bManualEdited = value;
			}
		}

		public int Id
		{
			get
			{
				return id;
			}
			set
			{
				id = value;
			}
		}

		public override int GetHashCode()
		{
			return base.GetHashCode ();
		}

		/// <summary>
		/// Compares the string forms of all three primers and the sequencing direction, and ignores
		/// Id, penalty and analysis results; o must be a PrimerSet with both primer parts set.
		/// </summary>
		public override bool Equals(object o)
		{
			if( o==null)
				return false;
			
			PrimerSet other	= (PrimerSet)o;
			return ( other.sequencingPrimer.ToString()  == this.sequencingPrimer.ToString() &&
					 other.pcrPrimers.ForwardPrimer.ToString() == this.pcrPrimers.ForwardPrimer.ToString() &&
					 other.pcrPrimers.ReversePrimer.ToString() == this.pcrPrimers.ReversePrimer.ToString() &&
					 other.sequencingPrimer.Reverse == this.sequencingPrimer.Reverse
					);
		}

		/// <summary>
		/// Null operands are resolved by reference first, so Equals is only ever called on a
		/// non-null instance.
		/// </summary>
		public static bool operator == (PrimerSet a, PrimerSet b)
		{
			// If both are null, return true.
			if (System.Object.ReferenceEquals( a, null ) && System.Object.ReferenceEquals(b, null))
				return true;
			
			if (System.Object.ReferenceEquals( a, null ) || System.Object.ReferenceEquals(b, null))
				return false;
			
			return a.Equals(b);
		}

		public static bool operator != (PrimerSet a, PrimerSet b)
		{
			if (System.Object.ReferenceEquals( a, null ) && System.Object.ReferenceEquals(b, null))
				return false;
			
			if (System.Object.ReferenceEquals( a, null ) || System.Object.ReferenceEquals(b, null))
				return true;
			
			return !a.Equals(b);
		}
	}
}
