namespace Telvonix.SequenceFramework.Analysis
{
	/// <summary>
	/// Types of assay types.
	/// </summary>
	public enum AssayType
	{
		/// <summary>
		/// Genotyping SNP
		/// </summary>
		Genotyping=0, 
		/// <summary>
		/// These explicit values are fixed, so they stay stable if the enum is stored as a number.
		/// </summary>
		AQ=1,
		SQA=2,
		CPG=3
	}
}
