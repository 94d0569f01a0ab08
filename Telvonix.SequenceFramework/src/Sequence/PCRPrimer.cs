/*
 * PCRPrimer is a Primer that marks itself as PrimerType.PCRPrimer. Its shorter constructors chain
 * down with defaults of an empty sequence, position 0, no template and not reversed.
 */
namespace Telvonix.SequenceFramework.Sequence
{
  public class PCRPrimer : Primer
  {
    public PCRPrimer()
      : this("")
    { }

    public PCRPrimer(string seq)
      : this(seq, false)
    { }

    public PCRPrimer(string seq, bool reverse)
      : this(seq, 0, reverse)
    { }

    public PCRPrimer(string seq, int pos, bool reverse)
      : this(seq, pos, null, reverse)
    { }

    public PCRPrimer(string seq, int pos, Template templ, bool reverse)
      : base(seq, pos, templ, reverse)
    {
      TypeOfPrimer = PrimerType.PCRPrimer;
    }

    public PCRPrimer(string seq, Template templ, bool reverse)
      : base(seq, templ, reverse)
    {
      TypeOfPrimer = PrimerType.PCRPrimer;
    }
  }
}
