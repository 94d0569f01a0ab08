/*
 * Tests that the Template parser splits typed sequence text into Conserved, SNP, InDel and Repeat
 * subsequences linked to their neighbours, each with a start in preferred-allele and typed text.
 * PositionMapper and SubsequenceAtPosition are checked against those starts, allelic substrings
 * against the alleles, an InsertSubsequence edit against the chain it leaves, and a bad character
 * against the position its SequenceException reports.
 */
using System.Collections.Generic;
using Telvonix.SequenceFramework.Exceptions;
using Telvonix.SequenceFramework.Sequence;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Sequence text parsed into linked subsequences, positions kept and mapped between the
	/// notations, and faulty text refused with the position of the fault.
	/// </summary>
	public class SequenceTests
	{
		[Fact]
		public void SnpAndInDelAreParsedIntoLinkedSubsequencesWithPositionsInEveryNotation()
		{
			Template t = new Template("aca/gtt[GA]cc");
			List<Subsequence> subs = t.Subsequences;

			Assert.Equal(new[] { SubsequenceType.Conserved, SubsequenceType.SNP, SubsequenceType.Conserved, SubsequenceType.InDel, SubsequenceType.Conserved },
				subs.ConvertAll(s => s.Type).ToArray());
			Assert.Equal("ACA/GTT[GA]CC", t.Representation);
			// ToString gives the preferred alleles: A from A/G and the GA of the InDel.
			Assert.Equal("ACATTGACC", t.ToString());
			Assert.Same(subs[3], subs[2].NextSubsequence);
			Assert.Same(subs[1], subs[2].PreviousSubsequence);
			// Starts in preferred-allele and typed text: TT at 3 and 5, the InDel at 5 and 7.
			Assert.Equal(3, subs[2].Position);
			Assert.Equal(5, subs[2].PosInRepresentation);
			Assert.Equal(7, subs[3].PosInRepresentation);
			Assert.Equal(7, subs[4].Position);
			Assert.Equal(11, subs[4].PosInRepresentation);

			// Typed 12 is one past the start of the last CC run, which starts at typed 11 and
			// preferred 7, so it maps to 7 + 1 = 8.
			Assert.Equal(8, t.PositionMapper(12, SequenceOutputNotation.AsTyped, SequenceOutputNotation.PreferredAllele));
			Assert.Equal(5, t.PositionMapper(3, SequenceOutputNotation.PreferredAllele, SequenceOutputNotation.AsTyped));
			// Typed 8 is the G inside the brackets, so it falls in the InDel that starts at typed
			// 7.
			Assert.Same(subs[3], t.SubsequenceAtPosition(8, SequenceOutputNotation.AsTyped));
		}

		[Fact]
		public void AmbiguityLetterBeforeASlashKeepsTheBaseBeforeIt()
		{
			Template t = new Template("ACR/TG");

			Assert.Equal("ACR/TG", t.Representation);
			// The R goes to the SNP rather than to the conserved run, so the run keeps only AC.
			Assert.Equal("AC", t.Subsequences[0].ToString());
			Assert.IsType<SNP>(t.Subsequences[1]);
		}

		[Fact]
		public void ReverseAllelicSubstringsTakeTheHeadOfALongAllele()
		{
			Template t = new Template("AC[GAT]TT");

			List<AllelicSubstring> subs = t.AllelicSubstrings(new PrimingPosition(t.Subsequences[0], 0), -1, 3, true);

			// Deleted allele: ACT read back as AGT; inserted allele: ACG read back as CGT.
			Assert.Equal(new[] { "AGT", "CGT" }, subs.ConvertAll(s => s.Sequence).ToArray());
		}

		[Fact]
		public void RemovingAnInDelMergesTheConservedRunsAndRenumbersTheChain()
		{
			Template t = new Template("ACA/GTT[GA]CC");
			Assert.Contains(t.ReverseAllelicSubstrings(2), s => s.LeftPrimingPosition.Target is InDel);

			// Replaces the four typed characters from 7, the bracketed [GA], with nothing, which
			// leaves TT and CC next to each other.
			t.InsertSubsequence("", 7, 4, SequenceOutputNotation.AsTyped);

			// Substrings worked out before the edit are not served after it.
			Assert.DoesNotContain(t.ReverseAllelicSubstrings(2), s => s.LeftPrimingPosition.Target is InDel);

			Assert.Equal(3, t.Subsequences.Count);
			Subsequence merged = t.Subsequences[2];
			Assert.Equal("TTCC", merged.ToString());
			Assert.Same(merged, t.Subsequences[1].NextSubsequence);
			Assert.Equal(3, merged.Position);
			Assert.Equal(5, merged.PosInRepresentation);
			Assert.Equal("ACA/GTTCC", t.Representation);
			// The length counts preferred text: ACA plus TTCC gives 7 characters.
			Assert.Equal(7, t.Length);
		}

		[Fact]
		public void TypedRepeatIsMappedBetweenTypedPreferredAndExpandedText()
		{
			Template t = new Template("AC(TG)2,3GT");

			Assert.IsType<Repeat>(t.Subsequences[1]);
			Assert.Equal("AC(TG)2,3GT", t.Representation);
			// The expanded text writes TG three times, while the preferred text has it twice, so
			// GT moves from 6 to 8.
			Assert.Equal("ACTGTGTGGT", t.ExpandedSequence);
			// GT starts at 6 preferred, 9 typed and 8 expanded.
			Assert.Equal(6, t.PositionMapper(9, SequenceOutputNotation.AsTyped, SequenceOutputNotation.PreferredAllele));
			Assert.Equal(6, t.PositionMapper(8, SequenceOutputNotation.Expanded, SequenceOutputNotation.PreferredAllele));
			// Preferred 7 is the T of GT, one past 6, and lands one past the expanded start 8.
			Assert.Equal(9, t.PositionMapper(7, SequenceOutputNotation.PreferredAllele, SequenceOutputNotation.Expanded));
			Assert.Equal(6, t.Subsequences[2].Position);
			Assert.Equal(9, t.Subsequences[2].PosInRepresentation);
		}

		[Fact]
		public void BadCharacterIsRefusedWithItsPositionInTheTypedText()
		{
			SequenceException e = Assert.ThrowsAny<SequenceException>(() => new Template("ACGA/GTXCC"));

			// X is the eighth typed character, index 7, and the fault covers that single
			// character.
			Assert.Equal(7, e.Position);
			Assert.Equal(1, e.Length);
		}
	}
}
