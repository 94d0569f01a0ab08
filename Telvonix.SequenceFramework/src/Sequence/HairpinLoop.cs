using System;
using Telvonix.SequenceFramework.Analysis;
using System.Xml;

namespace Telvonix.SequenceFramework.Sequence
{
    /// <summary>
    /// A hairpin formed by folding a sequence back on itself at a loop position; sorting puts the
    /// highest penalty first.
    /// </summary>
    public class HairpinLoop : System.IComparable, ITestCase
    {
        private double penalty;

        private int annealingMaxLength;

        private int loopPosition;
        private string sequence;
        private string upperStrand;
        private string lowerStrand;
        private string turn;
        private int loopSize;
        private Annealing annealing;

        private IPenalizing analysisStep;


        public virtual Annealing Annealing
        {
            get { return annealing; }
        }


        public virtual int LoopSize
        {
            get { return loopSize; }
        }


        public virtual int Matches
        {
            get { return annealing.Matches; }
        }


        /// <summary>
        /// The number of bases that match at the end of a chain and form
        /// strong bonds
        /// </summary>
        public virtual int EndMatches
        {
            get
            {
                int endMatches = 0;

                BondsArray bonds = annealing.Bonds;

                // Counts the leading run of true bonds; zero when there are no bonds or the first
                // position is unbonded.
                if ( bonds.Length > 0 && bonds[0] )
                {
                    endMatches = bonds.IndexOf(false);

                    // No false bond means every position is bonded, so the whole array counts.
                    if ( endMatches == -1 )
                    {
                        endMatches = bonds.LastIndexOf(true) + 1;
                    }
                }

                return endMatches;
            }
        }


        public virtual int ThreePrimeOverhang
        {
            get
            {
                // A negative loop position is read as a 3' overhang, a positive one as a 5'
                // overhang.
                return -loopPosition;
            }
        }


        public virtual int FivePrimeOverhang
        {
            get
            {
                return loopPosition;
            }
        }


        public virtual bool BluntEnds
        {
            get
            {
                return loopPosition == 0;
            }
        }


        public virtual double Penalty
        {
            get { return penalty; }
            set { penalty = value; }
        }


        public HairpinLoop()
        {}

        /// <summary>
        /// Strands must be built before the annealing, and the annealing before the loop size,
        /// because each step reads the previous fields; penalizing comes last.
        /// </summary>
        public HairpinLoop(string sequence, int loopPosition, int annealingMaxLength, IPenalizing analysisStep)
        {
            this.sequence = sequence;
            this.loopPosition = loopPosition;
            this.annealingMaxLength = annealingMaxLength;
            this.analysisStep = analysisStep;

            CalculateStrands();
            CreateAnnealing();
            CalculateLoopSize();

            analysisStep.Penalize(this);
        }


        private void CalculateStrands()
        {
            // Take into account that the turn contains at least 5 bases, but if the 
            // total number of bases is even, the number of bases of the turn must be even, so it has to be 6
            int turnLength = ((sequence.Length+loopPosition)%2 == 0 ? 6 : 5); 

            // Look for the lower and upper strands plus the turn
            upperStrand = sequence.Substring(0, (sequence.Length+loopPosition-turnLength)/2);
            turn        = sequence.Substring(upperStrand.Length, turnLength);
            // The lower strand is reversed so both strands run in the same direction for the
            // annealing.
            lowerStrand = Sequence.GetReverseSequence(sequence.Substring(upperStrand.Length+turnLength));
            
            // At great loop positions the lower strand may be shorter than the default
            // annealingMaxLength
            if ( lowerStrand.Length < annealingMaxLength )
                annealingMaxLength = lowerStrand.Length;
        }


        private void CreateAnnealing()
        {
            annealing = new Annealing(upperStrand, lowerStrand, loopPosition, annealingMaxLength, true);
            annealing.FilterSingleFivePrimeBonds();
        }


        private void CalculateLoopSize()
        {
            // Bonds after the last true one are not counted as paired, so trailing mismatches add
            // to the loop.
            int bondsCount = annealing.Bonds.LastIndexOf(true) +1;

            // Each paired position uses two bases, one per strand. Example: length 30, position 2,
            // 8 bonds gives 30 - 2 - 16 = 12.
            loopSize = sequence.Length - Math.Abs(loopPosition) - 2*bondsCount;
        }


        /// ***************************************
        /// <summary>	
        /// Compare two hairpin loops
        /// </summary>
        /// <param name="o">Hairpin loop to compare to</param>
        /// <returns>
        /// 1 If this hairpin loop is greater than the hairpin loop to compare to
        /// -1 If this hairpin loop is lower than the hairpin loop to compare to
        /// 0 If this hairpin loop is equal to the hairpin loop to compare to
        /// </returns>
        /// ***************************************
        public int CompareTo(object o)
		{
			// Higher penalty sorts first; on equal penalty the larger loop sorts first. Throws if
			// the object is not a HairpinLoop.
			HairpinLoop hl = (HairpinLoop) o;
			
			if ( hl.Penalty < this.Penalty )
                return -1;
			else if ( hl.Penalty == this.Penalty )
			{
                if ( hl.LoopSize < this.LoopSize )
	                return 1;
	            else if ( hl.LoopSize > this.LoopSize )
	                return -1;
	            else
                    return 0;
			}
			else
                return 1;
		}


        public override string ToString()
        {
            return ToString(false, false);
        }


        public string ToString(bool reverse, bool isTemplate)
        {
            if ( reverse )
                return ToStringRev(isTemplate);
            else
                return ToStringFwd(isTemplate);
        }


        public string ToStringRev(bool isTemplate)
        {
            string upperEndLabel = " -3'";
            // By default biotyn is not included in primers. 
            string lowerEndLabel = " -5'"; 

            // This is because biotyn labelled strands are to be used as templates.
            if ( isTemplate ) 
                lowerEndLabel = " -Biotin-5'";
            
            // Take into account that the turn contains at least 5 bases, but if the 
            // total number of bases is even, the number of bases of the turn must be even, so it has to be 6
            string  upperTurnBases,
                    lowerTurnBases,
                    loopText;

            // A six-base turn is drawn with three bases on each strand and a bracket at the fold;
            // a five-base turn puts its middle base at the fold.
            if ( turn.Length == 6 )
            {
                upperTurnBases = turn.Substring(3);
                loopText = "(";
                lowerTurnBases = Sequence.GetReverseSequence(turn.Substring(0,3));
            }
            else
            {
                upperTurnBases = turn.Substring(3);
                loopText = turn.Substring(2,1);
                lowerTurnBases = Sequence.GetReverseSequence(turn.Substring(0,2));
            }

            // The bonds count is fine if the loop position is 0
            // I must move it some spaces if we are considering the loop
            // position, and if we have a big loop I must clip it
            string bondsText = Annealing.Bonds.ReverseSequence.ToString();

            // Pads the bond marks so they line up under the shorter strand plus the turn bases
            // drawn on that row.
            bondsText = bondsText.PadLeft(Math.Min(upperStrand.Length, lowerStrand.Length) + (turn.Length == 6? 3 : 2));
            
            string lowerStrandToPrint = Sequence.GetReverseSequence(lowerStrand);
            string upperStrandToPrint = Sequence.GetReverseSequence(upperStrand);

            // Very large loops are shortened from the loop end and marked with "..."; the bond row
            // is cut by the same amount less the marker width so columns stay aligned.
            if ( loopSize > 40+turn.Length )
            {
                // Example: loop 60 with a six-base turn gives (60 - 34)/2 = 13 bases clipped from
                // each strand.
                int clip = (loopSize - (40 - turn.Length))/2;

                lowerStrandToPrint = "..." + lowerStrandToPrint.Substring(clip);
                upperStrandToPrint = "..." + upperStrandToPrint.Substring(clip);
                bondsText   = bondsText.Substring(clip-"...".Length);
            }

            // Long strands are also cut at the far end to at most 40 plus the bond count.
            if ( lowerStrandToPrint.Length > (40 + Annealing.Bonds.Length) )
                lowerStrandToPrint = lowerStrandToPrint.Substring(0, 40+Annealing.Bonds.Length) + "...";

            if ( upperStrandToPrint.Length > (40 + Annealing.Bonds.Length) )
                upperStrandToPrint = upperStrandToPrint.Substring(0, 40+Annealing.Bonds.Length) + "...";

            string upperStrandText = " " + upperTurnBases        + lowerStrandToPrint + upperEndLabel;
            string text = loopText + bondsText;
            string lowerStrandText = " " + lowerTurnBases + upperStrandToPrint + lowerEndLabel;

            return upperStrandText + "\n" + text + "\n" + lowerStrandText;

        }


        public string ToStringFwd(bool isTemplate)
        {
            string upperEndLabel = "5'- ";
            // By default biotyn is not included in primers. 
            if ( isTemplate ) // This is because biotyn labelled strands are to be used as templates.
                upperEndLabel = "5'-Biotin- ";
            
            string lowerEndLabel = "3'- ";

            // Take into account that the turn contains at least 5 bases, but if the 
            // total number of bases is even, the number of bases of the turn must be even, so it has to be 6
            string  upperTurnBases, 
                    lowerTurnBases,
                    loopText;

            if ( turn.Length == 6 )
            {
                upperTurnBases = turn.Substring(0,3).ToString();
                loopText = ")";
                lowerTurnBases = Sequence.GetReverseSequence(turn.Substring(3));
            }
            else
            {
                upperTurnBases = turn.Substring(0,2).ToString();
                loopText = turn.Substring(2,1).ToString();
                // Both turn lengths give the lower row the bases from index 3 on, so a five-base
                // turn shows two bases there and a six-base turn three.
                lowerTurnBases = Sequence.GetReverseSequence(turn.Substring(3));
            }

            // If the primer is big it should be clipped
            string   upperStrandToPrint = upperStrand;
            string   lowerStrandToPrint = lowerStrand;

            if ( loopSize > 40+turn.Length )
            {
                int clip = (loopSize - (40 - turn.Length))/2;

                // In the forward drawing clipping removes bases next to the turn, the opposite end
                // from the reverse drawing.
                upperStrandToPrint = upperStrand.Substring(0,upperStrand.Length-clip) + "...";
                lowerStrandToPrint = lowerStrand.Substring(0,lowerStrand.Length-clip) + "...";
            }

            upperStrandToPrint = upperStrandToPrint + upperTurnBases;
            lowerStrandToPrint = lowerStrandToPrint + lowerTurnBases;

            if ( upperStrandToPrint.Length > (40 + Annealing.Bonds.Length) )
                upperStrandToPrint = "..." + upperStrandToPrint.Substring(upperStrandToPrint.Length - (40 + Annealing.Bonds.Length));

            string bondsText = Annealing.Bonds.ToString();

            // The bonds count is fine if the loop position is 0
            // I must move it some spaces if we are considering the loop
            // position
            // I shift to the right in order also to write the ' ' which 
            // appear when writing the first end five bases
            if ( loopPosition >= 0 )
                bondsText = bondsText.PadLeft(bondsText.Length + upperStrandToPrint.Length - lowerStrandToPrint.Length + upperEndLabel.Length);
            else
                bondsText = bondsText.PadLeft(bondsText.Length + lowerStrandToPrint.Length - upperStrandToPrint.Length + lowerEndLabel.Length);

            upperStrandToPrint = upperEndLabel + upperStrandToPrint;
            lowerStrandToPrint = lowerEndLabel + lowerStrandToPrint;
            
            bondsText = bondsText.PadRight(Math.Max(upperStrandToPrint.Length,lowerStrandToPrint.Length)) + loopText;

            // The shorter strand is left-padded so both strands end at the same column next to the
            // turn.
            if ( loopPosition >= 0 )
                lowerStrandToPrint  = lowerStrandToPrint.PadLeft(upperStrandToPrint.Length);
            else
                upperStrandToPrint  = upperStrandToPrint.PadLeft(lowerStrandToPrint.Length);

            return upperStrandToPrint + "\n" + bondsText + "\n" + lowerStrandToPrint;
        }


        /// <summary>
        /// Returns a fixed value for loop sizes 3 to 31 and a banded value above; sizes below 3
        /// throw.
        /// </summary>
        public virtual double LoopSizeDeltaG( int loopSize )
        {
            if ( loopSize < 3 )
                throw new SystemException("Bad loop size");

            double loopDeltaG = 0;
            
            switch (loopSize) 
            {
            case 3:
                loopDeltaG = 5.2;
                break;
            case 4:
                loopDeltaG = 4.5;
                break;
            case 5:
                loopDeltaG = 4.4;
                break;
            case 6:
                loopDeltaG = 4.3;
                break;
            case 7:
                loopDeltaG = 4.1;
                break;
            case 8:
                loopDeltaG = 4.1 ;
                break;
            case 9:
                loopDeltaG = 4.2;
                break;
            case 10:
                loopDeltaG = 4.3;
                break;
            case 11:
                loopDeltaG = 4.5;
                break;
            case 12:
                loopDeltaG = 4.9;
                break;
            case 13:
                loopDeltaG = 5.2;
                break;
            case 14:
                loopDeltaG = 5.6;
                break;
            case 15:
                loopDeltaG = 5.8;
                break;
            case 16:
                loopDeltaG = 6.1;
                break;
            case 17:
                loopDeltaG = 6.4;
                break;
            case 18:
                loopDeltaG = 6.7;
                break;
            case 19:
                loopDeltaG = 6.9;
                break;
            case 20:
                loopDeltaG = 7.1;
                break;
            case 21:
                loopDeltaG = 7.3;
                break;
            case 22:
                loopDeltaG = 7.5;
                break;
            case 23:
                loopDeltaG = 7.7;
                break;
            case 24:
                loopDeltaG = 7.9;
                break;
            case 25:
                loopDeltaG = 8.1;
                break;
            case 26:
                loopDeltaG = 8.3;
                break;
            case 27:
                loopDeltaG = 8.4;
                break;
            case 28:
                loopDeltaG = 8.6;
                break;
            case 29:
                loopDeltaG = 8.8;
                break;
            case 30:
                loopDeltaG = 8.9;
                break;
            case 31:
                loopDeltaG = 9.1;
                break;
            default:
                loopDeltaG = CalcHigherLoopSizeDeltaG( loopSize );
                break;
            }

            return loopDeltaG;
        }


        /// <summary>
        /// Banded values for loops of 32 or more; anything 100 or larger gets 12.3.
        /// </summary>
        private double CalcHigherLoopSizeDeltaG( int loopSize )
        {
            double loopDeltaG = 12.3;

            if ( loopSize < 100 && loopSize >= 90)
                loopDeltaG = 12.2;
            else if ( loopSize < 90 && loopSize >= 80)
                loopDeltaG = 12.1;
            else if ( loopSize < 80 && loopSize >= 70 )
                loopDeltaG = 11.9;
            else if ( loopSize < 70 && loopSize >= 65 )
                loopDeltaG = 11.7;
            else if ( loopSize < 65 && loopSize >= 60 )
                loopDeltaG = 11.5;
            else if ( loopSize < 60 && loopSize >= 55 )
                loopDeltaG = 11.3;
            else if ( loopSize < 55 && loopSize >= 50 )
                loopDeltaG = 11.0;
            else if ( loopSize < 50 && loopSize >= 45 )
                loopDeltaG = 10.6;
            else if ( loopSize < 45 && loopSize >= 40 )
                loopDeltaG = 10.2;
            else if ( loopSize < 40 && loopSize >= 32 )
                loopDeltaG = 9.7;

            return loopDeltaG;
        }


        /// <summary>
        /// Rebuilds a hairpin from a test case without penalizing it, unlike the full constructor.
        /// </summary>
        public void Load(XmlNode xmlTestCase)
        {
            sequence     = xmlTestCase.SelectSingleNode("Sequence").InnerText;
            loopPosition = Int32.Parse(xmlTestCase.SelectSingleNode("LoopPosition").InnerText);
            
            // A missing or unreadable AnnealingMaxLength falls back to the whole sequence length,
            // which CalculateStrands then trims to the lower strand.
            try
            {
                annealingMaxLength = Int32.Parse(xmlTestCase.SelectSingleNode("AnnealingMaxLength").InnerText);
            }
            catch
            {
                annealingMaxLength = sequence.Length;
            }

            CalculateStrands();
            CreateAnnealing();
            CalculateLoopSize();
        }
    }
}
