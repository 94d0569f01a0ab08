/*
 * Holds one flag per position and offers indexing, searching, reversal and a text view in which
 * set flags show as '|' and clear ones as spaces.
 */
using System;
using System.Text;

namespace Telvonix.SequenceFramework.Sequence
{
	/// <summary>
	/// Summary description for BondsArray.
	/// </summary>
	public class BondsArray
	{
		protected bool[] bonds;

		/// <summary>
		/// Keeps the caller's array itself, so later changes made through either reference are seen
		/// by both.
		/// </summary>
		public BondsArray(bool[] bonds)
		{
			this.bonds = bonds;
		}

		/// <summary>
		/// Clones the other instance's array, so the two instances no longer share storage.
		/// </summary>
		public BondsArray(BondsArray other)
		{
			bonds = (bool[])other.bonds.Clone();
		}

		public BondsArray(int length)
		{
			bonds = new bool[length];
		}

		public BondsArray(int length, bool initialValue) : this(length)
		{
			for(int i=0;i<length;i++)
			{
				bonds[i] = initialValue;
			}
		}

		public virtual System.Collections.IEnumerator GetEnumerator()
		{
			return bonds.GetEnumerator();
		}
		public virtual int IndexOf(bool val)
		{
			return Array.IndexOf(this.bonds, val);
		}

		public virtual int IndexOf(bool val, int start)
		{
			return Array.IndexOf(this.bonds, val, start);
		}

		public virtual int LastIndexOf(bool val)
		{
			return Array.LastIndexOf(this.bonds, val);
		}

		public override string ToString()
		{
			StringBuilder display = new StringBuilder();
			for(int i=0;i<this.Length;i++)
			{
				if(this[i])
					display.Append('|');
				else
					display.Append(' ');
			}
			return display.ToString();
		}

		public virtual int Length
		{
			get
			{
				return bonds.GetLength(0);
			}
		}

		public bool this[int index]
		{
			get
			{
				return bonds[index];
			}
			set
			{
				bonds[index] = value;
			}
		}

		/// <summary>
		/// Builds a new instance where position i holds the flag from upperBound-i; flags T,F,F
		/// give F,F,T.
		/// </summary>
		public BondsArray ReverseSequence
		{
			get
			{
				int upperBound = bonds.GetUpperBound(0);
				bool[] rev = new bool[upperBound+1];
				for(int i=0;i<=upperBound;i++)
				{
					rev[i] = bonds[upperBound-i];
				}
				return new BondsArray(rev);
			}
		}
	}
}
