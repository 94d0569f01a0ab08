/*
 * Enumerates mouse targets, giving Left and Right variants for each primer and each PCR area.
 */
namespace Telvonix.Gui.Controls {

	/// <summary>
	/// Numbering starts at 1, so 0 means no target.
	/// </summary>
	public enum MouseTarget {
		ForwardPCRPrimer = 1,
		/// <summary>
		/// Values continue implicitly from 1, so this is 2 and ShowHideArea is 20; inserting a
		/// member renumbers every later one.
		/// </summary>
		ForwardPCRPrimerLeft,
		ForwardPCRPrimerRight,
		ReversePCRPrimer,
		ReversePCRPrimerLeft,
		ReversePCRPrimerRight,
		SequencingPrimer,
		SequencingPrimerLeft,
		SequencingPrimerRight,
		Sequence,
		ComplementarySequence,
		ForwardPCRArea,
		ForwardPCRAreaLeft,
		ForwardPCRAreaRight,
		ReversePCRArea,
		ReversePCRAreaLeft,
		ReversePCRAreaRight,
		TargetArea,
		GraphArea,
		ShowHideArea,
		None = 0
	}
}
