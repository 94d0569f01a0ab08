using System;
using System.Xml;
using System.Text.RegularExpressions;
using System.Collections;
using System.Collections.Generic;
using Telvonix.SequenceFramework.Analysis;
using Telvonix.SequenceFramework.Sequence;
using Telvonix.SequenceFramework.Exceptions;

namespace FrameworkAssayDesign
{
	public class CSequence
	{
		private const string DEF_POLYNAME = "Position";
        private Region forwardPCRPrimerRegion;
        private Region reversePCRPrimerRegion;
        private Region targetRegion;
		private CPolymorphismCollection polymorphisms; // list of all polymorphisms ( = subseqs) in template
        private string polyNames;
        private List<UnknownSequence> unknownSequences;
        private Template template;
        private int _suppressOnPolyNameChange;

        public event SequenceHandler SequenceChanged;
        public event SequenceHandler PreferredAllelesChanged;
        public event SequenceHandler TargetRegionChanged;
        public event SequenceHandler ForwardPCRPrimerRegionChanged;
        public event SequenceHandler ReversePCRPrimerRegionChanged;
        public event SequenceHandler PolymorphismNameChanged;
        public event SequenceHandler TemplateLengthChanged;


        public class PolymorphismNameChangedEventArgs : EventArgs
        {
            private CPolymorphism _poly;

            public PolymorphismNameChangedEventArgs(CPolymorphism poly)
                : base()
            {
                _poly = poly;
            }

            public CPolymorphism Polymorphism
            {
                get { return _poly; }
            }
        }

		#region initialization
        private void InitializeComponent ()
		{
			this.polymorphisms = new CPolymorphismCollection();
            this.unknownSequences = new List<UnknownSequence>();
            this.forwardPCRPrimerRegion = new Region();
            this.reversePCRPrimerRegion = new Region();
            this.targetRegion = new Region();
            this.polyNames = String.Empty;
		}

		public CSequence()
		{
			this.InitializeComponent();
            template = new Template();
		}
		#endregion

        #region Modifier Methods

        public void SetSequence(string sequence)
        {
            template.SetSequence(sequence);
            SetPolymorphisms();
            if (SequenceChanged != null)
                SequenceChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Sets the sequence to the template.
        /// Sets the polymorphisms and triggers appropriate events.
        /// </summary>
        /// <remarks>This method allows you to replace the template by another one as long as
        /// the two templates differ only in preferred alleles of their polymorphisms.</remarks>
        public void SetTemplate(Template sequence)
        {
            Template oldTemplate = template;
            template = sequence;
            SetPolymorphisms();

            if (TemplateLengthChanged != null &&
                template.Representation.Length != oldTemplate.Representation.Length)
            {
                TemplateLengthChanged(this, EventArgs.Empty);
            }

            if (SequenceChanged != null)
            {
                SequenceChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Applies the given text edits to the template.
        /// </summary>
        public void InsertSequence(TextEditCollection edits)
        {
            // The length is taken once, so after the first edit that changes it, every later edit
            // fires TemplateLengthChanged again.
            int templateOldLength = template.Representation.Length;
            // Edits are applied from last to first so each edit's start stays valid; an earlier
            // edit applied first would shift the positions of later ones.
            for (int i = edits.Count - 1; i >= 0; i--)
            {
                TextEdit edit = edits[i];
                try
                {
                    template.InsertSubsequence(edit.Representation, edit.Start,
                        edit.Length, SequenceOutputNotation.AsTyped);
                }
                catch (Exception exc)
                {
                    // Any failure is rethrown as PyroException naming the edit; the template keeps
                    // the edits already applied.
                    throw new PyroException("Failed to insert " + edit.Representation
                        + "Error: " + exc.Message);
                }
                if (TemplateLengthChanged != null &&
                    template.Representation.Length != templateOldLength)
                {
                    TemplateLengthChanged(this, EventArgs.Empty);
                }
            }
            SetPolymorphisms();

            if (SequenceChanged != null)
                SequenceChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Inserts a new polymorphism.
        /// </summary>
        /// <exception cref="PyroException">Thrown when the given string
        /// is not a valid polymorphism.</exception>
        public void AddPolymorphism(int position, string poly, string name)
        {
            // The string is parsed on its own first so that anything other than exactly one
            // polymorphism is rejected before the template is changed.
            Template testPoly;
            try
            {
                testPoly = new Template(poly);
                if (testPoly.Subsequences.Count == 1)
                {
                    if (!(testPoly.Subsequences[0] is Polymorphism))
                    {
                        throw new PyroException("Input is not a polymorphism");
                    }
                }
                else
                {
                    throw new PyroException("Input is not a single polymorphism");
                }
            }
            catch (Exception exc)
            {
                throw new PyroException("Could not parse polymorphism", exc);
            }

            List<Subsequence> subSequences = template.InsertSubsequence(poly, position, 0, SequenceOutputNotation.PreferredAllele);
            foreach (Subsequence subSequence in subSequences)
            {
                // Only the first inserted subsequence whose text equals the input gets the name;
                // an empty name leaves it to be assigned a default later.
                if (subSequence.Representation == poly && name.Length > 0)
                {
                    subSequence.Name = name;
                    break;
                }
            }
            // Regions are shifted by the preferred length of the new polymorphism, since it
            // replaces nothing (old length 0).
            AdjustRegions(position, 0, poly);
            SetPolymorphisms();
            if (SequenceChanged != null)
                SequenceChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Removes the given polymorphism.
        /// </summary>
        /// <param name="poly">The polymorphism to be removed</param>
        public void RemovePolymorphism(CPolymorphism poly)
        {
            // Removal works on the representation position and length, while the regions are
            // shifted by the preferred allele length on the preferred sequence.
            template.InsertSubsequence(String.Empty, poly.PosInRepresentation, poly.Representation.Length, SequenceOutputNotation.AsTyped);
            AdjustRegions(poly.Position, poly.PreferredAllele.Length, String.Empty);
            SetPolymorphisms();
            if (SequenceChanged != null)
                SequenceChanged(this, EventArgs.Empty);
        }

        #endregion

        #region Access Methods

        /// <summary>
        /// Returns true iff the back primer region is set.
        /// </summary>
        public bool IsReversePCRPrimerRegionSet
        {
            get { return (ReversePCRPrimerRegion != null && !ReversePCRPrimerRegion.IsEmpty); }
        }

        /// <summary>
        /// Returns true iff the forward primer region is set.
        /// </summary>
        public bool IsForwardPCRPrimerRegionSet
        {
            get { return (ForwardPCRPrimerRegion != null && !ForwardPCRPrimerRegion.IsEmpty); }
        }

        /// <summary>
        /// Returns true if the target region is set.
        /// </summary>
        public bool IsTargetRegionSet
        {
            get { return (TargetRegion != null && !TargetRegion.IsEmpty); }
        }

        /// <summary>
        /// Sets/gets the polymorphisms according to the given xml.
        /// </summary>
        /// <returns>The corresponding xml string.</returns>
        public string Xml
        {
            get { return template.Xml; }
            set {
                template.Xml = value;
                SetPolymorphisms();
            }
        }

        /// <summary>
        /// Returns the target region.
        /// </summary>
        public Region TargetRegion
        {
            get
            {
                return this.targetRegion;
            }
            set {
                if (value != null)
                {
                    // A negative start is clamped to 0, and a length running past the preferred
                    // sequence is cut to end there; e.g. start 90 with length 20 on 100 bases
                    // becomes length 10.
                    int start = (value.Start >= 0) ? value.Start : 0;
                    int length = (start + value.Length <= Preferred.Length) ? value.Length : Preferred.Length - start;
                    int end = start + length;

                    // make sure no overlap with primer region
                    if (!value.IsEmpty)
                    {
                        // Target must lie fully between the primers: its start at or after the
                        // forward end and its end at or before the reverse start.
                        if (!ForwardPCRPrimerRegion.IsEmpty && start < ForwardPCRPrimerRegion.End)
                            throw new PyroException("Target region has to be set downstream of forward PCR region");
                        if (!ReversePCRPrimerRegion.IsEmpty && end > ReversePCRPrimerRegion.Start)
                            throw new PyroException("Target region has to be set upstream of reverse PCR region");
                    }

                    // The existing Region instance is changed in place, so anyone holding a
                    // reference to TargetRegion sees the new values.
                    targetRegion.Start = start;
                    targetRegion.Length = length;

                    if (template.TargetRegion != null)
                    {
                        template.TargetRegion.Start = start;
                        template.TargetRegion.Length = length;
                    }
                    else
                        template.TargetRegion = new Region(start, length);

                    // The list of polymorphism names inside the target depends on the region, so
                    // it is rebuilt before listeners are told.
                    UpdatePolynames();
                    if (null != TargetRegionChanged) TargetRegionChanged(this, EventArgs.Empty);
                }
                else
                    throw new PyroException("Target region cannot be set to null");
            }
        }

        /// <summary>
        /// Returns a list of the polynames included in the target region.
        /// </summary>
        public string PolyNames
        {
            get
            {
                return this.polyNames;
            }
            set
            {
                this.polyNames = value;
            }
        }

        /// <summary>
        /// Returns the forward PCR primer region.
        /// </summary>
        public Region ForwardPCRPrimerRegion
        {
            get
            {
                return this.forwardPCRPrimerRegion;
            }
            set {
                if (value != null)
                {
                    int start = (value.Start >= 0) ? value.Start : 0;
                    int length = (start + value.Length <= Preferred.Length) ? value.Length : Preferred.Length - start;

                    // make sure no overlap with target region
                    if (!value.IsEmpty && !TargetRegion.IsEmpty && start + length > TargetRegion.Start)
                        throw new PyroException("Forward PCR region has to be set upstream of target region");

                    forwardPCRPrimerRegion.Start = start;
                    forwardPCRPrimerRegion.Length = length;

                    if (null != ForwardPCRPrimerRegionChanged) ForwardPCRPrimerRegionChanged(this, EventArgs.Empty);
                }
                else
                    throw new PyroException("Forward PCR region cannot be set to null");
            }
        }

        /// <summary>
        /// Returns the reverse PCR primer region.
        /// </summary>
        public Region ReversePCRPrimerRegion
        {
            get
            {
                return this.reversePCRPrimerRegion;
            }
            set {
                if (value != null)
                {
                    int start = (value.Start >= 0) ? value.Start : 0;
                    int length = (start + value.Length <= Preferred.Length) ? value.Length : Preferred.Length - start;

                    // make sure no overlap with target region
                    if (!value.IsEmpty && !TargetRegion.IsEmpty && start < TargetRegion.End)
                        throw new PyroException("Reverse PCR region has to be set downstream of target region");

                    reversePCRPrimerRegion.Start = start;
                    reversePCRPrimerRegion.Length = length;

                    if (null != ReversePCRPrimerRegionChanged) ReversePCRPrimerRegionChanged(this, EventArgs.Empty);
                }
                else
                    throw new PyroException("Reverse PCR region cannot be set to null");
            }
        }

        /// <summary>
        /// Returns the preferred sequence.
        /// </summary>
        public string Preferred
        {
            get
            {
                return template.ToString();
            }
        }

        /// <summary>
        /// Returns the representation of the template (Polymorphisms in arbitrary format).
        /// </summary>
        public string Representation
        {
            get { return template.Representation; }
        }
        /// <summary>
        /// Returns the template.
        /// </summary>
        public Template TemplateSequence
        {
            get { return template; }
        }
        /// <summary>
        /// Returns the template in IUPAC format ("PreferredA(allele1/allele2)PreferredB").
        /// </summary>
        public string IUPACRepresentation
        {
            get { return template.ToIUPACString(); }
        }
        #endregion

        #region Private Method

        /// <summary>
        /// Updates the regions (target, primers) according to the length of the polymorphism.
        /// </summary>
        /// <param name="start">Position of the given polymorphism.</param>
        /// <param name="length">Length of the polymorphism before the change.</param>
        /// <param name="repr">Representation of the polymorphism after the change.</param>
        private void AdjustRegions(int start, int length, string repr)
        {
            // The replacement is parsed so its preferred length, not its raw text length, is used
            // for the shift; "(A/GG)" counts as its preferred allele.
            Template poly = new Template(repr);
            int preferredLength = poly.ToString().Length;
            int lengthDiff = preferredLength - length;    // length difference after and before change

            ChangeRegions(start, lengthDiff);
        }

        /// <summary>
        /// Shifts or resizes the target and primer regions after a polymorphism at polyStart
        /// changed the preferred length by lengthDiff. A change before a region moves its start; a
        /// change inside a region alters its length.
        /// </summary>
        private void ChangeRegions(int polyStart, int lengthDiff)
        {

            // check whether the polymorphism is within either the target or one of the primer regions
            bool targetRegionChanged = false;
            bool reversePcrRegionChanged = false;
            bool forwardPcrRegionChanged = false;

            // check if polymorphism is upstream of the forward pcr region
            if (polyStart < this.ForwardPCRPrimerRegion.Start)
            {
                // update the forward pcr region
                this.ForwardPCRPrimerRegion.Start += lengthDiff;
                this.ReversePCRPrimerRegion.Start += lengthDiff;
                forwardPcrRegionChanged = true;
                reversePcrRegionChanged = true;
            }

            // see if changes lie within the forward region
            if (polyStart >= this.ForwardPCRPrimerRegion.Start &&
                polyStart < this.ForwardPCRPrimerRegion.End)
            {
                // update the forward pcr region
                this.ForwardPCRPrimerRegion.Length += lengthDiff;
                this.ReversePCRPrimerRegion.Start += lengthDiff;
                forwardPcrRegionChanged = true;
                reversePcrRegionChanged = true;
            }

            // check if polymorphism is upstream of the target region
            if (polyStart < this.targetRegion.Start)
            {
                this.targetRegion.Start += lengthDiff;
                targetRegionChanged = true;
            }

            // check if polymorphism is witin the target region
            if (polyStart == this.targetRegion.Start ||
                (polyStart > this.targetRegion.Start && polyStart < this.targetRegion.End))
            {
                this.targetRegion.Length += lengthDiff;
                targetRegionChanged = true;
            }

            // check if polymorphism is upstream of the reverse pcr region
            if (polyStart >= this.ForwardPCRPrimerRegion.End &&
                polyStart < this.reversePCRPrimerRegion.Start)
            {
                this.reversePCRPrimerRegion.Start += lengthDiff;
                reversePcrRegionChanged = true;
            }

            // check if polymorphism is within the back pcr region
            if (polyStart >= this.reversePCRPrimerRegion.Start &&
                polyStart < this.reversePCRPrimerRegion.End)
            {
                this.reversePCRPrimerRegion.Length += lengthDiff;
                reversePcrRegionChanged = true;
            }

            // trigger regionChanged events
            if (targetRegionChanged)
            {
                if (null != TargetRegionChanged) TargetRegionChanged(this, EventArgs.Empty);
            }
            if (reversePcrRegionChanged)
            {
                if (null != ReversePCRPrimerRegionChanged) ReversePCRPrimerRegionChanged(this, EventArgs.Empty);
            }
            if (forwardPcrRegionChanged)
            {
                if (null != ForwardPCRPrimerRegionChanged) ForwardPCRPrimerRegionChanged(this, EventArgs.Empty);
            }
            // Writes the shared target Region object back to the template so both hold the same
            // start and length after the shift.
            this.template.TargetRegion = this.targetRegion;
            if (PreferredAllelesChanged != null) PreferredAllelesChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Reverses targetscope and primer Regions
        /// </summary>
		public void ReverseRegions()
		{
			// Clones are needed because the setters below write into the existing Region objects
			// instead of replacing them.
			Region frontTargetBackup = this.targetRegion.Clone();
			Region pcrBackBackup = this.reversePCRPrimerRegion.Clone();
			Region pcrFrontBackup = this.forwardPCRPrimerRegion.Clone();

			// All regions are cleared first so the overlap checks in the setters do not reject the
			// mirrored positions against stale ones.
			this.TargetRegion = Region.Empty;
			this.ForwardPCRPrimerRegion = Region.Empty;
			this.ReversePCRPrimerRegion = Region.Empty;

			// re-set regions
			if (frontTargetBackup != null && !frontTargetBackup.IsEmpty)
                this.TargetRegion = new Region(this.Preferred.Length - frontTargetBackup.End, frontTargetBackup.Length);
			// The forward and reverse primers swap roles when the strand is reversed.
			if (pcrFrontBackup != null && !pcrFrontBackup.IsEmpty)
                this.ReversePCRPrimerRegion = new Region(this.Preferred.Length - pcrFrontBackup.End, pcrFrontBackup.Length);
			if (pcrBackBackup != null && !pcrBackBackup.IsEmpty)
                this.ForwardPCRPrimerRegion = new Region(this.Preferred.Length - pcrBackBackup.End, pcrBackBackup.Length);
		}

        /// <summary>
        /// Searches a not yet used name by adding an integer counter to the given nameStem.
        /// </summary>
        /// <param name="sequences">Sequences that are already handled with.</param>
        /// <param name="isUnknownSequence">Specifies whether name for unknown sequence shall be created.</param>
        /// <param name="nameStem">The name used as basis for adding appropriate counter.</param>
        /// <returns>Next free polymorphism name.</returns>
        public string NextFreeDefaultPolyName(List<Subsequence> sequences, bool isUnknownSequence, string nameStem)
        {
            // Names are numbered from 1 upward, and the first number not already used by a name of
            // the same kind is returned; with Position1 and Position3 taken, the result is
            // Position2.
            int counter = 0;
            ArrayList polyNames = new ArrayList();
            foreach (Subsequence seq in sequences)
            {
                // Unknown sequences and ordinary polymorphisms are numbered separately, so each
                // kind can use the same counter values.
                if (isUnknownSequence)
                {
                    // test whether it is an unknown sequence
                    if (seq is UnknownSequence)
                    {
                        polyNames.Add(seq.Name);
                    }
                }
                else
                {
                    // test whether it is not an unknown sequence
                    if (seq is Polymorphism && !(seq is UnknownSequence))
                    {
                        polyNames.Add(seq.Name);
                    }
                }
            }

            bool nameTaken = true;
            while (nameTaken)
            {
                counter++;

                string possibleName = nameStem + counter.ToString();
                nameTaken = false;

                foreach (string name in polyNames)
                {
                    if ((name != null) && (possibleName == name))
                    {
                        nameTaken = true;
                        break;
                    }
                }
            }

            return (nameStem + counter.ToString());
        }

        /// <summary>
        /// Determins whether the given string is a default polymorphism name or not
        /// </summary>
        /// <param name="polyName"></param>
        /// <returns></returns>
        public static bool IsDefaultName(string polyName)
        {
            // Matches names such as Position12 exactly; Position alone or Position1a does not
            // count as a default name.
            return Regex.IsMatch(polyName, "^" + DEF_POLYNAME + @"\d+$");
        }

		/// <summary>
		/// Fills the collection with the polymorphisms of the preferred sequence.
		/// </summary>
		private void SetPolymorphisms()
		{
            // cleanup event handlers and other stuff
            foreach (CPolymorphism poly in this.polymorphisms)
            {
                poly.PreferredAlleleChanged -= OnPreferredAlleleChanged;
            }
            this.unknownSequences.Clear();
            this.polymorphisms.Clear();

            List<Subsequence> subSequences = this.template.Subsequences;
            foreach (Subsequence seq in subSequences)
			{
                if (seq is Polymorphism)
                {
                    CPolymorphism newPoly = new CPolymorphism(seq as Polymorphism);
                    // Unknown sequences are listed among the polymorphisms but get no
                    // preferred-allele handler, so they never move the regions.
                    if (seq is UnknownSequence)
                    {
                        if (newPoly.Name == null)
                        {
                            // Every unknown sequence must have a name!
                            newPoly.Name = NextFreeDefaultPolyName(subSequences, true, "UnknownSeq");
                        }
                        newPoly.NameChanged += OnPolyNameChanged;
                        this.polymorphisms.Add(newPoly);
                        this.unknownSequences.Add((seq as UnknownSequence));
                    }
                    else
                    {
                        if (newPoly.Name == null)
                        {
                            // Every polymorphism must have a name!
                            newPoly.Name = NextFreeDefaultPolyName(subSequences, false, DEF_POLYNAME);
                        }
                        newPoly.PreferredAlleleChanged += OnPreferredAlleleChanged;
                        newPoly.NameChanged += OnPolyNameChanged;
                        this.polymorphisms.Add(newPoly);
                    }
                }
			}
		}

        /// <summary>
        /// Returns the polymorphism collection.
        /// </summary>
        /// <returns>The polymorphism collection.</returns>
		public CPolymorphismCollection GetPolymorphisms()
		{
			return this.polymorphisms;
		}

         /// <summary>
        /// Returns a list of all unknown sequences.
        /// </summary>
        /// <returns>A list of all unknown sequences.</returns>
		public List<UnknownSequence> UnknownSequences
		{
			get { return this.unknownSequences; }
		}

		/// <summary>
		/// Only named, non-default polymorphisms are copied. On the lower strand the position is
		/// mirrored as length - pos - 1, e.g. position 5 of 100 matches source position 94. Returns
		/// true on the first match.
		/// </summary>
		public bool CopyPolymorphismNameFrom(CPolymorphism sourcePoly, bool isLowerStrand)
		{
            if (!IsDefaultName(sourcePoly.Name))
            {
                foreach (CPolymorphism poly in this.GetPolymorphisms())
                {
                    int destPos = poly.Position;

                    if (isLowerStrand)
                    {
                        destPos = this.template.Length - destPos - 1;
                    }

                    if (sourcePoly.Position == destPos)
                    {
                        poly.Name = sourcePoly.Name;
                        poly.Polymorphism.SelectedAllele = sourcePoly.Polymorphism.SelectedAllele;
                        return true;
                    }
                }
            }
            return false;
		}

        /// <summary>
        /// Copy polymorphisms to this sequence with their name and sets the appropriate preferred allele.
        /// <param name="sourceSequence">Source sequence.</param>
        /// <param name="isLowerStrand">Is source sequence lower strand?</param>
        /// </summary>
		public void CopyPolymorphisms(CSequence sourceSequence, bool isLowerStrand)
		{
            try
            {
                // The counter is increased during the copy and decreased in finally so it stays
                // balanced when a copy throws.
                _suppressOnPolyNameChange++;

                // foreach polymorphism of sourceSequence
                foreach (CPolymorphism sourcePoly in sourceSequence.GetPolymorphisms())
                {
                    // Copy polymorphism name and preferred allele
                    this.CopyPolymorphismNameFrom(sourcePoly, isLowerStrand);
                }
            }
            finally
            {
                _suppressOnPolyNameChange--;
            }
		}

        /// <summary>
        /// Lists the names of the polymorphisms within the target region
        /// </summary>
        private void UpdatePolynames()
        {
            if (this.TargetRegion != null)
            {
                int targetRegionStart = this.TargetRegion.Start;
                int targetRegionLength = this.TargetRegion.Length;

                ICollection polys = this.GetPolymorphisms();

                this.polyNames = String.Empty;
                foreach (CPolymorphism poly in polys)
                {
                    int polyStart = poly.Position;
                    int polyLength = poly.Representation.Length;
                    // A polymorphism counts as inside the target only by its start position; its
                    // length is not considered.
                    if (polyStart >= targetRegionStart && polyStart < (targetRegionStart + targetRegionLength))
                    {
                        if (this.polyNames.Length > 0)
                        {
                            this.polyNames += ", ";
                        }
                        this.polyNames += poly.Name;
                    }
                }
            }
            else
            {
                this.polyNames = String.Empty;
            }
        }

        /// <summary>
        /// Adjusts the regions when the preferred allele of a polymorphism changes.
        /// </summary>
        private void OnPreferredAlleleChanged(CPolymorphism polymorphism, EventArgs e)
        {
            PreferredAlleleChangedEventArgs args = e as PreferredAlleleChangedEventArgs;
            if (args != null)
            {
                // Positions are recomputed before the regions shift, so the polymorphism position
                // used below reflects the new allele.
                this.template.ResetPositions();
                int lengthDiff = args.getLengthDifference();
                ChangeRegions(polymorphism.Position, lengthDiff);
            }
        }

        /// <summary>
        /// Updates the polymorphism names of the target region and forwards the name change.
        /// </summary>
        private void OnPolyNameChanged(CPolymorphism polymorphism, EventArgs e)
        {
            UpdatePolynames();
            if (PolymorphismNameChanged != null)
                PolymorphismNameChanged(this, new PolymorphismNameChangedEventArgs(polymorphism));
        }
        #endregion

        #region CpG transformation

        private static CpGTransformationTree transRules = new CpGTransformationTree();

        /// <summary>
        /// A sequence that contains no upper-case C is treated as possibly bisulfite converted;
        /// null or empty input never counts.
        /// </summary>
        public static bool IsPossiblyConverted(string sequence)
        {
            if (sequence == null || sequence == "") return false;

            return !sequence.Contains("C");
        }


        /// <summary>
        /// Transforms a sequence according to CpG transformation rules
        /// </summary>
        /// <param name="sequence"></param>
        /// <returns></returns>
        public static string CpGTransform(string sequence)
        {
            string subsequence;
            string transformedSequence = "";

            // Each round consumes exactly as many input characters as the emitted piece is long,
            // so the loop always advances by at least one character and ends.
            while (sequence.Length > 0)
            {
                subsequence = CpGTransformSubsequence(sequence, transRules);

                //if empty then not deterministic (because of character swimming)
                if (subsequence == "")
                {
                    //just forward the character
                    subsequence = sequence.Substring(0, 1);
                }

                transformedSequence += subsequence;
                sequence = sequence.Substring(subsequence.Length);
            }

            return transformedSequence;
        }

        /// <summary>
        /// Walks the rule tree one input character at a time and returns the result of the longest
        /// rule that matches from the start of the sequence, or "" when no rule applies. For "CGA"
        /// the path C then G yields "YG"; for "CA" only C matches and yields "T".
        /// </summary>
        private static string CpGTransformSubsequence(string sequence, CpGTransformationTree currentTransRule)
        {
            // Input used up: the node reached so far decides, and its result is "" if it is only
            // an inner node with no rule of its own.
            if (sequence == "")
            {
                return currentTransRule.RuleResult;
            }

            char seqPrefix = sequence[0];
            string restSequence = sequence.Substring(1);

            CpGTransformationTree rule = currentTransRule.FindRule(seqPrefix);

            if (rule == null)
            {
                //Rule not found, check if character is SNP
                if (IsSNP(seqPrefix))
                {
                    return TransformSNP(seqPrefix, restSequence, currentTransRule);
                }
                else
                {
                    return currentTransRule.RuleResult;
                }
            }
            else
            {
                string result = CpGTransformSubsequence(restSequence, rule);
                // The deeper match produced nothing, so fall back to the shorter rule ending at
                // this node; e.g. "CA" fails at G and falls back to C -> T.
                if (result == "")
                {
                    //try to return overwriting rules
                    return currentTransRule.RuleResult;
                }
                return result;
            }
        }

        private static bool IsSNP(char baseChar)
        {
            return Sequence.IUPACBases.IndexOf(baseChar) != -1;
        }

        /// <summary>
        /// Expands an ambiguity code into its alleles, transforms each allele together with the
        /// rest of the sequence, then merges the results position by position back into IUPAC
        /// codes. Only the shortest result length is kept, because beyond it the alleles may have
        /// consumed different amounts of input.
        /// </summary>
        private static string TransformSNP(char seqPrefix, string restSequence, CpGTransformationTree currentTransRule)
        {
            char[] snpChars = GetSNPAlleles(seqPrefix);
            string[] transformedAlleleStrands = new string[snpChars.Length];

            string convertedSequence = "";

            //smallest returned sequence string (SNPs can be handled deterministically up to smallest returned length) 
            int smallestReturnedLength = int.MaxValue;


            //for each allele start in convert subsequence
            for (int i = 0; i < snpChars.Length; i++)
            {
                //trasform subsequent alleles (recursively)
                transformedAlleleStrands[i] = CpGTransformSubsequence(snpChars[i] + restSequence, currentTransRule);

                // An empty result means no rule matched for this allele, so it stands for itself
                // unchanged, which keeps every strand at least one character long.
                if (transformedAlleleStrands[i] == "")
                {
                    //replace not calculated strand representations with original non-transformed allele
                    transformedAlleleStrands[i] = snpChars[i].ToString();
                }

                if (transformedAlleleStrands[i].Length < smallestReturnedLength)
                {
                    smallestReturnedLength = transformedAlleleStrands[i].Length;
                }
            }

            //compound transformed subsequent alleles
            //ignore subsequent alleles having not the smallest result length
            for (int partnerIndex = 0; partnerIndex < smallestReturnedLength; partnerIndex++)
            {
                //check nucleotides of subsequent strands at index position

                string alleles = "";

                for (int strandIndex = 0; strandIndex < transformedAlleleStrands.Length; strandIndex++)
                {
                    //check whether char is SNP or not
                    char subsequentChar = transformedAlleleStrands[strandIndex][partnerIndex];

                    if (IsSNP(subsequentChar))
                    {
                        //sort all found alleles into all alleles result array
                        foreach (char subsequentAllele in GetSNPAlleles(subsequentChar))
                        {
                            alleles = AddAllele(alleles, subsequentAllele);
                        }
                    }
                    else
                    {
                        alleles = AddAllele(alleles, subsequentChar);
                    }
                }

                // A single collected allele is written as a plain base; several are folded back
                // into one IUPAC code.
                if (alleles.Length == 1)
                {
                    convertedSequence += alleles;
                }
                else
                {
                    convertedSequence += SNP.ToIUPAC(alleles);
                }
            }

            return convertedSequence;
        }

        private static string AddAllele(string alleles, char newAllele)
        {
            //insert to result list

            if (alleles == "")
            {
                return newAllele.ToString();
            }

            int searchPos = 0;
            while (searchPos < alleles.Length && alleles[searchPos] > newAllele)
            {
                // The list is kept as sorted single characters joined by "/", so only even indexes
                // hold alleles; stepping by 2 skips the separators. Alleles are ordered descending
                // by char code, e.g. adding 'C' to "T/G" gives "T/G/C".
                searchPos += 2; //because schema is A/B/C/...
            }

            // When the new allele is smaller than every entry the loop stops at alleles.Length +
            // 1, one past the end, so this branch appends; a length of exactly alleles.Length
            // cannot occur because the loop moves in steps of 2 from 0 over an odd-length string.
            if (searchPos > alleles.Length)
            {
                //search ran past the end of the list
                return alleles + "/" + newAllele; //append
            }
            else if (alleles[searchPos] == newAllele)
            {
                //already inserted (string used for result list is alphabetically sorted)
                return alleles;
            }
            else
            {
                //found valid position for insert
                return alleles.Substring(0, searchPos) + newAllele + "/" + alleles.Substring(searchPos);
            }
        }

        private static char[] GetSNPAlleles(char iupacChar)
        {
            string[] alleles = SNP.ToSlashed(iupacChar.ToString()).Split('/');

            char[] resultChars = new char[alleles.Length];

            for (int i = 0; i < alleles.Length; i++)
            {
                resultChars[i] = alleles[i][0];
            }

            return resultChars;
        }


        /// <summary>
        /// Prefix tree of conversion rules: each node keys on one base, and a non-empty RuleResult
        /// marks the end of a rule. The shared static instance is built once and never changed
        /// after construction.
        /// </summary>
        private class CpGTransformationTree
        {
            private char rule;
            private string ruleResult;

            private List<CpGTransformationTree> childTrees;

            public CpGTransformationTree()
            {
                this.ruleResult = "";
                this.childTrees = new List<CpGTransformationTree>();

                // C becomes T everywhere except in a CpG, where the C stays methylation-dependent
                // and is written as Y (C or T).
                AddRule("C", "T");
                AddRule("CG", "YG");
            }

            private CpGTransformationTree(char rule)
            {
                this.rule = rule;
                this.ruleResult = "";
                this.childTrees = new List<CpGTransformationTree>();
            }

            public string RuleResult
            {
                get { return ruleResult; }
            }
            

            /// <summary>
            /// Adds a rule by descending one character at a time, creating child nodes as needed,
            /// and stores the result on the node for the last character.
            /// </summary>
            private void AddRule(string left, string ruleResult)
            {
                if (left.Length == 0)
                {
                    this.ruleResult = ruleResult;
                    return;
                }

                CpGTransformationTree childTree = FindRule(left[0]);
                if (childTree == null)
                {
                    childTree = new CpGTransformationTree(left[0]);
                    childTrees.Add(childTree);
                }

                childTree.AddRule(left.Substring(1), ruleResult);
            }

            public CpGTransformationTree FindRule(char baseChar)
            {
                foreach (CpGTransformationTree rule in childTrees)
                {
                    if (rule.rule == baseChar)
                    {
                        return rule;
                    }
                }

                return null;
            }
        }
        #endregion
    }
}
