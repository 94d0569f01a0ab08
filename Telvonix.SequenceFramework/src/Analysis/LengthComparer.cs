/*
 * Orders PCR primer pairs by amplicon length and primers by their own length, ascending, through
 * the non-generic IComparer used by collection sorts.
 */
using System.Collections;
using Telvonix.SequenceFramework.Sequence;

namespace Telvonix.SequenceFramework.Analysis
{
	public class LengthComparer : IComparer
	{
		public LengthComparer()
		{
		}
		
		#region IComparer Members

		public int Compare(object p1, object p2)
		{
			if (p1 is PCRPrimerPair && p2 is PCRPrimerPair)
				return Compare((PCRPrimerPair)p1, (PCRPrimerPair)p2);
			else if (p1 is Primer && p2 is Primer)
				return Compare((Primer)p1, (Primer) p2);
			// Mixed or other argument types compare as equal.
			return 0;
		}

		#endregion

		public int Compare(PCRPrimerPair p1, PCRPrimerPair p2)
		{
			Template template = p1.ForwardPrimer.Template;
			// Both amplicons are built on p1's template, so both pairs must share one; e.g.
			// lengths 120 and 95 return 25, placing p1 after p2.
			return template.PCRAmplicon(p1.ForwardPrimer, p1.ReversePrimer).Length - template.PCRAmplicon(p2.ForwardPrimer, p2.ReversePrimer).Length;
		}

		public int Compare(Primer p1, Primer p2)
		{
			return p1.Length - p2.Length;
		}

	}
}
