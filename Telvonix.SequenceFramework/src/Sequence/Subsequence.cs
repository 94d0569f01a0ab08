using System;

namespace Telvonix.SequenceFramework.Sequence
{
	/// <summary>
	/// One piece of a parsed sequence: a conserved run or a polymorphism. The pieces of a
	/// sequence are linked in list order through PreviousSubsequence and NextSubsequence.
	/// </summary>
	public abstract class Subsequence : Sequence
	{
		private Subsequence nextSubsequence;
		private Subsequence previousSubsequence;

		public Subsequence() : base() { }

		public Subsequence(string seq, int pos) : base(seq, pos) { }

		public abstract SubsequenceType Type { get; }

		/// <summary>
		/// Maps an offset inside this subsequence, given in notation, to the matching offset in
		/// the other notation: typed offsets to preferred/expanded ones and back.
		/// </summary>
		public abstract int MapPosition(int pos, SequenceOutputNotation notation);

		/// <summary>
		/// Merges s2, the subsequence that follows, into this one.
		/// </summary>
		public abstract void ConcatenateSubsequences(Subsequence s2);

		public Subsequence NextSubsequence
		{
			get { return nextSubsequence; }
			set { nextSubsequence = value; }
		}

		public Subsequence PreviousSubsequence
		{
			get { return previousSubsequence; }
			set { previousSubsequence = value; }
		}

		/// <summary>
		/// Sets where this subsequence and each one after it in the chain start in the
		/// preferred-allele, typed and expanded text of their parent.
		/// </summary>
		public void UpdatePositions(int pos, int posInRepresentation, int posInExpanded)
		{
			for (Subsequence sub = this; sub != null; sub = sub.nextSubsequence)
			{
				sub.position = pos;
				sub.posInRepresentation = posInRepresentation;
				sub.posInExpanded = posInExpanded;
				pos += sub.ToString().Length;
				posInRepresentation += sub.Representation.Length;
				posInExpanded += sub.ExpandedSequence.Length;
			}
		}
	}
}
