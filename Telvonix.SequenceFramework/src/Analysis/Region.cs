namespace Telvonix.SequenceFramework.Analysis
{
    /// <summary>
    /// Represents a region. The region is defined by a start and a length.
    /// The empty value for a region is Start=0, Length=0.
    /// </summary>
    public class Region
    {
        private int start;
        private int length;

        /// <summary>
        /// Instantiates a region with the start and length parameters empty.
        /// </summary>
        public Region()
            : this(0, 0)
        {
        }

        /// <summary>
        /// Instantiates a region with the start and length parameters set with the
        /// specified parameters.
        /// </summary>
        /// <param name="start">The start position of the region.</param>
        /// <param name="length">The length of the region.</param>
        public Region(int start, int length)
        {
            this.start = start;
            this.length = length;
        }

        /// <summary>
        /// Returns a region where both the start and length property are 0. This will be
        /// the default empty value for start and length.
        /// </summary>
        public static Region Empty
        {
            get
            {
                return new Region(0, 0);
            }
        }

        /// <summary>
        /// The start position of the region.
        /// </summary>
        public int Start
        {
            get
            {
                return this.start;
            }
            set
            {
                this.start = value;
            }
        }

        /// <summary>
        /// The length of the region.
        /// </summary>
        public int Length
        {
            get
            {
                return this.length;
            }
            set
            {
                this.length = value;
            }
        }

        /// <summary>
        /// The end position of the region.
        /// </summary>
        public int End
        {
            get
            {
                // Exclusive end. Example: Start 10 and Length 5 give End 15, and the last position
                // is 14.
                return start + length;
            }
        }

        /// <summary>
        /// Returns false (unless the region hasn't been assigned a value). If the region
        /// is empty == true.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                // A region with Start > 0 and Length 0 counts as not empty. A negative Start with
                // Length 0 counts as empty.
                if (length > 0 || this.Start > 0) return false;
                else return true;
            }
        }

        /// <summary>
        /// Duplicates the current region.
        /// </summary>
        /// <returns>A region duplication as an object.</returns>
        public Region Clone()
        {
            return new Region(this.start, this.length);
        }
    }
}
