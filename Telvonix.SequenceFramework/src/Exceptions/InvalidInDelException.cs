using System;

namespace Telvonix.SequenceFramework.Exceptions
{
	/// <summary>
	/// Raised for a malformed InDel; adds no state of its own to SequenceException.
	/// </summary>
	public class InvalidInDelException : SequenceException
	{
		public InvalidInDelException(string message, int pos) : base(message, pos) { }

		public InvalidInDelException(string message, int pos, int len) : base(message, pos, len) { }
	}
}
