/*
 * Describes a span by its start and length; End is exclusive, so start 4 with length 3 gives End
 * 7.
 */
namespace Telvonix.SequenceFramework.Sequence
{
    public class Cluster
    {
        public int Start;
        public int Length;

        public Cluster(int start, int length)
        {
            Start = start;
            Length = length;
        }


        public int End
        {
            get
            {
                return Start + Length;
            }
        }
    }
}
