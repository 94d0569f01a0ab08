/*
 * Defines two exception types derived from SequenceException. Their constructors only pass a
 * message, an inner exception and optional pos and len values to the matching base constructors.
 * They add no fields or logic of their own.
 */
using System;

namespace Telvonix.SequenceFramework.Exceptions
{
    /// <summary>
    /// Unlike InvalidUnknownSequenceException, this type has no overload that takes a len value.
    /// </summary>
    public class SequenceValidationException : SequenceException
    {
        public SequenceValidationException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// This class does not check pos, and the value reaches the base constructor unchanged.
        /// </summary>
        public SequenceValidationException(string message, Exception innerException, int pos)
            : base(message, innerException, pos)
        {
        }

        public SequenceValidationException(string message, int pos)
            : base(message, pos)
        {
        }

        public SequenceValidationException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// With no base call written, the base class's parameterless constructor runs implicitly.
        /// </summary>
        public SequenceValidationException()
        {
        }
    }

    /// <summary>
    /// Mirrors SequenceValidationException and adds overloads that also pass a len value alongside
    /// pos.
    /// </summary>
    public class InvalidUnknownSequenceException : SequenceException
    {
        public InvalidUnknownSequenceException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        public InvalidUnknownSequenceException(string message, Exception innerException, int pos)
            : base(message, innerException, pos)
        {
        }

        /// <summary>
        /// pos and len are forwarded in that order, with no check here on their sign or range.
        /// </summary>
        public InvalidUnknownSequenceException(string message, Exception innerException, int pos, int len)
            : base(message, innerException, pos, len)
        {
        }

        public InvalidUnknownSequenceException(string message, int pos)
            : base(message, pos)
        {
        }

        public InvalidUnknownSequenceException(string message, int pos, int len)
            : base(message, pos, len)
        {
        }

        public InvalidUnknownSequenceException(string message)
            : base(message)
        {
        }

        public InvalidUnknownSequenceException()
        {
        }
    }
}
