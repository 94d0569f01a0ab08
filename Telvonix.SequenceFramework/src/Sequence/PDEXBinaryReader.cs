/*
 * Reads strings stored as a 16-bit character count followed by that many characters, the form
 * PDEXBinaryWriter.Write(string) produces.
 */
using System.IO;
using System.Text;

namespace Telvonix.SequenceFramework.Sequence
{
	/// <summary>
	/// Summary description for PDEXBinaryReader.
	/// </summary>
	public class PDEXBinaryReader : BinaryReader
	{
		public PDEXBinaryReader(Stream input) : base(input)
		{
		}

		public PDEXBinaryReader(Stream input, Encoding encoding) : base(input, encoding)
		{
		}

		public override string ReadString()
		{
			int num = ReadInt16();
			char[] charArray = base.ReadChars(num);
			return new string(charArray);
		}
	}
}
