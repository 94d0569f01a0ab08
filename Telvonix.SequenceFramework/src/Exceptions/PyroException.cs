using System;

namespace Telvonix.SequenceFramework.Exceptions
{
	/// <summary>
	/// Base of the framework's own exceptions.
	/// </summary>
	public class PyroException : Exception
	{
		public PyroException() : base() { }

		public PyroException(string message) : base(message) { }

		public PyroException(string message, Exception innerException) : base(message, innerException) { }
	}
}
