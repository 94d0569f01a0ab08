/*
 * Represents a stretch of unknown bases that is stored only as a length and rendered as that many
 * 'N' characters. Two static parsers read a sequence string at a given index, accepting either a
 * dotted count such as "...12..." or a run of at least two Ns. Each adds one UnknownSequence to
 * the caller's list and returns the index of the last character it consumed.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using Telvonix.SequenceFramework.Exceptions;

namespace Telvonix.SequenceFramework.Sequence
{
  #region UnknownSequence

  public class UnknownSequence : Polymorphism
  {
    #region Constructors
    /// <summary>
    /// Default constructor
    /// </summary>
    public UnknownSequence()
      : this("")
    { }
    /// <summary>
    /// Constructor with string initialization, uses 0 as position
    /// </summary>
    /// <param name="seq">string representation</param>
    public UnknownSequence(string seq)
      : this(seq, 0)
    { }

    /// <summary>
    /// Constructor initializing string and position
    /// </summary>
    /// <param name="seq">string representation</param>
    /// <param name="pos">position</param>
    public UnknownSequence(string seq, int pos)
      : base(seq, pos)
    { }
    #endregion

    #region Properties
    public override SubsequenceType Type
    {
      get { return SubsequenceType.Unknown; }
    }

    #endregion

    #region Public methods

    /// <summary>
    /// A decimal count such as "12" gives length 12, while text starting with N gives its full
    /// length without checking the rest. Counts above 999, or too large for int, are rejected as
    /// too long, and other digit-led text as non-numeric.
    /// </summary>
    public override void SetSequence(string seq)
    {
      if ("0123456789".IndexOf(seq[0]) >= 0)
      {
        try
        {
          length = int.Parse(seq);
        }
        catch (Exception ex)
        {
          if (ex is OverflowException)
          {
            throw new InvalidUnknownSequenceException("Unknown sequence too long: " + seq, position, seq.Length);
          }
          else
          {
            throw new InvalidUnknownSequenceException("Expected a numeric value but found: " + seq, ex, position, seq.Length);
          }
        }

        if (length > 999)
        {
          throw new InvalidUnknownSequenceException("Unknown sequence too long: " + seq, position, seq.Length);
        }
      }
      else if (seq[0] == 'N')
      {
        length = seq.Length;
      }
      else
      {
        throw new InvalidUnknownSequenceException("Expected a numeric value but found: " + seq, position, seq.Length);
      }
      
      // The stored sequence and the single allele are both the N string, for example twelve Ns for
      // length 12.
      sequence = ToString();
      // Set the allele list
      alleles = new List<string>();
      alleles.Add(this.ToString());
    }

    /// <summary>
    /// For "AC...12...GT" with idx 2, the closing marker is found at 7 and "12" becomes a 12-long
    /// unknown sequence. The method returns 9, the index of the last closing dot.
    /// </summary>
    public static int CreateUnkownSequence(List<Subsequence> subSequences, string seq, int idx)
    {
      Regex r = new Regex("[^.?0123456789]");
      Match m = null;


      if (!seq.Substring(idx).StartsWith("..."))
      {
        m = r.Match(seq.Substring(idx));
        // The error span runs from idx to the first character that is not a dot, question mark or
        // digit, or to the end if that character is missing or sits at idx.
        int preLength = m.Index > 0 ? m.Index : seq.Substring(idx).Length;
        throw new InvalidUnknownSequenceException("Error in unkown sequence. Should start with \"...\"", idx, preLength);
      }

      int endIdx = seq.IndexOf("...", idx + 3);
      if (endIdx == -1)
      {
        throw new InvalidUnknownSequenceException("Error in unknown sequence. No termination (\"...\") found.", idx + 3, 3);
      }

      // A gap under 4 means the two markers touch, with no count between them.
      if (endIdx - idx < 4)
      {
        throw new InvalidUnknownSequenceException("Error in unknown sequence. Numeric value expected.", idx + 3, 1);
      }

      for (int i = idx + 3; i < endIdx; i++)
      {
        string subseq = seq.Substring(i, 1);
        if (r.IsMatch(subseq))
        {
          throw new InvalidUnknownSequenceException("Error in unknown sequence. Invalid character found.", i, 1);
        }
      }

      try
      {
        Subsequence s = new UnknownSequence(seq.Substring(idx + 3, endIdx - idx - 3), idx);
        subSequences.Add(s);
      }
      catch (SequenceException ex)
      {
        // Errors raised while building the object are re-pointed at the first character after the
        // opening dots.
        ex.Position = idx + 3;
        throw ex;
      }

      return (endIdx + 2);
    }

    /// <summary>
    /// For "ACNNNNT" with idx 2, the first non-N is at offset 4, so "4" is passed on and 5, the
    /// index of the last N, is returned. If no non-N follows, Match.Index is 0 and the whole
    /// remainder is taken.
    /// </summary>
    public static int CreateIUPACUnknownSequence(List<Subsequence> subSequences, string seq, int idx)
    {

      Regex r = new Regex("[^N]");

      if (!seq.Substring(idx).StartsWith("NN"))
      {
        throw new InvalidUnknownSequenceException("Failed to parse unkown sequence. Should start with NN", idx);
      }

      Match m = r.Match(seq.Substring(idx));
      int length = m.Index > 0 ? m.Index : seq.Substring(idx).Length;
      string longSeq = seq.Substring(idx, length);

      try
      {
        // Passing the count as text sends it through the numeric branch of SetSequence, so runs
        // longer than 999 are rejected.
        Subsequence s = new UnknownSequence(longSeq.Length.ToString(), idx);
        subSequences.Add(s);
      }
      catch (SequenceException ex)
      {
        ex.Position = idx + 3;
        throw ex;
      }

      return (idx + length) - 1;
    }

    #endregion

    #region Properties

    public override int Length
    {
      get { return length; }
    }

    public override string ToString()
    {
      return new String('N', length);
    }

    public override string Representation
    {
      get { return new string('N', length); }
    }

    public override string ExpandedSequence
    {
      get { return ToString(); }
    }

    /// <summary>
    /// Unknown bases have no distinct complement or order, so every derived view is the same N
    /// string.
    /// </summary>
    public override string ComplementarySequence
    {
      get { return ToString(); }
    }

    public override string ReverseComplementarySequence
    {
      get { return ToString(); }
    }

    public override string ReverseSequence
    {
      get { return ToString(); }
    }

    public override string TypeName
    {
      get { return typeName; }
    }

    public override int SelectedAllele
    {
      get { return selectedAllele; }
      set { selectedAllele = value; }
    }

    #endregion


     #region Overriden Polymorphism methods
    public override void ConcatenateSubsequences(Subsequence s2)
    {
      // When the current text is non-empty it is all Ns, so SetSequence counts the combined
      // length, and the 999 limit is not applied.
      SetSequence(sequence + s2.Representation);
    }
    /// <summary>
    /// Positions come back unchanged whatever notation is asked for.
    /// </summary>
    public override int MapPosition(int pos, SequenceOutputNotation notation)
    {
      return pos;
    }
    #endregion

    private static string typeName = "Unknown Sequence";
  }
  #endregion
}
