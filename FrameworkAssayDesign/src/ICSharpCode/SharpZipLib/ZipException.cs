/*
 * Exception for ZIP errors. Both constructors just call Exception's own.
 */
using System;

namespace ICSharpCode.SharpZipLib
{
    public class ZipException : Exception
    {

        public ZipException() : base()
        {
        }
        public ZipException(string msg) : base(msg)
        {
        }
    }
}
