/*
 * Keeps the results of a primer assay design in three linked lists: sequencing primers, PCR primer
 * pairs, and primer sets that pair one of each. Adding or removing a set re-sorts and re-filters
 * the set list and raises CombinationResultsChanged. It also tracks a chosen final item for each
 * list. The lists and final choices can be saved and loaded as a binary buffer or as XML. Both
 * formats store each primer set as indexes into the other two lists, so those lists must be
 * written and read before the sets.
 */
using System;
using System.Collections;
using System.Xml;
using System.Globalization;
using System.IO;
using Telvonix.SequenceFramework.Analysis;
using Telvonix.SequenceFramework.Exceptions;
using Telvonix.SequenceFramework.Sequence;
using Telvonix.SequenceFramework.Interfaces;

namespace FrameworkAssayDesign
{
	public class CResults: IXml, IResult
	{
		#region Events
		/// <summary>
		/// CombinationResultsChanged is raised after the primer set list is sorted, added to,
		/// removed from, cleared or replaced; the three Final events are raised from the matching
		/// property setters.
		/// </summary>
		public event ResultHandler CombinationResultsChanged;
		public event ResultHandler FinalSequencingPrimerChanged;
		public event ResultHandler FinalPCRPrimerPairChanged;
		public event ResultHandler FinalPrimerSetChanged;
		#endregion
		#region Attributes
		private PrimerCollection sequencingPrimerRes;
		private PrimerCollection pcrPrimerRes;
		private PrimerCollection primerSetRes;
		/// <summary>
		/// Set to true by adding, removing or replacing results and by the two list setters; only
		/// the constructor sets it to false.
		/// </summary>
		private bool newAnalysis;
		/// <summary>
		/// Comes from a loaded binary buffer or XML; PrimerSetSortOrder returns it only while the
		/// set list has no comparer.
		/// </summary>
		private SortOrder initialPrimerSetSortOrder;

		/// <summary>
		/// Stored by SortPrimerSetResults and reused when SetResults filters a new set list; it
		/// stays null until a sort has run on a non-empty list.
		/// </summary>
		SequencingPrimerPositionFilter positionFilter;
		SequencingPrimer finalSequencingPrimer;
		PCRPrimerPair finalPCRPrimerPair;
		PrimerSet finalPrimerSet;
		private Template template;

		#endregion 
		#region Operation
		public CResults()
		{
			sequencingPrimerRes = new PrimerCollection();
			pcrPrimerRes = new PrimerCollection();
			primerSetRes = new PrimerCollection();
			this.NewAnalysis = false;
		}

		/// <summary>
		/// Does nothing on a null or empty list, so the filter is not stored then and no event is
		/// raised.
		/// </summary>
		public void SortPrimerSetResults(ScoreComparer sc, SequencingPrimerPositionFilter filter)
		{
			if (primerSetRes != null && primerSetRes.Count > 0)
			{
				this.positionFilter = filter;
				primerSetRes.Sort(sc);
				primerSetRes.Filter(positionFilter);
				if (this.CombinationResultsChanged != null)
					this.CombinationResultsChanged (this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Gives the largest existing Id plus one, or 0 for an empty list; for example, Ids 2, 7
		/// and 4 give 8.
		/// </summary>
		private static int FindUniqueId(PrimerCollection primerSets)
		{
			if (primerSets.Count == 0)
			{
				return 0;
			}
			else
			{
				int max = Int32.MinValue;
				foreach (PrimerSet ps in primerSets)
				{
					max = Math.Max (ps.Id, max);
				}
				return max + 1;
			}
		}
		/// <summary>
		/// Reuses the name of a stored primer with the same Representation; otherwise builds a new
		/// one from the list size, so three stored primers with no match give "S4".
		/// </summary>
		public string GetSequencingPrimerName (SequencingPrimer primer)
		{
			foreach (SequencingPrimer p in sequencingPrimerRes)
			{
				if (p.Representation == primer.Representation)
				{
					return p.Name;
				}
			}
			return "S" + (sequencingPrimerRes.Count + 1).ToString();
		}

		/// <summary>
		/// New forward names are numbered by the count of PCR pairs, not of distinct forward
		/// primers; with two pairs and no match the result is "F3".
		/// </summary>
		public string GetForwardPCRPrimerName (PCRPrimer primer)
		{
			foreach (PCRPrimerPair p in pcrPrimerRes)
			{
				if (p.ForwardPrimer.Representation == primer.Representation)
				{
					return p.ForwardPrimer.Name;
				}
			}
			return "F" + (pcrPrimerRes.Count + 1).ToString();
		}

		/// <summary>
		/// Like the forward case, but matches on the reverse primer and uses the prefix "R".
		/// </summary>
		public string GetReversePCRPrimerName (PCRPrimer primer)
		{
			foreach (PCRPrimerPair p in pcrPrimerRes)
			{
				if (p.ReversePrimer.Representation == primer.Representation)
				{
					return p.ReversePrimer.Name;
				}
			}
			return "R" + (pcrPrimerRes.Count + 1).ToString();
		}

		/// <summary>
		/// Returns the index of an equal set already in the list (0 or more), or for a newly added
		/// set -1 minus its position after sort and filter; null input returns -1.
		/// </summary>
		public int AddPrimerSetToList (PrimerSet ps, ScoreComparer sc, SequencingPrimerPositionFilter filter, bool manualEdited)
		{
			int index = -1;
			if (ps != null)
			{
				string f = ps.PCRPrimers.ForwardPrimer.Representation;
				string r = ps.PCRPrimers.ReversePrimer.Representation;
				string s = ps.SequencingPrimer.Representation;
				index = -1;
				if (primerSetRes == null)
				{
					primerSetRes = new PrimerCollection();
				}
				int i = 0;
				// The duplicate search runs with FilterApplied off, and the saved flag is put back
				// afterwards for both outcomes.
				bool filtered = primerSetRes.FilterApplied;
				primerSetRes.FilterApplied = false;
				foreach (PrimerSet pset in primerSetRes)
				{
					// A set counts as a duplicate only if all three sequences and all three
					// priming positions match; the same sequences at another position are added as
					// a new set.
					if (ps.PCRPrimers.ForwardPrimer.Representation == pset.PCRPrimers.ForwardPrimer.Representation &&
						ps.PCRPrimers.ReversePrimer.Representation == pset.PCRPrimers.ReversePrimer.Representation &&
						ps.SequencingPrimer.Representation == pset.SequencingPrimer.Representation &&
						ps.PCRPrimers.ForwardPrimer.PrimingPosition == pset.PCRPrimers.ForwardPrimer.PrimingPosition &&
						ps.PCRPrimers.ReversePrimer.PrimingPosition == pset.PCRPrimers.ReversePrimer.PrimingPosition &&
						ps.SequencingPrimer.PrimingPosition == pset.SequencingPrimer.PrimingPosition)
					{
						index = i;
						break;
					}
					i++;
				}
				if (index < 0 )
				{
					// The new set's primers are appended to the other two lists without a
					// duplicate check, so a shared primer can appear there more than once.
					ps.Id = FindUniqueId (primerSetRes);
					ps.ManualEdited = manualEdited;
					sequencingPrimerRes.Add(ps.SequencingPrimer);
					pcrPrimerRes.Add(ps.PCRPrimers);
					primerSetRes.Add(ps);
					primerSetRes.Sort (sc);
					primerSetRes.Filter (filter);
					// Encodes the new position as a negative number; a set that ends up at
					// position 3 returns -4, and callers recover the position as -1 minus the
					// result.
					index = -1 - primerSetRes.IndexOf (ps);
					if (this.CombinationResultsChanged != null)
						this.CombinationResultsChanged (this, EventArgs.Empty);
				}
				primerSetRes.FilterApplied = filtered;
				this.NewAnalysis = true;
			}
			return index;
		}

		public void RemovePrimerSetFromList (PrimerSet ps, ScoreComparer sc, SequencingPrimerPositionFilter filter)
		{
			if (ps != null)
			{
					// Clears the final choice first, while the set is still in the list.
					if (ps == this.FinalPrimerSet)
					{
						this.FinalPrimerSet = null;
					}
					primerSetRes.Remove (ps);
					primerSetRes.Sort (sc);
					primerSetRes.Filter (filter);
					if (this.CombinationResultsChanged != null)
						this.CombinationResultsChanged (this, EventArgs.Empty);
				this.NewAnalysis = true;
			}
		}

		/// <summary>
		/// Final choices and NewAnalysis keep their values.
		/// </summary>
		public void ClearResults ()
		{
			primerSetRes.Clear();
			pcrPrimerRes.Clear();
			sequencingPrimerRes.Clear();
			if (this.CombinationResultsChanged != null)
				this.CombinationResultsChanged (this, EventArgs.Empty);
		}

		/// <summary>
		/// Only primer names inside the primer sets are checked, not the names in the separate
		/// primer and pair lists.
		/// </summary>
		public bool IsUniquePrimerId (string id)
		{
			if (primerSetRes != null)
			{
				foreach (PrimerSet ps in primerSetRes)
				{
					string f = ps.PCRPrimers.ForwardPrimer.Name;
					string r = ps.PCRPrimers.ReversePrimer.Name;
					string s = ps.SequencingPrimer.Name;
					if (f == id || r == id || s == id)
					{
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Each list is assigned before its members are type-checked, so a wrong-typed member
		/// throws with the new list already in place. The first item of each non-empty list becomes
		/// its final choice.
		/// </summary>
		public void SetResults (PrimerCollection sequencingPrimers, PrimerCollection pcrPrimerPairs,PrimerCollection primerSets)
		{
			
			this.sequencingPrimerRes = sequencingPrimers;
			if (sequencingPrimers != null)
			{
				foreach (object s in sequencingPrimers)
				{
					if (!(s is SequencingPrimer))
					{
						throw new Exception ("Member of sequencingPrimerRes of wrong type");
					}
				}
				if (sequencingPrimerRes.Count > 0)
				{
					FinalSequencingPrimer = (SequencingPrimer)sequencingPrimerRes[0];
				}
			}
			else
			{
				sequencingPrimerRes = null;
			}

			this.pcrPrimerRes = pcrPrimerPairs;
			if (pcrPrimerPairs != null)
			{
				foreach (object p in pcrPrimerPairs)
				{
					if (!(p is PCRPrimerPair))
					{
						throw new Exception ("Member of pcrPrimers of wrong type");
					}
				}
				if (pcrPrimerRes.Count > 0)
				{
					FinalPCRPrimer = (PCRPrimerPair)pcrPrimerRes[0];
				}
			}
			else
			{
				this.finalPCRPrimerPair = null;
			}

			this.primerSetRes = primerSets;
			if (primerSets != null)
			{
				foreach (object p in primerSets)
				{
					if (!(p is PrimerSet))
					{
						throw new Exception ("Member of primerSets of wrong type");
					}
				}
				if (primerSetRes.Count > 0)
				{
					FinalPrimerSet = (PrimerSet)primerSetRes[0];
				}
				// Uses the filter from the last SortPrimerSetResults call, which is null if none
				// has run.
				primerSetRes.Filter (this.positionFilter);
			}
			else
			{
				this.FinalSequencingPrimer = null;
			}
			if (this.CombinationResultsChanged != null)
				this.CombinationResultsChanged (this, EventArgs.Empty);
			this.NewAnalysis = true;
		}

		/// <summary>
		/// The XML setter gives this template to each primer it creates; ReadFromStream uses its
		/// own template argument and does not change this field.
		/// </summary>
		public Template Template
		{
			get {return template;}
			set {template = value;}
		}
		#endregion

		#region Binary Input/Output
		/// <summary>
		/// Writes three sections in order: sequencing primers, PCR pairs, then primer sets, each
		/// starting with an Int16 count, followed by the sort order and each final index.
		/// </summary>
		public byte[] WriteToStream()
		{
			// The set filter is removed while writing so that every set is saved, and it is put
			// back at the end if one was set.
			IResultFilter currentFilter = this.CombinationResults.CurrentFilter;
			this.CombinationResults.Filter (null);
			MemoryStream ms = new MemoryStream ();
			PDEXBinaryWriter bw = new PDEXBinaryWriter(ms);
			int no = 0;
			// Layout: Int16 count, Int32 byte length, the collection bytes, then the Int16 index
			// of the final primer (-1 if it is not in the list).
			if (this.sequencingPrimerRes != null && this.sequencingPrimerRes.Count > 0)
			{
				no = sequencingPrimerRes.Count;
				bw.Write ((short)no);
				byte[] primers = sequencingPrimerRes.WriteToStream();
				int l = primers.GetLength (0);
				bw.Write (l);
				bw.Write (primers);
				int index = this.sequencingPrimerRes.IndexOf(this.finalSequencingPrimer);
				bw.Write ((short)index);
			}
			else
			{
				no = 0;
				bw.Write ((short)no);
			}
			if (this.pcrPrimerRes != null && this.pcrPrimerRes.Count > 0)
			{
				// Primers shared by several pairs are stored once in a forward list and once in a
				// reverse list; each pair then refers to them by index.
				PrimerCollection forwardPrimers = new PrimerCollection();
				PrimerCollection reversePrimers = new PrimerCollection();
                foreach (PCRPrimerPair ppp in this.pcrPrimerRes)
                {
                    PCRPrimer f = ppp.ForwardPrimer;
                    PCRPrimer r = ppp.ReversePrimer;
                    if (!forwardPrimers.Contains(f))
                    {
                        forwardPrimers.Add(f);
                    }
                    if (!reversePrimers.Contains(r))
                    {
                        reversePrimers.Add(r);
                    }
                }
				// The count written is the number of pairs, which the reader uses as the number of
				// pair records after the two primer lists.
				no = this.pcrPrimerRes.Count;
				bw.Write ((short)no);
				byte[] primers = forwardPrimers.WriteToStream();
				int l = primers.GetLength (0);
				bw.Write (l);
				bw.Write (primers);
				primers = reversePrimers.WriteToStream();
				l = primers.GetLength (0);
				bw.Write (l);
				bw.Write (primers);
                // Each pair record is Int16 forward index, Int16 reverse index, Int32 length and
                // the pair's analysis bytes.
                foreach (PCRPrimerPair ppp in this.pcrPrimerRes)
                {
					int f = forwardPrimers.IndexOf (ppp.ForwardPrimer);
					int r = reversePrimers.IndexOf (ppp.ReversePrimer);
					bw.Write ((short)f);
					bw.Write ((short)r);
					primers = ppp.AnalysisResult.WriteToStream();
					l = primers.GetLength (0);
					bw.Write (l);
					bw.Write (primers);
				}
				int index = this.pcrPrimerRes.IndexOf(this.finalPCRPrimerPair);
				bw.Write ((short)index);
			}
			else
			{
				no = 0;
				bw.Write ((short)no);
			}
			// Sets are written only when both other lists are non-empty, since each set is stored
			// as indexes into them.
			if (this.primerSetRes != null && this.pcrPrimerRes != null && this.sequencingPrimerRes != null && this.sequencingPrimerRes.Count > 0 && this.pcrPrimerRes.Count > 0)
			{
				no = primerSetRes.Count;
				bw.Write ((short)no);
				foreach (PrimerSet ps in this.primerSetRes)
				{
					PCRPrimerPair ppp = ps.PCRPrimers;
					int i = this.pcrPrimerRes.IndexOf (ppp);
					SequencingPrimer sp = ps.SequencingPrimer;
					int j = this.sequencingPrimerRes.IndexOf (sp);
					// Each set record is Int16 Id, Int16 pair index, Int16 primer index, bool
					// ManualEdited, Int32 length and the analysis bytes; a set whose primers are
					// not found writes just -1.
					if (i >= 0 && i < this.pcrPrimerRes.Count && j >= 0 && j < this.sequencingPrimerRes.Count )
					{
						byte[] analysisBytes = ps.AnalysisResult.WriteToStream();
						int l = analysisBytes.GetLength (0);
						bw.Write ((short)ps.Id);
						bw.Write ((short)i);
						bw.Write ((short)j);
						bw.Write (ps.ManualEdited);
						bw.Write (l);
						bw.Write (analysisBytes);
					}
					else
					{
						bw.Write ((short)(-1));
					}
				}
				bw.Write ((short)this.PrimerSetSortOrder);
				bw.Write ((short)this.primerSetRes.IndexOf(this.finalPrimerSet));
			}
			else
			{
				no = 0;
				bw.Write (no);
			}
			// GetBuffer returns the whole internal array, so the capacity is cut to the written
			// length first.
			ms.Capacity = (int)ms.Length;
			bw.Close();
			ms.Close();
			if (currentFilter != null)
			{
				this.CombinationResults.Filter (currentFilter);
			}
			return ms.GetBuffer();
		}

		/// <summary>
		/// Reads the layout written by WriteToStream, building all three lists anew. A final field
		/// is set only when its stored index is in range and is otherwise left as it was.
		/// </summary>
		public void ReadFromStream(byte[] data, Template template)
		{
			MemoryStream bufferStream = new MemoryStream(data);
			PDEXBinaryReader br = new PDEXBinaryReader(bufferStream);
			int no = br.ReadInt16();
			int l = 0;
			sequencingPrimerRes = new PrimerCollection();
			pcrPrimerRes = new PrimerCollection();
			primerSetRes = new PrimerCollection();
			if (no > 0)
			{
				l = br.ReadInt32();
				byte[] primers = new byte[l];
				primers = br.ReadBytes  (l);
				sequencingPrimerRes.ReadFromStream (primers, template);
				int index = br.ReadInt16();
				if (index >= 0 && index < this.sequencingPrimerRes.Count)
				{
					this.finalSequencingPrimer = (SequencingPrimer)this.sequencingPrimerRes[index];
				}
			}
			no = br.ReadInt16();
			if (no > 0)
			{
				PrimerCollection forwardPrimers = new PrimerCollection();
				PrimerCollection reversePrimers = new PrimerCollection();
				l = br.ReadInt32();
				byte[] pb = br.ReadBytes(l);
				forwardPrimers.ReadFromStream (pb, template);
				l = br.ReadInt32();
				pb = br.ReadBytes(l);
				reversePrimers.ReadFromStream (pb, template);
				// Rebuilds each pair from the forward and reverse lists by the stored indexes.
				for (int index = 0; index < no; index++)
				{
					int f = br.ReadInt16();
					int r = br.ReadInt16();
					PCRPrimerPair ppp = new PCRPrimerPair ((PCRPrimer)forwardPrimers[f], (PCRPrimer)reversePrimers[r]);
					l = br.ReadInt32();
					pb = br.ReadBytes(l);
					ppp.AnalysisResult.ReadFromStream  (pb, template);  
					// Called only after the pair's analysis result has been read.
					ppp.CalculatePenalty ();
					this.pcrPrimerRes.Add (ppp);
				}
				int i = br.ReadInt16();
				if (i >= 0 && i < this.pcrPrimerRes.Count)
				{
					this.finalPCRPrimerPair = (PCRPrimerPair)this.pcrPrimerRes[i];
				}
			}
			no = br.ReadInt16();
			// When either primer list is empty, the set section is not read at all.
			if (no > 0 && this.sequencingPrimerRes.Count > 0 && this.pcrPrimerRes.Count > 0)
			{
				for (int n = 0; n < no; n++)
				{
					// The first Int16 is the set Id, or -1 for a set that was written without its
					// fields, which is skipped here.
					int i = br.ReadInt16();
					if (i != -1)
					{
						PrimerSet ps = new PrimerSet();
						int pcrIndex = br.ReadInt16();
						int seqIndex = br.ReadInt16();
						ps.ManualEdited = br.ReadBoolean();
						ps.Id = i;
						// The stored indexes are used without a range check.
						ps.PCRPrimers = (PCRPrimerPair)this.pcrPrimerRes[pcrIndex];
						ps.SequencingPrimer = (SequencingPrimer)this.sequencingPrimerRes[seqIndex];
						l = br.ReadInt32();
						byte[] pb = br.ReadBytes(l);
						ps.AnalysisResult.ReadFromStream (pb, template);    
						ps.CalculatePenalty ();
						this.primerSetRes.Add (ps); 
					}
				}
				this.initialPrimerSetSortOrder = (SortOrder) br.ReadInt16();
				int index = br.ReadInt16();
				if (index >= 0 && index < this.primerSetRes.Count)
				{
					this.finalPrimerSet = (PrimerSet)this.primerSetRes[index];
				}
			}
			
			
			br.Close();
			bufferStream.Close();
		}
		#endregion

		#region XML Input/Output
		/// <summary>
		/// Builds an AssayResults document. Each list is imported as a child element, each final
		/// choice is saved as its index (-1 when not in the list), and each primer set is saved as
		/// its Id, Score and two indexes.
		/// </summary>
		public string Xml 
		{
			get 
			{
				XmlDocument xd = new XmlDocument();
				xd.LoadXml ("<AssayResults/>");
				XmlElement xe;

				if (this.sequencingPrimerRes != null)
				{
					xe = xd.CreateElement ("SequencingPrimers");
					XmlDocument list = new XmlDocument ();
					list.LoadXml (this.sequencingPrimerRes.Xml);
					xe.AppendChild (xd.ImportNode (list.DocumentElement, true));
					xd.DocumentElement.AppendChild(xe);
					xe = xd.CreateElement ("FinalSequencingPrimerIndex");
					xe.InnerText = this.sequencingPrimerRes.IndexOf(this.finalSequencingPrimer).ToString();
					xd.DocumentElement.AppendChild (xe);
				}
				if (this.pcrPrimerRes != null)
				{
					xe = xd.CreateElement("PCRPrimers");
					XmlDocument list = new XmlDocument ();
					list.LoadXml (this.pcrPrimerRes.Xml);
					xe.AppendChild (xd.ImportNode (list.DocumentElement, true));
					xd.DocumentElement.AppendChild(xe);
					xe = xd.CreateElement ("FinalPCRPrimerIndex");
					xe.InnerText = this.pcrPrimerRes.IndexOf (this.finalPCRPrimerPair).ToString();
					xd.DocumentElement.AppendChild (xe);
				}
				#region PrimerCombinations
				if (this.primerSetRes != null && this.pcrPrimerRes != null && this.sequencingPrimerRes != null)
				{
					xe = xd.CreateElement ("PrimerCombinations");
					foreach (PrimerSet ps in this.primerSetRes)
					{
						PCRPrimerPair ppp = ps.PCRPrimers;
						int i = this.pcrPrimerRes.IndexOf (ppp);
						SequencingPrimer sp = ps.SequencingPrimer;
						int j = this.sequencingPrimerRes.IndexOf (sp);
						// Sets whose primers are not found in the lists are left out of the XML.
						if (i >= 0 && i < this.pcrPrimerRes.Count && j >= 0 && j < this.sequencingPrimerRes.Count)
						{
							XmlElement newpp = xd.CreateElement ("PrimerSet");   
							XmlElement xe0 = xd.CreateElement ("Id");
							// Culture 1033 is US English, so Id and Score use the same number
							// format whatever the machine culture is.
							CultureInfo ci = new CultureInfo(1033, false);
							xe0.InnerText = ps.Id.ToString(ci.NumberFormat);
							newpp.AppendChild (xe0);
							xe0 = xd.CreateElement ("Score");
							xe0.InnerText = ps.Score.ToString(ci.NumberFormat);
							newpp.AppendChild (xe0);
							XmlElement xe1 = xd.CreateElement ("PCRPrimerIndex");
							xe1.InnerText = i.ToString();
							newpp.AppendChild (xe1);
							XmlElement xe2 = xd.CreateElement ("SequencingPrimerIndex");
							xe2.InnerText = j.ToString();
							newpp.AppendChild (xe2);
							xe.AppendChild (newpp);
							// The analysis element is added only when it has entries, so readers
							// must allow it to be missing.
							if (ps.AnalysisResult.Count > 0)
							{
								XmlDocument list = new XmlDocument ();
								list.LoadXml (ps.AnalysisResult.Xml);
								newpp.AppendChild (xd.ImportNode (list.DocumentElement, true));

							}
						}
					}
					xd.DocumentElement.AppendChild(xe);
					xe = xd.CreateElement ("InitialPrimerSetSortOrder");
					// For an Int32-based enum GetHashCode gives the underlying value, so this
					// stores the sort order as an integer.
					xe.InnerText = this.PrimerSetSortOrder.GetHashCode().ToString();
					xd.DocumentElement.AppendChild (xe);
					xd.DocumentElement.AppendChild(xe);
					xe = xd.CreateElement ("FinalPrimerCombinationIndex");
					xe.InnerText = this.primerSetRes.IndexOf (this.finalPrimerSet).ToString();
					xd.DocumentElement.AppendChild (xe);

				}
				#endregion
				return xd.OuterXml;
			}
			// Reads the document in the same order as the getter writes it. Missing sections leave
			// the matching lists unchanged. A missing index or sort order element inside a section
			// present throws.
			set 
			{
				XmlDocument xd = new XmlDocument();
				int i, j, k;
				xd.LoadXml(value);
				XmlNode primerlist = xd.DocumentElement.SelectSingleNode("SequencingPrimers/PrimerCollection");
				XmlNode pcrprimerlist = xd.DocumentElement.SelectSingleNode("PCRPrimers/PrimerCollection");
				XmlNode list = xd.DocumentElement.SelectSingleNode("PrimerCombinations");
				#region SequencingPrimers
				if (primerlist != null)
				{
					this.sequencingPrimerRes = new PrimerCollection();
					foreach (XmlNode xe in primerlist.ChildNodes)
					{
						SequencingPrimer sp = new SequencingPrimer ();
						// The template is assigned before the primer's Xml is set.
						sp.Template = this.template;
						sp.Xml = xe.OuterXml;
						this.sequencingPrimerRes.Add (sp);
					}
					// The sort order is read only when a sequencing primer list is present, and
					// only its upper bound is checked: a value above the last SortOrder value
					// throws, but a negative value is accepted.
					Array sortOrder = Enum.GetValues (typeof (SortOrder));
					int maxSortOrder = (int)sortOrder.GetValue (sortOrder.Length-1);
					int storedSortOrder = Int32.Parse (xd.DocumentElement.SelectSingleNode ("InitialPrimerSetSortOrder").InnerText);
					if (storedSortOrder <= maxSortOrder)
					{
						this.initialPrimerSetSortOrder = (SortOrder)(Int32.Parse (xd.DocumentElement.SelectSingleNode ("InitialPrimerSetSortOrder").InnerText));
					}
					else
					{
						throw new PyroException ("Illegal value of InitialPrimerSetSortOrder");
					}
					i = Int32.Parse (xd.DocumentElement.SelectSingleNode ("FinalSequencingPrimerIndex").InnerText);
					if (i >= 0 && i < this.sequencingPrimerRes.Count)
					{
						this.FinalSequencingPrimer = (SequencingPrimer)this.sequencingPrimerRes[i];
					}
					else
					{
						this.FinalSequencingPrimer = null;
					}
				}
				#endregion
				#region PCRPrimerLibrary
				if (pcrprimerlist != null)
				{
					this.pcrPrimerRes = new PrimerCollection();
					foreach (XmlNode p in pcrprimerlist.ChildNodes)
					{
						PCRPrimerPair ppp = new PCRPrimerPair();
						foreach (XmlNode xe3 in p.ChildNodes)
						{
							// Child elements whose names contain "ParsedSequence" are primers;
							// each one's Reverse flag decides whether it is the forward or the
							// reverse primer of the pair.
							if (xe3.Name.IndexOf ("ParsedSequence") != -1)
							{
								PCRPrimer pp = new PCRPrimer ();
								pp.Template = this.template;
								pp.Xml = xe3.OuterXml;
								if (pp.Reverse == false)
								{
									ppp.ForwardPrimer = pp;
								}
								else
								{
									ppp.ReversePrimer = pp;
								}
							}
							else if (xe3.Name.Equals ("AnalysisStepResults"))
							{
								ppp.AnalysisResult.Xml = xe3.OuterXml;
							}
						}
						this.pcrPrimerRes.Add (ppp);
					}
					j = Int32.Parse (xd.DocumentElement.SelectSingleNode ("FinalPCRPrimerIndex").InnerText);
					if (j >= 0 && j < this.pcrPrimerRes.Count)
					{
						this.FinalPCRPrimer = (PCRPrimerPair)this.pcrPrimerRes[j];
					}
					else
					{
						this.FinalPCRPrimer = null;
					}
				}
				#endregion
				#region PrimerCombinations
				// Sets are read only when both other lists exist and are non-empty, because they
				// are stored as indexes into those lists.
				if (list != null && this.pcrPrimerRes != null && this.sequencingPrimerRes != null && this.pcrPrimerRes.Count > 0 && this.sequencingPrimerRes.Count > 0)
				{
					this.primerSetRes = new PrimerCollection();
					foreach (XmlElement p in list.ChildNodes)
					{
						int pcrIndex = Int32.Parse (p.SelectSingleNode ("PCRPrimerIndex").InnerText);
						int seqIndex = Int32.Parse (p.SelectSingleNode ("SequencingPrimerIndex").InnerText);
						// An entry with an out-of-range index is skipped without an error.
						if (pcrIndex >= 0 && pcrIndex < this.pcrPrimerRes.Count && seqIndex >= 0 && seqIndex < this.sequencingPrimerRes.Count)
						{
							PrimerSet ps = new PrimerSet (
								(PCRPrimerPair)this.pcrPrimerRes[pcrIndex], 
								(SequencingPrimer)this.sequencingPrimerRes[seqIndex]);
							// Score is not read back and ManualEdited is not restored here.
							ps.Id = Int32.Parse (p.SelectSingleNode ("Id").InnerText);
							XmlNode n = p.SelectSingleNode ("AnalysisStepResults");
							if (n != null)
							{
								ps.AnalysisResult.Xml = n.OuterXml;
							}
							this.primerSetRes.Add (ps); 
						}
					}

					// Setting FinalPrimerSet also sets the final sequencing primer and PCR pair
					// from the chosen set.
					k = Int32.Parse (xd.DocumentElement.SelectSingleNode ("FinalPrimerCombinationIndex").InnerText);
					if (k >= 0 && k < this.primerSetRes.Count)
					{
						this.FinalPrimerSet = (PrimerSet)this.primerSetRes[k];
					}
					else if (this.primerSetRes.Count > 0)
					{
						this.FinalPrimerSet = null;
					}
					else
					{
						this.FinalPrimerSet = null;
					}
				}
				#endregion
			}
		}
		#endregion

		#region Properities
		/// <summary>
		/// The field is assigned before its members are type-checked, and NewAnalysis is set only
		/// if no wrong-typed member is found.
		/// </summary>
		public PrimerCollection SequencingPrimerResults
		{
			get 
			{
				return this.sequencingPrimerRes;
			}
			set 
			{
				this.sequencingPrimerRes = value;
				if (sequencingPrimerRes != null)
				{
					foreach (object p in value)
					{
						if (!(p is SequencingPrimer))
						{
							throw new Exception ("Member of SequencingPrimerResults of wrong type");
						}
					}
				}
				this.NewAnalysis = true;
			}
		}

		public PrimerCollection PCRPrimerResults
		{
			get 
			{
				return this.pcrPrimerRes;
			}
			set 
			{
				this.pcrPrimerRes = value;
				if (pcrPrimerRes != null)
				{
					foreach (object p in value)
					{
						if (!(p is PCRPrimerPair))
						{
							throw new Exception ("Member of PCRPrimerResults of wrong type");
						}
					}
				}
				this.NewAnalysis = true;
			}
		}

		public PrimerCollection CombinationResults
		{
			get {return this.primerSetRes;}
		}

		/// <summary>
		/// A value that is not in the list sets the field to null and raises no event. The list
		/// must not be null when the setter is called.
		/// </summary>
		public SequencingPrimer FinalSequencingPrimer
		{
			get {return this.finalSequencingPrimer;}
			set {
				if (sequencingPrimerRes.IndexOf (value) >= 0)
				{
					this.finalSequencingPrimer = value;
					if (this.FinalSequencingPrimerChanged != null)
						this.FinalSequencingPrimerChanged (this, EventArgs.Empty);
				}
				else
				{
					this.finalSequencingPrimer = null;
				}
			}
		}
			
		/// <summary>
		/// Works like FinalSequencingPrimer: a value not in the PCR pair list clears the choice
		/// without raising the event.
		/// </summary>
		public PCRPrimerPair FinalPCRPrimer
		{
			get{return finalPCRPrimerPair;}
			set {
			if (this.pcrPrimerRes.IndexOf (value) >= 0)
				{
					this.finalPCRPrimerPair = value;
					if (this.FinalPCRPrimerPairChanged != null)
						this.FinalPCRPrimerPairChanged (this, EventArgs.Empty);
				}
				else
				{
					this.finalPCRPrimerPair = null;
				}
			}
		}		

		/// <summary>
		/// FinalPrimerSetChanged is raised on every set, including when the value is not in the
		/// list and the choice is cleared.
		/// </summary>
		public PrimerSet FinalPrimerSet
		{
			get {return this.finalPrimerSet;}
			set {
				if (this.primerSetRes.IndexOf (value) >= 0)
				{
					this.finalPrimerSet = value;
					// The matching final primer and pair are written to their fields directly, so
					// their own Changed events are not raised.
					int index = this.sequencingPrimerRes.IndexOf (this.finalPrimerSet.SequencingPrimer);
					int pcrindex = this.pcrPrimerRes.IndexOf (this.finalPrimerSet.PCRPrimers);
					if (index >=0)
					{
						this.finalSequencingPrimer = (SequencingPrimer)this.sequencingPrimerRes[index];
					}
					if (pcrindex >= 0)
					{
						finalPCRPrimerPair = (PCRPrimerPair)this.pcrPrimerRes[pcrindex];
					}
				}
				else
				{
					finalPrimerSet = null;
				}	
				if (this.FinalPrimerSetChanged != null)
						this.FinalPrimerSetChanged (this, EventArgs.Empty);
			}
		}

		public bool NewAnalysis
		{
			get {return this.newAnalysis;}
			set {this.newAnalysis = value;}
		}

		/// <summary>
		/// Reads the order from the set list's current comparer; a comparer that is not a
		/// ScoreComparer throws, and no comparer falls back to the order that was loaded.
		/// </summary>
		public SortOrder PrimerSetSortOrder
		{
			get 
			{
				if (this.primerSetRes.CurrentComparer != null)
				{
					if (this.primerSetRes.CurrentComparer is ScoreComparer)
					{
						return ((ScoreComparer)this.primerSetRes.CurrentComparer).PrimerSetSortOrder;
					}
					else
					{
						throw new PyroException ("Wrong type of IComparer in PrimerCollection");
					}
				}
				else
				{
					return this.initialPrimerSetSortOrder;
				}
			}
		}
		#endregion

	}
}
