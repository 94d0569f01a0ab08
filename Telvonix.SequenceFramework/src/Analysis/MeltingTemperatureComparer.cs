/*
 * Ranks primers by how far their melting temperature lies from a fixed target, so the closest
 * comes first; the untyped Compare casts both objects to Primer and hands them to the typed
 * overload.
 */
namespace Telvonix.SequenceFramework.Analysis
{
	using System;
	using System.Collections;
	using Telvonix.SequenceFramework.Sequence;

	/// <summary>
	/// Summary description for MeltingTemperatureComparer.
	/// </summary>
	public class MeltingTemperatureComparer : IComparer
	{
		private double optimalTm;

		public MeltingTemperatureComparer(double optimalTm)
		{
			this.optimalTm = optimalTm;
		}

		public int Compare(object p1, object p2)
		{
			return Compare((Primer)p1, (Primer)p2);
		}

		public int Compare(Primer p1, Primer p2)
		{
			// With a target of 60, temperatures 58 and 62 both give a distance of 2 and so compare
			// as equal.
			double a = Math.Abs(p1.MeltingTemperature - optimalTm);
			double b = Math.Abs(p2.MeltingTemperature - optimalTm);
			if (a < b)
			{
				return -1;
			}
			else if (b < a)
			{
				return 1;
			}
			else
			{
				return 0;
			}
		}
	}
}
