/*
 * Records one text replacement in two coordinate systems: the old range it replaced (Start, End,
 * Length) and the new range its representation occupies (EditStart, EditEnd). Insert grows the
 * edit with adjacent text, Remainder cuts a range out of the representation, and Diff gives the
 * net change in length.
 */
namespace Telvonix.SequenceFramework.Sequence
{
	using System;
	using System.Text;
	
	public class TextEdit
	{
		private int		oldStart;
		private int		oldEnd;
		private int		newStart;
		private int		newEnd;
		private string	representation;

		/// <summary>
		/// Example: repr "ACG", start 10, length 2 and offSet 4 give an old range of 6..8, a new
		/// range of 10..13, and Diff 6 - 8 + 3 = 1.
		/// </summary>
		public TextEdit(string repr, int start, int length, int offSet)
		{
			oldStart = start - offSet;
			oldEnd = start + length - offSet;
			
			newStart = start;
			newEnd = start + repr.Length;

			representation = repr;
		}

		public void Insert(int start, string repr)
		{
			int newEditStart = start;
			int newEditEnd = start + repr.Length;
			
			int reprIdx = start;

			StringBuilder tempRepr = new StringBuilder(this.representation);
			
			// Text is accepted only if it starts within the new range or ends no more than one
			// position before it; otherwise an exception is thrown and the edit is left unchanged.
			if (newEditStart <= newEnd && newEditEnd >= newStart-1)
			{
				for (int i=0; i<repr.Length; i++)
				{
					tempRepr.Insert( (reprIdx-newStart), repr[i].ToString() );

					reprIdx++;
				}

				representation = tempRepr.ToString();

				newEnd += repr.Length;
			}
			else
			{
				throw new Exception("Can't insert edit: Region is not adjacent to current object ");
			}	
		}
		
		public string Remainder(int start, int end)
		{ 
			int startLocal = 0;
			int endLocal = 0;

			// A range that starts at or after EditEnd leaves both local bounds at 0, so the whole
			// representation is returned.
			if (start < newEnd)
			{
				startLocal = Math.Max(start, newStart) - newStart;
				endLocal = Math.Min(end, newEnd) - newStart;
			}

			string repr = representation.Substring(0, startLocal);
			repr += representation.Substring(endLocal, representation.Length - endLocal);
			return repr;
		}
		
		public int EditStart
		{
			get { return newStart; }
			set { newStart = value; }
		}

		public int EditEnd
		{
			get { return newEnd; }
			set { newEnd = value; }
		}
		
		public int Diff
		{
			get { return oldStart - oldEnd + representation.Length; }
		}

		public string Representation
		{
			get { return representation; }
		}

		public int Start
		{
			get { return oldStart; }
		}

		public int End
		{
			get { return oldEnd; }
		}

		public int Length
		{
			get { return oldEnd - oldStart; }
		}
	}

}
