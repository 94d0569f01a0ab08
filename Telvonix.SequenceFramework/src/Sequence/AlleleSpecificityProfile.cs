/*
 * Represents allele choices along a sequence of fixed total length, where -1 marks an unspecified
 * position, by storing only the window from the first to the last specified entry plus that
 * window's offset. The indexer maps absolute positions into this window and returns -1 for any
 * position outside it. An instance is never changed after it is built: SetIndex returns a new
 * profile, padding the window with -1 when the position falls outside it.
 */
using System;
using System.Collections.Generic;

namespace Telvonix.SequenceFramework.Sequence
{
    public class AlleleSpecificityProfile
    {
        private int _startIndex;
        private int[] _profile;
        private int _totalLength;

        public static AlleleSpecificityProfile Empty { get { return _empty; } }

        private AlleleSpecificityProfile(int startIndex, int[] profile, int totalLength)
        {
            _startIndex = startIndex;
            _profile = profile;
            _totalLength = totalLength;
        }

        public AlleleSpecificityProfile(int totalLength)
        {
            _startIndex = 0;
            _profile = new int[0];
            _totalLength = totalLength;
        }

        /// <summary>
        /// Trims leading and trailing -1 entries; an array of only -1 values yields an empty window
        /// with start 0 but keeps the full length.
        /// </summary>
        public AlleleSpecificityProfile(int[] fullProfile)
        {
            _totalLength = fullProfile.Length;
            _startIndex = Array.FindIndex(fullProfile, (a) => a != -1);
            if (_startIndex == -1)
            {
                _startIndex = 0;
                _profile = new int[0];
                return;
            }
            var lastIndex = Array.FindLastIndex(fullProfile, a => a != -1);
            _profile = new int[lastIndex - _startIndex + 1];
            Array.Copy(fullProfile, _startIndex, _profile, 0, _profile.Length);
        }

        public int StartIndex { get{ return _startIndex; } }

        public int[] PartialProfile { get{ return _profile; } }

        public int Length { get { return _totalLength; } }

        public int FirstSpecifiedPosition { get { return _startIndex; } }

        /// <summary>
        /// Exclusive end of the window: start 3 with 4 stored entries gives 7.
        /// </summary>
        public int LastSpecifiedPosition { get { return _startIndex + _profile.Length; } }
        
        public int this[int i]
        {
            get
            {
                if(i < _startIndex || i >= _startIndex + _profile.Length) {
                    return -1;
                }
                return _profile[i - _startIndex];
            }
        }

        private void Fill(int[] array, int start, int end, int value)
        {
            for(int i = start; i < end; i++)
            {
                array[i] = value;
            }
        }

        public AlleleSpecificityProfile SetIndex(int i, int allele)
        {
            int originalLength = _profile.Length;
            // The range is checked against the full length, not the stored window.
            if (i < 0 || i >= _totalLength)
            {
                throw new IndexOutOfRangeException();
            }
            if(_profile.Length == 0)
            {
                return new AlleleSpecificityProfile(i,new int[1]{allele},_totalLength);
            }
            if (i < _startIndex)
            {
                // Growing left: with start 5, three entries and i = 2, the new array holds 6
                // entries, with the allele at 0, -1 at 1 and 2, and the old values from 3.
                int[] newProfile = new int[originalLength + (_startIndex - i)];
                newProfile[0] = allele;
                Fill(newProfile, 1, _startIndex - i, -1);
                Array.Copy(_profile, 0, newProfile, _startIndex - i, originalLength);
                return new AlleleSpecificityProfile(i, newProfile, _totalLength);
            }
            else if(i >= _startIndex + _profile.Length)
            {
                // Growing right: with start 5, three entries and i = 9, the length is 5; old
                // values fill slots 0 to 2, slot 3 becomes -1 and slot 4 the allele.
                int length = i - _startIndex + 1;
                int[] newProfile = new int[length];
                _profile.CopyTo(newProfile,0);
                Fill(newProfile, originalLength, length, -1);
                newProfile[length - 1] = allele;
                return new AlleleSpecificityProfile(_startIndex,newProfile,_totalLength);
            }
            // Cloned so the current instance stays unchanged.
            int[] clone = (int[])_profile.Clone();
            clone[i - _startIndex] = allele;
            return new AlleleSpecificityProfile(_startIndex,clone,_totalLength);
        }

        /// <summary>
        /// Empty has total length 0, so any SetIndex call on it throws.
        /// </summary>
        private static AlleleSpecificityProfile _empty = new AlleleSpecificityProfile(0,new int[0], 0);
    }
}
