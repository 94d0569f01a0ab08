/*
 * Holds a nucleotide sequence as an ordered list of ConservedSequence, SNP, InDel, Repeat and
 * UnknownSequence objects and derives three text views from it: the as-typed Representation, the
 * preferred-allele ToString and ExpandedSequence. SetSequence normalizes the text and
 * ParseSequence splits it. The joined string, its length and the subsequence positions are then
 * refreshed, and any edit to the list must redo linking and positions the same way.
 * SubsequenceAtPosition and PositionMapper convert coordinates between views by summing
 * subsequence lengths. The list round-trips through a binary buffer and Xml, and allelic
 * substrings are enumerated over all allele combinations and cached per window length until the
 * sequence string is reassigned.
 */
using System;
using Telvonix.SequenceFramework.Exceptions;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections;
using System.Collections.Generic;
using Telvonix.SequenceFramework.Analysis;
using System.Xml;
using Telvonix.SequenceFramework.Interfaces;




namespace Telvonix.SequenceFramework.Sequence
{
	/// <summary>
	/// Summary description for Sequence.
	/// </summary>
	public abstract class Sequence : System.IComparable, IXml, IResult
	{
		/// <summary>
		/// Parses the empty string, so subsequences becomes an empty list rather than null and
		/// Length is 0.
		/// </summary>
		public Sequence() : this(string.Empty) 
		{
		}
		public Sequence(string seq) : this(seq, 0) 
		{		
		}
	
		/// <summary>
		/// Position is stored before parsing, and SetSequence never changes it; UpdatePositions
		/// only moves the subsequences.
		/// </summary>
		public Sequence(string seq, int pos)
		{
			this.position = pos;
			SetSequence(seq);
			
			
		}
		/// <summary>
		/// Position is left at its default of 0.
		/// </summary>
		public Sequence(string seq, AssayType assayType)
		{
			SetSequence(seq);
		}

		/// <summary>
		/// Replaces the whole subsequence list with freshly parsed objects. Names and selected
		/// alleles that were set on the old polymorphisms are therefore lost.
		/// </summary>
		public virtual void SetSequence(string seq)
		{
			try
			{
				// The limit is checked on the raw input, so whitespace that is removed later still
				// counts toward the 10000 characters.
				if (seq.Length > 10000)
				{
					throw new SequenceException("The maximum sequence length is 10000 characters");
				}
				// Input is upper-cased before parsing because ParseSequence only matches
				// upper-case codes such as 'N' and 'M'.
				string s1 = seq.ToUpper();
				s1 = RemoveWhitespaces(s1);
				s1 = TranslateSpecialChars(s1);
				// subsequences must be assigned before the next line, because ToString joins the
				// list it holds.
				this.subsequences = ParseSequence(s1);
				// Assigning through the sequence property also empties both allelic substring
				// caches, so results cached for the old text cannot be returned for the new one.
				this.sequence = ToString();
				this.length = this.sequence.Length;
				
				// Must come after the list is built; UpdatePositions starts from subsequences[0]
				// and does nothing on an empty list.
				UpdatePositions(0);
			}
			catch (SequenceException ex)
			{
				throw ex;
			}
			catch (Exception ex)
			{
				// Any other failure, including a NullReferenceException from a null seq, is
				// wrapped together with the current Position.
				throw new SequenceValidationException("Could not parse sequence: " + seq, ex, this.Position);
			}
		}
		/// <summary>
		/// Called on every assignment to sequence. The caches are keyed only by window length, so
		/// they have to be dropped whenever the text changes.
		/// </summary>
		protected virtual void ClearCachedSequenceData()
		{
			reverseAllelicSubstrings.Clear();
			forwardAllelicSubstrings.Clear();
		}

		/// <summary>
		/// Caches are cleared only by assigning this property. Editing the Subsequences list
		/// directly leaves cached allelic substrings and Length as they were.
		/// </summary>
		protected string sequence
		{
			get
			{
				return sequence_str;
			}
			set
			{
				
				sequence_str = value;
				ClearCachedSequenceData();
			}
		}

		protected double optimalMeltingTemperature;
		public double OptimalMeltingTemperature
		{
			get { return optimalMeltingTemperature; }
			set { optimalMeltingTemperature = value; }
		}
		protected double meltingTemperature;
		public double MeltingTemperature
		{
			get { return meltingTemperature; }
			set 
			{ 
				meltingTemperature = value;
			}
		}

		

		protected MeltingTemperatureMethod meltingTemperatureMethod;
		public MeltingTemperatureMethod MeltingTemperatureMethod
		{
			get { return meltingTemperatureMethod; }
			set { meltingTemperatureMethod = value; }
		}

		

		
       
		#region String aliasing methods
		
		/// <summary>
		/// This methods translates from a ABI chemistry compatible notation
		/// to IUPAC notation, where: A/T == W, C/G == S
		/// </summary>
		public static string ConvertToIUPAC(string seq)
		{

			// Works one slash group at a time and recurses on the remainder. For "ACA/GT":
			// slashIndex 3, groupStart 2, length 3, so "A/G" is converted and "T" is processed
			// next.
			int slashIndex = seq.IndexOf('/');
			if (slashIndex == -1)
			{
				return seq;
			}
			// A group starts one character before its first slash and at first spans "X/Y". Each
			// further slash found right after the group adds two characters: "A/C/G" grows from 3
			// to 5.
			int groupStart = slashIndex - 1;
			int len = 3;
			// Growth is only tried when at least two characters follow the initial three-character
			// group.
			if (len + groupStart < seq.Length - 1)
			{
				while (groupStart + len < seq.Length && seq[groupStart + len] == '/')
				{
					len += 2;
				}
			}
			// Rejects a slash at index 0 (groupStart -1) and a group running past the end. "AC/"
			// gives groupStart 1 and an end of 4, beyond the length of 3.
			if (groupStart < 0 || (groupStart + len) > seq.Length)
			{
				throw new InvalidSNPException("Illegal input. Slash found at sequence termination.");
			}
			// Text before the group is copied unchanged, and only the group itself goes through
			// SNP.ToIUPAC.
			string newSeq = seq.Substring(0, groupStart) + SequenceFramework.Sequence.SNP.ToIUPAC(seq.Substring(groupStart, len));
			return newSeq + ConvertToIUPAC(seq.Substring(groupStart + len));
		}

		

	
		/// <summary>
		/// This is the PreferredAllele view: SubsequenceAtPosition and PositionMapper measure
		/// PreferredAllele coordinates with these same per-subsequence ToString lengths. It returns
		/// an empty string when no list exists.
		/// </summary>
		public override string  ToString()
		{
			StringBuilder s = new StringBuilder();
			if(subsequences != null)
			{
				foreach(Subsequence ss in subsequences)
				{
					s.Append(ss.ToString());
				}
			}
			return s.ToString();		
		}

		/// <summary>
		/// Like ToString, except that SNP subsequences are written as their IUPAC code; every other
		/// kind uses its ToString.
		/// </summary>
		public virtual string ToIUPACString()
		{
			StringBuilder s = new StringBuilder();
			if(subsequences != null)
			{
				foreach(Subsequence ss in subsequences)
				{
					if(ss is SNP)
					{
						s.Append(((SNP)ss).ToIUPAC());
					}
					else
					{
						s.Append(ss.ToString());
					}
				}
			}
			return s.ToString();
		}

		/// <summary>
		/// Returns a string that reflects the original input.
		/// Polymorphisms preferred allele.
		/// </summary>
		/// <returns></returns>
		public virtual string ToString(AlleleSpecificityProfile profile)
		{
			// this.length is only a capacity hint for the builder; the result length depends on
			// the alleles that are chosen.
			System.Text.StringBuilder s = new System.Text.StringBuilder(this.length);
			List<Subsequence> subsequences = this.Subsequences;
			int subsequenceCount = subsequences.Count;
			int i = 0;

			// Three consecutive loops share i. Subsequences before FirstSpecifiedPosition and from
			// LastSpecifiedPosition onward are always written with ToString.
			for(; i < profile.FirstSpecifiedPosition; i++)
			{
				s.Append(subsequences[i].ToString());
			}

			// Inside the specified range, a polymorphism whose profile entry is not -1 writes that
			// allele. With subsequences "AC", a polymorphism {"A","G"} and "TT", and a profile
			// entry of 1 for index 1 (range 1 to 2), the result is "ACGTT".
			for(; i < profile.LastSpecifiedPosition; i++)
			{
				int idx = profile[i];
				Subsequence subsequence = subsequences[i];
				if(idx != -1 && subsequence is Polymorphism)
					s.Append(((Polymorphism)subsequence).Alleles[idx].ToString());
				else
					s.Append(subsequence.ToString());
			}

			for(; i < subsequenceCount; i++)
			{
				s.Append(subsequences[i].ToString());
			}
			return s.ToString();
		}

		/// <summary>
		/// Returns a complementary string that reflects the original input.
		/// Polymorphisms preferred allele.
		/// </summary>
		public virtual string ToComplementaryString(AlleleSpecificityProfile profile)
		{
			// The complement is built in input order and is not reversed, so position i here pairs
			// with position i of ToString(profile).
			System.Text.StringBuilder s = new System.Text.StringBuilder(this.length);
			List<Subsequence> subsequences = this.Subsequences;
			int subsequenceCount = subsequences.Count;
			int i = 0;

			for(; i < profile.FirstSpecifiedPosition; i++)
			{
				s.Append(subsequences[i].ComplementarySequence);
			}

			// Uses ComplementaryAlleles with the same index as the forward allele, so both lists
			// must be in the same order.
			for(; i < profile.LastSpecifiedPosition; i++)
			{
				Sequence subsequence = subsequences[i];
				int idx = profile[i];
				if(idx != -1 && subsequence is Polymorphism)
					s.Append(((Polymorphism)subsequence).ComplementaryAlleles[idx]);
				else
					s.Append(subsequence.ComplementarySequence);
			}

			for(; i < subsequenceCount; i++)
			{
				s.Append(subsequences[i].ComplementarySequence);
			}
			return s.ToString();
		}			

		public virtual string ToAnnotatedString()
		{
			// The 5' and 3' markers are added around ToString, not around Representation.
			StringBuilder annotatedSeq = new StringBuilder("5'- ");
			annotatedSeq.Append(this.ToString());
			annotatedSeq.Append(" -3'");
			return annotatedSeq.ToString();
		}
		#endregion	aliasing methods

		/// <summary>
		/// Both caches map a window length to the full list of allelic substrings for that length.
		/// CalcReverseAllelicSubstrings and CalcForwardAllelicSubstrings fill them, and
		/// ClearCachedSequenceData empties them.
		/// </summary>
		private Dictionary<int, List<AllelicSubstring>> reverseAllelicSubstrings = new Dictionary<int, List<AllelicSubstring>>();
		private Dictionary<int, List<AllelicSubstring>> forwardAllelicSubstrings = new Dictionary<int, List<AllelicSubstring>>();


		/// <summary>
		/// represents the whole sequence. Notice that different SNPs can be represented
		/// in different ways (depending on how they were enterred).
		/// <example>returns "CGGTAGT(C/G/A)TTGA"</example>
		/// </summary>
		public virtual string Representation
		{
			// Without a parsed list it falls back to the stored sequence text.
			get
			{
				if (subsequences != null)
				{
					StringBuilder s = new StringBuilder();
					foreach (Subsequence ss in subsequences)
					{
						s.Append(ss.Representation);
					}
					return s.ToString();
				}
				else
				{
					return this.sequence;
				}

			}
		}

		/// <summary>
		/// represents the whole sequence, expanded such that all
		/// alleles of all polymorphisms are included. Notice that different SNPs 
		/// can be represented in different ways (depending on how they were enterred).
		/// <example>returns "CGGTAGTCTTGA, CGGTAGTATTGA, CGGTAGTGTTGA"</example>
		/// </summary>
		public virtual string ExpandedSequence
		{
			// Each subsequence contributes its own expanded text. With no list, the stored
			// sequence is returned unchanged.
			get
			{
				if (subsequences != null)
				{
					StringBuilder s = new StringBuilder();
					foreach (Subsequence ss in subsequences)
					{
						s.Append(ss.ExpandedSequence);
					}
					return s.ToString();
				}
				else
				{
					return this.sequence;
				}
			}
		}

		/// <summary>
		/// specifies what output notation to use: PreferredAllele or AsTyped.
		/// </summary>
		protected SequenceOutputNotation sequenceNotation;
		/// <summary>
		/// Only the two values named are accepted. Expanded, Mixed or any other value throws, so
		/// GetChoosenRepresentation only has to handle two cases.
		/// </summary>
		public virtual SequenceOutputNotation SequenceNotation
		{
			get { return sequenceNotation; }
			set 
			{
				switch (value)
				{
					case SequenceOutputNotation.PreferredAllele:
					case SequenceOutputNotation.AsTyped:
						this.sequenceNotation = value;
						break;
					default:
						throw new Exception("SequenceNotation can only be PreferredAllele or AsTyped");
				}
			}
		}

		/// <summary>
		/// Uses the ToString and Representation methods
		/// depending on what subsequence it points to
		/// </summary>
		public virtual string MixedRepresentation
		{
			// Each subsequence picks its own view through its own sequenceNotation, so one result
			// can mix as-typed and preferred parts.
			get
			{
				StringBuilder s = new StringBuilder();
				if (subsequences != null)
				{
					foreach (Subsequence ss in subsequences)
					{
						s.Append(ss.GetChoosenRepresentation());
					}
				}
				else
				{
					return this.GetChoosenRepresentation();
				}
				return s.ToString();
			}
		}

		/// <summary>
		/// Any value other than AsTyped falls to ToString; the setter only allows PreferredAllele
		/// as that other value.
		/// </summary>
		protected virtual string GetChoosenRepresentation()
		{
			if (sequenceNotation == SequenceOutputNotation.AsTyped)
			{
				return this.Representation;
			}
			else
			{
				return this.ToString();
			}
		}

	
		/// <summary>
		/// The overloads without a length default it to Length minus start. Length is the
		/// preferred-allele length.
		/// </summary>
		public virtual string RepresentationSubstring(int start)
		{
			return RepresentationSubstring(start, this.Length - start, false);
		}
		public virtual string RepresentationSubstring(int start, int length)
		{
			return RepresentationSubstring(start, length, false);
		}

		public virtual string RepresentationSubstring(int start, bool keepPolymorphismsIntact)
		{
			return RepresentationSubstring(start, this.Length - start, keepPolymorphismsIntact);
		}

		public virtual string RepresentationSubstring(int start, int preferredLength, bool keepPolymorphismsIntact)
		{
			// Both ends are looked up in as-typed coordinates with Right adjacency, so a boundary
			// position resolves to the subsequence that starts there. PosInRepresentation values
			// must be current, which UpdatePositions ensures.
			Subsequence subseqStart = SubsequenceAtPosition(start, SequenceOutputNotation.AsTyped, IncludeAdjacent.Right);
			Subsequence subseqEnd = SubsequenceAtPosition(start + preferredLength - 1, SequenceOutputNotation.AsTyped, IncludeAdjacent.Right);

			// A window lying entirely inside one polymorphism has nothing left once that
			// polymorphism is kept intact, so null is returned.
			if(subseqStart == subseqEnd)
			{
				if(keepPolymorphismsIntact && subseqStart is Polymorphism)
				{
					return null;
				}
			}

			// Offset of the first character inside its subsequence. When that subsequence is a
			// polymorphism and must stay intact, copying starts at the beginning of the next one
			// instead.
			int startPosition = start - subseqStart.PosInRepresentation;
			if(keepPolymorphismsIntact && subseqStart is Polymorphism)
			{
				subseqStart = subseqStart.NextSubsequence;
				startPosition = 0;
			}
			
			string target = string.Empty;

			// Copies from startPosition to the end of each subsequence before the last one. Every
			// later subsequence is copied from offset 0.
			while(subseqStart != subseqEnd)
			{
				target += subseqStart.Representation.Substring(startPosition);
				subseqStart = subseqStart.NextSubsequence;
				startPosition = 0;
			}

			// Characters taken from the last subsequence. With "ACGT" at 0 and "TTA" at 4, start 2
			// and length 4: "GT" is copied first, then 2+4-4-0 = 2 characters "TT", giving "GTTT".
			// In the one-subsequence case this reduces to preferredLength.
			int length = start + preferredLength - subseqStart.PosInRepresentation - startPosition;
			target += subseqStart.Representation.Substring(startPosition, length);

			return target;
		}

		/// <summary>
		/// true if the sequence is reverse-complemented
		/// </summary>
		protected bool reverse = false;
		/// <summary>
		/// Within this class the flag is only read and written by the binary and Xml serializers.
		/// </summary>
		public bool Reverse
		{
			get { return reverse; }
			set { reverse = value; }
		}

		/// <summary>
		/// calculates the sequence CG-content
		/// </summary>
		public virtual double GCContent
		{
			// Counted over the as-typed Representation, so notation characters count toward the
			// total. "CGGTAGT(C/G/A)TTGA" has 7 of 18 characters as C or G, about 38.9.
			get
			{
				string representation = Representation;
				if (representation == string.Empty)
				{ return 0; }
				double gcCount = 0;
				for (int i = 0; i < representation.Length; i++)
				{
					switch (representation[i])
					{
						case 'C':
						case 'G':
							gcCount += 1;
							break;
						default:
							break;
					}
				}
				// Returned as a percentage. "ACGT" gives 2/4*100 = 50. The empty check above
				// avoids dividing by zero.
				return (gcCount / representation.Length) * 100;
			}
		}

		protected string name;
		public string Name
		{
			get
			{
				return name;
			}
			set
			{
				this.name = value;
			}
		}


		/// <summary>
		/// compares sequences based on their relative position to each other
		/// </summary>
		public virtual int CompareTo(Object o)
		{
			// Orders by Position difference. An argument that is not a Sequence throws
			// InvalidCastException, and a null argument throws NullReferenceException.
			return this.Position - ((Sequence)o).Position;
		}


		/// <summary>
		/// returns the length of the default sequence representation
		/// </summary>
		public virtual int Length
		{
			// Cached value, refreshed by SetSequence, InsertSubsequence and the Xml setter; it is
			// not recomputed from the list on each read.
			get { return length; }
		}

		/// <summary>
		/// returns the length of the expanded sequence representation
		/// </summary>
		public virtual int ExpandedLength
		{
			get 
			{
				// Sums each subsequence's expanded length, which matches ExpandedSequence.Length
				// while a list exists. With no list this gives 0, whereas ExpandedSequence falls
				// back to the stored text.
				int sum = 0;
				if(subsequences != null)
				{
					foreach(Subsequence sub in subsequences)
					{
						sum += sub.ExpandedSequence.Length;
					}
				}
				return sum;
			}
		}

		public long ID
		{
			get 
			{
				return this.id;
			}
			set
			{
				id = value;
			}
		}


		protected int posInRepresentation = 0;
		public virtual int PosInRepresentation
		{
			get { return posInRepresentation; }
			set { posInRepresentation = value; }
		}
		protected int posInExpanded = 0;
		public virtual int PosInExpanded
		{
			get { return posInExpanded; }
			set { posInExpanded = value; }
		}

		/// <summary>
		/// Uses the profile built from each polymorphism's selected allele.
		/// </summary>
		public virtual int AlleleSpecificPosition(PrimingPosition primingPosition)
		{
			return AlleleSpecificPosition(primingPosition, this.AlleleSpecificityProfile);
		}

		/// <summary>
		/// Counts preferred-allele characters before the target subsequence, then adds the offset.
		/// With "ACG", a polymorphism {"","TT"} whose profile entry is 1, and a target of the third
		/// subsequence at offset 1, the result is 3+2+1 = 6.
		/// </summary>
		public virtual int AlleleSpecificPosition(PrimingPosition primingPosition, AlleleSpecificityProfile alleleSpecificityProfile)
		{
			int position = 0;

			// If the target is not in the list, IndexOf returns -1, the loop is skipped and the
			// result is just the offset.
			int index = Subsequences.IndexOf(primingPosition.Target);
			for(int i = 0; i < index; i++)
			{
				Subsequence subsequence = Subsequences[i];
				if(subsequence is Polymorphism && alleleSpecificityProfile[i] != -1)
					position += ((Polymorphism)subsequence).Alleles[alleleSpecificityProfile[i]].ToString().Length;
				else
					position += subsequence.ToString().Length;
			}		
			position += primingPosition.Offset;
			return position;
		}

		public virtual int AlleleSpecificPositionMapper(int position, SequenceOutputNotation fromNotation, SequenceOutputNotation toNotation, IncludeAdjacent adjacent)
		{
			int toPrefixLength = 0;
			int fromPrefixLength = 0;

			// Only the two directions between PreferredAllele and Expanded are allowed; every
			// other pair throws before any lookup.
			if(!((fromNotation == SequenceOutputNotation.PreferredAllele && toNotation == SequenceOutputNotation.Expanded) || 
			   (fromNotation == SequenceOutputNotation.Expanded && toNotation == SequenceOutputNotation.PreferredAllele)))
				throw new PyroException("Conversion in AlleleSpecificPositionMapper has to between Expanded and Preferred notation.");

			int polymorphismIndex;
			SubsequenceAtPosition(position, fromNotation, adjacent, out polymorphismIndex);

			// Preferred uses each polymorphism's selected allele, and Expanded uses the last
			// allele. With "ACG", {"A","TTT"} (selected 0) and "GC", preferred position 5 gives a
			// target prefix of 6, a source prefix of 4 and a result of 6+5-4 = 7.
			AlleleSpecificityProfile profileFrom = fromNotation == SequenceOutputNotation.PreferredAllele ? this.AlleleSpecificityProfile : this.ExpandedAlleleSpecificityProfile;
			AlleleSpecificityProfile profileTo = toNotation == SequenceOutputNotation.PreferredAllele ? this.AlleleSpecificityProfile : this.ExpandedAlleleSpecificityProfile;

			
			// polymorphismIndex is one past the list index of the subsequence holding position, so
			// the loop covers only the ones before it. toPrefixLength sums lengths under
			// profileTo and fromPrefixLength under profileFrom. The result is the target-side prefix plus
			// position minus the source-side prefix, which carries the offset inside the
			// containing subsequence over unchanged.
			for(int i = 0; i < polymorphismIndex - 1; i++)
			{
				Subsequence subsequence = Subsequences[i];
				if(subsequence is Polymorphism && profileTo[i] != -1)
				{
					Polymorphism polymorphism = (Polymorphism)subsequence;
					
					toPrefixLength += polymorphism.Alleles[profileTo[i]].ToString().Length;
					fromPrefixLength += polymorphism.Alleles[profileFrom[i]].ToString().Length;
				}
				else
				{
					toPrefixLength += subsequence.ToString().Length;
					fromPrefixLength += subsequence.ToString().Length;
				}
			}
			toPrefixLength += position - fromPrefixLength;

			return toPrefixLength;
		}
		protected int position;
		/// <summary>
		/// Read-only here; among this class's constructors, only the one taking a position sets it.
		/// </summary>
		public virtual int Position
		{
			get { return position; }
		}

		/// <summary>
		/// Reset positions to non-zero-based coordinates.
		/// This is always done automatically in ctor and Sequence changes.
		/// </summary>
		public void ResetPositions()
		{
			// Same as the call made at the end of SetSequence; useful after the list has been
			// changed through Subsequences.
			UpdatePositions(0);
		}

		/// <summary>
		/// Recursive function for updating a sequences position relative to its parent
		/// </summary>
		/// <param name="start">relative position to the beginning of the sequence</param>
		protected virtual void UpdatePositions(int start)
		{
			// Only the first subsequence is called directly, with start for all three arguments.
			// The links from UpdateConnections must be current first, which is why
			// InsertSubsequence relinks before repositioning.
			if (subsequences != null && subsequences.Count > 0)
			{
				subsequences[0].UpdatePositions(start, start, start);
			}
		}




		/// <summary>
		/// Deletes a part of a Sequence.
		/// </summary>
		/// <param name="notation">
		/// The motation to use for parameters start and len.
		/// 
		/// Options are:
		/// As Typed - That is the preferred position should be used for Polymorphic Sequences positions.
		/// Preferred Allele - The position with the preferred allele sequence should be used.
		/// </param>
		/// <param name="start">Start of the string to delete.</param>
		/// <param name="len">The length to delete.</param>
		/// <returns>
		/// The deleted string.
		/// </returns>
		public virtual string DeleteBases(int start, int len, SequenceOutputNotation notation)
		{
			// Works on a string copy of the chosen view and reparses it with SetSequence. Any view
			// other than PreferredAllele is treated as AsTyped.
			string s = string.Empty, delString = string.Empty, retString = string.Empty;

			switch (notation)
			{
				case SequenceOutputNotation.AsTyped:
					s = this.Representation;
					break;
				case SequenceOutputNotation.PreferredAllele:
					s = ToString();
					break;
				default:
					s = this.Representation;
					break;
			}

			// Three outcomes. A range ending inside the text removes exactly len characters. A
			// range reaching or passing the end removes from start to the end. A start at or
			// beyond the end changes nothing and returns empty. For "ACGTAC", start 4 and len 5
			// remove and return "AC".
			if (start + len < s.Length)
			{
				retString = s.Substring(start, len);
				s = s.Remove(start, len);
				// Reparsing can throw if the as-typed text left over is no longer valid notation.
				SetSequence(s);
				return retString;
			}
			else if (start < s.Length)
			{
				delString = s.Substring(start);
				s = s.Remove(start, s.Length - start);
				SetSequence(s);
				return delString;
			}

			return string.Empty;
		}

		public virtual void InsertBases(string bases, int start, int len, SequenceOutputNotation notation)
		{
		}

		public virtual List<Subsequence> InsertSubsequence(string bases, int start, int len, SequenceOutputNotation notation)
		{
			// Replaces realLen as-typed characters at realStart with bases. Only the subsequences
			// touching the range are reparsed, so polymorphisms elsewhere keep their objects,
			// names and selected alleles. Returns the newly parsed subsequences.
			List<Subsequence> newSubs = new List<Subsequence>();
			string s;

			// Inserting nothing over nothing leaves the sequence and its caches untouched.
			if(bases == "" && len == 0)
			{
				return newSubs;
			}

			int realStart;
			int realLen;
			// PreferredAllele coordinates are converted to as-typed ones, since the splice below
			// works on Representation text. Every other notation is used as given.
			switch(notation)
			{
				case SequenceOutputNotation.PreferredAllele:
				realStart = PositionMapper(start, SequenceOutputNotation.PreferredAllele, SequenceOutputNotation.AsTyped);
				realLen = PositionMapper(start + len, SequenceOutputNotation.PreferredAllele, SequenceOutputNotation.AsTyped) - realStart;
				break;
				default:
				realStart = start;
				realLen = len;
				break;
			}
			
			IncludeAdjacent sequenceSpecifyAfter;
			IncludeAdjacent sequenceSpecifyPre;
			// A first character that can only continue polymorphism notation (')', ',', '/', a
			// digit or ']') pulls in the subsequence to the left. The rule below for the last
			// character pulls in the one to the right, so the text is reparsed together with its
			// neighbour.
			if(bases.Length > 0)
			{
				switch(bases[0])
				{
					case ')':
					case ',':
					case '/':
					case '0':
					case '1':
					case '2':
					case '3':
					case '4':
					case '5':
					case '6':
					case '7':
					case '8':
					case '9':
					case ']':
						sequenceSpecifyPre = IncludeAdjacent.Left;
						break;
					default:
						sequenceSpecifyPre = IncludeAdjacent.No;
						break;
				}
				// A last character of ')', ',', '/' or '[' means the inserted text runs on into
				// the following subsequence, so that subsequence is included.
				switch(bases[bases.Length - 1])
				{
					case ')':
					case ',':
					case '/':
					case '[':
						sequenceSpecifyAfter = IncludeAdjacent.Right;
						break;
					default:
						sequenceSpecifyAfter = IncludeAdjacent.No;
						break;
				}
			}
			else
			{
				// A pure deletion looks at the existing text instead. A '/' just after the range
				// joins the left neighbour; failing that, a '/' just before it joins the right
				// neighbour.
				int endpos = realStart + realLen;
				sequenceSpecifyPre = IncludeAdjacent.No;
				sequenceSpecifyAfter = IncludeAdjacent.No;

				if(endpos < this.Representation.Length && this.Representation[endpos] == '/')
				{
					sequenceSpecifyPre = IncludeAdjacent.Left;
				}
				else
				{
					if(realStart > 0 && this.Representation[realStart - 1] == '/')
					{
						sequenceSpecifyAfter = IncludeAdjacent.Right;
					}
				}
			}

			// PosInRepresentation is used below to cut neighbour text, so positions are refreshed
			// before the lookups.
			this.UpdatePositions(0);
			int posSubOld, posSubEnd;
			// A non-null result lies at list index posSubOld-1 (or posSubEnd-1). A null result
			// from No adjacency means a boundary, with the out value giving the index of the
			// subsequence that starts there.
			Subsequence subOld = SubsequenceAtPosition(realStart, SequenceOutputNotation.AsTyped, sequenceSpecifyPre, out posSubOld);
			Subsequence subEnd = SubsequenceAtPosition(realStart + realLen, SequenceOutputNotation.AsTyped, sequenceSpecifyAfter, out posSubEnd);
			// Neither end is inside a subsequence. The whole subsequences between the two
			// boundaries are removed and the parsed bases are inserted in their place.
			if(subOld == null && subEnd == null)
			{
				for(int i = posSubEnd - 1; i >= posSubOld; i--)
				{
					subsequences.RemoveAt(i);
				}

				newSubs = ParseSequence(bases);

				subsequences.InsertRange(posSubOld, newSubs);
			}
			else if(subOld == null)
			{
				// Start is on a boundary and the end is inside subEnd at index posSubEnd-1.
				// Subsequences before subEnd are dropped, and bases plus subEnd's text after the
				// range are reparsed to replace subEnd.
				for(int i = posSubEnd - 2; i >= posSubOld; i--)
				{
					subsequences.RemoveAt(i);
				}

				s = subEnd.Representation;
				s = s.Substring(realStart + realLen - subEnd.PosInRepresentation);
				s = bases + s;

				newSubs = ParseSequence(s);

				subsequences.Remove(subEnd);

				subsequences.InsertRange(posSubOld, newSubs);
			}
			else if(subEnd == null)
			{
				// The end is on a boundary and the start is inside subOld at index posSubOld-1.
				// Everything after subOld up to the boundary is dropped, and subOld's text before
				// the range plus bases replaces subOld.
				for(int i = posSubEnd - 1; i >= posSubOld; i--)
				{
					subsequences.RemoveAt(i);
				}

				s = subOld.Representation;
				s = s.Substring(0, realStart - subOld.PosInRepresentation);
				s += bases;

				newSubs = ParseSequence(s);

				subsequences.Remove(subOld);

				subsequences.InsertRange(posSubOld - 1, newSubs);
			}
			else
			{
				// Both ends are inside subsequences. For "ACGT" with realStart 1, realLen 2 and
				// bases "TT", subOld and subEnd are the same object, s1 is "A", s2 is "T", and the
				// list becomes the single run "ATTT". A second Remove of the same object finds
				// nothing.
				for(int i = posSubEnd - 2; i >= posSubOld; i--)
				{
					subsequences.RemoveAt(i);
				}

				string s1 = subOld.Representation;
				string s2 = subEnd.Representation;
				s1 = s1.Substring(0, realStart - subOld.PosInRepresentation);
				s2 = s2.Substring(realStart + realLen - subEnd.PosInRepresentation);

				s = s1 + bases + s2;

				newSubs = ParseSequence(s);

				subsequences.Remove(subOld);
				subsequences.Remove(subEnd);

				subsequences.InsertRange(posSubOld - 1, newSubs);
			}

			// The order matters: merging adjacent conserved runs changes list indexes, relinking
			// must follow the final list, positions need the links, and assigning sequence clears
			// the caches.
			ConcatenateSubsequences();
			UpdateConnections();
			UpdatePositions(0);
			this.sequence = ToString();
			length = this.sequence.Length;

			return newSubs;
		}

		/// <summary>
		/// Links each element to its list neighbours. The first element's PreviousSubsequence and
		/// the last element's NextSubsequence are left as they were.
		/// </summary>
		public void UpdateConnections()
		{
			int count = 0;
			foreach (Subsequence seq in subsequences)
			{
				if (count > 0)
				{
					seq.PreviousSubsequence = subsequences[count - 1];
				}
				if (count < subsequences.Count - 1)
				{
					seq.NextSubsequence = subsequences[count + 1];
				}
				count++;
			}
		}

		/// <summary>
		/// Maps from an input position in coordinates in one sequncenotation 
		/// to coordinates in another notation.
		/// 
		/// Only conversion between AsTyped, PreferredAllele and Expanded Sequence 
		/// are supported.
		/// </summary>
		/// <param name="pos">The position in fromNotation coordinates.</param>
		/// <param name="fromNotation">The sequence notation of the input position parameter.</param>
		/// <param name="toNotation">The sequence notation to convert pos to.</param>
		/// <returns>Position in toNotation coordinates</returns>
		public virtual int PositionMapper(int pos, SequenceOutputNotation fromNotation, SequenceOutputNotation toNotation)
		{
			// Position 0 maps to 0 in every view without any lookup.
			if (pos == 0)
			{
				return 0;
			}
			string s = this.Representation;
			string eS = this.ExpandedSequence;
			string pS = this.ToString();
			int index;

			int prefLength = 0;
			int expLength = 0;
			int tyLength = 0;

			// Right adjacency makes a boundary position belong to the subsequence that starts
			// there. index is one past that subsequence's list position.
			Subsequence subsequence = this.SubsequenceAtPosition(pos, fromNotation, IncludeAdjacent.Right, out index);
			if (subsequence != null)
			{
				// Sums the lengths in all three views for every subsequence before the one found.
				// The subsequence's MapPosition converts only the offset inside it.
				for (int i = 0; i < index - 1; i++)
				{
					tyLength += subsequences[i].Representation.Length;
					expLength += subsequences[i].ExpandedSequence.Length;
					prefLength += subsequences[i].ToString().Length;
				}

				switch (fromNotation)
				{
					#region Preferred Allele
					case SequenceOutputNotation.PreferredAllele:
						switch (toNotation)
						{
							case SequenceOutputNotation.AsTyped:
								int length = tyLength + subsequence.MapPosition(pos - prefLength, fromNotation);
								if (length > Representation.Length)
								{ return Representation.Length; }
								return length;
							case SequenceOutputNotation.Expanded:
								int eLength = expLength + subsequence.MapPosition(pos - prefLength, fromNotation);
								if (eLength > ExpandedSequence.Length)
								{ return ExpandedSequence.Length; }
								return eLength;
							case SequenceOutputNotation.PreferredAllele:
								return pos;
							default:
								throw new Exception("PositionMapper only works for PreferredAllele, AsTyped or ExpandedSequence");
						}
						#endregion
					#region As Typed
					case SequenceOutputNotation.AsTyped:
						switch (toNotation)
						{
							case SequenceOutputNotation.PreferredAllele:
								int length = prefLength + subsequence.MapPosition(pos - tyLength, fromNotation);
								if (length > ToString().Length)
								{ return ToString().Length; }
								return length;
							case SequenceOutputNotation.Expanded:
								int eLength = expLength + subsequence.MapPosition(pos - tyLength, fromNotation);
								if (eLength > ExpandedSequence.Length)
								{ return ExpandedSequence.Length; }
								return eLength;
							case SequenceOutputNotation.AsTyped:
								return pos;
							default:
								throw new Exception("PositionMapper only works for PreferredAllele, AsTyped or ExpandedSequence");
						}
						#endregion
					#region Expanded
					case SequenceOutputNotation.Expanded:
						switch (toNotation)
						{
							case SequenceOutputNotation.PreferredAllele:
								int length = prefLength + subsequence.MapPosition(pos - expLength, fromNotation);
								if (length > ToString().Length)
								{ return ToString().Length; }
								return length;
							case SequenceOutputNotation.AsTyped:
								int eLength = tyLength + subsequence.MapPosition(pos - expLength, fromNotation);
								if (eLength > Representation.Length)
								{ return Representation.Length; }
								return eLength;
							case SequenceOutputNotation.Expanded:
								return pos;
							default:
								throw new Exception("PositionMapper only works for PreferredAllele, AsTyped or ExpandedSequence");
						}

						#endregion
					default:
						throw new Exception("PositionMapper only works for PreferredAllele, AsTyped or ExpandedSequence");
				}
			}
			else
			{
				// A position at or past the end in the source view maps to the full length of the
				// target view. Results above are also capped at that length.
				switch (toNotation)
				{
					case SequenceOutputNotation.PreferredAllele:
						return ToString().Length;
					case SequenceOutputNotation.Expanded:
						return ExpandedSequence.Length;
					case SequenceOutputNotation.AsTyped:
						return Representation.Length;
					default:
						throw new Exception("PositionMapper only works for PreferredAllele or AsTyped");
				}
			}
		}

		/// <summary>
		/// Merges each run of adjacent Conserved subsequences into the first of them. Links are not
		/// updated here, so callers relink afterwards, as InsertSubsequence does.
		/// </summary>
		public void ConcatenateSubsequences()
		{
			if(subsequences == null)
			{
				return;
			}
			for(int i = 1; i < subsequences.Count; i++)
			{
				if(subsequences[i].Type == subsequences[i - 1].Type)
				{
					switch(subsequences[i].Type)
					{
						case SubsequenceType.Conserved:
							ConservedSequence conservedSequencePrevious = (ConservedSequence)subsequences[i - 1];
							conservedSequencePrevious.ConcatenateSubsequences(subsequences[i]);
							subsequences.Remove(subsequences[i]);
							// Steps back so the merged run is compared with its new right
							// neighbour; three conserved runs in a row therefore become one.
							i--;
							break;
					}
				}
			}
		}


		/// <summary>
		/// A text-level replace followed by a full reparse, so every subsequence object is rebuilt.
		/// Views other than PreferredAllele are edited as AsTyped.
		/// </summary>
		public virtual void InsertSequence(string newSeq, int start, int len, SequenceOutputNotation notation)
		{
			string s = string.Empty;
			switch(notation)
			{
				case SequenceOutputNotation.AsTyped:
					s = this.Representation;
					break;
				case SequenceOutputNotation.PreferredAllele:
					s = ToString();
					break;
				default:
					s = this.Representation;
					break;
			}
			// For "ACGT", start 2, len 5 and newSeq "GG": the range passes the end, the text is
			// cut to "AC" and becomes "ACGG". A start past the end simply appends.
			if(start + len < s.Length)
			{
				s = s.Remove(start, len);
				s = s.Insert(start, newSeq);
			}
			else if(start < s.Length)
			{
				s = s.Substring(0, start);
				s = s + newSeq;
			}
			else
			{
				s = s + newSeq;
			}
			SetSequence(s);
		}

		/// <summary>
		/// The two-argument form resolves boundaries to the left neighbour.
		/// </summary>
		public Subsequence SubsequenceAtPosition(int seqPos, SequenceOutputNotation notation)
		{
			int dummy;
			return SubsequenceAtPosition(seqPos, notation, IncludeAdjacent.Left, out dummy);
		}

		public Subsequence SubsequenceAtPosition(int seqPos, SequenceOutputNotation notation, IncludeAdjacent adjacent)
		{
			int dummy;
			return SubsequenceAtPosition(seqPos, notation, adjacent, out dummy);
		}

		/// <summary>
		/// Walks the list summing lengths in the chosen view. A position strictly inside a
		/// subsequence returns it, with pos one past its index. Past the end, pos is Count, Left
		/// returns the last element and No or Right return null. An empty or missing list returns
		/// null with pos 0.
		/// </summary>
		public Subsequence SubsequenceAtPosition(int seqPos, SequenceOutputNotation notation, IncludeAdjacent adjacent, out int pos)
		{
			pos = 0;
			if (subsequences == null || subsequences.Count == 0)
			{
				return null;
			}
			int subseqOff = 0;
			int subseqEnd = 0;
			Subsequence sub;			
			// Example with runs "ACG" and "TT": seqPos 3 is a boundary, so Left returns the first
			// run (pos 1), No returns null (pos 1) and Right returns the second run (pos 2).
			for (int i = 0; i < subsequences.Count; i++)
			{
				sub = subsequences[i];
				switch (notation)
				{
					case SequenceOutputNotation.AsTyped:
						subseqEnd = subseqOff + sub.Representation.Length;
						break;
					case SequenceOutputNotation.PreferredAllele:
						subseqEnd = subseqOff + sub.ToString().Length;
						break;
					case SequenceOutputNotation.Expanded:
						subseqEnd = subseqOff + sub.ExpandedSequence.Length;
						break;
					case SequenceOutputNotation.Mixed:
						subseqEnd = subseqOff + sub.MixedRepresentation.Length;
						break;
					default:
						break;
				}
				// The boundary test comes before the inside test, so a position where a
				// subsequence starts is always settled by the adjacency rule. Left at index 0
				// returns null with pos 0.
				if (subseqOff == seqPos)
				{
					switch (adjacent)
					{
						case IncludeAdjacent.Left:
							if (i > 0)
							{
								pos = i;
								return subsequences[i - 1];
							}
							else
							{
								pos = 0;
								return null;
							}
						case IncludeAdjacent.No:
							pos = i;
							return null;
						case IncludeAdjacent.Right:
							// A subsequence that is empty in this view is skipped, so Right lands
							// on the next one that has characters.
							if (subseqOff == subseqEnd)
							{
								break;
							}
							else
							{
								pos = i + 1;
								return sub;
							}
						default:
							break;
					}
				}
				else if (subseqEnd > seqPos)
				{
					// seqPos falls inside this subsequence; pos is one past its index, matching
					// the Right boundary case.
					pos = i + 1;
					return sub;
				}

				subseqOff = subseqEnd;
			}

			// Reached only when seqPos is at or beyond the total length in the chosen view.
			pos = subsequences.Count;
			switch (adjacent)
			{
				case IncludeAdjacent.No:
					return null;
				case IncludeAdjacent.Right:
					return null;
				case IncludeAdjacent.Left:
				default:
					return subsequences[subsequences.Count - 1];
			}
		}

		protected List<Subsequence> subsequences = null;

		/// <summary>
		/// Returns the live list. Changes made through it do not refresh Length, the cached string,
		/// the positions or the allelic substring caches.
		/// </summary>
		public List<Subsequence> Subsequences
		{
			get { return subsequences; }
		}

		public virtual string ComplementaryRepresentation
		{
			// Complements each subsequence's as-typed text and keeps the input order. With no
			// list, the stored text is returned as is, or empty if that is null.
			get
			{
				string rep = string.Empty;
				if (subsequences == null)
				{
					if(sequence != null)
						return sequence;
				return rep;
				}
				foreach (Sequence s in subsequences)
				{
					rep += s.ComplementaryRepresentation;
				}
				return rep;
			}
		}

		/// <summary>
		/// Prepending each subsequence's result reverses the order of subsequences; each
		/// subsequence reverses its own content.
		/// </summary>
		public virtual string ReverseComplementaryRepresentation
		{
			get
			{
				string rep = string.Empty;
				if (subsequences == null)
				{
					if(sequence != null)
						return sequence;
				return rep;
				}
				foreach (Subsequence s in subsequences)
				{
					rep = s.ReverseComplementaryRepresentation + rep;
				}
				return rep;
			}
		}

		/// <summary>
		/// Unlike the representation properties, there is no fallback for a null list here.
		/// </summary>
		public virtual string ComplementarySequence
		{
			get
			{
				StringBuilder seq = new StringBuilder();
				foreach (Subsequence s in subsequences)
				{
					seq.Append(s.ComplementarySequence);
				}
				return seq.ToString();
			}
		}

		/// <summary>
		/// Subsequence order is reversed by prepending, and each part supplies its own reversed
		/// text.
		/// </summary>
		public virtual string ReverseSequence
		{
			get
			{
				string rep = string.Empty;
				foreach (Subsequence s in subsequences)
				{
					rep = s.ReverseSequence + rep;
				}
				return rep;
			}
		}

		/// <summary>
		/// Same prepending pattern as ReverseSequence, using each part's reverse complement.
		/// </summary>
		public virtual string ReverseComplementarySequence
		{
			get
			{
				string rep = string.Empty;
				foreach (Subsequence s in subsequences)
				{
					rep = s.ReverseComplementarySequence + rep;
				}
				return rep;
			}
		}



		/// <summary>
		/// The character set kept by RemoveNonBaseCharacters.
		/// </summary>
		public static string AllowedBases = "ACGT";

		public static string IUPACBases = "MRWSYKBDHVN";

		/// <summary>
		/// Normalizes pasted text. It upper-cases it, removes spaces, tabs and backslashes, drops
		/// numbering digits, then removes line breaks. Line breaks are removed last because the
		/// digit rule depends on them.
		/// </summary>
		public static string PreParseInput(string s)
		{
			string newS = s.ToUpper();
			if (s.Length > 0)
			{
				newS = newS.Replace(" ", "");
				newS = newS.Replace("\t", "");
				newS = newS.Replace("\\", "");

				#region Removing interleaved numbers in the text

				// Example: "1 ACGT\n61 TTAA" becomes "1ACGT\n61TTAA". "1" is dropped because it is
				// at the start and "61" because it follows a line break, leaving "ACGTTTAA".
				Regex r1 = new Regex(@"[0-9]+");
				MatchCollection mCol = r1.Matches(newS);
				if (mCol.Count > 0)
				{
					int startPos;
					int len;
					int endPos;
					int lastEnd = 0;
					StringBuilder sb = new StringBuilder(newS.Length);
					for (int i = 0; i < mCol.Count; i++)
					{
						startPos = mCol[i].Index;
						len = mCol[i].Length;
						endPos = startPos + len;
						// Digit runs at the very start or end are always dropped. This test comes
						// first, so a run ending the text is dropped even after ')'.
						if (startPos == 0 || endPos == newS.Length)
						{
							sb.Append(newS, lastEnd, startPos - lastEnd);
							lastEnd = endPos;
							continue;
						}
						char previous = newS[startPos - 1];
						char following = newS[endPos];
						// Digits right after ')' or ',' are kept: lastEnd is not moved, so they
						// are copied with the next chunk.
						switch (previous)
						{
							case ')':
							case ',':
								continue;
							default:
								// Any other digit run is dropped only when a line break is
								// directly before or after it. Digits inside a line, as in
								// "AC12GT", stay.
								if (previous == '\r' || previous == '\n' || following == '\r' || following == '\n')
								{
									sb.Append(newS, lastEnd, startPos - lastEnd);
									lastEnd = endPos;
								}
								break;
						}
					}
					// Copies whatever follows the last dropped run.
					sb.Append(newS, lastEnd, newS.Length - lastEnd);
					
					newS = sb.ToString();
				}
				#endregion

				newS = newS.Replace("\n", "");
				newS = newS.Replace("\r", "");
			}
			return newS;
		}

		/// <summary>
		/// Splits normalized text (uppercase, no whitespace) into subsequences in input order.
		/// Ambiguity letters, '.', '/', '[' and '(' start variant subsequences, and every other
		/// character is collected into conserved runs. Each creator is handed the list and the text
		/// and returns an index to resume from. pos tracks where the next conserved run starts in
		/// this text.
		/// </summary>
		public static List<Subsequence> ParseSequence(string seq)
		{
			try
			{
				List<Subsequence> parsedSequence = new List<Subsequence>();
				int pos = 0;
				StringBuilder currentSubseq = new StringBuilder();
				for (int i = 0; i < seq.Length; i++)
				{
					char c = seq[i];
					switch (c)
					{
						case 'M':
						case 'R':
						case 'W':
						case 'S':
						case 'Y':
						case 'K':
						case 'V':
						case 'H':
						case 'D':
						case 'B':
						case 'N':
							// An ambiguity letter followed by '/' is one allele of a
							// slash-notation SNP. It is buffered here and taken off the buffer
							// when the '/' is reached. The i >= seq.Length-1 part can never be
							// true together with the last test.
							if ((i >= seq.Length - 1 || seq[i + 1] == '/') && i != seq.Length - 1)
							{
								currentSubseq.Append(c);
								continue;
							}
							// Characters collected so far form a conserved run that starts at pos;
							// it is flushed before the variant subsequence is added.
							if (currentSubseq.Length > 0)
							{
								parsedSequence.Add(new ConservedSequence(currentSubseq.ToString(), pos));
								currentSubseq = new StringBuilder();
							}
							// Two or more consecutive 'N' start an unknown run; any other single
							// code becomes an IUPAC SNP. The creators return the last index they
							// consumed, so pos is set one past it.
							if (c == 'N' && i < (seq.Length - 1) && seq[i + 1] == 'N')
							{
								i = UnknownSequence.CreateIUPACUnknownSequence(parsedSequence, seq, i);
							}
							else
							{
								i = SNP.CreateIUPACSNP(parsedSequence, seq, i);
							}
							pos = i + 1;
							break;
						case '.':
							if (currentSubseq.Length > 0)
							{
								parsedSequence.Add(new ConservedSequence(currentSubseq.ToString(), pos));
								currentSubseq = new StringBuilder();
							}
							i = UnknownSequence.CreateUnkownSequence(parsedSequence, seq, i);
							pos = i + 1;
							break;
						case '/':
							// A slash ending the text is rejected unless a '.' comes before it.
							if (i == seq.Length - 1 && i > 0 && seq[i - 1] != '.')
							{
								throw new InvalidSNPException("Illegal input. Slash found at sequence termination.", i);
							}
							// The last buffered character is the first allele of the SNP and is
							// removed. The rest is flushed only if something remains, so a buffer
							// of one character is simply discarded.
							if (currentSubseq.Length > 1)
							{
								currentSubseq.Length = currentSubseq.Length - 1;
								parsedSequence.Add(new ConservedSequence(currentSubseq.ToString(), pos));
							}
							// The loop resumes at the index CreateSNP returns (i-- cancels the
							// i++), not one past it. If that index is 5 for "ACA/GT", the
							// following conserved run "T" starts at 5.
							i = SNP.CreateSNP(parsedSequence, seq, i);
							pos = i;
							i--;
							currentSubseq = new StringBuilder();
							break;
						case '[':
							if (currentSubseq.Length > 0)
							{
								parsedSequence.Add(new ConservedSequence(currentSubseq.ToString(), pos));
								currentSubseq = new StringBuilder();
							}
							i = InDel.CreateInDel(parsedSequence, seq, i);
							pos = i + 1;
							break;
						case '(':
							if (currentSubseq.Length > 0)
							{
								parsedSequence.Add(new ConservedSequence(currentSubseq.ToString(), pos));
								currentSubseq = new StringBuilder();
							}
							i = Repeat.CreateRepeat(parsedSequence, seq, i);
							pos = i + 1;
							break;
						default:
							currentSubseq.Append(c);
							break;
					}
				}
				if (currentSubseq.Length > 0)
				{
					parsedSequence.Add(new ConservedSequence(currentSubseq.ToString(), pos));
				}
				//Update connections...
				int count = 0;
				// Links neighbours in the same way as UpdateConnections, so a freshly parsed list
				// can be walked through NextSubsequence at once.
				foreach (Subsequence subs in parsedSequence)
				{
					if (count > 0)
					{
						subs.PreviousSubsequence = parsedSequence[count - 1];
					}
					if (count < parsedSequence.Count - 1)
					{
						subs.NextSubsequence = parsedSequence[count + 1];
					}
					count++;
				}

				return parsedSequence;
			
			
			}
			catch (SequenceException ex)
			{
				throw ex;
			}
			catch (Exception ex)
			{
				throw new SequenceException("Could not parse sequence: " + seq, ex);
			}

			
			
			
		}
		
		/// <summary>
		/// Removes all characters except for "A,C,T,G" from the given string.
		/// </summary>
		/// <param name="s"></param>
		/// <returns></returns>
		public static string RemoveNonBaseCharacters(string s)
		{
			// Case-sensitive: "a C-g T" yields "CT", because lower-case letters are dropped along
			// with every other character outside ACGT.
			string ret = string.Empty;
			for (int i = 0; i < s.Length; i++)
			{
				if (Sequence.AllowedBases.IndexOf(s[i]) != -1)
				{
					ret += s[i];
				}

			}
			return ret;
		}

		/// <summary>
		/// Removes all whitespaces.
		/// </summary>
		/// <param name="seq"></param>
		/// <returns></returns>
		public static string RemoveWhitespaces(string seq)
		{
			// Only these six whitespace characters are removed; any other Unicode space stays.
			seq = seq.Replace(" ", null);
			seq = seq.Replace("\t", null);
			seq = seq.Replace("\r", null);
			seq = seq.Replace("\v", null);
			seq = seq.Replace("\f", null);
			seq = seq.Replace("\n", null);
			return seq;
		}

		/// <summary>
		/// Turns a single ellipsis character into three dots so that ParseSequence takes its '.'
		/// path.
		/// </summary>
		public static string TranslateSpecialChars(string seq)
		{
			seq = seq.Replace("…", "...");
			return seq;
		}

		/// <summary>
		/// Creates the reverse complementary sequence of a string sequence.
		/// </summary>
		/// <param name="seq"></param>
		/// <returns></returns>
		public static string GetReverseComplementarySequence(string seq)
		{
			// Reverse first, then complement: "AAGC" gives "CGAA" and then "GCTT".
			string s = GetReverseSequence(seq);
			s = GetComplementarySequence(s);
			return s;
		}

		/// <summary>
		/// Creates the reverse sequence of a string sequence.
		/// </summary>
		/// <param name="seq"></param>
		/// <returns></returns>
		public static string GetReverseSequence(string seq)
		{
			char[] res = new char[seq.Length];
			int cnt = 0;
			for (int i = seq.Length - 1; i >= 0; i--)
			{
				res[cnt] = seq[i];
				cnt++;
			}
			return new string(res);
		}

		/// <summary>
		/// Creates the complementary sequence of a string sequence.
		/// </summary>
		/// <param name="seq"></param>
		/// <returns></returns>
		public static string GetComplementarySequence(string seq)
		{
			// "ACGT" becomes "TGCA". The output array is trimmed to the number of characters
			// actually written.
			char[] res = new char[seq.Length];
			int cnt = 0;
			for (int i = 0; i < seq.Length; i++)
			{
				char r;
				switch (seq[i])
				{
					case 'A':
						r = 'T';
						break;
					case 'C':
						r = 'G';
						break;
					case 'G':
						r = 'C';
						break;
					case 'T':
						r = 'A';
						break;
					default:
						// Ambiguity codes map by position from SNP.SNPIUPACodes to
						// SNP.ComplementarySNPIUPACCodes, so both tables must stay aligned.
						// Characters in neither table are copied.
						int idx = SNP.SNPIUPACodes.IndexOf(seq[i]);
						if (idx == -1)
						{
							r = seq[i];
						}
						else
						{
							r = SNP.ComplementarySNPIUPACCodes[idx];
						}
						break;
				}
				// A resulting '\0' is dropped, which is why the string is built from the first cnt
				// characters only.
				if (r != 0)
				{
					res[cnt] = r;
					cnt++;
				}
			}
			return new string(res, 0, cnt);
		}

		/// <summary>
		/// Same mapping as GetComplementarySequence for a single character, except that a '\0'
		/// result is returned rather than dropped.
		/// </summary>
		public static char GetComplementaryBase(char seq)
		{
			char res = '\0';
			switch (seq)
			{
				case 'A':
					res = 'T';
					break;
				case 'C':
					res = 'G';
					break;
				case 'G':
					res = 'C';
					break;
				case 'T':
					res = 'A';
					break;
				default:
					int idx = SNP.SNPIUPACodes.IndexOf(seq);
					if (idx == -1)
					{
						res = seq;
					}
					else
					{
						res = SNP.ComplementarySNPIUPACCodes[idx];
					}
					break;
			}

			return res;
		}
		#region write sequence to disk routines

		/// <summary>
		/// Layout: name (empty if null), reverse flag, sequence text, melting temperature, record
		/// count, then one record per non-conserved subsequence. ReadFromStream reads in exactly
		/// this order.
		/// </summary>
		public virtual byte[] WriteToStream()
		{
			System.IO.MemoryStream memOut = new System.IO.MemoryStream();
			PDEXBinaryWriter eOut = new PDEXBinaryWriter(memOut);
			string tmpseq = string.Empty;
			ArrayList seqvars = new ArrayList();
			int writecount = 1;
			if (subsequences == null)
			{
				tmpseq = sequence;
			}
			else
			{
				// Conserved runs are written as ToString and every other subsequence as its
				// Representation. Reparsing the text therefore rebuilds the polymorphisms.
				foreach (Subsequence ss in subsequences)
				{
					if (ss.Type == SubsequenceType.Conserved)
					{
						tmpseq += ss.ToString();
					}
					else
					{
						// Each record holds the list index, the name and the selected allele.
						// Every non-conserved subsequence must be a Polymorphism or the cast
						// throws.
						System.IO.MemoryStream memPoly = new System.IO.MemoryStream();
						PDEXBinaryWriter ePOut = new PDEXBinaryWriter(memPoly);

						tmpseq += ss.Representation;
						ePOut.Write((System.Int16)(subsequences.IndexOf(ss)));
						if (ss.Name != null)
						{
							ePOut.Write(ss.Name);
						}
						else
						{
							ePOut.Write(string.Empty);
						}
						ePOut.Write((System.Int16)((Polymorphism)ss).SelectedAllele);
						writecount++;
						// GetBuffer returns the whole internal buffer, so Capacity is first cut
						// down to the written length to keep unused bytes out of the record.
						memPoly.Capacity = ((int)memPoly.Length);
						seqvars.Add(memPoly.GetBuffer());
					}
				}
			}
			if (Name != null)
			{
				eOut.Write(Name);
			}
			else
			{
				eOut.Write(string.Empty);
			}
			eOut.Write(reverse);
			eOut.Write(tmpseq);			
			eOut.Write(meltingTemperature);

			// A sequence with no subsequences writes a count of 0, matching the loop bound in
			// ReadFromStream.
			if (subsequences != null && subsequences.Count > 0)
			{
				eOut.Write((System.Int16)seqvars.Count);
				foreach (byte[] b in seqvars)
				{
					eOut.Write(b);
				}
			}
			else
			{
				eOut.Write((System.Int16)(0));
			}
			// Trimmed for the same reason as the records, so the returned array holds only the
			// written bytes.
			memOut.Capacity = (int)memOut.Length;
			eOut.Close();
			memOut.Close();
			return memOut.GetBuffer();
		}

		/// <summary>
		/// Reads a Sequence object from a byte array buffer
		/// </summary>
		/// <param name="data"></param>
		/// <param name="template"></param>
		public virtual void ReadFromStream(byte[] data, Template template)
		{
			// Reads the fields in the order WriteToStream writes them.
			System.IO.MemoryStream s = new System.IO.MemoryStream(data);
			PDEXBinaryReader eIn = new PDEXBinaryReader(s); 
			string tmpseq = string.Empty;
			ArrayList seqvars = new ArrayList();
			name = eIn.ReadString();
			reverse = eIn.ReadBoolean();
			tmpseq = eIn.ReadString();
			meltingTemperature = eIn.ReadDouble();
			int varcount = eIn.ReadInt16();
			// Reparsing must rebuild the same list order as at write time, since the records refer
			// to subsequences by list index.
			SetSequence(tmpseq);
			// Each record sets the name and selected allele on the reparsed polymorphism at its
			// stored index. A record pointing at a conserved run fails the cast.
			for (int i = 0; i < varcount; i++)
			{
				int idx = eIn.ReadInt16();
				Polymorphism spoly =  (Polymorphism)subsequences[idx];
				string polyName = eIn.ReadString();
				int selectedAllele = eIn.ReadInt16();
				spoly.Name = polyName;
				spoly.SelectedAllele = selectedAllele;
			}
			eIn.Close();
			s.Close();
		}


		/// <summary>
		/// Writes the sequence to a string representation in Xml format
		/// </summary>
		/// <returns></returns>
		
		public virtual string Xml
		{
			// Builds a ParsedSequence element holding Sequence, Name, Reverse and
			// MeltingTemperature. Then one Polymorphism element is added per non-conserved
			// subsequence. Any exception makes the getter return an empty string.
			get
			{
				try
				{
					XmlDocument xDoc = new XmlDocument();
					xDoc.LoadXml("<ParsedSequence/>");
					// A fixed culture, also used by the setter, so the temperature text does not
					// depend on the current thread's culture.
					var format = new System.Globalization.CultureInfo(1033, false).NumberFormat;
					XmlElement xSeq = xDoc.CreateElement("Sequence");
					XmlNode xName = xDoc.CreateElement("Name");
					xName.InnerText = this.Name;
					string tmpseq = string.Empty;
					int writecount = 1;
					xDoc.DocumentElement.AppendChild(xSeq);
					xDoc.DocumentElement.AppendChild(xName);
					xName = xDoc.CreateElement("Reverse");
					xName.InnerText = this.reverse.ToString();
					xDoc.DocumentElement.AppendChild(xName);

					xName = xDoc.CreateElement("MeltingTemperature");
					xName.InnerText = String.Format(format, "{0:0.0}", this.MeltingTemperature);
					xDoc.DocumentElement.AppendChild(xName);


					// Placeholders are numbered from 1 in list order. Runs "AC", a SNP and "GT"
					// give the Sequence text "AC{1}GT", with a Polymorphism whose id is "1".
					if (subsequences == null)
					{
						tmpseq = sequence;
					}
					else
					{
						foreach (Subsequence ss in subsequences)
						{
							if (ss.Type == SubsequenceType.Conserved)
							{
								tmpseq += ss.ToString();
							}
							else
							{
								tmpseq = tmpseq + "{" + writecount.ToString() + "}";
								XmlElement xPoly = xDoc.CreateElement("Polymorphism");
								xPoly.SetAttribute("id", writecount.ToString());
								xPoly.SetAttribute("type", ss.Type.ToString());
								xDoc.DocumentElement.AppendChild(xPoly);
								xName = xDoc.CreateElement("Name");
								xName.InnerText = ss.Name;
								xPoly.AppendChild(xName);
								XmlElement xPolyRepr = xDoc.CreateElement("Representation");
								xPolyRepr.InnerText = ss.Representation;
								xPoly.AppendChild(xPolyRepr);
								int countAllele = 0;
								if (((Polymorphism)ss).Alleles != null)
								{
									foreach (string all in ((Polymorphism)ss).Alleles)
									{
										XmlElement allele = xDoc.CreateElement("Allele");
										// The allele at index SelectedAllele is marked
										// preferred="true"; ReadAllelesFromXml uses that mark to
										// restore the selection.
										if (countAllele == ((Polymorphism)ss).SelectedAllele)
										{
											allele.SetAttribute("preferred", "true");
										}
										else
										{
											allele.SetAttribute("preferred", "false");
										}
										allele.InnerText = all;
										xPoly.AppendChild(allele);
										countAllele++;
									}
								}
								writecount++;
							}

						}
					}
					// Filled in only after the loop, because the placeholder text is built while
					// the Polymorphism elements are added.
					xSeq.InnerText = tmpseq;

					return xDoc.OuterXml;
				}
				catch { return string.Empty; }
			}
			// Rebuilds the list from the placeholder text. Conserved text goes in as it is,
			// without upper-casing or whitespace removal. Any failure, such as a missing Sequence
			// element or an unmatched id, becomes an XMLException.
			set
			{
				try
				{
					System.Globalization.CultureInfo frmt = new System.Globalization.CultureInfo(1033, false);
					XmlDocument xDoc = new XmlDocument();
					xDoc.XmlResolver = null;
					xDoc.LoadXml(value);
					XmlNode xName;
					int end = 0;
					int start = 0;
					int pos = 0;
					// Sequence is required. Name, Reverse and MeltingTemperature are optional, and
					// a temperature that cannot be parsed is ignored.
					string s = xDoc.DocumentElement.SelectSingleNode("Sequence").InnerText;
					xName = xDoc.DocumentElement.SelectSingleNode("Name");
					if(xName != null)
					{
						Name = xName.InnerText;
					}
					xName = xDoc.DocumentElement.SelectSingleNode("Reverse");
					if(xName != null)
					{
						reverse = bool.Parse(xName.InnerText);
					}
					xName = xDoc.DocumentElement.SelectSingleNode("MeltingTemperature");
					if(xName != null)
					{
						try
						{
							this.MeltingTemperature = Double.Parse(xName.InnerText, frmt.NumberFormat);
						}
						catch{}
					}

					// pos is the preferred-allele offset of the next subsequence. It advances by
					// each part's ToString length.
					subsequences = new List<Subsequence>();
					start = s.IndexOf("{");
					while (start != -1)
					{
						// For "AC{1}GT": start 2, end2 4 and id "1". "AC" becomes a conserved run
						// at 0, and end moves to 5, past the brace.
						int end2 = s.IndexOf("}", start);
						string subseqNumber = s.Substring(start + 1, end2 - start - 1);
						// start equals end when two placeholders are adjacent or the text starts
						// with one; no empty conserved run is added then.
						if (start != end)
						{
							ConservedSequence cons = new ConservedSequence(s.Substring(end, start - end), pos);
							pos += cons.Length;
							subsequences.Add(cons);
						}
						end = end2 + 1;

						// The id in the braces must match a Polymorphism element's id attribute;
						// otherwise xPoly is null and the exception turns into XMLException.
						XmlNode xPoly = xDoc.DocumentElement.SelectSingleNode("Polymorphism[@id='" + subseqNumber + "']");
						string type = xPoly.Attributes["type"].Value;

						if (type.Equals(SubsequenceType.SNP.ToString()))
						{
							var xRepr = xPoly.SelectSingleNode("Representation").InnerText ;
							var snp = new SNP(xRepr, pos);
							xName = xPoly.SelectSingleNode("Name");
							if(xName != null)
							{
								snp.Name = xName.InnerText;
							}
							ReadAllelesFromXml(xPoly, snp);

							pos += snp.ToString().Length;
							subsequences.Add(snp);
						}
						else if(type.Equals(SubsequenceType.InDel.ToString()))
						{
							string repr = xPoly.SelectSingleNode("Representation").InnerText;
							// Only InDel drops the first and last characters of its stored
							// Representation before construction.
							repr = repr.Substring(1, repr.Length - 2);
							var indel = new InDel(repr, pos);
							
							xName = xPoly.SelectSingleNode("Name");
							if(xName != null)
							{
								indel.Name = xName.InnerText;
							}
							ReadAllelesFromXml(xPoly, indel);
							
							pos += indel.ToString().Length;
							subsequences.Add(indel);
						}
						else if(type.Equals(SubsequenceType.Repeat.ToString()))
						{
							System.Collections.ArrayList allel = new System.Collections.ArrayList();
							string repr = xPoly.SelectSingleNode("Representation").InnerText;
							var repeat = new Repeat(repr, pos);
							
							xName = xPoly.SelectSingleNode("Name");
							if(xName != null)
							{
								repeat.Name = xName.InnerText;
							}
							ReadAllelesFromXml(xPoly, repeat);
							
							pos += repeat.ToString().Length;
							subsequences.Add(repeat);
						}
						else if(type.Equals(SubsequenceType.Unknown.ToString()))
						{
							System.Collections.ArrayList allel = new System.Collections.ArrayList();

							string repr = xPoly.SelectSingleNode("Representation").InnerText;
							var unknown = new UnknownSequence(repr, pos);
							
							xName = xPoly.SelectSingleNode("Name");
							if(xName != null)
							{
								unknown.Name = xName.InnerText;
							}
							XmlNodeList xAlleles = xPoly.SelectNodes("Allele");
							
							ReadAllelesFromXml(xPoly, unknown);
							
							pos += unknown.ToString().Length;
							subsequences.Add(unknown);
						}

						// The search continues after the current '{'. A type value matching none
						// of the four branches adds nothing for that placeholder.
						start = s.IndexOf("{", start + 1);
					}
					// Text after the last placeholder becomes a final conserved run.
					if (s.Length != end)
					{
						ConservedSequence cons = new ConservedSequence(s.Substring(end), pos);
						subsequences.Add(cons);
					}

					// Adjacent conserved runs are not merged here. The list is relinked and
					// repositioned, and assigning sequence clears the caches.
					UpdateConnections();
					UpdatePositions(0);

					this.sequence = this.ToString();
					this.length = this.sequence.Length;
				}
				catch (Exception ex)
				{
					throw new XMLException("Malformed Xml", ex);
				}
			}
		}

		/// <summary>
		/// Replaces the polymorphism's alleles with the trimmed text of each Allele element. Every
		/// Allele needs a preferred attribute, or reading it throws.
		/// </summary>
		private static void ReadAllelesFromXml(XmlNode xmlSubsequence, Polymorphism snp)
		{
			XmlNodeList xmlAlleles = xmlSubsequence.SelectNodes("Allele");
			int countAllele = 0;
			List<string> alleles = new List<string>(xmlAlleles.Count);
			foreach (XmlNode xmlallele in xmlAlleles)
			{
				string allele = xmlallele.InnerText.Trim(new[] { ' ', '\r', '\n', '\t', '\v', '\f' });
				alleles.Add(allele);
				// If several alleles are marked preferred, the last one wins.
				if (xmlallele.Attributes["preferred"].Value.Equals("true"))
				{
					snp.SelectedAllele = countAllele;
				}
				countAllele++;
			}
			snp.Alleles = alleles;
		}

		/// <summary>
		/// Splits the text into groups of groupSize joined by single spaces: "ACGTACGTAC" with 4
		/// gives "ACGT ACGT AC". groupSize is expected to be positive.
		/// </summary>
		public static string FormatSequence(string seq, int groupSize)
		{
			if (seq.Length <= groupSize)
			{
				return seq;
			}
			StringBuilder s = new StringBuilder(seq.Substring(0, groupSize));
			s.Append(' ');
			s.Append(FormatSequence(seq.Substring(groupSize), groupSize));
			return s.ToString();
		}


		#endregion

		/// <summary>
		/// A cache hit returns the stored list object itself, so a caller that modifies it changes
		/// the cache.
		/// </summary>
		public List<AllelicSubstring> ForwardAllelicSubstrings(int length)
		{
			List<AllelicSubstring> result;

			if(!forwardAllelicSubstrings.TryGetValue(length, out result))
				result = CalcForwardAllelicSubstrings(length);
			else if(result == null)
				result = CalcForwardAllelicSubstrings(length);
			return result;
		}

		/// <summary>
		/// Same caching as ForwardAllelicSubstrings, using the reverse cache.
		/// </summary>
		public List<AllelicSubstring> ReverseAllelicSubstrings(int length)
		{
			List<AllelicSubstring> result;

			if(!reverseAllelicSubstrings.TryGetValue(length, out result))
				result = CalcReverseAllelicSubstrings(length);
			else if(result == null)
				result = CalcReverseAllelicSubstrings(length);
			return result;
		}

		/// <summary>
		/// Anchors a window at every character of every allele of each polymorphism and of each
		/// conserved run. Subsequences that are neither are skipped.
		/// </summary>
		private List<AllelicSubstring> CalcReverseAllelicSubstrings(int length)
		{
			List<AllelicSubstring> res = new List<AllelicSubstring>();

			foreach(Subsequence sub in this.Subsequences)
			{
				if(sub is Polymorphism)
				{
					Polymorphism poly = (Polymorphism)sub;
					for(int a = 0; a < poly.Alleles.Count; a++)
					{
						var alleleLength = poly.Alleles[a].Length;
						for(int i = 0; i < alleleLength; i++)
						{
							res.AddRange(this.AllelicSubstrings(new PrimingPosition(sub, i), a, length, true));
						}
					}
				}
				else if(sub is ConservedSequence)
				{
					var subLength = sub.Length;
					for(int i = 0; i < subLength; i++)
					{
						res.AddRange(this.AllelicSubstrings(new PrimingPosition(sub, i), -1, length, true));
					}
				}
			}
			// Dictionary.Add throws if the key already exists, so this relies on being reached
			// only on a cache miss.
			reverseAllelicSubstrings.Add(length, res);

			return res;
		}

		/// <summary>
		/// Mirror of the reverse builder, with windows ending at each anchor instead of starting
		/// there.
		/// </summary>
		private List<AllelicSubstring> CalcForwardAllelicSubstrings(int length)
		{
			List<AllelicSubstring> res = new List<AllelicSubstring>();

			foreach(Subsequence sub in this.Subsequences)
			{
				if(sub is Polymorphism)
				{
					Polymorphism poly = (Polymorphism)sub;
					int polyc = poly.Alleles.Count;
					for(int a = 0; a < polyc; a++)
					{
						var alleleLength = poly.Alleles[a].Length;
						for(int i = 0; i < alleleLength; i++)
						{
							res.AddRange(this.AllelicSubstrings(new PrimingPosition(sub, i), a, length, false));
						}
					}
				}
				else if(sub is ConservedSequence)
				{
					var subLength = sub.Length;
					for(int i = 0; i < subLength; i++)
					{
						res.AddRange(this.AllelicSubstrings(new PrimingPosition(sub, i), -1, length, false));
					}
				}
			}
			forwardAllelicSubstrings.Add(length, res);
		
			return res;
		}

		/// <param name="primingPosition"></param>
		/// <param name="startAlleleIdx">
		/// The index of the allele you want to start the allelic substring from. 
		/// Will be 0 in all cases except expanded allelespecificity profile, 
		/// when using the allelic frequency assay.
		/// </param>
		/// <param name="length"></param>
		/// <param name="reverse"></param>
		/// <returns></returns>
		public virtual List<AllelicSubstring> AllelicSubstrings(PrimingPosition primingPosition, int startAlleleIdx, int length, bool reverse)
		{
			// Builds every window of the given length anchored at primingPosition. Reverse windows
			// start at the anchor and run right, then are reverse-complemented. Forward windows
			// end at the anchor. Each result carries its leftmost and rightmost positions in text
			// order.
			string subSeq;

			// The anchor's own text is the chosen allele for a polymorphism. For anything else it
			// is the plain text, and startAlleleIdx is forced to -1.
			if (primingPosition.Target is Polymorphism)
				subSeq = ((Polymorphism)primingPosition.Target).Alleles[startAlleleIdx];
			else
			{
				subSeq = primingPosition.Target.ToString();
				startAlleleIdx = -1;
			}

			List<AllelicSubstring> res = new List<AllelicSubstring>();
			int subseqIdx = Subsequences.IndexOf(primingPosition.Target);

			// Starts with an empty profile the size of the list. Only the anchor's allele is set
			// here; the generators set others as they cross polymorphisms.
			AlleleSpecificityProfile profile = new AlleleSpecificityProfile(this.Subsequences.Count);
			if(startAlleleIdx != -1)
				profile = profile.SetIndex(subseqIdx, startAlleleIdx);

			if (reverse)
			{
				// The window fits inside the anchor. Offset 1 and length 3 in "ACGTAC" give "CGT",
				// returned as "ACG", covering offsets 1 to 3. The test is strict, so a window
				// ending on the anchor's last character goes to the generator.
				if(subSeq.Length > primingPosition.Offset + length)
				{
					res.Add(new AllelicSubstring(
						GetReverseComplementarySequence(subSeq.Substring(primingPosition.Offset, length)),
						profile,
						primingPosition,
						new PrimingPosition(primingPosition.Target, primingPosition.Offset + length - 1)));
				}
				else
				{
					string substring = subSeq.Substring(primingPosition.Offset);
					GenerateReverseAllelicCombinations((Subsequences.IndexOf(primingPosition.Target) + 1), substring, profile, length, primingPosition, res);
				}				
			}
			else
			{
				// The window fits inside the anchor: offset 4 and length 3 in "ACGTAC" give "GTA"
				// from offset 2.
				if(primingPosition.Offset + 1 >= length)
				{
					subSeq = subSeq.Substring(primingPosition.Offset - length + 1, length);					
					res.Add(new AllelicSubstring(subSeq, profile, new PrimingPosition(primingPosition.Target, primingPosition.Offset - length + 1), primingPosition));
				}
				else
				{
					// Otherwise the anchor's text up to and including the offset is kept, and the
					// rest is taken from subsequences to the left.
					string substring = subSeq.Substring(0, primingPosition.Offset + 1);
					 GenerateForwardAllelicCombinations((Subsequences.IndexOf(primingPosition.Target) - 1), substring, profile, length, primingPosition, res);
				}
			}
			return res;
		}

		/// <summary>
		/// Extends substring rightwards one subsequence at a time and branches for every allele. A
		/// window that hits the end of the list is recorded even though it is shorter than length,
		/// ending on the last character of the previous subsequence.
		/// </summary>
		private void GenerateReverseAllelicCombinations(int subseqIdx, string substring, AlleleSpecificityProfile alleleSpecificityProfile, int length, PrimingPosition primingPosition, List<AllelicSubstring> result)
		{
			// Example: "ACG", {"A","TT"}, "CA", anchor at offset 1 of "ACG", length 4. Allele "A"
			// continues to "CGAC" and gives "GTCG". Allele "TT" completes "CGTT" and gives "AACG",
			// ending at offset 1 of the polymorphism.
			if(subseqIdx >= subsequences.Count || substring.Length == length)
			{
				result.Add(new AllelicSubstring(GetReverseComplementarySequence(substring), alleleSpecificityProfile, primingPosition, new PrimingPosition(Subsequences[subseqIdx - 1], Subsequences[subseqIdx - 1].Length - 1)));
				return;
			}

			Subsequence subsequence = Subsequences[subseqIdx];
			if(subsequence is Polymorphism)
			{
				Polymorphism polymorphism = (Polymorphism)subsequence;
				for(int i = 0; i < polymorphism.Alleles.Count; i++)
				{
					AlleleSpecificityProfile newProfile = alleleSpecificityProfile.SetIndex(subseqIdx, i);
					string substringPart = polymorphism.Alleles[i];
					// When this allele reaches length, only its first length minus
					// substring.Length characters are used, and the window ends at that many minus
					// one inside the polymorphism.
					if(substring.Length + substringPart.Length >= length)
					{
						substringPart = substringPart.Substring(0, length - substring.Length);
						string newSubstring = substring + substringPart;
						result.Add(new AllelicSubstring(GetReverseComplementarySequence(newSubstring), newProfile, primingPosition, new PrimingPosition(subsequence, length - substring.Length - 1)));
					}
					else
					{
						GenerateReverseAllelicCombinations(subseqIdx + 1, substring + substringPart, newProfile, length, primingPosition, result);
					}
				}
			}
			else
			{
				// Non-polymorphic parts add their text without branching and keep the same
				// profile.
				string substringPart = subsequence.ToString();
				if(substring.Length + substringPart.Length >= length)
				{
					substringPart = substringPart.Substring(0, length - substring.Length);
					string newSubstring = substring + substringPart;
					result.Add(new AllelicSubstring(GetReverseComplementarySequence(newSubstring), alleleSpecificityProfile, primingPosition, new PrimingPosition(subsequence, length - substring.Length - 1)));
				}
				else
				{
					GenerateReverseAllelicCombinations(subseqIdx + 1, substring + substringPart, alleleSpecificityProfile, length, primingPosition, result);
				}
			}
		}

		/// <summary>
		/// Mirror of the reverse generator: it prepends subsequences to the left and branches for
		/// every allele. Running out at index -1 records a window shorter than length that starts
		/// at offset 0 of the first subsequence.
		/// </summary>
		private void GenerateForwardAllelicCombinations(int subseqIdx, string substring, AlleleSpecificityProfile alleleSpecificityProfile, int length, PrimingPosition primingPosition, List<AllelicSubstring> result)
		{
			// The length test cannot succeed on entry, because calls are only made while substring
			// is shorter than length; so this records a window that ran out of text.
			if(subseqIdx < 0 || substring.Length == length)
			{
				result.Add(new AllelicSubstring(substring, alleleSpecificityProfile, new PrimingPosition(Subsequences[0], 0), primingPosition));
				return;
			}

			int offset;
			Subsequence subsequence = Subsequences[subseqIdx];
			if(subsequence is Polymorphism)
			{
				Polymorphism polymorphism = (Polymorphism)subsequence;
				for(int i = 0; i < polymorphism.Alleles.Count; i++)
				{
					AlleleSpecificityProfile newProfile = alleleSpecificityProfile.SetIndex(subseqIdx, i);
					string substringPart = polymorphism.Alleles[i];
					// Example: "ACG", {"A","TT"}, "CA", anchor at offset 0 of "CA", length 4.
					// Allele "A" goes on into "ACG" and gives "CGAC" starting at offset 1. Allele
					// "TT" gives "GTTC" starting at offset 2.
					if(substring.Length + substringPart.Length >= length)
					{
						offset = substringPart.Length + substring.Length - length;
						substringPart = substringPart.Substring(substringPart.Length + substring.Length - length);
						result.Add(new AllelicSubstring(substringPart + substring, newProfile, new PrimingPosition(subsequence, offset), primingPosition));
					}
					else
					{
						GenerateForwardAllelicCombinations(subseqIdx - 1, substringPart + substring, newProfile, length, primingPosition, result);
					}
				}
			}
			else
			{
				string substringPart = subsequence.ToString();
				if(substring.Length + substringPart.Length >= length)
				{
					offset = substringPart.Length + substring.Length- length;
					substringPart = substringPart.Substring(offset);
					result.Add(new AllelicSubstring(substringPart + substring, alleleSpecificityProfile, new PrimingPosition(subsequence, offset), primingPosition));
				}
				else
				{
					GenerateForwardAllelicCombinations(subseqIdx - 1, substringPart + substring, alleleSpecificityProfile, length, primingPosition, result);
				}
			}
		}

		/// <summary>
		/// Returns the standard profile used for most functionality.
		/// Anything not specified is seen as ambiqueos => -1 value
		/// </summary>
		public virtual AlleleSpecificityProfile AlleleSpecificityProfile
		{
			// Built fresh on each read: every polymorphism's selected allele, and -1 for
			// everything else.
			get
			{
				int[] indexes = new int[Subsequences.Count];

				for(int i = 0; i < Subsequences.Count; i++)
				{
					Subsequence subsequence = Subsequences[i];
					if(subsequence is Polymorphism)
						indexes[i] = ((Polymorphism)subsequence).SelectedAllele;
					else
						indexes[i] = -1;
				}

				return new AlleleSpecificityProfile(indexes);
			}
		}

		/// <summary>
		/// Returns a representation where all Polymorphisms are specified
		/// to be their LAST allele. This is used for computing allele frequency
		/// experiments. Which means that all variations are recorded in the very last
		/// processor, the BLC dispensation, always.
		/// </summary>
		public virtual AlleleSpecificityProfile ExpandedAlleleSpecificityProfile
		{
			// Also built on each read. A polymorphism with no alleles gets Count-1, which is -1,
			// the same as an unspecified entry.
			get
			{
				int[] indexes = new int[Subsequences.Count];

				for(int i = 0; i < Subsequences.Count; i++)
				{
					Subsequence subsequence = Subsequences[i];
					// The last allele index is what makes AlleleSpecificPositionMapper measure
					// expanded prefixes with each polymorphism's last allele.
					if(subsequence is Polymorphism)
						indexes[i] = ((Polymorphism)subsequence).Alleles.Count - 1;
					else
						indexes[i] = -1;
				}

				return new AlleleSpecificityProfile(indexes);
			}
		}

		/// <summary>
		/// Returns a string that reflects the original input.
		/// Polymorphisms will have their original IUPAC code
		/// </summary>
		/// <returns></returns>
		public string GetIUPACSubString(int start, int end, int ampliconStart, int length)
		{
			// start and end are list indexes. ampliconStart is a coordinate compared with each
			// subsequence's Position, and length is the total requested. SNPs always contribute
			// their whole IUPAC code, whatever the offsets.
			string res = string.Empty;
			StringBuilder resb = new StringBuilder(length);

			Subsequence sub = Subsequences[start];
			// With a single subsequence, length characters are taken from ampliconStart minus its
			// Position.
			if(start == end)
			{
				int pos = ampliconStart - sub.Position;

				if(sub is SNP)
				{
					resb.Append(((SNP)sub).ToIUPAC());
				}
				else
				{
					resb.Append(sub.ToString().Substring(pos, length));
				}
			}
			else
			{
				// Takes the tail of the first subsequence, the middle subsequences whole, and the
				// head of the last. With "ACGT" at 0, a SNP at 4 and "GGCA" at 5, start 0, end 2,
				// ampliconStart 2 and length 5, this gives "GT", the code, then "GG".
				int pos = ampliconStart - sub.Position;
				if(sub is SNP)
				{
					resb.Append(((SNP)sub).ToIUPAC());
				}
				else
				{
					resb.Append(sub.ToString().Substring(pos));
				}

				for(int i = start + 1; i < end; i++)
				{
					Subsequence subsequence = Subsequences[i];
					if(subsequence is SNP)
					{
						resb.Append(((SNP)subsequence).ToIUPAC());
					}
					else
					{
						resb.Append(subsequences[i].ToString());
					}
				}

				// The head length is ampliconStart plus length minus the last subsequence's
				// Position: 2+5-5 = 2 in the example above.
				Subsequence lastsub = Subsequences[end];
				if(lastsub is SNP)
				{
					resb.Append(((SNP)lastsub).ToIUPAC());
				}
				else
				{
					pos = ampliconStart + length - lastsub.Position;
					resb.Append(lastsub.ToString().Substring(0, pos));
				}
			}

			return resb.ToString();
		}
		#region Properties
		
	
		// Do not try to remove this private field, avoid using it directly.
		private string sequence_str;
		#endregion

		#region Protected Fields

		/// <summary>
		/// Specifies the annealing temperature for the sequence.
		/// Changes depending on method used for calculation
		/// </summary>
		protected double annealingTemperature;

		protected int baseOffsetIndex;

		/// <summary>
		/// Backs ID. Neither the binary nor the Xml output includes it.
		/// </summary>
		protected long id;

		/// <summary>
		/// returns the length of the default sequence representation
		/// </summary>
		protected int length;
	
		#endregion protected fields

		#region Constants
		protected const double PRIMER_CONCENTRATION = 0.33; // µmol
		protected const double SALT_CONCENTRATION = 50; // mmol
		#endregion Constants
	}
}
