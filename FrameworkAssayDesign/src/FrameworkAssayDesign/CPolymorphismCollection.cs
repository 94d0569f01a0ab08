/*
 * Keeps an ordered list of CPolymorphism items. Its indexer turns an ArgumentOutOfRangeException
 * from the underlying list into a plain Exception carrying the message "Index out of range.", with
 * the original exception kept as the inner exception.
 */
namespace FrameworkAssayDesign
{
    using System;
    using System.Collections.Generic;

    public class CPolymorphismCollection : List<CPolymorphism>
    {
        public CPolymorphismCollection()
        {
        }

        public CPolymorphismCollection(int capacity) : base(capacity)
        {
        }

        public CPolymorphismCollection(IEnumerable<CPolymorphism> ie) : base(ie)
        {
        }

        /// <summary>
        /// This indexer hides the List&lt;CPolymorphism&gt; indexer, so the wrapping applies only
        /// when the object is typed as CPolymorphismCollection; through a List&lt;CPolymorphism&gt;
        /// reference the base indexer runs and throws ArgumentOutOfRangeException directly.
        /// </summary>
        public CPolymorphism this[int idx]
        {
            get
            {
                try
                {
                    return base[idx];
                }
                catch (ArgumentOutOfRangeException exception)
                {
                    throw new Exception("Index out of range.", exception);
                }
            }
            set
            {
                try
                {
                    base[idx] = value;
                }
                catch (ArgumentOutOfRangeException exception)
                {
                    throw new Exception("Index out of range.", exception);
                }
            }
        }
    }
}
