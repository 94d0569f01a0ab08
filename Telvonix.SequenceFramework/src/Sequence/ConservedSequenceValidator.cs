  
using Telvonix.SequenceFramework.Exceptions;

namespace Telvonix.SequenceFramework.Sequence
{
    /// <summary>
    /// Defines a class to validate a conserved sequence of telvonix experiments
    /// </summary>
	public class ConservedSequenceValidator : SequenceValidator
    {
        //************************************************************
        //* Class procedures
        //************************************************************
        public override int Validate(string seq)
        {
            // Accepts only upper-case A, C, G and T; lower case and ambiguity codes are rejected.
            int index = 0;

            for ( int i = 0 ; i < seq.Length; i++, index++ )
            {
                switch ( seq[i] )
                {
                    case 'A' : case 'C' : case 'T' : case 'G' : 
                        {
                            // Nothing to do but the compiler does not
                            // understand it
                            break;
                        }
                    default:
                        {
                            // The exception carries the position of the first bad character, so
                            // the check stops at the first failure.
                            throw new SequenceValidationException("Incorrect character in conserved sequence: " + seq[i], i);
                        }
                }
            }

            // Returns the sequence length on success; an empty sequence returns zero.
            return index;
        }
    }
}
