/*
 * Computes a primer's melting temperature (Tm) by one of four configured methods and turns it into
 * a penalty against a minimum, optimum and maximum temperature window. The constructor reads the
 * concentrations and the window from the setup XML, precomputes the concentration terms for the
 * nearest-neighbour and GC formulas, and picks the method; any failure there becomes a
 * PyroException. Analyze runs the chosen method, records the algorithm and Tm in the result,
 * writes both onto the primer, and asks the injected IPenaltyFunction for the penalty. The
 * mismatch variant finds the primer's place on its template and averages Tm over the alleles found
 * there.
 */
using System;
using System.Globalization;
using System.Xml;

using Telvonix.SequenceFramework.Exceptions;
using Telvonix.SequenceFramework.Sequence;

namespace Telvonix.SequenceFramework.Analysis
{
    public class MeltingTemperatureAnalysis : AnalysisStep
    {
        /// <summary>
        /// Combined with the primer-concentration log term into nnPrimerConcFactor, the value added
        /// to the entropy in the nearest-neighbour denominator.
        /// </summary>
        private const double INITIATION_FACTOR = -15.1;
        /// <summary>
        /// Adding this turns a Kelvin value into °C; for example, 330.0 + (-273.15) = 56.85. Both
        /// nearest-neighbour paths end with it.
        /// </summary>
        private const double ABSOLUTE_ZERO = -273.15;

        //Master Parameters
        private double saltConc;
        /// <summary>
        /// Kept as read from the setup; both nearest-neighbour formulas divide it by 1,000,000
        /// before use.
        /// </summary>
        private double primerConc;

        //Method selector
        private MeltingTemperatureMethod algorithm;

        //Parameters
        private double optTemp;
        /// <summary>
        /// Only one of the optimum and the maximum comes from the setup, and the other is derived
        /// so that the optimum lies midway between min and max.
        /// </summary>
        private double minTemp;
        private double maxTemp;

        //Analysis parameters
        private IPenaltyFunction penaltyFunction;
        /// <summary>
        /// Concentration terms are computed once in the constructor so that every Tm call reuses
        /// them.
        /// </summary>
        private double nnPrimerConcFactor;
        private double nnSaltConcFactor;
        private double gcSaltConcFactor;

        /// <summary>
        /// All reads share one try block, so a missing node (InnerText on a null SelectSingleNode
        /// result throws NullReferenceException) or a bad number is rethrown as a PyroException
        /// that wraps the original.
        /// </summary>
        public MeltingTemperatureAnalysis(XmlNode setup, XmlNode warnings, AssayType assayType, IPenaltyFunction penaltyfunc)
            : base(setup, warnings, assayType)
        {
            try
            {
                // The same object the caller passed is kept; setting Plateau below changes that
                // caller's object too.
                this.penaltyFunction = penaltyfunc;

                // Fixed en-US parsing makes a decimal point in the setup parse the same whatever
                // the machine culture is.
                CultureInfo culture = new CultureInfo("en-US", false);

                this.saltConc = double.Parse(setup.SelectSingleNode("MethodParameters/SaltConcentration").InnerText, culture.NumberFormat);
                this.primerConc = double.Parse(setup.SelectSingleNode("MethodParameters/PrimerConcentration").InnerText, culture.NumberFormat);
                this.minTemp = double.Parse(setup.SelectSingleNode("MethodParameters/MinimumTemperature").InnerText, culture.NumberFormat);

                // The mismatch-model sodium falls back to saltConc and magnesium falls back to 0
                // when their nodes are absent.
                AnalysisStep.TryParseParameter(setup, "MethodParameters/MisMatchNaConcentration", out _nnmm_NaConc, saltConc);
                AnalysisStep.TryParseParameter(setup, "MethodParameters/MisMatchMgConcentration", out _nnmm_MgConc, 0.0);
                _nnmm_MgConc /= 1000.0; // setup is in mM so convert to Molar
                _nnmm_NaConc /= 1000.0; // setup is in mM so convert to Molar
                

                // Example: primerConc 0.2 gives ln(2e-7) ≈ -15.42, times 1.987 ≈ -30.65, plus
                // -15.1 ≈ -45.75.
                this.nnPrimerConcFactor = INITIATION_FACTOR + 1.987*Math.Log(primerConc/1000000.0);
                // Example: saltConc 50 gives log10(0.05) ≈ -1.301, times 16.6 ≈ -21.60. That makes
                // this factor about -294.75 and gcSaltConcFactor about 59.90.
                this.nnSaltConcFactor = ABSOLUTE_ZERO + 16.6*Math.Log10(saltConc/1000.0);
                this.gcSaltConcFactor = 81.5 + 16.6*Math.Log10(saltConc/1000.0);

                // An optimum in the setup wins and the maximum is mirrored around it; min 50 and
                // opt 60 give max 70. Without an optimum, MaximumTemperature must be present and
                // the optimum becomes the midpoint.
                if (setup.SelectSingleNode("MethodParameters/OptimumTemperature") != null)
                {
                    this.optTemp = double.Parse(setup.SelectSingleNode("MethodParameters/OptimumTemperature").InnerText, culture.NumberFormat);
                    this.maxTemp = minTemp + (optTemp - minTemp) * 2.0;
                }
                else
                {
                    this.maxTemp = double.Parse(setup.SelectSingleNode("MethodParameters/MaximumTemperature").InnerText, culture.NumberFormat);
                    this.optTemp = 0.5 * (maxTemp + minTemp);
                }

                // The plateau is optional; without the node, the penalty function keeps whatever
                // value it already had.
                if (setup.SelectSingleNode("MethodParameters/OptTemperaturePlateau") != null)
                {
                    penaltyFunction.Plateau = double.Parse(setup.SelectSingleNode("MethodParameters/OptTemperaturePlateau").InnerText, culture.NumberFormat);
                }

                // Names are matched case-sensitively. An unknown name throws here, and the catch
                // below wraps that exception once more.
                string meltingTemperatureMethod = setup.SelectSingleNode("MethodParameters/Algorithm/Selected").InnerText;

                if (meltingTemperatureMethod.Equals(MeltingTemperatureMethod.NearestNeighbor.ToString()) ||
                    meltingTemperatureMethod.Equals("NearestNeighbor")) // For backward compatibility
                {
                    this.algorithm = MeltingTemperatureMethod.NearestNeighbor;
                }
                else if (meltingTemperatureMethod.Equals(MeltingTemperatureMethod.GCContent.ToString()))
                {
                    this.algorithm = MeltingTemperatureMethod.GCContent;
                }
                else if (meltingTemperatureMethod.Equals(MeltingTemperatureMethod.ATx2_GCx4.ToString()))
                {
                    this.algorithm = MeltingTemperatureMethod.ATx2_GCx4;
                }
                else if (meltingTemperatureMethod.Equals(MeltingTemperatureMethod.NearestNeighbor_MisMatch.ToString()))
                {
                    this.algorithm = MeltingTemperatureMethod.NearestNeighbor_MisMatch;
                }
                else
                {
                    throw new PyroException("MeltingTemperatureAnalysis: Unknown Algorithm: " + meltingTemperatureMethod);
                }

            }
            catch (Exception exc)
            {
                throw new PyroException("Melting temperature analysis initialization failed.", exc);
            }
        }

        /// <summary>
        /// Each call puts a new result in the inherited result field before AddResult writes to it,
        /// and returns that same object.
        /// </summary>
        public AnalysisStepResult Analyze(Primer primer)
        {
            try
            {
                result = new AnalysisStepResult(Type, Name, Description);
                result.ScoreWeight = ScoreWeight;

                double primerTemperature = 0.0;
                switch (algorithm)
                {
                    case MeltingTemperatureMethod.NearestNeighbor:
                        this.AddResult("Algorithm", this.algorithm.ToString(), false);
                        primerTemperature = NearestNeighborTm(primer);
                        break;
                    case MeltingTemperatureMethod.GCContent:
                        this.AddResult("Algorithm", this.algorithm.ToString(), false);
                        primerTemperature = GCContent(primer);
                        break;
                    case MeltingTemperatureMethod.ATx2_GCx4:
                        this.AddResult("Algorithm", this.algorithm.ToString(), false);
                        primerTemperature = ATx2_GCx4(primer);
                        break;
                    case MeltingTemperatureMethod.NearestNeighbor_MisMatch:
                        this.AddResult("Algorithm", this.algorithm.ToString(), false);
                        primerTemperature = NearestNeighbor_MisMatchTm(primer);
                        break;
                    // This branch is reached only if the MeltingTemperatureMethod setter stored a
                    // value other than the four handled above.
                    default:
                        this.AddResult("Error", "Unknown Algorithm", true);
                        throw new PyroException("MeltingTemperatureAnalysis: Unknown Algorithm: " + algorithm);
                }

                // Tm is shown with one decimal in en-US form; for example, 58.347 becomes "58.3".
                NumberFormatInfo nfi = new CultureInfo("en-US", false).NumberFormat;
                nfi.CurrencyDecimalSeparator = ".";
                this.AddResult("Tm, °C", primerTemperature.ToString("0.0", nfi), true);
                // Analyze changes its argument as well as returning the result: the Tm and method
                // are written onto the primer.
                primer.MeltingTemperature = primerTemperature;
                primer.MeltingTemperatureMethod = algorithm;

                // The argument order here is min, max, opt, which differs from the field order in
                // the constructor; it must match CalculatePenalty(val, minimum, maximum, optimum).
                double penalty = penaltyFunction.CalculatePenalty(primerTemperature, minTemp, maxTemp, optTemp);
                result.Penalty = penalty;
                AddWarning(penalty);

                return this.result;
            }
            catch (Exception exc)
            {
                throw new PyroException("Melting temperature analysis failed.", exc);
            }
        }

        /// <summary>
        /// Setting this after construction changes which method later Analyze calls use, bypassing
        /// the name check in the constructor.
        /// </summary>
        public MeltingTemperatureMethod MeltingTemperatureMethod
        {
            get { return algorithm; }
            set { algorithm = value; }
        }

        // Propper name are used. The methods can be used outside the MeltingTemperatureAnalysis class
        #region Tm_Methods
        public double Tm_NearestNeighbor(Primer primer)
        {
            string primerTxt = primer.ToString();
            double deltaH = Thermodynamics.deltaH(primerTxt);
            double deltaS = Thermodynamics.deltaS(primerTxt);

            // Computes ΔH divided by (ΔS plus the primer term), plus the salt term. The salt term
            // already holds ABSOLUTE_ZERO, so the result is in °C.
            double tm = deltaH / (deltaS + nnPrimerConcFactor) + nnSaltConcFactor;

            return tm;
        }

        public double Tm_GCContent(Primer primer)
        {
            double gc = 0;
            string primerTxt = primer.ToString();
            // The empty check comes before the division by Length below.
            if (primer.Length == 0) return 0.0;
            foreach (char c in primerTxt)
            {
                switch (c)
                {
                    case 'C':
                    case 'G':
                        gc += 1.0;
                        break;
                }
            }

            // Only uppercase C and G are counted. Example: a 20-mer with 10 G/C and saltConc 50
            // gives 59.90 + (410 - 500) / 20 = 55.40.
            double tm = gcSaltConcFactor + (41.0 * gc - 500) / primer.Length;
            return tm;
        }

        /// <summary>
        /// Adds 2 for each A or T and 4 for each C or G; any other character, lowercase included,
        /// adds nothing. For example, "ACGT" gives 2 + 4 + 4 + 2 = 12.
        /// </summary>
        public double Tm_ATx2_GCx4(string primer)
        {
            double tm = 0;
            for (int i = 0; i < primer.Length; i++)
            {
                switch (primer[i])
                {
                    case 'A':
                    case 'T':
                        tm += 2.0;
                        break;
                    case 'B':
                        break;
                    case 'C':
                    case 'G':
                        tm += 4.0;
                        break;
                }
            }
            return tm;
        }
        #endregion

        #region Old_Strings_Methods
        private double NearestNeighborTm(Primer primer)
        {
            return this.Tm_NearestNeighbor(primer);
        }

        private double GCContent(Primer primer)
        {
            return this.Tm_GCContent(primer);
        }

        private double ATx2_GCx4(Primer primer)
        {
            return this.Tm_ATx2_GCx4(primer.ToString());
        }
        #endregion

        /// <summary>
        /// Molar ion concentrations for the mismatch model, set in the constructor after dividing
        /// the setup values by 1000.
        /// </summary>
        private double _nnmm_NaConc, _nnmm_MgConc;

        /// <summary>
        /// Builds duplex data for upper paired with lower at the given shift, then converts the
        /// resulting temperature to °C. primerConc is divided by 1,000,000 here, as in the basic
        /// nearest-neighbour path.
        /// </summary>
        private double NearestNeighbor_MisMatchTm(string upper, string lower, int shift, double concentration_factor)
        {
            var duplexInfo = ThermodynamicsNG.Calculate(upper, lower, shift);
            return ThermodynamicsNG.MeltingTemperature(duplexInfo, this.primerConc / 1000000.0, _nnmm_NaConc, _nnmm_MgConc) + ABSOLUTE_ZERO;
        }

        /// <summary>
        /// Steps pos one base in the primer's extension direction: backwards for a reverse primer,
        /// forwards otherwise. It crosses into the previous or next subsequence when the offset
        /// runs off the current one. On success it returns 1 and updates pos. At the end of the
        /// chain it returns 0 and leaves pos unchanged.
        /// </summary>
        private static int MoveForward(PrimingPosition pos, bool reverse_primer)
        {
            var st = pos.Target;
            var offset = pos.Offset;
            if (reverse_primer)
            {
                --offset;
                if (offset < 0)
                {
                    if (null == st.PreviousSubsequence)
                        return 0;
                    pos.Target = st.PreviousSubsequence;
                    // The step lands on the last base of the previous subsequence.
                    offset = pos.Target.Length - 1;
                }
            }
            else
            {
                ++offset;
                if (offset >= st.Length)
                {
                    if (null == st.NextSubsequence)
                        return 0;
                    pos.Target = st.NextSubsequence;
                    offset = 0;
                }
            }
            pos.Offset = offset;
            return 1;
        }

        /// <summary>
        /// Averages the mismatch-model Tm over each allelic substring the template gives for a
        /// window one base longer than the primer, plus the extra step.
        /// </summary>
        private double NearestNeighbor_MisMatchTm(Primer primer)
        {
            var template = primer.Template;
            var seq = primer.ToString();
            // Without a position, the primer is paired with its own exact reverse complement at
            // shift 0.
            if (template == null || primer.PrimingPosition == null)
            {
                // we never told the primer where it is located
                return NearestNeighbor_MisMatchTm(seq, Sequence.Sequence.GetReverseComplementarySequence(seq), 0, 1.0);
            }
            // This is a new PrimingPosition, so MoveForward cannot move the primer's own position.
            var pos = new PrimingPosition(primer.PrimingPosition.Target, primer.PrimingPosition.Offset);
            int extra_shift = MoveForward(pos, primer.Reverse);
            // Example: a 20-mer with a successful step gives 20 + 1 + 1 = 22; at the end of the
            // chain extra_shift is 0, giving 21.
            int extended_size = seq.Length + 1 + extra_shift; // make sure we 'see' the entire primer extended
            var expanded = template.AllelicSubstrings(pos, 0, extended_size, primer.Reverse); // one sequence per allele
            double sum_tm = 0.0;
            int allele_count = expanded.Count;
            foreach (var allelicSubstring in expanded)
            {
                if (primer.Reverse)
                {
                    // The shift is minus the substring length beyond the primer and the extra
                    // step. For example, a 22-base substring, a 20-mer and extra_shift 1 give -(22
                    // - 20 - 1) = -1.
                    var shift = -(allelicSubstring.Sequence.Length - seq.Length - extra_shift);
                    sum_tm += NearestNeighbor_MisMatchTm(seq, Sequence.Sequence.GetReverseComplementarySequence(allelicSubstring.Sequence), shift, allele_count);
                }
                else
                {
                    var shift = -(allelicSubstring.Sequence.Length - seq.Length - extra_shift);
                    sum_tm += NearestNeighbor_MisMatchTm(seq, Sequence.Sequence.GetReverseComplementarySequence(allelicSubstring.Sequence), shift, allele_count);
                }
            }
            // A plain mean over the alleles; for example, 58.0 and 60.0 give 59.0.
            return (sum_tm / allele_count);
        }
    }
}
