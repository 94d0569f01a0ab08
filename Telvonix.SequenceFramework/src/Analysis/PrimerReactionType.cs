/*
 * Enumerates the two primer reaction kinds: PCR and Sequencing.
 */
namespace Telvonix.SequenceFramework.Analysis
{
	public enum PrimerReactionType
	{
		PCR,
		Sequencing
	}
}
