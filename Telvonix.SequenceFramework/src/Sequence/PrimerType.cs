namespace Telvonix.SequenceFramework.Sequence
{
	/// <summary>
	/// Describes the primer type.
	/// </summary>
	public enum PrimerType
	{
		/// <summary>
		/// Generic primer.
		/// </summary>
		Primer=0,
		/// <summary>
		/// Sequencing primer for sequencing a template.
		/// </summary>
		SequencingPrimer=1,
		/// <summary>
		/// PCR Primer for amplifying a template.
		/// </summary>
		PCRPrimer=2,
		/// <summary>
		/// FORWARD PCR Primer for amplifying a template.
		/// </summary>
		ForwardPCRPrimer=3,
		/// <summary>
		/// Reverse PCR Primer for amplifying a template.
		/// </summary>
		ReversePCRPrimer=4,
		/// <summary>
		/// No primer.
		/// </summary>
		None=5,

			
	}
}
