/*
 * Gives a two-level step penalty: once minimum <= optimum <= maximum is checked, a value at or
 * below the optimum gets the low penalty and a value above it gets the high one. Minimum and
 * maximum are used only in that check.
 */
using System;
using Telvonix.SequenceFramework.Exceptions;
namespace Telvonix.SequenceFramework.Analysis
{
	/// <summary>
	/// Summary description for PenaltyMinMinMaxMax.
	/// </summary>
	public class PenaltyMinMinMaxMax : IPenaltyFunction
	{
		public PenaltyMinMinMaxMax()
		{}

		public Double CalculatePenalty(Double val, Double minimum, Double maximum, Double optimum)
		{
			// Uses 0 and 100 as the two penalty levels.
			return CalculatePenalty(val,minimum,maximum,optimum, 0, 100);
		}

		public Double CalculatePenalty(Double val, Double minimum, Double maximum, Double optimum, double minPenalty, double maxPenalty)
		{
			if(minimum > optimum || minimum > maximum || optimum > maximum)
			{
				throw new PyroException("The following must hold: minimum <= optimum <=  maximum");
			}
      
			if(val <= optimum)
			{
				return minPenalty;
			}
			else
			{
				return maxPenalty;
			}
		}
		/// <summary>
		/// Reads always return 0 and writes are discarded.
		/// </summary>
		public Double Plateau
		{
			get
			{
				return 0;
			}
			set
			{}
		}
	}
}
