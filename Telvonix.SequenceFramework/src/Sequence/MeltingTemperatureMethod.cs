/*
 * Four melting temperature calculation choices, numbered zero through three explicitly.
 */
namespace Telvonix.SequenceFramework.Sequence
{
	public enum MeltingTemperatureMethod
	{
		NearestNeighbor = 0,
		GCContent = 1,
        ATx2_GCx4=2,
        NearestNeighbor_MisMatch=3
	}
}
