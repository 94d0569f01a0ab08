namespace ICSharpCode.SharpZipLib.Zip.Compression
{
    /// <summary>
    /// Pending output buffer for the deflater, given a 65536 buffer size.
    /// </summary>
    public class DeflaterPending : PendingBuffer
    {
        /// <summary>
        /// Construct instance with default buffer size
        /// </summary>
        /// <remarks>
        /// Create a <see cref="DeflaterPending"/> with a buffer size of 65536.
        /// </remarks>
        public DeflaterPending() : base(65536)
        {
        }
    }
}
