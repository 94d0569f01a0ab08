using System;

namespace ICSharpCode.SharpZipLib.Checksums
{
    /// <summary>
    /// Running Adler-32 checksum; s2 sits in the high 16 bits of checksum, s1 in the low 16 bits.
    /// </summary>
    public sealed class Adler32 : IChecksum
    {
        #region Instance Fields
        /// <summary>
        /// largest prime smaller than 65536
        /// </summary>
        private static readonly uint BASE = 65521;

        /// <summary>
        /// The Adler32 data checksum so far.
        /// </summary>
        private uint checksum;
        #endregion

        /// <summary>
        /// Returns the Adler32 data checksum computed so far.
        /// </summary>
        public long Value
        {
            get 
            { 
                return checksum;
            }
        }

        /// <summary>
        /// Creates a new instance of the <code>Adler32</code> class.
        /// The checksum starts off with a value of 1.
        /// </summary>
        public Adler32()
        {
            // Starts at 1, which means s1 = 1 and s2 = 0.
            Reset();
        }

        /// <summary>
        /// Resets the Adler32 checksum to the initial value.
        /// </summary>
        public void Reset()
        {
            checksum = 1;
        }

        /// <summary>
        /// Updates the checksum with the given bval.
        /// </summary>
        /// <param name="bval">
        /// the byte is taken as the lower 8 bits of <code>bval</code>
        /// </param>
        public void Update(int bval)
        {
            // We could make a length 1 byte array and call update again, but I
            // would rather not have that overhead
            uint s1 = checksum & 0xffff;
            uint s2 = checksum >> 16;

            // Only the low 8 bits of bval count. From a fresh checksum, byte 97 gives s1 = 98, s2
            // = 98, so the checksum is 0x00620062.
            s1 = (s1 + ((uint)bval & 0xFF)) % BASE;
            s2 = (s1 + s2) % BASE;

            checksum = (s2 << 16) + s1;
        }

        /// <summary>
        /// Updates the checksum with the bytes taken from the array.
        /// </summary>
        /// <param name="buffer">
        /// buffer an array of bytes
        /// </param>
        public void Update(byte[] buffer)
        {
            Update(buffer, 0, buffer.Length);
        }

        /// <summary>
        /// Update Adler32 data checksum based on a portion of a byte array.
        /// </summary>
        /// <param name="buf">
        /// the source of the data to update with
        /// </param>
        /// <param name="off">
        /// the offset of the first byte to add
        /// </param>
        /// <param name="len">
        /// the number of bytes to add to the checksum
        /// </param>
        public void Update(byte[] buf, int off, int len)
        {
            if ( buf == null ) {
                throw new ArgumentNullException("buf");
            }

            // An empty range (len 0) is allowed and leaves the checksum unchanged.
            if ( off < 0 || len < 0 || off + len > buf.Length ) {
                throw new ArgumentOutOfRangeException();
            }
            
            uint s1 = checksum & 0xffff;
            uint s2 = checksum >> 16;

            while ( len > 0 ) {
                // We can defer the modulo operation:
                // s1 maximally grows from 65521 to 65521 + 255 * 3800
                // s2 maximally grows by 3800 * median(s1) = 2090079800 < 2^31
                int n = 3800;

                if ( n > len ) {
                    n = len;
                }

                len -= n;

                // Runs the body exactly n times.
                while ( --n >= 0 ) {
                    s1 = s1 + (uint)(buf[off++] & 0xFF);
                    s2 = s2 + s1;
                }

                // Reducing once per block of at most 3800 bytes keeps both sums inside uint range,
                // and the result matches reducing after every byte.
                s1 %= BASE;
                s2 %= BASE;
            }

            checksum = (s2 << 16) + s1;
        }

    }
}
