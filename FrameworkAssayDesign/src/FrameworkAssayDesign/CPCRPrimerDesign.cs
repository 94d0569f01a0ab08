/*
 * Presents the PCRPrimerDesign section of the owning assay's current application settings as typed
 * properties that read and write its XML child nodes directly. Nothing is cached: every access
 * re-selects the nodes through pcrPrimerDesign, so changes appear in the assay's document at once,
 * and reads after CopySettings see the imported node. The constructor requires the section and its
 * three subsections to exist. Setting TmAlgorithm normalises the name and raises
 * TmAlgorithmChanged.
 */
using System;
using Telvonix.SequenceFramework.Exceptions;
using System.Xml;
using System.Globalization;
using Telvonix.SequenceFramework;
using System.Windows.Forms;
using Sequence = Telvonix.SequenceFramework.Sequence;

namespace FrameworkAssayDesign
{
    public class CPCRPrimerDesign
    {
        #region Private members

        /// <summary>
        /// Owning assay; supplies CurrentApplicationSettings for every lookup and AllSettings and
        /// ApplicationType for CopySettings.
        /// </summary>
        private CAssay _assay = null;

        #endregion

        public CPCRPrimerDesign( CAssay parent )
        {
            _assay = parent;
            // The || short-circuits, so a missing PCRPrimerDesign node is reported before the
            // child getters dereference it. Without that order they would throw
            // NullReferenceException instead of PyroException.
            if( pcrPrimerDesign == null ||
                primerCandidateGenerator == null ||
                pcrPrimerAnalysis == null ||
                pcrPrimerPairAnalysis == null )
                throw new PyroException( "Malformed Xml for PCR primer settings" );
        }

        /// <summary>
        /// Expects a node with a PCRPrimerDesign child. The Tm algorithm is compared and applied
        /// through the setter first, so TmAlgorithmChanged fires only when it differs. The whole
        /// section is then swapped for a deep copy of the incoming one.
        /// </summary>
        public void CopySettings( XmlNode assaySetupNode )
        {
            // If the incoming node has no PCRPrimerDesign child, this is null and the next
            // statement throws NullReferenceException.
            XmlNode pcrPrimerDesignNode = assaySetupNode.SelectSingleNode( "PCRPrimerDesign" );
            string tmAlgorithm = pcrPrimerDesignNode
                .SelectSingleNode( "GeneralSettings/MeltingTemperatureAnalysis/MethodParameters/Algorithm/Selected" )
                .InnerText;
            if( tmAlgorithm != TmAlgorithm )
            {
                TmAlgorithm = tmAlgorithm;
            }

            XmlNode oldNode = pcrPrimerDesign;
            // ImportNode makes a deep copy owned by this document. ReplaceChild would reject a
            // node that still belongs to another XmlDocument.
            XmlNode importedNode = oldNode.OwnerDocument.ImportNode( pcrPrimerDesignNode, true );
            // oldNode must be a direct child of the node GetSettingsFor returns, or ReplaceChild
            // throws ArgumentException.
            CAssayXMLUtils.GetSettingsFor( _assay.AllSettings().DocumentElement, _assay.ApplicationType ).ReplaceChild( importedNode, oldNode );
        }

        /// <summary>
        /// Re-resolved on every access, so it reflects any replacement; null if the section is
        /// absent.
        /// </summary>
        private XmlNode pcrPrimerDesign
        {
            get
            {
                return _assay.CurrentApplicationSettings.SelectSingleNode( "PCRPrimerDesign" );
            }
        }

        private XmlNode primerCandidateGenerator
        {
            get
            {
                return pcrPrimerDesign.SelectSingleNode( "GeneralSettings" );
            }
        }

        private XmlNode pcrPrimerAnalysis
        {
            get
            {
                return pcrPrimerDesign.SelectSingleNode( "PCRPrimerAnalysis" );
            }
        }

        private XmlNode pcrPrimerPairAnalysis
        {
            get
            {
                return pcrPrimerDesign.SelectSingleNode( "PCRPrimerPairAnalysis" );
            }
        }

        /// <summary>
        /// Serialised form of the whole section, including all three subsections.
        /// </summary>
        public string Xml
        {
            get
            {
                return pcrPrimerDesign.OuterXml;
            }
        }

        /// <summary>
        /// What is the value of the minimum melting temperature for a primer.
        /// </summary>
        public double MinMeltingTemperature
        {
            get
            {
                // Passing false ignores the machine's user overrides, so the text is always parsed
                // with '.' as the decimal separator. A value such as "55.5" then reads as 55.5 on
                // any locale.
                CultureInfo cultureUS = new CultureInfo( 1033, false ); // English - United States
                return Double.Parse( primerCandidateGenerator
                    .SelectSingleNode( "MeltingTemperatureAnalysis/MethodParameters/MinimumTemperature" )
                    .InnerText, 
                    cultureUS.NumberFormat );
            }
        }

        /// <summary>
        /// What is the value of the maximum melting temperature for a primer.
        /// </summary>
        public double MaxMeltingTemperature
        {
            get
            {
                CultureInfo cultureUS = new CultureInfo( 1033, false ); // English - United States
                return Double.Parse( primerCandidateGenerator
                    .SelectSingleNode( "MeltingTemperatureAnalysis/MethodParameters/MaximumTemperature" )
                    .InnerText, 
                    cultureUS.NumberFormat );
            }
        }

        /// <summary>
        /// The optimal melting temperature for a primer, midway between minimum and maximum.
        /// </summary>
        public double OptimalMeltingTemperature
        {
            get
            {
                CultureInfo cultureUS = new CultureInfo( 1033, false ); // English - United States
                // Both bounds are parsed again on each read, and their order is not checked. With
                // min 55 and max 65 the result is 0.5 * (65 + 55) = 60; if min exceeds max it is
                // still their midpoint.
                double minValue = Double.Parse( primerCandidateGenerator
                    .SelectSingleNode( "MeltingTemperatureAnalysis/MethodParameters/MinimumTemperature" )
                    .InnerText, 
                    cultureUS.NumberFormat );
                double maxValue = Double.Parse( primerCandidateGenerator
                    .SelectSingleNode( "MeltingTemperatureAnalysis/MethodParameters/MaximumTemperature" )
                    .InnerText, 
                    cultureUS.NumberFormat );
                return 0.5 * ( maxValue + minValue );
            }
        }

        /// <summary>
        /// The is the calculation algorithm for the primer melting temperature.
        /// Nearest neighbour, nearest neighbour with mismatches (SantaLucia), GC content or the 2+4 rule
        /// </summary>
        public string TmAlgorithm
        {
            set
            {
                // Any string that matches none of the four names falls back to NearestNeighbor. A null value
                // throws on the first Equals.
                Sequence.MeltingTemperatureMethod newTmAlgo = Sequence.MeltingTemperatureMethod.NearestNeighbor;
                // Equals is ordinal and case-sensitive, so "gccontent" does not match GCContent
                // and falls back to NearestNeighbor.
                if( value.Equals( Sequence.MeltingTemperatureMethod.NearestNeighbor.ToString() ) )
                {
                    newTmAlgo = Sequence.MeltingTemperatureMethod.NearestNeighbor;
                }
                else if( value.Equals( Sequence.MeltingTemperatureMethod.NearestNeighbor_MisMatch.ToString() ) )
                {
                    newTmAlgo = Sequence.MeltingTemperatureMethod.NearestNeighbor_MisMatch;
                }
                else if( value.Equals( Sequence.MeltingTemperatureMethod.GCContent.ToString() ) )
                {
                    newTmAlgo = Sequence.MeltingTemperatureMethod.GCContent;
                }
                else if( value.Equals( Sequence.MeltingTemperatureMethod.ATx2_GCx4.ToString() ) )
                {
                    newTmAlgo = Sequence.MeltingTemperatureMethod.ATx2_GCx4;
                }

                // Stores the enum name rather than the raw input, so the XML always holds one of
                // the four names MeltingTemperatureAnalysis reads.
                primerCandidateGenerator
                    .SelectSingleNode( "MeltingTemperatureAnalysis/MethodParameters/Algorithm/Selected" )
                    .InnerText = newTmAlgo.ToString();
                // Raised on every set, even when the algorithm is unchanged; only CopySettings
                // checks for a change first.
                if( TmAlgorithmChanged != null )
                {
                    TmAlgorithmChanged( this, newTmAlgo );
                }
            }
            // Returns the stored text as is, so XML written elsewhere with a name outside the four
            // is returned unnormalised.
            get
            {
                return primerCandidateGenerator.SelectSingleNode( "MeltingTemperatureAnalysis/MethodParameters/Algorithm/Selected" ).InnerText;
            }
        }

        /// <summary>
        /// The minimum length of a primer.
        /// </summary>
        public int MinPrimerLength
        {
            // No check against MaxPrimerLength; the generator settings may hold a minimum above
            // the maximum.
            set
            {
                primerCandidateGenerator
                    .SelectSingleNode( "MinPrimerLength" )
                    .InnerText = value.ToString();
            }
            get
            {
                // Int32.Parse uses the current culture and throws FormatException on empty or
                // non-numeric text.
                return Int32.Parse( primerCandidateGenerator.SelectSingleNode( "MinPrimerLength" ).InnerText );
            }
        }

        /// <summary>
        /// The maximum length of a primer.
        /// </summary>
        public int MaxPrimerLength
        {
            set
            {
                primerCandidateGenerator
                    .SelectSingleNode( "MaxPrimerLength" )
                    .InnerText = value.ToString();
            }
            get
            {
                return Int32.Parse( primerCandidateGenerator.SelectSingleNode( "MaxPrimerLength" ).InnerText );
            }
        }

        /// <summary>
        /// The maximum length of primer to be analyzed (optimized).
        /// </summary>
        public int MaxPrimerLengthToAnalyze
        {
            // Unlike the other length settings, this is stored under the PCRPrimerAnalysis
            // subsection, not GeneralSettings.
            set
            {
                PCRPrimerAnalysis
                    .SelectSingleNode( "MaxPrimerLengthToAnalyze" )
                    .InnerText = value.ToString();
            }
            get
            {
                return Int32.Parse( PCRPrimerAnalysis.SelectSingleNode( "MaxPrimerLengthToAnalyze" ).InnerText );
            }
        }

        /// <summary>
        /// The minimum length of the amplicon.
        /// </summary>
        public int MinAmpliconLength
        {
            // Written without comparing to MaxAmpliconLength or to the primer lengths.
            set
            {
                primerCandidateGenerator
                    .SelectSingleNode( "MinAmpliconLength" )
                    .InnerText = value.ToString();
            }
            get
            {
                return Int32.Parse( primerCandidateGenerator.SelectSingleNode( "MinAmpliconLength" ).InnerText );
            }
        }

        /// <summary>
        /// The maximum length of the amplicon.
        /// </summary>
        public int MaxAmpliconLength
        {
            set
            {
                primerCandidateGenerator
                    .SelectSingleNode( "MaxAmpliconLength" )
                    .InnerText = value.ToString();
            }
            get
            {
                return Int32.Parse( primerCandidateGenerator.SelectSingleNode( "MaxAmpliconLength" ).InnerText );
            }
        }

        /// <summary>
        /// Allow primer to span over a known SNP.
        /// </summary>
        public bool AllowPrimerOverSNP
        {
            // Boolean.ToString writes "True" or "False", which Boolean.Parse reads back without
            // regard to case.
            set
            {
                primerCandidateGenerator
                    .SelectSingleNode( "AllowPrimerOverSNP" )
                    .InnerText = value.ToString();
            }
            get
            {
                // Any text other than a true or false word, or an empty node, makes this throw
                // FormatException.
                return Boolean.Parse( primerCandidateGenerator.SelectSingleNode( "AllowPrimerOverSNP" ).InnerText );
            }
        }

        /// <summary>
        /// Event for changed Tm algorithm
        /// </summary>
        public event TmEventHandler TmAlgorithmChanged;

        /// <summary>
        /// PrimerCandidateGenerator xml
        /// </summary>
        public XmlNode PrimerCandidateGenerator
        {
            // Returns the live node, not a copy, so edits made through it change the assay's
            // settings directly.
            get
            {
                return this.primerCandidateGenerator;
            }
        }

        /// <summary>
        /// PCRPrimerAnalysis xml
        /// </summary>
        public XmlNode PCRPrimerAnalysis
        {
            get
            {
                // Live node; this is the node MaxPrimerLengthToAnalyze reads and writes.
                return this.pcrPrimerAnalysis;
            }
        }

        /// <summary>
        /// PCRPrimerPairAnalysis xml
        /// </summary>
        public XmlNode PCRPrimerPairAnalysis
        {
            get
            {
                // Live node; nothing in this class reads or writes its children.
                return this.pcrPrimerPairAnalysis;
            }
        }
    }
}
