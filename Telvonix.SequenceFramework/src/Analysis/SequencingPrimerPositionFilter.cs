/*
 * Removes duplicate sequencing primers from a collection, keeping the first item for each pair of
 * Representation and GlobalPrimingPosition. Items may be bare SequencingPrimers or PrimerSets,
 * whose own SequencingPrimer is compared, and kept items stay in input order.
 */
using Telvonix.SequenceFramework.Sequence;
using Telvonix.SequenceFramework.Exceptions;
using Telvonix.SequenceFramework.Interfaces;

namespace Telvonix.SequenceFramework.Analysis
{
	public class SequencingPrimerPositionFilter : IResultFilter 
	{
		public SequencingPrimerPositionFilter()
		{
		}

		public Telvonix.SequenceFramework.Sequence.PrimerCollection Filter(Telvonix.SequenceFramework.Sequence.PrimerCollection inCollection)
		{
			PrimerCollection output = new PrimerCollection();
			SequencingPrimer sp;
			// Each item is checked against every item kept so far, so the work grows with the
			// square of the input size; empty input gives an empty collection.
			foreach (object obj in inCollection)
			{				
				// Any item that is neither type aborts the whole filter with a PyroException.
				if (obj is SequencingPrimer)
					sp = (SequencingPrimer)obj;
				else if (obj is PrimerSet)
					sp = ((PrimerSet)obj).SequencingPrimer;
				else
					throw new PyroException("Cannot filter the collection proprely");

				int i = IndexOf(sp,output);
				if (i==-1)
				{					
					// The original object is kept, not the extracted primer, so PrimerSets stay
					// PrimerSets in the output.
					output.Add(obj);					
				}				
			}
			return output;
		}

		private int IndexOf(SequencingPrimer inPrimer, PrimerCollection inCollection)
		{
			SequencingPrimer current = null;
			int i=0;
			foreach (object obj in inCollection)
			{
				// Filter only tests the result against -1; a found result is a positive counter,
				// not a list position.
				++i;
				if (obj is SequencingPrimer)
					current = (SequencingPrimer)obj;
				else if (obj is PrimerSet)
					current = ((PrimerSet)obj).SequencingPrimer;
				else
					throw new PyroException("Wrong input to function IndexOf");

				// A match needs both the same Representation and the same GlobalPrimingPosition;
				// the same primer at another position is kept.
				if (inPrimer.Representation==current.Representation && inPrimer.GlobalPrimingPosition==current.GlobalPrimingPosition)
					return i;
				else
					++i;
			}
			return -1;
		}
	}
}
