using System;
using System.Collections;
using System.Globalization;
using System.Xml;
using System.Text;
using Telvonix.SequenceFramework.Analysis;
using Telvonix.SequenceFramework.Sequence;
using Telvonix.SequenceFramework.Exceptions;

namespace Telvonix.SequenceFramework.Analysis
{
	/// <summary>
	/// The base duplex analysis which is responsible of all algorithms used in calculating
	/// and penalizing annealings between primers;
	/// </summary>
    public abstract class GeneralDuplexFormationAnalysis : AnnealingAnalysis, IPenalizing
    {
        protected double maxDeltaGEndMatch;
        protected double maxDeltaGEndMismatch;

        public GeneralDuplexFormationAnalysis()
        {
        }

        public GeneralDuplexFormationAnalysis(XmlNode setup, XmlNode warnings,
			AssayType assayType, PrimerReactionType primerReactionType) : 
			base(setup, warnings, assayType, primerReactionType) 
		{
            maxDeltaGEndMatch = double.Parse(setup.SelectSingleNode("MethodParameters/MaxDeltaGEndMatch").InnerText, xmlParsingCulture.NumberFormat);
			maxDeltaGEndMismatch = double.Parse(setup.SelectSingleNode("MethodParameters/MaxDeltaGEndMismatch").InnerText, xmlParsingCulture.NumberFormat);
		}

		
		/// <summary>
	    /// Performs the duplex formation analysis.
	    /// </summary>
	    /// <param name="p1">The first primer.</param>
	    /// <param name="p2">The second primer.</param>
	    public virtual AnalysisStepResult Analyze(Primer p1, Primer p2) 
		{
	        try 
	        {
				this.result = new AnalysisStepResult(this.Type, this.Name, this.Description);
				this.result.ScoreWeight = this.ScoreWeight;
			
				//init number format
			    NumberFormatInfo numberFormat = new CultureInfo(1033).NumberFormat;

				// create duplex array list
				ArrayList duplexes = CalcAllDuplices(p1, p2);
				
				// sort duplix so that the bad one is on top
				if (duplexes.Count > 0) 
				{
					// Sorting puts the worst duplex first, which is why the first element alone
					// sets the step penalty and warning.
					duplexes.Sort();
					// Indexes are zero-padded to the width of the duplex count so the result names
					// sort in order.
					int indexLen = duplexes.Count.ToString().Length;
					int index = 1;
				
					// write annealings
					foreach(Duplex duplex in duplexes) 
					{
						// Penalties are capped at 100 before reporting.
						if (duplex.Penalty > 100.0)
							duplex.Penalty = 100.0;
					
						// Duplexes with a penalty of 0.5 or less are left out of the listing, but
						// the numbering only counts the ones written.
						if (duplex.Penalty > 0.5)
						{
							StringBuilder sb = new StringBuilder(duplex.Annealing.ToAnnotatedString(false));
							sb.Append("\n\n  Penalty: ");
							sb.AppendFormat(numberFormat, "{0:0}", new Object[1]{duplex.Penalty});
							this.AddResult("Duplex " + index.ToString().PadLeft(indexLen,'0'), sb.ToString(), false);
							index++;
						}
					}
					
					// add warnings
					double worstPenalty = ((Duplex)duplexes[0]).Penalty;
					this.result.Penalty = worstPenalty;
					
					this.AddWarning(worstPenalty);
				}
	        } 
	        catch (Exception exc) 
	        {
	            // Any failure is wrapped so callers see one exception type for this step.
	            throw new PyroException("Duplex formation analysis failed.", exc);
	        }

	        return this.result;
		}	
		
        /// <summary>
        /// Penalizes the specified duplex object.
        /// </summary>
        /// <param name="obj">The duplex.</param>
        public virtual void Penalize(object obj) 
		{
		    Duplex p = (Duplex)obj;
		    // Below minMatches the duplex gets no penalty at all, whatever its energy.
		    if (this.minMatches > p.Annealing.Matches) 
		    {
            	p.Penalty = 0;
            	return;
            }

			double curMaxDeltaG;
			// A pairing 3' end is judged against its own limit, separate from duplexes whose 3'
			// end is unpaired.
			if (p.Annealing.ThreeEndMatches > 0)
				curMaxDeltaG = this.maxDeltaGEndMatch; // anneling between primers with at the 3' end
			else
				curMaxDeltaG = this.maxDeltaGEndMismatch; // anneling between primers without match at the 3' end

            // DeltaG is compared as a signed energy, so a duplex is penalized only when its value
            // is at or below the limit for its 3' end case.
            if (curMaxDeltaG < p.Annealing.DeltaG())
            {
            	p.Penalty = 0;
            	return;
			}

			p.Penalty = CalculateAnnealingPenalty(p.Annealing);
		}

		/// <summary>
		/// Calculates the annealing penalty for a given annealing.
		/// </summary>
		/// <param name="annealing">The description of the duplex anneling.</param>
		/// <returns>The penalty for a given duplex.</returns>
		protected abstract double CalculateAnnealingPenalty(Annealing annealing);
		
		/// <summary>
		/// Calculates the all posible duplex annealings
		/// </summary>
		/// <param name="p1">The first primer.</param>
		/// <param name="p2">The second primer.</param>
		/// <returns>a array list of found duplexes.</returns>
		protected virtual ArrayList CalcAllDuplices(Primer p1, Primer p2)
		{
			// Finds every overlap offset of the first primer against the reversed second primer
			// and keeps only those with at least minMatches paired bases.
			ArrayList arrayList = new ArrayList();
				
			// get primers sequences
			string f = p1.ToString();
			string r = p2.ReverseSequence;
		
			// get the lower and upper boundary levels
			int minLevel = -r.Length + minMatches;
			int maxLevel = f.Length - minMatches;
		
			// go from up to down
			for (int level = minLevel; level <= maxLevel; level++)
			{
				Annealing annealing = new Annealing(f, r, level,f.Length,true);
				Duplex duplex = new Duplex(annealing, this);
			
				// perform minimum match test
				if (duplex.Matches >= minMatches)
				{
					arrayList.Add(duplex);
				}
			}
		return arrayList;
	}
		

	}
}
