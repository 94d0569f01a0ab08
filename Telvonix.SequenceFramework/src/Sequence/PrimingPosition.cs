using System;

namespace Telvonix.SequenceFramework.Sequence
{
	/// <summary>
	/// A base in a template, given as a subsequence of it and an offset inside that subsequence.
	/// Two priming positions are equal when they name the same subsequence object and offset, so
	/// sites found for different alleles at one place compare and hash alike.
	/// </summary>
	public class PrimingPosition
	{
		private Subsequence target;
		private int offset;

		public PrimingPosition() { }

		public PrimingPosition(Subsequence target, int offset)
		{
			this.target = target;
			this.offset = offset;
		}

		public Subsequence Target
		{
			get { return target; }
			set { target = value; }
		}

		public int Offset
		{
			get { return offset; }
			set { offset = value; }
		}

		public override bool Equals(object o)
		{
			PrimingPosition p = o as PrimingPosition;
			return !System.Object.ReferenceEquals(p, null) && System.Object.ReferenceEquals(p.target, this.target) && p.offset == this.offset;
		}

		public override int GetHashCode()
		{
			return (target == null ? 0 : target.GetHashCode()) ^ offset;
		}

		public static bool operator == (PrimingPosition a, PrimingPosition b)
		{
			if (System.Object.ReferenceEquals(a, null))
				return System.Object.ReferenceEquals(b, null);
			return a.Equals(b);
		}

		public static bool operator != (PrimingPosition a, PrimingPosition b)
		{
			return !(a == b);
		}
	}
}
