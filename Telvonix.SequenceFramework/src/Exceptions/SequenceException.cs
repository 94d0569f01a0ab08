using System;

namespace Telvonix.SequenceFramework.Exceptions
{
	/// <summary>
	/// An error in a sequence text. Position is the index of the fault in the typed text and
	/// Length the number of characters it covers (1 when only a position is given), so an editor
	/// can mark the region.
	/// </summary>
	public class SequenceException : PyroException
	{
		private int position;
		private int length;

		public SequenceException() : base() { }

		public SequenceException(string message) : base(message) { }

		public SequenceException(string message, Exception innerException) : base(message, innerException) { }

		public SequenceException(string message, Exception innerException, int pos) : this(message, innerException, pos, 1) { }

		public SequenceException(string message, Exception innerException, int pos, int len) : base(message, innerException)
		{
			this.position = pos;
			this.length = len;
		}

		public SequenceException(string message, int pos) : this(message, pos, 1) { }

		public SequenceException(string message, int pos, int len) : base(message)
		{
			this.position = pos;
			this.length = len;
		}

		public int Position
		{
			get { return position; }
			set { position = value; }
		}

		public int Length
		{
			get { return length; }
			set { length = value; }
		}
	}
}
