using System;

namespace FrameworkAssayDesign
{
	/// <summary>
	/// Event arguments for a preferred allele change. It stores the new preferred allele and the old one.
	/// </summary>
	public class PreferredAlleleChangedEventArgs : EventArgs
	{
		string newPreferredAllele;
		string oldPreferredAllele;

		/// <summary>
		/// Default constructor
		/// </summary>
		/// <param name="newPreferredAllele">the newAllele the user has choose</param>
		/// <param name="oldPreferredAllele">The preferred allele that was used</param>
		public PreferredAlleleChangedEventArgs(string newPreferredAllele, string oldPreferredAllele)
		{
			this.newPreferredAllele = newPreferredAllele;
			this.oldPreferredAllele = oldPreferredAllele;
		}

		/// <summary>
		/// Returns the length of the new allele minus the length of the old one.
		/// </summary>
		/// <returns></returns>
		public int getLengthDifference()
		{
			// Positive when the new allele is longer, for example "AT" over "A" gives 1; throws if
			// either allele is null.
			return newPreferredAllele.Length - oldPreferredAllele.Length;
		}
	}
}
