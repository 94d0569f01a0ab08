/*
 * Wraps an annealing of two sequences with a penalty that an analysis step can set, and orders
 * duplexes by that penalty.
 */
using System;
using Telvonix.SequenceFramework.Analysis;
using System.Xml;

namespace Telvonix.SequenceFramework.Sequence {
    /// <summary>
    /// Combination of two sequences with an Annealing between them.
    /// </summary>
    public class Duplex : System.IComparable, ITestCase {
        /// <summary>
        /// Annealing of both sequences.
        /// </summary>
        private Annealing annealing;

        /// <summary>
        /// Penalty of an Analysis step.
        /// </summary>
        private double penalty;

        public virtual Annealing Annealing {
            get {
                return annealing;
            }
        }

        /// <summary>
        /// Bonds and Matches read through the annealing, so they throw NullReferenceException on a
        /// duplex built with the empty constructor before Load.
        /// </summary>
        public BondsArray Bonds {
            get {
                return annealing.Bonds;
            }
        }
        public int Matches {
            get {
                return annealing.Matches;
            }
        }

        public double Penalty {
            get {
                return penalty;
            }
            set {
                penalty = value;
            }
        }

        public Duplex() {
        }

        public Duplex( Annealing annealing ) {
            this.annealing = annealing;
        }

        /// <summary>
        /// The annealing is stored before the duplex is handed to the step's Penalize, so the step
        /// sees it set.
        /// </summary>
        public Duplex( Annealing annealing, IPenalizing analysisStep ) {
            this.annealing = annealing;
            analysisStep.Penalize( this );
        }

        #region Overrides

        /// <summary>
        /// Sorts in descending order: higher penalty first, then more matches. E.g. a penalty of 3
        /// against 5 returns 1, placing this after the other. A non-Duplex argument fails the cast.
        /// </summary>
        public int CompareTo( Object o ) {
            Duplex other = (Duplex)o;
            if( other.Penalty > Penalty ) {
                return 1;
            }
            else if( other.Penalty < Penalty ) {
                return -1;
            }
            else {
                if( other.Annealing.Matches > this.Annealing.Matches ) {
                    return 1;
                }
                else if( other.Annealing.Matches < this.Annealing.Matches ) {
                    return -1;
                }
                else {
                    return 0;
                }
            }
        }

        public override string ToString() {
            return annealing.ToAnnotatedString( false );
        }

        #endregion
        #region ITestCase Members

        /// <summary>
        /// Rebuilds the annealing from the UpperSequence, LowerSequence and PositionShift nodes.
        /// The shift is parsed with the current culture, and the upper sequence length is passed as
        /// the fourth argument.
        /// </summary>
        public void Load( XmlNode xmlTestCase ) {
            string upperSequence = xmlTestCase.SelectSingleNode( "UpperSequence" ).InnerText;
            string lowerSequence = xmlTestCase.SelectSingleNode( "LowerSequence" ).InnerText;
            int positionShift = int.Parse( xmlTestCase.SelectSingleNode( "PositionShift" ).InnerText );

            this.annealing = new Annealing( upperSequence, lowerSequence, positionShift, upperSequence.Length, true );
        }

        #endregion
    }
}
