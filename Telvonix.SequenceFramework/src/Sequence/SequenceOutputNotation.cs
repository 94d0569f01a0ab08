namespace Telvonix.SequenceFramework.Sequence
{
	/// <summary>
	/// Describes the output parameter format for Template.GetStringFormat().
	/// </summary>
	public enum SequenceOutputNotation
	{
		/// <summary>
		/// The string is presented as represented by the template, for instance as a IUB string or as threeBaseStrings.
		/// </summary>
		AsTyped=1,

		/// <summary>
		/// The string is an expanded version of the string.
		/// </summary>
		Expanded=2,

		/// <summary>
		/// The single IUB character if IUB letter the tree three base strings.
		/// </summary>
		Mixed=3,

		/// <summary>
		/// This is to be used ONLY by Template.SetOutputNotationLevel()
		/// </summary>
		PreferredAllele=0
	}
}
