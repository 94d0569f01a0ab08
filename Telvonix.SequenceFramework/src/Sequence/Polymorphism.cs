/*
 * Abstract base for a subsequence that carries a list of alternative alleles, one of which is
 * selected by index. It lazily builds and caches the complements of those alleles, and leaves the
 * type name and the derived sequences to subclasses. Changing the selection recomputes the
 * inherited length from ToString, so a subclass's ToString should reflect the selected allele.
 */
using System;
using System.Collections.Generic;

namespace Telvonix.SequenceFramework.Sequence
{
    public abstract class Polymorphism : Subsequence
    {
        protected int selectedAllele;
        protected List<string> alleles;
        private List<string> _complementaryAlleles;
        protected static char BASE_MASK;

        public Polymorphism() : this(string.Empty) { }

        public Polymorphism(string seq) : this(seq, 0) { }

        public Polymorphism(string seq, int pos) : base(seq, pos) { }
   
        public virtual int SelectedAllele
        {
            get { return selectedAllele; }
            set
            {
                selectedAllele = value;
                // The length is recalculated from the rendered text after the index changes.
                length = ToString().Length;
            }
            
        }

        public string LastAllele
        {
            // Throws if the list is null or empty.
            get { return this.alleles[this.alleles.Count - 1]; }
        }

        public virtual List<string> Alleles
        {
            get { return this.alleles; }
            set
            {
                this.alleles = value;
                // Clears the cache so ComplementaryAlleles rebuilds from the new list on its next
                // read.
                this._complementaryAlleles = null;
            }
        }

        public List<string> ComplementaryAlleles
        {
            get
            {
                // The cache is cleared only when the list is replaced through Alleles; items
                // changed in place keep their old complements.
                if (_complementaryAlleles == null)
                {
                    _complementaryAlleles = new List<string>(this.Alleles.Count);
                    for (int a = 0; a < this.Alleles.Count; a++)
                        _complementaryAlleles.Add(SequenceFramework.Sequence.Sequence.GetComplementarySequence(this.Alleles[a].ToString()));
                }
                return _complementaryAlleles;
            }
        }

        public abstract string TypeName { get; }

        public static string CreateMask(string seq)
        {
            // Every character is BASE_MASK, so "ACG" yields three mask characters.
            return new string(BASE_MASK, seq.Length);
        }

        public abstract override string ComplementarySequence { get; }

        public abstract override string ReverseComplementarySequence { get; }

        public abstract override string ReverseSequence { get; }
    }
}
