using System;
using System.Collections.Generic;
using Telvonix.SequenceFramework.Sequence;
using Telvonix.SequenceFramework.Exceptions;

namespace Telvonix.SequenceFramework.Analysis
{
	/// <summary>
	/// Nearest-neighbour duplex thermodynamics for two strands offset by a shift, plus monovalent
	/// and divalent salt corrections of the melting temperature. All tables are static and filled
	/// once by the static constructor.
	/// </summary>
	public class ThermodynamicsNG
	{
		#region types

		/// <summary>
		/// Energies are summed with the + operator, which carries only dH, dS and dG; fGC,
		/// Symmetric and Nbp come back zeroed and must be set after all sums are done.
		/// </summary>
		public struct ThermoDynamicsInfo
		{
			public double dG;
			public double dH;
			public double dS;

			public double fGC;
			public bool Symmetric;
			public int Nbp;

			public ThermoDynamicsInfo(double h, double s, double g)
			{
				dG = g;
				dH = h;
				dS = s;
				fGC = 0;
				Nbp = 0;
				Symmetric = false;
			}

			#region ThermoDynamicsInfo + ThermoDynamicsInfo
			public static ThermoDynamicsInfo operator +(ThermoDynamicsInfo left, ThermoDynamicsInfo right)
			{
				return new ThermoDynamicsInfo(left.dH + right.dH, left.dS + right.dS, left.dG + right.dG);
			}
			#endregion
		}

		/// <summary>
		/// Keys are the integer hashes of the string pairs, so two different pairs that hash alike
		/// would collide. Add throws on a duplicate key, so no pair may be registered twice.
		/// </summary>
		private class ParameterSet : Dictionary<int, ThermoDynamicsInfo>
		{
			#region Add

			public void Add(string s1, string s2, double h, double s, double g)
			{
				int hash = ThermodynamicsNG.hash(s1, s2);
				base.Add(hash, new ThermoDynamicsInfo(h, s, g));
			}
			#endregion

			#region AddSymmetric
			/// <summary>
			/// Registers the pair and its 180-degree rotation, with both strands read in reverse
			/// and swapped. For ("CA","GT") the second key is ("TG","AC"). Self-rotating pairs such
			/// as ("AT","TA") give one key and are stored once.
			/// </summary>
			public void AddSymmetric(string s1, string s2, double h, double s, double g)
			{
				// add symmetric entry only if it differs from the direct entry
				int key = ThermodynamicsNG.hash(s1, s2);
				int key_symm = ThermodynamicsNG.rev_hash(s2, s1);

				ThermoDynamicsInfo ti = new ThermoDynamicsInfo(h, s, g);

				base.Add(key, ti);
				if (key != key_symm)
					base.Add(key_symm, ti);
			}
			#endregion

			#region implement array like access
			/// <summary>
			/// Throws KeyNotFoundException for an unregistered pair; TryGetValue is the
			/// non-throwing form.
			/// </summary>
			public ThermoDynamicsInfo this[string s1, string s2]
			{
				get
				{
					int key = ThermodynamicsNG.hash(s1, s2);
					return base[key];
				}
			}

			public ThermoDynamicsInfo this[char s1, char s2]
			{
				get
				{
					int key = ThermodynamicsNG.hash(s1, s2);
					return base[key];
				}
			}

			#endregion

			#region overlay TryGetValue with string parameters
			/// <summary>
			/// The cast reaches the base int-keyed TryGetValue, so this overload does not call
			/// itself.
			/// </summary>
			public bool TryGetValue(string s1, string s2, out ThermoDynamicsInfo ti)
			{
				int hash = ThermodynamicsNG.hash(s1, s2);
				return (this as Dictionary<int, ThermoDynamicsInfo>).TryGetValue(hash, out ti);
			}
			#endregion
		}
		#endregion

		#region hashing
		private const double GAS_CONSTANT = 1.9872;
		private const int _hash_factor = 32;

		/// <summary>
		/// Calculates an unique hash code for string s
		/// Every 2 char string will lead to a unique hash code
		/// if current chars are not containet in the predefined 
		/// char set of this function
		/// </summary>
		/// <param name="s">the string to hash</param>
		/// <returns></returns>
		private static int hash(string s)
		{
			return ThermodynamicsNG.hash(s, 0, s.Length);
		}

		/// <summary>
		/// Maps 'A'..'Z' to 1..26. 'Q', the dangling-end marker, gets 17. No letter maps to 0, so
		/// "A" and "AA" never share a hash. Every value fits below the factor of 32.
		/// </summary>
		private static int hash(char c)
		{
			return c - 'A' + 1;
		}
		/// <summary>
		/// Calculates an unique hash code for the substring
		/// defined by pos and length of string s
		/// </summary>
		/// <param name="s"></param>
		/// <param name="pos"></param>
		/// <param name="length"></param>
		/// <returns></returns>
		private static int hash(string s, int pos, int length)
		{
			int result = 0;

			for (int i = pos; i < pos + length; i++)
			{
				result = result * _hash_factor + hash(s[i]);
			}

			return result;
		}

		/// <summary>
		/// Calculate a hash code of the two strings in a way that the
		/// resulting hash code is been unique for all valid combinations
		/// of char_count(s1) and char_count(s2) with factor 32 (member var)
		/// </summary>
		/// <param name="s1"></param>
		/// <param name="s2"></param>
		/// <returns></returns>
		private static int hash(string s1, string s2)
		{
			return hash(s1) * (int)Math.Pow(_hash_factor, s1.Length) + hash(s2);
		}

		/// <summary>
		/// Gives the same key as hash(string, string) on two one-character strings, so the char
		/// indexer can read entries added from strings.
		/// </summary>
		private static int hash(char s1, char s2)
		{
			return hash(s1) * _hash_factor + hash(s2);
		}

		/// <summary>
		/// Same as hash but revers order of characters in s
		/// in a way that the following holds true:
		/// 
		/// rev_hash(s, length - 1, length) == hash(s, 0, length)
		/// where length equals s.Length
		/// 
		/// Both functions are used to support a symmetrically
		/// filled hash-table
		/// </summary>
		/// <param name="s"></param>
		/// <param name="pos"> starting pos with decreasing pos ending with pos - length</param>
		/// <param name="length"></param>
		/// <returns></returns>
		private static int rev_hash(string s, int pos, int length)
		{
			int result = 0;

			for (int i = pos; i > pos - length; i--)
			{
				result = result * _hash_factor + hash(s[i]);
			}

			return result;
		}

		private static int rev_hash(string s)
		{
			return rev_hash(s, s.Length - 1, s.Length);
		}

		private static int rev_hash(string s1, string s2)
		{
			return rev_hash(s1) * (int)Math.Pow(_hash_factor, s1.Length) + rev_hash(s2);
		}
		#endregion

		#region parameter initialization
		static ParameterSet _NNPairs = new ParameterSet();

		static ParameterSet _danglingEnds = new ParameterSet();

		static ParameterSet _initValues = new ParameterSet();

		static ThermoDynamicsInfo _symmetryCorrection = new ThermoDynamicsInfo(0, -1.4, 0.43);

		static SortedList<int, double> _loopSizeDG = new SortedList<int, double>();

		/// <summary>
		/// Sizes 3 to 8 come from the table. Larger sizes are extrapolated logarithmically from the
		/// largest key. Size 16 gives 4.8 + 1.5038*ln(2) ≈ 5.84. A size below 3 that is not a key
		/// also takes this path and gets a negative log term.
		/// </summary>
		static ThermoDynamicsInfo GetLoopInfo(int loopLength)
		{
			double dG;			
			if (!_loopSizeDG.TryGetValue(loopLength, out dG))
			{
				// calculate the estimate of the loop dG with the method 
				// proposed in Internal Loops in RNA Secondary Structure Predictions
				// by Turner, DH

				IList<int> keys = _loopSizeDG.Keys;
				int last = keys[keys.Count - 1];
				double DG_max = _loopSizeDG[last];
				double factor = 1.5038453952 * Math.Log(loopLength / (double)last);
				dG = DG_max + factor;
			}

			// dS is set so that dH - T*dS/1000 equals dG at T = 1000/3.224 ≈ 310.15 K, since dH is
			// 0. Example: dG 4.8 gives dS ≈ -15.48.
			double dS = -dG * 3.224246332419797;

			// loop-size only depends from dG, the enthalpy is set to '0'
			return new ThermoDynamicsInfo(0, dS, dG);
		}

		/// <summary>
		/// Nearest-Neighbor Parameter set proposed in 
		/// Charactization of Stacking Interactions in DNA using the 
		/// Finite-Chain-Length Thermodynamic Model by M. SantaLucia and J. Hicks
		/// </summary>
		static ThermodynamicsNG()
		{
			#region Nearest-Neighbor definition

			// standard single-mismatch stacks
			_NNPairs.AddSymmetric("AA", "TT", -7.9, -22.2, -1.00);
			_NNPairs.AddSymmetric("AT", "TA", -7.2, -20.4, -0.88);
			_NNPairs.AddSymmetric("TA", "AT", -7.2, -21.3, -0.58);
			_NNPairs.AddSymmetric("CA", "GT", -8.5, -22.7, -1.45);
			_NNPairs.AddSymmetric("GT", "CA", -8.4, -22.4, -1.44);
			_NNPairs.AddSymmetric("CT", "GA", -7.8, -21.0, -1.28);
			_NNPairs.AddSymmetric("GA", "CT", -8.2, -22.2, -1.30);
			_NNPairs.AddSymmetric("CG", "GC", -10.6, -27.2, -2.17);
			_NNPairs.AddSymmetric("GC", "CG", -9.8, -24.4, -2.24);
			_NNPairs.AddSymmetric("GG", "CC", -8.0, -19.9, -1.84);

			// init values
			_initValues.AddSymmetric("A", "T", 2.3, 4.1, 1.03);
			_initValues.AddSymmetric("G", "C", 0.1, -2.8, 0.98);

			// standard single mismatches
			_NNPairs.AddSymmetric("AG", "TT", 1.0, 0.9, 0.71);
			_NNPairs.AddSymmetric("AT", "TG", -2.5, -8.3, 0.07);
			_NNPairs.AddSymmetric("CG", "GT", -4.1, -11.7, -0.47);
			_NNPairs.AddSymmetric("CT", "GG", -2.8, -8.0, -0.32);
			_NNPairs.AddSymmetric("GG", "CT", 3.3, 10.4, 0.08);
			_NNPairs.AddSymmetric("GG", "TT", 5.8, 16.3, 0.74);
			_NNPairs.AddSymmetric("GT", "CG", -4.4, -12.3, -0.59);
			_NNPairs.AddSymmetric("GT", "TG", 4.1, 9.5, 1.15);
			_NNPairs.AddSymmetric("TG", "AT", -0.1, -1.7, 0.43);
			_NNPairs.AddSymmetric("TG", "GT", -1.4, -6.2, 0.52);
			_NNPairs.AddSymmetric("TT", "AG", -1.3, -5.3, 0.34);

			// fallback values in case PrimerPairs are not available
			// taken from Improved Predition of Duplex Stapility of
			// Deoxyribonucleodie I: Hydrogen Parameters by N. Sugimoto et al
			// Nucleic Acids Research, 1996, Vol. 24, No. 20, pp 4501-4505

			// single inosine pairs
			_NNPairs.AddSymmetric("AA", "TG", -0.6, -2.3, 0.14);
			_NNPairs.AddSymmetric("AG", "TA", -0.7, -2.3, 0.02);
			_NNPairs.AddSymmetric("CA", "GG", -0.7, -2.3, 0.03);
			_NNPairs.AddSymmetric("CG", "GA", -4.0, -13.2, 0.11);
			_NNPairs.AddSymmetric("GA", "CG", -0.6, -1.0, -0.25);
			_NNPairs.AddSymmetric("GG", "CA", 0.5, 3.2, -0.52);
			_NNPairs.AddSymmetric("TA", "AG", 0.7, 0.7, 0.42);
			_NNPairs.AddSymmetric("TG", "AA", 3.0, 7.4, 0.74);
			_NNPairs.AddSymmetric("AC", "TT", 0.7, 0.2, 0.64);
			_NNPairs.AddSymmetric("AT", "TC", -1.2, -6.2, 0.73);
			_NNPairs.AddSymmetric("CC", "GT", -0.8, -4.5, 0.62);
			_NNPairs.AddSymmetric("CT", "GC", -1.5, -6.1, 0.40);
			_NNPairs.AddSymmetric("GC", "CT", 2.3, 5.4, 0.62);
			_NNPairs.AddSymmetric("GT", "CC", 5.2, 13.5, 0.98);
			_NNPairs.AddSymmetric("TC", "AT", 1.2, 0.7, 0.97);
			_NNPairs.AddSymmetric("TT", "AC", 1.0, 0.7, 0.75);
			_NNPairs.AddSymmetric("AA", "TC", 2.3, 4.6, 0.88);
			_NNPairs.AddSymmetric("AC", "TA", 5.3, 14.6, 0.77);
			_NNPairs.AddSymmetric("CA", "GC", 1.9, 3.7, 0.75);
			_NNPairs.AddSymmetric("CC", "GA", 0.6, -0.6, 0.79);
			_NNPairs.AddSymmetric("GA", "CC", 5.2, 14.2, 0.81);
			_NNPairs.AddSymmetric("GC", "CA", -0.7, -3.8, 0.47);
			_NNPairs.AddSymmetric("TA", "AC", 3.4, 8.0, 0.92);
			_NNPairs.AddSymmetric("TC", "AA", 7.6, 20.2, 1.33);
			_NNPairs.AddSymmetric("AA", "TA", 1.2, 1.7, 0.61);
			_NNPairs.AddSymmetric("CA", "GA", -0.9, -4.2, 0.43);
			_NNPairs.AddSymmetric("GA", "CA", -2.9, -9.8, 0.17);
			_NNPairs.AddSymmetric("TA", "AA", 4.7, 12.9, 0.69);
			_NNPairs.AddSymmetric("AC", "TC", 0.0, -4.4, 1.33);
			_NNPairs.AddSymmetric("CC", "GC", -1.5, -7.2, 0.70);
			_NNPairs.AddSymmetric("GC", "CC", 3.6, 8.9, 0.79);
			_NNPairs.AddSymmetric("TC", "AC", 6.1, 16.4, 1.05);
			_NNPairs.AddSymmetric("AG", "TG", -3.1, -9.5, -0.13);
			_NNPairs.AddSymmetric("CG", "GG", -4.9, -15.3, -0.11);
			_NNPairs.AddSymmetric("GG", "CG", -6.0, -15.8, -1.11);
			_NNPairs.AddSymmetric("TG", "AG", 1.6, 3.6, 0.44);
			_NNPairs.AddSymmetric("AT", "TT", -2.7, -10.8, 0.69);
			_NNPairs.AddSymmetric("CT", "GT", -5.0, -15.8, -0.12);
			_NNPairs.AddSymmetric("GT", "CT", -2.2, -8.4, 0.45);
			_NNPairs.AddSymmetric("TT", "AT", 0.2, -1.5, 0.68);

			// fallback values in case PrimerPairs are not available
			// taken from Specificity and stability in Topology of DNA Conjugates
			// by P. Y. Shafer et al. Nucleic Acids Research, 1990, Vol. 18, No. 24

			_danglingEnds.AddSymmetric("AA", "QT",  0.2,  2.3, -0.51);
			_danglingEnds.AddSymmetric("AC", "QG", -6.3, -17.1, -0.96);
			_danglingEnds.AddSymmetric("AG", "QC", -3.7, -10.0, -0.58);
			_danglingEnds.AddSymmetric("AT", "QA", -2.9,  -7.6, -0.50);
			_danglingEnds.AddSymmetric("CA", "QT",  0.6,   3.3, -0.42);
			_danglingEnds.AddSymmetric("CC", "QG", -4.4, -12.6, -0.52);
			_danglingEnds.AddSymmetric("CG", "QC", -4.0, -11.9, -0.34);
			_danglingEnds.AddSymmetric("CT", "QA", -4.1, -13.0, -0.02);
			_danglingEnds.AddSymmetric("GA", "QT", -1.1,  -1.6, -0.62);
			_danglingEnds.AddSymmetric("GC", "QG", -5.1, -14.0, -0.72);
			_danglingEnds.AddSymmetric("GG", "QC", -3.9, -10.9, -0.56);
			_danglingEnds.AddSymmetric("GT", "QA", -4.2, -15.0,  0.48);
			_danglingEnds.AddSymmetric("TA", "QT", -6.9, -20.0, -0.71);
			_danglingEnds.AddSymmetric("TC", "QG", -4.0, -10.9, -0.58);
			_danglingEnds.AddSymmetric("TG", "QC", -4.9, -13.8, -0.61);
			_danglingEnds.AddSymmetric("TT", "QA", -0.2,  -0.5, -0.10);

			// dangling ends
			_danglingEnds.AddSymmetric("QA", "AT", -0.7, -0.8, -0.48);
			_danglingEnds.AddSymmetric("QC", "AG", -2.1, -3.9, -0.92);
			_danglingEnds.AddSymmetric("QG", "AC", -5.9, -16.5, -0.82);
			_danglingEnds.AddSymmetric("QT", "AA", -0.5, -1.1, -0.12);
			_danglingEnds.AddSymmetric("QA", "CT", 4.4, 14.9, -0.19);
			_danglingEnds.AddSymmetric("QC", "CG", -0.2, -0.1, -0.23);
			_danglingEnds.AddSymmetric("QG", "CC", -2.6, -7.4, -0.31);
			_danglingEnds.AddSymmetric("QT", "CA", 4.7, 14.2, 0.28);
			_danglingEnds.AddSymmetric("QA", "GT", -1.6, -3.6, -0.50);
			_danglingEnds.AddSymmetric("QC", "GG", -3.9, -11.2, -0.44);
			_danglingEnds.AddSymmetric("QG", "GC", -3.2, -10.4, -0.01);
			_danglingEnds.AddSymmetric("QT", "GA", -4.1, -13.1, -0.01);
			_danglingEnds.AddSymmetric("QA", "TT", 2.9, 10.4, -0.29);
			_danglingEnds.AddSymmetric("QC", "TG", -4.4, -13.1, -0.35);
			_danglingEnds.AddSymmetric("QG", "TC", -5.2, -15.0, -0.52);
			_danglingEnds.AddSymmetric("QT", "TA", -3.8, -12.6, 0.13);

			#endregion

			#region loop size dG definition
			_loopSizeDG[3] = 3.2;
			_loopSizeDG[4] = 3.6;
			_loopSizeDG[5] = 4.0;
			_loopSizeDG[6] = 4.4;
			_loopSizeDG[7] = 4.7;
			_loopSizeDG[8] = 4.8;
			#endregion
		}
		#endregion

		#region word comparison functions

		/// <summary>
		/// GetComplementaryBase is applied to lower only, so the argument order matters if non-ACGT
		/// codes are passed.
		/// </summary>
		static bool AreComplementary(char upper, char lower)
		{
			return upper == Sequence.Sequence.GetComplementaryBase(lower);
		}

		/// <summary>
		/// "Q" stands for the missing neighbour when index is 0. Otherwise the result is the base
		/// before index plus the base at index.
		/// </summary>
		static string LeftDanglingEndOf(string s, int index)
		{
			if (index < 1)
				return "Q" + s[0];
			else
				return s.Substring(index - 1, 2);
		}

		/// <summary>
		/// The result is the base at index plus the base after it, or that base plus "Q" at the
		/// last position.
		/// </summary>
		static string RightDanglingEndOf(string s, int index)
		{
			if (index >= s.Length - 1)
				return s[s.Length - 1] + "Q";
			else
				return s.Substring(index, 2);
		}

		/// <summary>
		///  this funcitons searches for the longest prefix where the upper and lower strand
		///  are complementary each base pair input order does not matter since complementary nt
		///  are symmetric in [pu,pl] - [pl,pu] where pu is a nucleotide from upper and pl it's 
		///  complementary partner from lower. start_index will be set to the first index where 
		///  complimentary stacking takes place. The dangling-end dG will be returned
		/// </summary>
		/// <param name="upper"></param>
		/// <param name="lower"></param>
		/// <param name="shift"></param>
		/// <param name="start_index"></param>
		/// <returns></returns>
		static ThermoDynamicsInfo LeftEndStart(string upper, string lower, int shift, out int start_index)
		{
			// terminal mismatch
			if (shift == 0 && AreComplementary(upper[0], lower[0]))
			{
				start_index = 0;

				// zero because this case is handled with _initValues table
				return new ThermoDynamicsInfo(0, 0, 0);
			}

			start_index = -1;

			int overlap_begin = Math.Max(shift, 0);
			int overlap_end = Math.Min(upper.Length, lower.Length + shift);

			for (int i = overlap_begin; i < overlap_end; i++)
			{
				if (ThermodynamicsNG.AreComplementary(upper[i], lower[i - shift]))
				{
					start_index = i;

					string leftEndUpper = LeftDanglingEndOf(upper, i);
					string leftEndLower = LeftDanglingEndOf(lower, i - shift);

					// When both strands overhang, the two single-strand dangling entries are
					// summed instead of one looked up for the pair. A pair missing from
					// _danglingEnds throws KeyNotFoundException.
					if (leftEndUpper[0] != 'Q' && leftEndLower[0] != 'Q')
					{
						return ThermodynamicsNG._danglingEnds[leftEndUpper, String.Format("Q{0}", leftEndLower[1])] +
							   ThermodynamicsNG._danglingEnds[String.Format("Q{0}", leftEndUpper[1]), leftEndLower];
					}
					else
					{
						return ThermodynamicsNG._danglingEnds[leftEndUpper, leftEndLower];
					}

				}
			}

			// no complementary pair found
			return new ThermoDynamicsInfo(0, 0, 0);
		}

		static ThermoDynamicsInfo RightEndStart(string upper, string lower, int shift, int overlap_start_index, out int end_index)
		{
			// Full right-end alignment with a pair at the last base needs no dangling term.
			// end_index is given as lower.Length - 1, which is the same upper index as
			// upper.Length - 1 only when shift is 0.
			if (lower.Length == upper.Length + shift && 
				AreComplementary(upper[upper.Length - 1], lower[upper.Length - 1 - shift]))
			{
				// terminal mismatch/end_init falls back to zero penalty anyway
				end_index = lower.Length - 1;
				return new ThermoDynamicsInfo(0, 0, 0);
			}

			int overlap_begin = overlap_start_index;
			int overlap_end = Math.Min(upper.Length, lower.Length + shift) - 1;
			end_index = -1;

			// scan right end pair right to left until complementary pair found
			for (int i = overlap_end; i >= overlap_begin; i--)
			{
				if (ThermodynamicsNG.AreComplementary(upper[i], lower[i - shift]))
				{
					end_index = i;

					string rightEndUpper = RightDanglingEndOf(upper, i);
					string rightEndLower = RightDanglingEndOf(lower, i - shift);

					if (rightEndUpper[1] != 'Q' && rightEndLower[1] != 'Q')
					{
						return ThermodynamicsNG._danglingEnds[rightEndUpper, String.Format("{0}Q", rightEndLower[0])] +
							   ThermodynamicsNG._danglingEnds[String.Format("{0}Q", rightEndUpper[0]), rightEndLower];
					}
					else
					{
						return ThermodynamicsNG._danglingEnds[rightEndUpper, rightEndLower];
					}
				}
			}

			// no complementary pair found
			return new ThermoDynamicsInfo(0, 0, 0);
		}

		static ThermoDynamicsInfo EndInit(string upper, string lower, int shift, int upper_position)
		{
			// corresponding base pair determined by index in upper
			return _initValues[upper[upper_position], lower[upper_position - shift]];
		}

		/// <summary>
		/// Compares the overlap with itself read backwards in lower, a palindrome test on the
		/// duplex. The loop runs to overlap_end, so every pair is checked twice.
		/// </summary>
		static bool IsOverlapSymmetric(string upper, string lower, int shift, int overlap_start, int overlap_end)
		{
			// note the symmetry is shift-relative
			int left_index = overlap_start;
			int right_index = overlap_end - shift;
			while (left_index <= overlap_end)
			{
				if (upper[left_index] != lower[right_index])
					return false;

				left_index++;
				right_index--;
			}

			return true;
		}

		static double CalculateGCContent(string upper, string lower, int shift, int overlap_start, int overlap_end)
		{
			int gccnt = 0;

			// count G and C of the upper strand within the overlap
			for (int i = overlap_start; i <= overlap_end; i++)
			{
				if (upper[i] == 'C' || upper[i] == 'G')
				{
					gccnt++;
				}
			}
			// Counts only the upper strand. The overlap is at least one position, since start ≤
			// end, so the divisor is never zero.
			return gccnt / ((double)(overlap_end - overlap_start + 1));
		}
		#endregion

		#region core algorithm

		/// <summary>
		/// Calculates the thermodynamic parameters h - enthalpy, s - entropy, g - gibbs free 
		/// energy, fGC - ratio of G-C tuples, symmetric if upper-lower is symmetric, count of base pairs
		/// using Nearest-Neighbor parameters of hydrogen bonds
		/// </summary>
		/// <param name="upper"></param>
		/// <param name="lower"></param>
		/// <param name="shift"></param>
		/// <returns>calculated thermodynamic parameters</returns>
		public static ThermoDynamicsInfo Calculate(string upper, string lower, int shift)
		{
			ThermoDynamicsInfo result = new ThermoDynamicsInfo(0, 0, 0);

			// reverse the lower strand so both strands are indexed in the same direction
			lower = Sequence.Sequence.GetReverseSequence(lower);

			// calc left end contributions
			int startIndex;
			ThermoDynamicsInfo tiLeftEnd = ThermodynamicsNG.LeftEndStart(upper, lower, shift, out startIndex);

			// no stacking possible
			if (startIndex < 0)
				return new ThermoDynamicsInfo(0, 0, 0);

			// right end is determined starting from startIndex
			int endIndex;
			// The right-end scan is bounded below by startIndex, so a pair is always found and
			// endIndex ≥ startIndex.
			ThermoDynamicsInfo tiRightEnd = ThermodynamicsNG.RightEndStart(upper, lower, shift, startIndex, out endIndex);

			// add terminal dG values
			result = tiLeftEnd + tiRightEnd;

			// add init values - these are based on the bonds rather on the overlap strings
			if (startIndex >= 0)
				result += EndInit(upper, lower, shift, startIndex);
			result += EndInit(upper, lower, shift, endIndex);

			// symmetry correction if the overlap is symmetric
			bool symmetric = IsOverlapSymmetric(upper, lower, shift, startIndex, endIndex);
			// The correction adds -1.4 entropy units and +0.43 to dG.
			if (symmetric)
			{
				result += _symmetryCorrection;
			}

			// calculate dG's dH's dS's
			int loop_length = 0;
			// Runs of pairs missing from the NN table build up as loop length, 2 per stack. A run
			// only counts as a loop once a known pair follows. A run still open at endIndex is
			// dropped without penalty.
			for (int i = startIndex; i < endIndex; i++)
			{
				string upperPair = upper.Substring(i, 2);
				// offset is here added instead of substracted due
				// to the already applied reverse operation.
				string lowerPair = lower.Substring(i - shift, 2);

				ThermoDynamicsInfo tmpResult;

				// if NN-Pair is available - NN-Pair always wins - even if loop_length > 0
				if (_NNPairs.TryGetValue(upperPair, lowerPair, out tmpResult))
				{
					// check if concealed overlap reached - regard as 1 loop in hairpin formation
					if (loop_length > 0)
					{
						// regard single-mismatches too, effectively loop_length + 2
						result += GetLoopInfo(loop_length + 2);
						loop_length = 0;
					}

					result += tmpResult;
				}
				else
				{
					// concealed overlap causes loop formation
					loop_length += 2;
				}
			}

			result.fGC = CalculateGCContent(upper, lower, shift, startIndex, endIndex);
			result.Symmetric = symmetric;
			result.Nbp = endIndex - startIndex + 1;

			return result;
		}
		#endregion

		private static double MonovalentTmCorrection(double Tm, double fGC, double NaConc)
		{
			double logNa = Math.Log(NaConc);
			// Reciprocal-Tm correction in ln[Na+] with Tm in kelvin. At 1 M Na, ln = 0 and Tm is
			// unchanged. NaConc must be positive.
			double recTm2 = 1 / Tm + ((4.29 * fGC - 3.95) * 0.00001 * logNa + 0.00000940 * logNa * logNa);
			return 1 / recTm2;
		}

		private static double MonoAndDivalentTmCorrection(double Tm, double R, ThermoDynamicsInfo ti, 
			double NaConc, double MgConc)
		{
			// these variables are only adjusted monovalent corrected if R value is low enoug
			// otherwise parameters not need the divalent simplification
			double a = 3.92e-5;
			double b = -9.11e-6;
			double c = 6.26e-5;
			double d = 1.42e-5;
			double e = -4.82e-4;
			double f = 5.25e-4;
			double g = 8.31e-5;
			// Below R = 6, the a, d and g coefficients are rescaled by ln[Na+]. The NaConc == 0
			// caller passes double.MaxValue, so this branch is skipped and Log(0) is never taken
			// here.
			if (R < 6)
			{
				double logNaConc = Math.Log(NaConc);
				a = 3.92e-5 * (0.843 - 0.352 * Math.Sqrt(NaConc) * logNaConc);
				d = 1.42e-5 * (1.279 - 4.03e-3 * logNaConc - 8.03e-3 * logNaConc * logNaConc);
				g = 8.31e-5 * (0.486 - 0.258 * logNaConc + 5.25e-3 * logNaConc * logNaConc * logNaConc);
			}
			
			double logMgConc = Math.Log(MgConc);

			double firstTerm = a + b * logMgConc;
			double secondTerm = ti.fGC * (c + d * logMgConc);

			// Nbp = 1 gives a zero denominator and an infinite term.
			double denominator = 2 * (ti.Nbp - 1);

			double thridTerm = e + f * logMgConc + g * logMgConc * logMgConc;

			double term = firstTerm + secondTerm + thridTerm / denominator;
			// MgConc must be positive; Log(0) gives -infinity.
			double recTm = 1 / Tm + term;

			return 1 / recTm;
		}

		/// <summary>
		/// Calculates the melting temperature of an annealing in a defined buffer
		/// </summary>
		/// <param name="ti"></param>
		/// <param name="Ct"></param>
		/// <param name="NaConc"></param>
		/// <param name="MgConc"></param>
		/// <returns></returns>
		public static double MeltingTemperature(ThermoDynamicsInfo ti, double Ct, double NaConc, double MgConc)
		{
			// from SantaLucias paper: Tm = dH / (dS + GasConstant * ln(Ct/x))
			// where x is 1 for symmetric overlaps and 4 otherwise
			// GasConstant is 1.9872 --> cal/(K*mol), dH is mapped from kcal to cal

			// the result corresponds to 1M Na and is then salt compensated

			double Tm_0 = (ti.dH * 1000) / (ti.dS + GAS_CONSTANT * Math.Log(Ct / (ti.Symmetric ? 1 : 4)));
			return SaltCompensateTm(Tm_0, ti, NaConc, MgConc);
		}

		/// <summary>
		/// Calculates the impact of monovalent and divalent salts on Tm value
		/// </summary>
		/// <param name="Tm_1MNa"> Tm calculated at 1M NaConc and pure water as solvent </param>
		/// <param name="ti">the calculated thermodynamic parameters that resulted in Tm_1MNa</param>
		/// <param name="NaConc">monovalent S concentration</param>
		/// <param name="MgConc">divalent S concentration</param>
		/// <returns></returns>
		public static double SaltCompensateTm(double Tm_1MNa, ThermoDynamicsInfo ti, double NaConc, double MgConc)
		{
			double resultTm;

			// no Natrium at all - set R to max value
			if (NaConc == 0)
			{
				resultTm = MonoAndDivalentTmCorrection(Tm_1MNa, double.MaxValue, ti, NaConc, MgConc);
			}
			else
			{
				// R = sqrt([Mg2+])/[Na+], with both concentrations taken as molar. Example: Mg
				// 0.0025, Na 0.05 gives R = 1.0, so the divalent formula is used.
				double R = Math.Sqrt(MgConc) / NaConc;
				// Formula A of Santalucias paper - monovalent correction only 
				if (R < 0.22)
				{
					resultTm = MonovalentTmCorrection(Tm_1MNa, ti.fGC, NaConc);
				}
				else
				{
					resultTm = MonoAndDivalentTmCorrection(Tm_1MNa, R, ti, NaConc, MgConc);
				}
			}

			return resultTm;
		}
	}
}
