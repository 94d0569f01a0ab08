/*
 * Models where a primer anneals on a template: a duplex built from an annealing, an allele
 * specificity profile, left and right priming positions (each a target subsequence plus an
 * offset), and whether priming is reverse. Sites are built from a primer and substring (and
 * penalized at once by the given analysis step), from XML, from bytes, or from a test case through
 * Load. Xml and WriteToStream store positions as indexes into the template's Subsequences, so
 * reading back needs a template with the same subsequences in the same order. Sites sort by
 * descending penalty.
 */
namespace Telvonix.SequenceFramework.Sequence
{
    using System;
    using System.IO;
    using System.Text;
    using System.Xml;
    
    using Telvonix.SequenceFramework.Analysis;
    using Telvonix.SequenceFramework.Exceptions;
    using Telvonix.SequenceFramework.Interfaces;

	public class PrimingSite : IComparable, IXml, ICloneable, IResult, ITestCase
	{
		private Duplex					duplex;
		private AlleleSpecificityProfile	alleleSpecificityProfile; 
		private PrimingPosition			leftPrimingPosition;
		private PrimingPosition			rightPrimingPosition;
		/// <summary>
		/// Chooses the site's own priming position: the left one when true, the right one when
		/// false (see PrimingPosition and Position).
		/// </summary>
		private bool					reversePriming;
		private Template				template;
		/// <summary>
		/// Neither penalty is written by Xml or WriteToStream, so sites rebuilt from either form
		/// start with these at 0.
		/// </summary>
		private double					penalty;
		private double					complementarityPenalty;

        /// <summary>
        /// Leaves every field at its default; the duplex is null until Load or ReadFromStream sets
        /// it.
        /// </summary>
        public PrimingSite() : base()
        {
            // Empty
        }

		/// <summary>
		/// Stores the given objects as they are; Clone and GetTruncated use this so the new site
		/// shares template, profile and positions with its source.
		/// </summary>
		public PrimingSite(Duplex duplex, Template template, AlleleSpecificityProfile alleleSpecificityProfile, PrimingPosition leftPrimingPosition, PrimingPosition rightPrimingPosition, bool reversePriming)
		{
			this.duplex = duplex;
			this.alleleSpecificityProfile = alleleSpecificityProfile;
			this.leftPrimingPosition = leftPrimingPosition;
			this.rightPrimingPosition = rightPrimingPosition;
			this.reversePriming = reversePriming;
			this.template = template;
		}

		public PrimingSite(IPenalizing analysisStep, Primer primer, Template template, AllelicSubstring substring, bool reversePriming)
		{
			this.leftPrimingPosition = substring.LeftPrimingPosition;
			this.rightPrimingPosition = substring.RightPrimingPosition;
			this.reversePriming = reversePriming;
			this.alleleSpecificityProfile = substring.AlleleSpecificityProfile;
			this.template = template;

			// With a null primer, only positions, profile and template are set; duplex stays null
			// and no penalty is computed.
			if (primer != null)
			{
				string upper;
				string lower;
				int offset;

				// Reverse priming pairs the template strand with the reversed primer and anchors
				// at the left position; forward priming pairs the primer with the complementary
				// template and anchors at the right position.
				if (reversePriming)
				{
					upper = template.ToString(substring.AlleleSpecificityProfile);
					lower = primer.ReverseSequence;

					offset = template.AlleleSpecificPosition(substring.LeftPrimingPosition, alleleSpecificityProfile);
				}
				else
				{
					upper = primer.ToString();
					lower = template.ToComplementaryString(substring.AlleleSpecificityProfile);

					// The offset is the negated start of the primer: with the right position at
					// allele-specific index 29 and a 20-base primer, offset = -(29 - 20 + 1) =
					// -10.
					offset = - ((template.AlleleSpecificPosition(substring.RightPrimingPosition, alleleSpecificityProfile)) - primer.Length + 1);
				}

				// The length is the whole upper string: the template string for reverse priming,
				// the primer for forward priming.
				int length = upper.Length;

				Annealing annealing = new Annealing(upper, lower, offset, length, reversePriming);
				
				this.duplex = new Duplex(annealing);
				// Penalize is called only after duplex is assigned, so the step receives a site
				// whose annealing is already built.
				analysisStep.Penalize(this);
			}

		}

        /// <summary>
        /// The template is set first because both target indexes are resolved through its
        /// Subsequences; a missing element or non-numeric text throws.
        /// </summary>
        public PrimingSite(XmlNode pSiteNode, Template template)
        {
            this.template = template;

            this.leftPrimingPosition = new PrimingPosition();
            this.leftPrimingPosition.Offset = int.Parse(pSiteNode.SelectSingleNode("LeftPrimingPosition").InnerText);
            this.leftPrimingPosition.Target = this.template.Subsequences[int.Parse(pSiteNode.SelectSingleNode("LeftPrimingTargetIndex").InnerText)];
            
            this.rightPrimingPosition = new PrimingPosition();
            this.rightPrimingPosition.Offset = int.Parse(pSiteNode.SelectSingleNode("RightPrimingPosition").InnerText);
            this.rightPrimingPosition.Target = this.template.Subsequences[int.Parse(pSiteNode.SelectSingleNode("RightPrimingTargetIndex").InnerText)];

            this.reversePriming = bool.Parse(pSiteNode.SelectSingleNode("ReversePriming").InnerText);
            
            XmlNode node = pSiteNode.SelectSingleNode("AlleleSpecificityProfiles");

            // Profile entries are read in document order, one int per child node, matching the
            // order Xml writes them.
            int[] asIntArray = new int[node.ChildNodes.Count];

            int counter = 0;

            foreach (XmlNode nodetemp in node.ChildNodes)
            {
                asIntArray[counter++] = int.Parse(nodetemp.InnerText);
            }
            
            this.alleleSpecificityProfile = new AlleleSpecificityProfile(asIntArray);

            this.duplex = new Duplex(new Annealing(pSiteNode.SelectSingleNode("Annealing")));
        }

        /// <summary>
        /// The template must be set before ReadFromStream, because ReadPrimingPosition resolves
        /// target indexes through this field; both penalties stay 0.
        /// </summary>
        public PrimingSite(byte[] data, Template template)
        {
            this.template = template;
			this.ReadFromStream(data, template);
        }

        /// <summary>
        /// Position of the site's own priming position, as target position plus offset: a target at
        /// 100 with offset 5 gives 105.
        /// </summary>
        public int Position
        {
            get { return this.PrimingPosition.Target.Position + this.PrimingPosition.Offset; }
        }

		public double ComplementarityPenalty
		{
			get { return complementarityPenalty; }
			set { complementarityPenalty = value; }
		}

		public double Penalty
		{
			get { return penalty; }
			set { penalty = value; }
		}
		
		public int LeftPosition
		{
			get { return this.leftPrimingPosition.Target.Position + this.leftPrimingPosition.Offset; }
		}
	
		public PrimingPosition LeftPrimingPosition
		{
			get { return this.leftPrimingPosition; }
		}

		public int RightPosition
		{
			get { return this.rightPrimingPosition.Target.Position + this.rightPrimingPosition.Offset; }
		}
			
		public PrimingPosition RightPrimingPosition
		{
			get { return this.rightPrimingPosition; }
		}
		
		public PrimingPosition PrimingPosition
		{
			get 
			{ 
				// Forward priming anchors at the right position and reverse priming at the left.
				if (!reversePriming) return this.RightPrimingPosition; 
				else return this.LeftPrimingPosition;
			}
		}

		public bool ReversePriming
		{
			get { return this.reversePriming; }
		}

		public AlleleSpecificityProfile AlleleSpecificityProfile()
		{
			return this.alleleSpecificityProfile;
		}

		public Annealing Annealing
		{
			get { return this.duplex.Annealing; }
		}

		public Duplex Duplex
		{
			get { return duplex; }
		}
	
		/// <summary>
		/// An entry of -1 in this site's profile matches any allele, and every other entry must
		/// equal the given profile's entry. With this profile [-1, 2], both [0, 2] and [5, 2] pass,
		/// [0, 1] fails, and a profile of any other length fails.
		/// </summary>
		public bool ValidAlleleSpecificity(AlleleSpecificityProfile profile)
		{
			if (profile.Length != this.alleleSpecificityProfile.Length) return false;

			for (int i=0; i<profile.Length; i++) 
				if (this.alleleSpecificityProfile[i] != -1
					&& this.alleleSpecificityProfile[i] != profile[i]) return false;

			return true;
		}

		public PrimingSite GetTruncated(int upperStart, int upperLength, int lowerStart, int lowerLength)
		{
			// A null annealing from the truncation yields null. Otherwise the new site shares this
			// site's template, profile and position objects and starts with zero penalties.
			Annealing annealing = this.duplex.Annealing.GetTruncated(upperStart, upperLength, lowerStart, lowerLength);

			if (annealing == null)
			{
				return null;
			}

			return new PrimingSite(new Duplex(annealing), this.template, this.alleleSpecificityProfile, this.leftPrimingPosition, this.rightPrimingPosition, this.ReversePriming);
		}
			
		public override string ToString()
		{
			return Duplex.ToString();
		}

		/// <summary>
		/// Orders by descending penalty: comparing a site with penalty 5 to one with penalty 3
		/// returns -1, so the higher penalty sorts first. Casting throws for an argument that is
		/// not a PrimingSite.
		/// </summary>
		public int CompareTo(object obj)
		{
			if (Penalty > ((PrimingSite)obj).Penalty) return -1;
			if (Penalty < ((PrimingSite)obj).Penalty) return 1;
			return 0;
		}

		/// <summary>
		/// The XML constructor finds these child elements by name, parses ReversePriming with
		/// bool.Parse and parses each profile entry with int.Parse.
		/// </summary>
		public virtual string Xml
		{
			get
			{
                StringBuilder xml = new StringBuilder("<PrimingSite>");
                
                xml.Append("<LeftPrimingPosition>");
				xml.Append(this.leftPrimingPosition.Offset);
				xml.Append("</LeftPrimingPosition>");

                xml.Append("<LeftPrimingTargetIndex>");
                // IndexOf returns -1 for a target that is not among the template's subsequences;
                // the XML constructor would then fail when it looks that index up.
                xml.Append(template.Subsequences.IndexOf(this.leftPrimingPosition.Target));
                xml.Append("</LeftPrimingTargetIndex>");


                xml.Append("<RightPrimingPosition>");
                xml.Append(this.rightPrimingPosition.Offset);
                xml.Append("</RightPrimingPosition>");

                xml.Append("<RightPrimingTargetIndex>");                
                xml.Append(template.Subsequences.IndexOf(this.rightPrimingPosition.Target));
                xml.Append("</RightPrimingTargetIndex>");

                xml.Append("<ReversePriming>");
				xml.Append(this.reversePriming);
				xml.Append("</ReversePriming>");

                xml.Append("<AlleleSpecificityProfiles>");
                for (int i = 0; i < this.alleleSpecificityProfile.Length; i++)
                {
                    xml.Append("<int>");
                    xml.Append(this.alleleSpecificityProfile[i]);
                    xml.Append("</int>");
                }
                xml.Append("</AlleleSpecificityProfiles>");

                xml.Append(this.duplex.Annealing.Xml);

                xml.Append("</PrimingSite>");

				return xml.ToString();
			}

			// Not supported. Use the constructor PrimingSite(XmlNode, Template)
			set
			{
				throw new PyroException("Method not implemented. Use PrimingSite(XmlNode, Template) constructor");
			}
		}

        /// <summary>
        /// A shallow copy: duplex, template, profile and positions are shared with this site, and
        /// the penalties are not copied, so the clone starts at 0.
        /// </summary>
        public object Clone()
        {
            return new PrimingSite(this.duplex, this.template, this.alleleSpecificityProfile, this.leftPrimingPosition, this.rightPrimingPosition, this.reversePriming);
        }

		/// <summary>
		/// Offset and target index are cast to short, so values outside -32768..32767 wrap; an
		/// offset of 40000 is written as -25536.
		/// </summary>
		private void WritePrimingPosition(PDEXBinaryWriter bw, PrimingPosition pos)
		{
			// Writing the offset as an short, being maximally 32767
			// increased precision would need to use int but that probably never happens
			short fOffset = (short)pos.Offset;
			bw.Write(fOffset);

			short fTargetIndex = (short)template.Subsequences.IndexOf(pos.Target);
			bw.Write(fTargetIndex);
		}

        /// <summary>
        /// Reads the offset and then the target index, the order WritePrimingPosition writes them;
        /// the index is looked up in this.template.
        /// </summary>
        private PrimingPosition ReadPrimingPosition(PDEXBinaryReader br)
        {
            PrimingPosition result = new PrimingPosition();

            result.Offset = br.ReadInt16();
		
			short fTargetIndex = br.ReadInt16();
			result.Target = template.Subsequences[fTargetIndex];

			return result;
        }
				
        /// <summary>
        /// writes the priming site to a binary form
        /// </summary>
        /// <returns>the data as an array of bytes</returns>
        public byte[] WriteToStream ()
        {
			//Stream object where we write to
			using (MemoryStream os = new MemoryStream())
			{
				//the binarywriter that writes our data in binary form.
				using (PDEXBinaryWriter bw = new PDEXBinaryWriter(os))
				{
					//the order in which we write out the data to binary form:
					//  left and right priming positions (offset and target index as shorts)
					//  reverse priming flag
					//  allele specificity profile length and entries as shorts
					//  annealing data length and annealing data

				
					// Writing positions
					this.WritePrimingPosition(bw, this.leftPrimingPosition);
					this.WritePrimingPosition(bw, this.rightPrimingPosition);

					// Writing reverse priming
					bw.Write(this.reversePriming);


                    int duplexDataLength;

					// Writing the allele specificity profile as shorts
                    short fasLength = (short)this.alleleSpecificityProfile.Length;
					// The length is written first so the reader knows how many shorts follow;
					// profile entries are also narrowed to short.
					bw.Write(fasLength);
					for (int i=0; i < fasLength; i++)
					{
                        short fasIndex = (short)this.alleleSpecificityProfile[i];
						bw.Write(fasIndex);
					}

				
					// Writing the annealing site
					byte[] duplexData = this.duplex.Annealing.WriteToStream();
					// The byte count comes before the annealing data so ReadFromStream can take
					// exactly that many bytes.
					duplexDataLength = duplexData.GetLength(0);
					bw.Write(duplexDataLength);
					bw.Write(duplexData);


					// Capacity is trimmed before Close because a closed stream can't be resized;
					// after trimming, GetBuffer's array holds only the written bytes.
					os.Capacity = (int)os.Length;
					bw.Close();
					os.Close();

					return os.GetBuffer();
				}
			}
        }

        /// <summary>
        /// reads the priming site in binary form and places the information in this instance
        /// </summary>
        public void ReadFromStream(byte[] data, Template template)
        {
			// Positions are resolved against this.template, while the template argument goes only
			// to the annealing; both must list Subsequences in the order used when writing.
			// Penalties are not read.
			using (MemoryStream istr = new MemoryStream(data))
			{
				//PDEXBinaryReader object to read with.

				using (PDEXBinaryReader br = new PDEXBinaryReader(istr))
				{

					//We keep the binary objects in the exact same order as when we wrote them out!
					this.leftPrimingPosition = this.ReadPrimingPosition(br);
					this.rightPrimingPosition = this.ReadPrimingPosition(br);

                    // Reading reverse priming
					this.reversePriming = br.ReadBoolean();

                    int lenData;

					// Reading the allele specificity profile
					Int16 fasLength = br.ReadInt16();
                    int[] asArray = new int[fasLength];
					for (int i = 0; i < fasLength; i++)
					{
						Int16 fasIndex = br.ReadInt16();
                        asArray[i] = fasIndex;
					}
                    this.alleleSpecificityProfile = new AlleleSpecificityProfile(asArray);
                    
									
					// Reading the annealing site
					lenData = br.ReadInt32();
					byte[] duplexData = br.ReadBytes(lenData);
					// The annealing is rebuilt from its own bytes, with the template passed along.
					Annealing annealing = new Annealing(duplexData, template);
					this.duplex = new Duplex(annealing);

					br.Close();				
					istr.Close();
				}
			}
        }

        /// <summary>
		/// Loader defined in the ITestCase interface.
		/// </summary>
		public void Load(XmlNode xmlTestCase)
		{
			// Builds a minimal site for a test case: one template from TemplateSequence, both
			// positions on its first subsequence with left at 0 and right at the primer's last
			// index, and reverse priming.
			string testSequence = xmlTestCase.SelectSingleNode("TemplateSequence").InnerText;
			string testPrimer = xmlTestCase.SelectSingleNode("PrimerSequence").InnerText;

			this.template = new Template(testSequence);

            this.leftPrimingPosition = new PrimingPosition(this.template.Subsequences[0], 0);
			this.rightPrimingPosition = new PrimingPosition(this.template.Subsequences[0], testPrimer.Length - 1);
			this.reversePriming = true;
            // A one-entry profile of 0 is used to render the template string for the annealing.
            this.alleleSpecificityProfile = new AlleleSpecificityProfile(new int[1]);
            this.duplex = new Duplex(new Annealing(
                this.template.ToString(alleleSpecificityProfile),
                testPrimer,
                0,
                testPrimer.Length,
                true));
            
            // The entry is set to -1 only after the duplex is built, so ValidAlleleSpecificity
            // then accepts any allele at that index.
            this.alleleSpecificityProfile = this.alleleSpecificityProfile.SetIndex(0, -1);
		}
    }
}
