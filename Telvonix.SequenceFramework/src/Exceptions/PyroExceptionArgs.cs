/*
 * Carries an error message as event data, so event handlers can read it from the public
 * errorMessage field.
 */
using System;

namespace Telvonix.SequenceFramework.Exceptions
{
    public class PyroExceptionArgs : System.EventArgs
    {
        public string errorMessage;

        public PyroExceptionArgs(string error)
        {
            this.errorMessage = error;
        }
    }
}
