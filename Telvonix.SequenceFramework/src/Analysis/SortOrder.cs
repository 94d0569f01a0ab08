/*
 * Lists five sort keys covering scores, sequencing primer position and set id.
 */
namespace Telvonix.SequenceFramework.Analysis
{
	public enum SortOrder
	{
		PrimerSetScore,
		PCRPairScore,
		SequencingPrimerScore,
		SequencingPrimerPosition,
		PrimerSetId
	}
}
