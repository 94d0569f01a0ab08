/*
 * Declares byte-array serialization, with reading given a Template to rebuild against.
 */
using Telvonix.SequenceFramework.Sequence;

namespace Telvonix.SequenceFramework.Interfaces
{
	public interface IResult
	{
		byte[] WriteToStream();
		void ReadFromStream(byte[] data, Template template);
	}
}
