namespace Telvonix.SequenceFramework.Analysis
{
    using System;
    using System.Collections;
    using System.IO;
    using System.Xml;
    using Telvonix.SequenceFramework.Interfaces;
    using Telvonix.SequenceFramework.Sequence;

    /// <summary>
    /// Step results keyed by their Type string; one entry per step type, and a newer result for the
    /// same type replaces the older one.
    /// </summary>
    public class AnalysisResult : Hashtable, IXml, IResult
    {
        public void AddAnalysisResult(AnalysisStepResult result)
        {
            // Indexing a Hashtable with a missing key yields null rather than throwing, which is
            // how an existing entry is detected.
            AnalysisStepResult existing = (AnalysisStepResult)this[result.Type];

            if (existing != null)
            {
                this[result.Type] = result;
            }
            else
            {
                // Add throws on a duplicate key, so it is only reached once the lookup above found
                // no entry for this type.
                this.Add(result.Type, result);
            }
        }

        public Hashtable Warnings
        {
            get
            {
                Hashtable warnings = new Hashtable();

                // Each step's own warning list is returned, not a copy, so changing it changes the
                // stored result.
                foreach (AnalysisStepResult result in this.Values)
                {
                    warnings.Add(result.Type, result.Warnings);
                }

                return warnings;
            }
        }

        public string BriefXml
        {
            get
            {
                string xml = "<AnalysisStepResults>";

                // Keys are sorted so the XML and binary output do not depend on Hashtable
                // enumeration order; this assumes every key is a string.
                ArrayList keys = new ArrayList(Keys);

                keys.Sort();

                foreach (string key in keys)
                {
                    AnalysisStepResult stepResult = (AnalysisStepResult)this[key];
                    
					// Only steps flagged with a severe warning appear in the brief XML; an
					// instance with none still yields the empty root element.
					if (stepResult.AnyWarnings)
					{
						xml += stepResult.BriefXml;
					}
				}

                xml += "</AnalysisStepResults>";

                return xml;
            }
        }

        public string Xml
        {
            get
            {
                string xml = "<AnalysisStepResults>";

                ArrayList keys = new ArrayList(Keys);

                keys.Sort();

                foreach (string key in keys)
                {
                    AnalysisStepResult stepResult = (AnalysisStepResult)this[key];
                    xml += stepResult.Xml;
                }

                xml += "</AnalysisStepResults>";

                return xml;
            }

            set
            {
                XmlDocument doc = new XmlDocument();
                
                doc.LoadXml(value);

                // Every child of the root is treated as one step result; the step's element name
                // becomes its Type and so its key here.
                XmlNodeList stepResults = doc.DocumentElement.ChildNodes;

                foreach (XmlNode stepResult in stepResults)
                {
                    AnalysisStepResult sr = new AnalysisStepResult();
                    sr.Xml = stepResult.OuterXml;
                    this.AddAnalysisResult(sr);
                }
            }
        }

        /// <summary>
        /// writes the analysis result to a binary form
        /// </summary>
        /// <returns>the data as an array of bytes</returns>
        public byte[] WriteToStream()
        {
            //Stream object where we write to
            using (MemoryStream os = new MemoryStream())
            {
                //the binarywriter that writes our data in binary form.
                using (PDEXBinaryWriter bw = new PDEXBinaryWriter(os))
                {
                    // The order in which we write out the data to binary form:
                    //   The number of entries as a short
                    //	 For each step result, sorted by key:
                    // 
                    //    { string key, int size, byte[] {AnalysisStepResult.WriteToStream()}}


                    ArrayList keys = new ArrayList(Keys);

                    // Sorting gives a stable byte layout for equal content, and the reader depends
                    // only on the count and order actually written.
                    keys.Sort();

                    //first we write the amount of step results we have (quite possibly 0).
                    bw.Write((short)keys.Count);

                    foreach (string key in keys)
                    {
                        AnalysisStepResult stepResult = (AnalysisStepResult)this[key];

                        // The key is written but the reader discards it and keys by the step's own
                        // Type, so the two must stay equal.
                        bw.Write(key);
                        byte[] stepResultData = stepResult.WriteToStream();
                        // Each step block carries its byte length so the reader can slice out
                        // exactly that block before decoding it.
                        int resultLength = stepResultData.GetLength(0);
                        bw.Write(resultLength);
                        bw.Write(stepResultData);
                    }

                    // Trimming capacity to the written length makes GetBuffer return exactly the
                    // written bytes, with no zero padding; GetBuffer also still works after Close.
                    os.Capacity = (int)os.Length;
                    bw.Close();
                    os.Close();

                    return os.GetBuffer();
                }
            }
        }

        /// <summary>
        /// reads the analysis result in binary form and adds its step results to this instance
        /// </summary>
        public void ReadFromStream(byte[] data, Template template)
        {
            using (MemoryStream istr = new MemoryStream(data))
            {
                //the binaryreader that reads our data in binary form.
                using (PDEXBinaryReader br = new PDEXBinaryReader(istr))
                {

                    // The count is a short, so more than 32767 step results would not round-trip.
                    int nrOfResults = br.ReadInt16();

                    for (int i = 0; i < nrOfResults; i++)
                    {
                        AnalysisStepResult stepResult = new AnalysisStepResult();

                        // The key is read only to advance the stream; the entry is keyed by the
                        // decoded step's Type.
                        string key = br.ReadString();
                        int stepResultLength = br.ReadInt32();
                        
                        byte[] stepResultData = br.ReadBytes(stepResultLength);

                        stepResult.ReadFromStream(stepResultData, template);

                        // Results are merged into this instance, so a type already present is
                        // overwritten rather than duplicated.
                        this.AddAnalysisResult(stepResult);
                    }

                    br.Close();
                    istr.Close();
                }
            }
        }
    }
}
