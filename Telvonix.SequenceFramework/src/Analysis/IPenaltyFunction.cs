namespace Telvonix.SequenceFramework.Analysis
{
	/// <summary>
	/// Maps a value to a penalty from its allowed range and optimum.
	/// </summary>
	public interface IPenaltyFunction
	{
		///<summary>
		///Calculates a penalty equal to the scalled value </summary>
		///<param name="val">The value for which the penalty are to be calculated</param>
		///<param name="optimum">The optimal value</param>
		///<param name="minimum">The minimum allowed value</param>
		///<param name="maximum">The maximul allowed value</param>
		///<returns>a double value between 0 and 100 (the larger the penalty the worse, 0 is optimal, 100 is what we don't want)</returns>		
		double CalculatePenalty(double val, double minimum,double maximum, double optimum);



        /// <summary>
        /// Same as the first overload, with the penalty also bounded between minPenalty and
        /// maxPenalty.
        /// </summary>
        double CalculatePenalty(double val, double minimum, double maximum, double optimum,double minPenalty, double maxPenalty);
			
	
		double Plateau
		{
			get;
			set;
		}
	}
}
