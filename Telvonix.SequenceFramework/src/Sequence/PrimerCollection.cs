using System;
using System.Collections;
using Telvonix.SequenceFramework.Interfaces;
using Telvonix.SequenceFramework.Analysis;

namespace Telvonix.SequenceFramework.Sequence
{
    /// <summary>
    /// Represents a collection of <see cref="Primer"/> objects.
    /// </summary>
    public class PrimerCollection: ArrayList, IXml, IResult
    {
        /// <summary>
        /// Comparer passed to the last Sort call; kept so callers can see how the list is ordered.
        /// </summary>
        private IComparer currentComparer;
        /// <summary>
        /// Snapshot returned by the filter; it is not rebuilt when items are added or removed
        /// afterwards.
        /// </summary>
        private ArrayList filteredCollection;
        /// <summary>
        /// When true, Count, the indexer, ranged enumeration and FilteredIndexOf all read from the
        /// filtered list instead of the full list.
        /// </summary>
        private bool filterApplied;
        private IResultFilter filter;

        public PrimerCollection(ICollection c): base(c)
        {
        }

        public PrimerCollection(int capacity): base(capacity)
        {
        }

        public PrimerCollection(): base()
        {
        }

        /// <summary>
        /// Clears the full list and also empties the filtered snapshot, but leaves filterApplied as
        /// it is, so a filtered view stays active with zero items.
        /// </summary>
        public override void Clear()
        {
            base.Clear ();

            if (filteredCollection != null)
                filteredCollection.Clear ();
        }

        /// <summary>
        /// Only the ranged overload is redirected to the filtered list; a plain foreach goes
        /// through the parameterless GetEnumerator and still visits every item.
        /// </summary>
        public override IEnumerator GetEnumerator(int index, int count)
        {
            if (filterApplied)
                return filteredCollection.GetEnumerator (index, count);
            else
                return base.GetEnumerator (index, count);
        }

        /// <summary>
        /// Accepts only Primer, PrimerSet or PCRPrimerPair objects; anything else throws. A null
        /// argument fails on o.ToString() before the message is built.
        /// </summary>
        public override int Add(object o)
        {
            if (o is Primer)
                return base.Add (o);
            else
                if (o is PrimerSet)
                return base.Add (o);
            else
                if (o is PCRPrimerPair)
                return base.Add (o);

            throw new Exception("Cannot add " + o.ToString() + " to a PrimerCollection");
        }

        /// <summary>
        /// Adds a primer object in the list.
        /// </summary>
        /// <param name="p">The primer objet to add in the list.</param>
        /// <returns>The index where the primer object was added.</returns>
        public int Add(Primer p)
        {
            return base.Add (p);
        }

        /// <summary>
        /// Objects of any other type are ignored silently instead of throwing.
        /// </summary>
        public override void Remove(object o)
        {
            if (o is Primer)
                base.Remove (o);
            else
                if (o is PrimerSet)
                base.Remove (o);
            else
                if (o is PCRPrimerPair)
                base.Remove (o);
        }

        public void Remove(Primer p)
        {
            base.Remove (p);
        }

        /// <summary>
        /// Sorting acts on the full list, so any filter is dropped first; otherwise Count and the
        /// indexer would keep reading a snapshot in the old order.
        /// </summary>
        public override void Sort(IComparer comparer)
        {
            // Reset any existing filter.
            this.filter         = null;
            this.filterApplied  = false;

            // Sort the collection.
            base.Sort (comparer);
            this.currentComparer = comparer;
        }

        /// <summary>
        /// Returns a string representation of the collection.
        /// </summary>
        /// <returns>String representation of collection.</returns>
        public override string ToString()
        {
            string s = base.ToString () + "\n";

            foreach (object o in this)
            {
                s = s + o.ToString() + "\n";
            }

            return s;
        }

        /// <summary>
        /// The filter that the current item collection is filtered on. If the
        /// item collection is not filtered, then this property returns null.
        /// </summary>
        public IResultFilter CurrentFilter
        {
            get
            {
                return filter;
            }
        }

        /// <summary>
        /// Indicates whether a filter was applied and the object represents
        /// a filtered view of the collection.
        /// </summary>
        public bool FilterApplied
        {
            get
            {
                return filterApplied;
            }
            // Setting this to true when no filter has been applied makes Count and the indexer
            // read a null filtered list.
            set
            {
                filterApplied = value;
            }
        }

        /// <summary>
        /// Applies a filter on the collection. The filtered view of the
        /// collection is represented in a new collection.
        /// </summary>
        /// <param name="filter">The filter that should be applied.</param>
        public void Filter(IResultFilter filter)
        {
            this.filter     = filter;
            filterApplied   = false;

            if (filter != null)
            {
                filteredCollection = filter.Filter (this);
                filterApplied = true;
            }
            else
                filteredCollection = null;
        }

        /// <summary>
        /// The comparer used to sort this collection.
        /// </summary>
        public IComparer CurrentComparer
        {
            get
            {
                return currentComparer;
            }
        }

        /// <summary>
        /// Returns the number of items in this collection.
        /// </summary>
        public override  int Count
        {
            // Reports the size of the filtered view when a filter is applied, so loops bounded by
            // Count walk the view and not the full list.
            get
            {
                if (filterApplied)
                    return filteredCollection.Count;
                else
                    return base.Count;
            }
        }

        /// <summary>
        /// Determines whether the <i>PrimerCollection </i>contains the specific
        /// object.
        /// </summary>
        /// <param name="item">The item to test for.</param>
        /// <returns><b>true</b> if the objects are a match, otherwise <b>false</b>.</returns>
        public override bool Contains(object item)
        {
            if (item is PrimerSet)
            {
                PrimerSet tmp   = (PrimerSet) item;

                foreach (PrimerSet ps in this)
                {
                    if (ps.PCRPrimers.ForwardPrimer == tmp.PCRPrimers.ForwardPrimer &&
                        ps.PCRPrimers.ReversePrimer == tmp.PCRPrimers.ReversePrimer &&
                        ps.SequencingPrimer == tmp.SequencingPrimer)
                        return true;
                }

                return false;
            }
            else if (item is PCRPrimerPair)
            {
                PCRPrimerPair tmp   = (PCRPrimerPair) item;

                foreach (PCRPrimerPair pp in this)
                {
                    if ((pp.ForwardPrimer == tmp.ForwardPrimer) &&
                        (pp.ReversePrimer == tmp.ReversePrimer))
                        return true;
                }

                return false;
            }
            else if (item is Primer)
            {
                Primer tmp  = (Primer) item;

                foreach (Primer p in this)
                {
                    if (p == tmp)
                        return true;
                }

                return false;
            }
            else
                return base.Contains (item);
        }

        /// <summary>
        /// Returns the index of the specified value in the filtered view of the
        /// collection if a filter was applied, otherwise in the entire collection.
        /// If it is not found, returns -1.
        /// </summary>
        /// <param name="value">The value for which the index should
        /// be returned.</param>
        /// <returns>The specified value's index in the collection.</returns>
		public int FilteredIndexOf(object value)
		{
            if (!this.filterApplied)
                return base.IndexOf (value);

            return filteredCollection.IndexOf (value);
		}

        /// <summary>
        /// Determines the index of the first object in the <i>PrimerCollection </i>
        /// that matches the predicate p and returns its position.
        /// </summary>
        /// <param name="p">The <i>Predicate </i>used to locate the object in the <i>PrimerCollection </i>.</param>
        /// <returns>The index of the first matching object if it is present otherwise,
        /// -1.</returns>
        public int IndexOf(Predicate<object> p)
        {
            for (int i = 0; i < Count; i++)
            {
                if (p (this [i]))
                    return i;
            }

            return -1;
        }

        /// <summary>
        /// Gets or sets the element at the specified index in this collection.
        /// </summary>
        public override object this[int index]
        {
            // Bounds are checked against the full list even when reading the filtered view. An
            // index that is out of range returns null instead of throwing.
            get
            {
                if (base.Count > index && index >= 0)
                {
                    if (filterApplied)
                        return filteredCollection[index];
                    else
                        return base[index];
                }

                return null;
            }
            set
            {
                if (!filterApplied)
                    base[index] = value;
                else
                    filteredCollection [index] = value;
            }
        }

        #region IResult Members
        /// <summary>
        /// Returns a byte array containing the values of the result.
        /// </summary>
        public byte[] WriteToStream()
        {
            System.IO.MemoryStream stream = new System.IO.MemoryStream();
            PDEXBinaryWriter writer = new PDEXBinaryWriter(stream);

            int count = Count;
            // Stored as Int16, so a count above 32767 wraps around.
            writer.Write((short)count);
            if (Count > 0)
            {
                byte primerType = 0;
                // SequencingPrimer is tested before PCRPrimer, so a subclass is matched before its
                // base. Type 0 means none of these types matched.
                if (this[0] is SequencingPrimer)
                    primerType = 2;
                else if (this[0] is PCRPrimerPair)
                    primerType = 1;
                else if (this[0] is PrimerSet)
                    primerType = 3;
                else if (this[0] is PCRPrimer)
                    primerType = 4;

                writer.Write(primerType);
                foreach (IResult primer in this)
                {
                    byte[] primerBuffer = primer.WriteToStream();
                    int length = primerBuffer.GetLength(0);
                    writer.Write(length);
                    writer.Write(primerBuffer);
                }
            }

            // This sets the size of the byte buffer.
            stream.Capacity = (int)stream.Length;
            writer.Close();
            stream.Close();

            return stream.GetBuffer();
        }

        /// <summary>
        /// Reads all the values from a byte array needed to restore the result.
        /// The primers are added to this PrimerCollection.
        /// </summary>
        public void ReadFromStream(byte[] data, Template template)
        {
            // Open a stream on the byte buffer.
            System.IO.MemoryStream stream = new System.IO.MemoryStream(data);
            PDEXBinaryReader reader = new PDEXBinaryReader(stream);

            int count = reader.ReadInt16();
            if (count > 0)
            {
                byte primerType = reader.ReadByte();
                // Count is set to 0, but nothing else reads it after this point, so no items are
                // added.
                if (primerType == 1)
                {
                    // For old primer collections
                    count = 0;
                }
                else if (primerType == 2)
                {
                    for(int i=0; i <count; i++)
                    {
                        int length = reader.ReadInt32();
                        byte[] primerBuffer = reader.ReadBytes(length);
                        SequencingPrimer primer = new SequencingPrimer();
                        primer.ReadFromStream(primerBuffer, template);
                        primer.CalculatePenalty();
                        Add(primer);
                    }
                }
                else if (primerType == 4 || primerType == 0)
                {
                    for (int i = 0; i < count; i++)
                    {
                        int length = reader.ReadInt32();
                        byte[] primerBuffer = reader.ReadBytes(length);
                        PCRPrimer primer = new PCRPrimer();
                        primer.ReadFromStream(primerBuffer, template);
                        primer.CalculatePenalty();
                        Add(primer);
                    }
                }
            }

            reader.Close();
            stream.Close();
        }
        #endregion

        #region IXml Members

        /// <summary>
        /// The getter concatenates the Xml of each child inside a PrimerCollection element. The
        /// setter adds parsed items to the current contents without clearing them first.
        /// </summary>
        public string Xml
        {
            get
            {
                System.Text.StringBuilder xml = new System.Text.StringBuilder("<PrimerCollection>");
                foreach (IXml prim in this)
                {
                    xml.Append(prim.Xml);
                }
                xml.Append("</PrimerCollection>");
                return xml.ToString();
            }
            set
            {
                System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
                xmlDoc.LoadXml(value);
                foreach (System.Xml.XmlNode parsedChild in xmlDoc.DocumentElement.ChildNodes)
                {
                    if (parsedChild.Name.Equals("ParsedSequence"))
                    {
                        // A ParsedSequence node without a primerType attribute throws a
                        // NullReferenceException here. Other primerType values are skipped.
                        if (parsedChild.Attributes["primerType"].InnerText.Equals(PrimerType.PCRPrimer.ToString()))
                        {
                            PCRPrimer primer = new PCRPrimer();
                            primer.Xml = parsedChild.OuterXml;
                            this.Add(primer);
                        }
                        else if (parsedChild.Attributes["primerType"].InnerText.Equals(PrimerType.SequencingPrimer.ToString()))
                        {
                            SequencingPrimer primer = new SequencingPrimer();
                            primer.Xml = parsedChild.OuterXml;
                            this.Add(primer);
                        }
                    }
                    else if (parsedChild.Name.Equals("PCRPrimerPair"))
                    {
                        PCRPrimerPair ppp = new PCRPrimerPair();
                        ppp.Xml = parsedChild.OuterXml;
                        // base.Add is used directly because the object-typed Add check is not
                        // needed for a type that is known.
                        base.Add(ppp);
                    }
                    else if (parsedChild.Name.Equals("PrimerSet"))
                    {
                        PrimerSet ps = new PrimerSet();
                        ps.Xml = parsedChild.OuterXml;
                        base.Add(ps);
                    }
                }
            }
        }

        #endregion
    }
}
