/*
 * Writes each string as a 16-bit character count and then its characters in the writer's encoding,
 * matching what PDEXBinaryReader.ReadString expects to read back.
 */
using System;
using System.Text;
using System.IO;

namespace Telvonix.SequenceFramework.Sequence
{
	/// <summary>
	/// Summary description for PDEXBinaryWriter.
	/// </summary>
	public class PDEXBinaryWriter : BinaryWriter
	{
		public PDEXBinaryWriter(Stream output) : base(output)
		{
		}

		public PDEXBinaryWriter(Stream output, Encoding encoding) : base(output, encoding)
		{
		}

		public override void Write(string value)
		{
			char[] charArray = value.ToCharArray();
			Int16 length = (Int16)charArray.GetLength(0);
			this.Write(length);
			this.Write(charArray);
		}
	}
}
