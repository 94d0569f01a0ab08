/*
 * Three adjacency options, No, Left or Right, numbered zero to two.
 */
namespace Telvonix.SequenceFramework.Sequence
{
	public enum IncludeAdjacent
	{
		No = 0, Left = 1, Right = 2
	}
}
