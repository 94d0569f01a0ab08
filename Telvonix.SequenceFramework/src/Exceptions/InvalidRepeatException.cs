using System;

namespace Telvonix.SequenceFramework.Exceptions
{
	/// <summary>
	/// The exception that is thrown when an invalid repeat is encountered in a sequence.
	/// </summary>
	[Serializable]
	public class InvalidRepeatException : SequenceException
	{
		#region Constructors

		/// <summary>
		/// Creates a instance of InvalidRepeatException with the specified message and inner exception.
		/// </summary>
		public InvalidRepeatException(String message, Exception innerException)
            : base(message, innerException)
        {
        }

		/// <summary>
		/// Creates a instance of InvalidRepeatException with the specified message, inner exception and position.
		/// </summary>
        public InvalidRepeatException(String message, Exception innerException, int pos)
            : base(message, innerException, pos)
        {
        }

        /// <summary>
        /// Creates a instance of InvalidRepeatException with the specified message, inner exception, position and length.
        /// </summary>
        public InvalidRepeatException(String message, Exception innerException, int pos, int len)
            : base(message, innerException, pos, len)
        {
        }

	    /// <summary>
		/// Creates a instance of InvalidRepeatException with the specified message and position.
		/// </summary>
		public InvalidRepeatException(String message, int pos)
            : base(message, pos)
        {
        }

		/// <summary>
		/// Creates a instance of InvalidRepeatException with the specified message, position and length.
		/// </summary>
        public InvalidRepeatException(String message, int pos, int len)
            : base(message, pos, len)
        {
        }


		/// <summary>
		/// Creates a instance of InvalidRepeatException with the specified message.
		/// </summary>
		/// <param name="message">The message.</param>
		public InvalidRepeatException(String message)
            : base(message)
        { }

		/// <summary>
		/// Creates a instance of InvalidRepeatException.
		/// </summary>
        public InvalidRepeatException()
            : base()
        { }

	    #endregion
	}
}
