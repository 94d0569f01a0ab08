/*
 * Declares a single Penalize operation taking an untyped object argument.
 */
namespace Telvonix.SequenceFramework.Analysis
{
	public interface IPenalizing
	{
		void Penalize(object obj);
	}
}
