namespace Telvonix.SequenceFramework.Sequence
{
	/// <summary>
	/// Describes the content of the subsequence.
	/// </summary>
	public enum SubsequenceType
	{
		/// <summary>
		/// Conserved.
		/// </summary>
		Conserved,

		/// <summary>
		/// SingleNucleotidePolymorphism.
		/// </summary>
		SNP,

		/// <summary>
		/// InDels.
		/// </summary>
		InDel,

		/// <summary>
		/// Repeat.
		/// </summary>
		Repeat,
        
		/// <summary>
		/// Unknown.
		/// </summary>
		Unknown
	}
}
