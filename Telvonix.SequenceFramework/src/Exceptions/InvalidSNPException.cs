/*
 * Exception type whose constructors pass a message, an optional inner exception and optional pos
 * and len values unchanged to the matching SequenceException constructor, adding no state of its
 * own.
 */
using System;

namespace Telvonix.SequenceFramework.Exceptions
{
    public class InvalidSNPException : SequenceException
    {
        public InvalidSNPException(string message, Exception innerException) : base(message, innerException) { }

        public InvalidSNPException(string message, Exception innerException, int pos) : base(message, innerException, pos) { }

        public InvalidSNPException(string message, Exception innerException, int pos, int len) : base(message, innerException, pos, len) { }

        public InvalidSNPException(string message, int pos) : base(message, pos) { }

        public InvalidSNPException(string message, int pos, int len) : base(message, pos, len) { }

        public InvalidSNPException(string message) : base(message) { }

        /// <summary>
        /// Sets no message, pos or len here and relies entirely on the base class's parameterless
        /// constructor.
        /// </summary>
        public InvalidSNPException() { }
    }
}
