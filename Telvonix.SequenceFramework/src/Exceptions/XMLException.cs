/*
 * Exception class that adds no state or behaviour of its own and passes the three usual
 * constructor forms straight to PyroException.
 */
using System;

namespace Telvonix.SequenceFramework.Exceptions
{
  public class XMLException : PyroException
  {
    #region Constructors

    public XMLException()
      : base()
    { }

    public XMLException(string message)
      : base(message)
    { }

    public XMLException(String message, Exception innerException)
      : base(message, innerException)
    { }

    #endregion
  }
}
