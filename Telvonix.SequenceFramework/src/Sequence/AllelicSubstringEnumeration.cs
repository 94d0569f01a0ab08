/*
 * Prepares an enumeration of allele combinations of a sequence. There is one slot per subsequence,
 * with the allele count as the limit for polymorphisms and 0 for other parts. The current profile
 * starts at all zeros, and the sequence's plain string is cached.
 */
using System.Collections.Generic;

namespace Telvonix.SequenceFramework.Sequence {
    public class AllelicSubstringEnumeration {
        private int[] _currentProfile;
        private int[] _maxProfile;

        private string _currentString;

        private List<Subsequence> _subsequences;

        public AllelicSubstringEnumeration(Sequence seq) {
            _subsequences = seq.Subsequences;
            _currentProfile = new int[_subsequences.Count];
            _maxProfile = new int[_currentProfile.Length];
            for( int i = 0; i < _maxProfile.Length; i++ ) {
                if( _subsequences[i] is Polymorphism ) {
                    _maxProfile[i] = (_subsequences[i] as Polymorphism).Alleles.Count;
                }
                else {
                    _maxProfile[i] = 0;
                }
            }
            _currentString = seq.ToString();
        }
        public void EnumAllAtPos(int pos) {
        }
    }
}
