/*
 * Holds a candidate sequence string with its allele specificity profile and its left and right
 * priming positions. PrimingSite's substring constructor copies the profile and both positions
 * from it, and instances sort by their Sequence strings.
 */
namespace Telvonix.SequenceFramework.Sequence
{
	using System;

	public class AllelicSubstring : IComparable
	{
		private string sequence;
		private AlleleSpecificityProfile alleleSpecificityProfile;
		private PrimingPosition leftPrimingPosition;
		private PrimingPosition rightPrimingPosition;

		public AllelicSubstring(string sequence, AlleleSpecificityProfile alleleSpecificityProfile, PrimingPosition leftPrimingPosition, PrimingPosition rightPrimingPosition)
		{
			this.sequence = sequence;
			this.alleleSpecificityProfile = alleleSpecificityProfile;
			this.leftPrimingPosition = leftPrimingPosition;
			this.rightPrimingPosition = rightPrimingPosition;
		}
		
		public string Sequence
		{
			get { return this.sequence; }
			set { this.sequence = value; }
		}

		public AlleleSpecificityProfile AlleleSpecificityProfile
		{
			get { return this.alleleSpecificityProfile; }
			set { this.alleleSpecificityProfile = value; }
		}

		public PrimingPosition LeftPrimingPosition
		{
			get { return this.leftPrimingPosition; }
			set { this.leftPrimingPosition = value; }
		}

		public PrimingPosition RightPrimingPosition
		{
			get { return this.rightPrimingPosition; }
			set { this.rightPrimingPosition = value; }
		}

		/// <summary>
		/// Reverse primers use the left position and forward primers the right, the same choice
		/// PrimingSite.PrimingPosition makes.
		/// </summary>
		public PrimingPosition PrimingPosition(bool reversePrimer)
		{
			if (reversePrimer) return this.LeftPrimingPosition; else return this.RightPrimingPosition;
		}
	
		public override string ToString()
		{
			return this.Sequence.ToString();
		}

		/// <summary>
		/// Uses string.CompareTo, which compares by culture; an argument of another type throws
		/// InvalidCastException, and a null argument throws when its Sequence is read.
		/// </summary>
		public int CompareTo(object obj)
		{
			return this.Sequence.CompareTo(((AllelicSubstring)obj).Sequence);
		}
	}
}
