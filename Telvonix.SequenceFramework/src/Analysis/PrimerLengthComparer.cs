/*
 * Orders primers by how close their length is to an optimum, or by plain length when the optimum
 * is negative.
 */
using System;
using System.Collections;
using Telvonix.SequenceFramework.Sequence;

namespace Telvonix.SequenceFramework.Analysis {
	
	public class PrimerLengthComparer : IComparer {
		private double optimumLength;

		public PrimerLengthComparer(double optimumLength) { this.optimumLength = optimumLength; }

    public int Compare(object p1, object p2) { return Compare((Primer)p1, (Primer)p2); }

    public int Compare(Primer p1, Primer p2) {
      if (optimumLength < 0) return p1.Length - p2.Length;
        // The difference is truncated to int, so an optimum of 20.5 makes lengths 20 and 21 equal.
        return (int) (Math.Abs(p1.Length - optimumLength) - Math.Abs(p2.Length - optimumLength));
		}
	}
}
