using Telvonix.SequenceFramework.Sequence;

namespace Telvonix.SequenceFramework.Analysis
{
	/// <summary>
	/// Orders PCR primers by position on the template, the leftmost first, and primers at the
	/// same position by length, the longest first.
	/// </summary>
	public class PosLengthComparer
	{
		public int Compare(PCRPrimer left, PCRPrimer right)
		{
			int diff = left.GlobalPrimingPosition - right.GlobalPrimingPosition;
			if (0 == diff)
				diff = right.Length - left.Length;
			return diff;
		}
	}
}
