/*
 * Declares a filter that maps one PrimerCollection to another PrimerCollection.
 */
using Telvonix.SequenceFramework.Sequence;

namespace Telvonix.SequenceFramework.Analysis
{
	public interface IResultFilter
	{
		PrimerCollection Filter(PrimerCollection inCollection);
	}
}
