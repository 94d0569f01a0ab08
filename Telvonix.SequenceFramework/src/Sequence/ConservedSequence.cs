using System;
using Telvonix.SequenceFramework.Exceptions;

namespace Telvonix.SequenceFramework.Sequence
{
	/// <summary>
	/// A run of plain bases (A, C, G, T), the same in every notation.
	/// </summary>
	public class ConservedSequence : Subsequence
	{
		public ConservedSequence(string seq, int pos) : base(seq, pos) { }

		public override SubsequenceType Type
		{
			get { return SubsequenceType.Conserved; }
		}

		/// <summary>
		/// A character other than A, C, G or T is refused with its index in the text the run was
		/// taken from, that is Position plus its index in the run.
		/// </summary>
		public override void SetSequence(string seq)
		{
			try
			{
				new ConservedSequenceValidator().Validate(seq);
			}
			catch (SequenceValidationException e)
			{
				e.Position += Position;
				throw;
			}
			sequence = seq;
			length = seq.Length;
		}

		public override int MapPosition(int pos, SequenceOutputNotation notation)
		{
			return pos;
		}

		public override void ConcatenateSubsequences(Subsequence s2)
		{
			SetSequence(sequence + s2.ToString());
		}

		public override string ToString()
		{
			return sequence;
		}

		public override string ComplementarySequence
		{
			get { return GetComplementarySequence(sequence); }
		}

		public override string ComplementaryRepresentation
		{
			get { return GetComplementarySequence(sequence); }
		}

		public override string ReverseSequence
		{
			get { return GetReverseSequence(sequence); }
		}

		public override string ReverseComplementarySequence
		{
			get { return GetReverseComplementarySequence(sequence); }
		}

		public override string ReverseComplementaryRepresentation
		{
			get { return GetReverseComplementarySequence(sequence); }
		}
	}
}
