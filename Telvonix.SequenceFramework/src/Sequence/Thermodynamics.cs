/*
 * Computes deltaH, deltaS and deltaG values for a base string by summing tabulated values over
 * each overlapping dinucleotide. deltaH and deltaS walk the string pair by pair and scale their
 * sums, and deltaG combines both at a given temperature. Both lookup tables are filled once, in
 * the static constructor.
 */
using System;
using System.Collections;

namespace Telvonix.SequenceFramework.Sequence {
    public sealed class Thermodynamics {
        /// <summary>
        /// Subtracting it turns a Celsius temperature into Kelvin; e.g. 37 becomes 310.15.
        /// </summary>
        public static double ABSOLUTE_ZERO = -273.15;
        /// <summary>
        /// Hashtable that maps dinucleotide pairs to delta s values.
        /// </summary>
        private static Hashtable deltaSTable = new Hashtable( 25 );
        /// <summary>
        /// Hashtable that maps dinucleotide pairs to delta h values.
        /// </summary>
        private static Hashtable deltaHTable = new Hashtable( 25 );

        private Thermodynamics() {
        }

        /// <summary>
        /// Only pairs of A, C, G, T and N have entries. Any other pair, lowercase included, finds
        /// no entry, and the unboxing cast in deltaH or deltaS then throws.
        /// </summary>
        static Thermodynamics() {
            deltaSTable.Add( "AA", 240D );
            deltaSTable.Add( "AC", 173D );
            deltaSTable.Add( "AG", 208D );
            deltaSTable.Add( "AT", 239D );
            deltaSTable.Add( "AN", 215D );

            deltaSTable.Add( "CA", 129D );
            deltaSTable.Add( "CC", 266D );
            deltaSTable.Add( "CG", 278D );
            deltaSTable.Add( "CT", 208D );
            deltaSTable.Add( "CN", 220D );

            deltaSTable.Add( "GA", 135D );
            deltaSTable.Add( "GC", 267D );
            deltaSTable.Add( "GG", 266D );
            deltaSTable.Add( "GT", 173D );
            deltaSTable.Add( "GN", 210D );

            deltaSTable.Add( "TA", 169D );
            deltaSTable.Add( "TC", 135D );
            deltaSTable.Add( "TG", 129D );
            deltaSTable.Add( "TT", 240D );
            deltaSTable.Add( "TN", 168D );

            deltaSTable.Add( "NA", 168D );
            deltaSTable.Add( "NC", 210D );
            deltaSTable.Add( "NG", 220D );
            deltaSTable.Add( "NT", 215D );
            deltaSTable.Add( "NN", 203D );

            deltaHTable.Add( "AA", 91D );
            deltaHTable.Add( "AC", 65D );
            deltaHTable.Add( "AG", 78D );
            deltaHTable.Add( "AT", 86D );
            deltaHTable.Add( "AN", 80D );

            deltaHTable.Add( "CA", 58D );
            deltaHTable.Add( "CC", 110D );
            deltaHTable.Add( "CG", 119D );
            deltaHTable.Add( "CT", 78D );
            deltaHTable.Add( "CN", 91D );

            deltaHTable.Add( "GA", 56D );
            deltaHTable.Add( "GC", 111D );
            deltaHTable.Add( "GG", 110D );
            deltaHTable.Add( "GT", 65D );
            deltaHTable.Add( "GN", 85D );

            deltaHTable.Add( "TA", 60D );
            deltaHTable.Add( "TC", 56D );
            deltaHTable.Add( "TG", 58D );
            deltaHTable.Add( "TT", 91D );
            deltaHTable.Add( "TN", 66D );

            deltaHTable.Add( "NA", 66D );
            deltaHTable.Add( "NC", 85D );
            deltaHTable.Add( "NG", 91D );
            deltaHTable.Add( "NT", 80D );
            deltaHTable.Add( "NN", 80D );
        }

        public static double deltaH( String s ) {
            double hSum = 0.0D;
            // A string of n characters gives n-1 pairs, and fewer than two characters give 0. E.g.
            // "ACG" sums AC and CG, 65 + 119 = 184, returned as -18400.
            for( int i = 0; i < s.Length - 1; i++ ) {
                String pair = s.Substring( i, 2 );
                hSum += (Double)deltaHTable[pair];
            }
            return hSum * -100.0;
        }

        public static double deltaS( String s ) {
            double sSum = 0.0D;
            for( int i = 0; i < s.Length - 1; i++ ) {
                String pair = s.Substring( i, 2 );
                sSum += (Double)deltaSTable[pair];
            }
            // The same pair walk, scaled by -0.1; e.g. "ACG" gives (173 + 278) * -0.1 = -45.1.
            return sSum * ( -0.1 );
        }

        public static double deltaG( String s, double temperature ) {
            double absTemp = temperature - ABSOLUTE_ZERO;
            double dH = Thermodynamics.deltaH( s );
            double dS = Thermodynamics.deltaS( s );
            // deltaH minus the Kelvin temperature times deltaS; e.g. "ACG" at 37 gives -18400 +
            // 310.15 * 45.1 ≈ -4412.2.
            return ( dH - ( absTemp * dS ) );
        }
    }
}
