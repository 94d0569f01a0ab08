using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using Telvonix.SequenceFramework.Exceptions;

namespace Telvonix.SequenceFramework.Analysis
{
    /// <summary>
    /// Static functions that generates other smaller "delegate functions"
    /// in the form  double function(double) 
    /// to be used in penalty functions.
    /// </summary>
    public class MathFunctions
    {
        static MathFunctions.Function ak = null;

        private static NumberFormatInfo _numberFormat = new CultureInfo("en-US", false).NumberFormat;

        #region Function delegate
        public delegate double Function(double d);
        #endregion

        #region XML parsing
        /// <summary>
        /// Parses a function from its child elements, for example:
        /// 
        /// <Max value="0"/>
        /// <Min value="14"/>
        /// <Polynomial><Koeff>0</Koeff><Koeff>-3</Koeff><Koeff>0.11428571428571428</Koeff></Polynomial>
        /// <Linear M="1.0" K="0.22"/>
        /// <Constant value="2.2"/>
        /// <Unity/>
        /// <Table BelowMin="..." AboveMax="..." Default="...">
        /// <Value key="0">8000</Value><Value key="1">4000</Value><Value key="2">2000</Value><Value key="3">800</Value><Value key="4">100</Value><Value key="5">100</Value><Value key="6">100</Value>
        /// </Table>
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        public static Function Parse(XmlNode config)
        {
            // The first child must be a function element. Comments are skipped only after the
            // first one, and a comment in first place makes ParseFunction throw.
            MathFunctions.Function f = ParseFunction(config.ChildNodes[0]);
            for (int i = 1; i < config.ChildNodes.Count; ++i)
            {
                XmlNode n = config.ChildNodes[i];
                // user might have put stuff like comments in the file
                if (n as XmlElement != null)
                {
                    // each further function is applied to the result of the previous ones
                    Function g = ParseFunction(n);
                    // g is applied after f. For example, <Linear M="0" K="2"/><Max value="10"/>
                    // gives min(2x, 10).
                    f = Compose(g, f);
                }
            }
            return f;
        }

        static Function ParseFunction(XmlNode n)
        {
            switch (n.Name)
            {
                case "Max":
                    return ParseMax(n);
                case "Min":
                    return ParseMin(n);
                case "Polynomial":
                    return ParsePolynomial(n);
                case "Linear":
                    return ParseLinear(n);
                case "Constant":
                    return ParseConstant(n);
                case "Unity":
                    return Unity();
                case "Table":
                    return ParseTable(n);
                default:
                    throw new PyroException("Bad Function in xml: " + n.Name);
            }
        }

        /// <summary>
        /// Reads a value from a child element, an attribute or the node's own text.
        /// </summary>
        /// <param name="node"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        static double ParseAttribute(XmlNode node, string name)
        {
            // The lookup order is child element, then attribute, then the node's lone text. A name
            // that is found in more than one place resolves to the first.
            string txt;
            XmlNode valNode = node.SelectSingleNode(name);
            if (valNode != null)
            {
                txt = valNode.InnerText;
            }
            else if (node.Attributes[name] != null)
            {
                txt = node.Attributes[name].Value;
            }
            else if (node.ChildNodes.Count == 1 && 
                node.ChildNodes[0] as XmlText != null) // e.g. <Max>val</Max>
            {
                txt = node.InnerText;
            }
            else
            {
                throw new PyroException("Failed to find attribute " + name);
            }
            return double.Parse(txt, _numberFormat);
        }

        /// <summary>
        /// <Value key="1">800</Value> // ie parse  800
        /// </summary>
        static double ParseInnerText(XmlNode node)
        {
            return double.Parse(node.InnerText, _numberFormat);
        }

        /// <summary>
        /// <Min value="14"/>
        /// </summary>
        /// <param name="conf"></param>
        /// <returns></returns>
        static Function ParseMin(XmlNode conf)
        {
            double val = ParseAttribute(conf, "value");
            return Min(val);
        }

        /// <summary>
        /// <Max value="0"/>
        /// </summary>
        /// <param name="conf"></param>
        /// <returns></returns>
        static Function ParseMax(XmlNode conf)
        {
            double val = ParseAttribute(conf, "value");
            return Max(val);
        }

        /// <summary>
        /// <Linear M="1.0" K="0.22"/>
        /// </summary>
        /// <param name="conf"></param>
        /// <returns></returns>
        static Function ParseLinear(XmlNode conf)
        {
            double k = ParseAttribute(conf, "K");
            double m = ParseAttribute(conf, "M");
            return Linear(k, m);
        }

        /// <summary>
        /// <Constant value="2.2"/>
        /// </summary>
        /// <param name="conf"></param>
        /// <returns></returns>
        static Function ParseConstant(XmlNode conf)
        {
            double c = ParseAttribute(conf, "value");
            return Constant(c);
        }

        /// <summary>
        /// <Polynomial><Koeff>0</Koeff><Koeff>-3</Koeff><Koeff>0.11428571428571428</Koeff></Polynomial>
        /// </summary>
        /// <param name="conf"></param>
        /// <returns></returns>
        static Function ParsePolynomial(XmlNode conf)
        {
            XmlNodeList xk = conf.SelectNodes("Koeff");
            double[] k = new double[xk.Count];
            for (int i = 0; i < k.Length; ++i)
            {
                k[i] = double.Parse(xk[i].InnerText, _numberFormat);
            }
            return Polynomial(k);
        }

        static Function ParseTable(XmlNode conf)
        {
            double smallerThanMin = ParseAttribute(conf, "BelowMin");
            double largerThanMax = ParseAttribute(conf, "AboveMax");
            double def = ParseAttribute(conf, "Default");
            XmlNodeList vn = conf.SelectNodes("Value");
            Dictionary<double, double> values = new Dictionary<double, double>();
            foreach (XmlNode n in vn)
            {
                XmlElement e = n as XmlElement;
                if (e != null)
                {
                    // A duplicate key makes Dictionary.Add throw. A Value without a key attribute
                    // throws a NullReferenceException.
                    values.Add(double.Parse(e.Attributes["key"].Value, _numberFormat), double.Parse(e.InnerText, _numberFormat));
                }
            }

            return Table(values, smallerThanMin, largerThanMax, def);
        }
        #endregion

        /// <summary>
        /// Lower bound: values below limit become limit.
        /// </summary>
        /// <param name="limit"></param>
        /// <returns></returns>
        public static Function Min(double limit)
        {
            return delegate(double v)
            {
                return Math.Max(v, limit);
            };
        }

        /// <summary>
        /// Upper bound: values above limit become limit.
        /// </summary>
        /// <param name="limit"></param>
        /// <returns></returns>
        public static Function Max(double limit)
        {
            return delegate(double v)
            {
                return Math.Min(v, limit);
            };
        }

        /// <summary>
        /// k * x + m
        /// </summary>
        /// <param name="k"></param>
        /// <param name="m"></param>
        /// <returns></returns>
        public static Function Linear(double k, double m)
        {
            return Polynomial(new double[] { m, k });
        }

        /// <summary>
        /// Polynomial with the coefficients in order of increasing power.
        /// </summary>
        /// <param name="koeffs"></param>
        /// <returns></returns>
        public static Function Polynomial(double[] koeffs)
        {
            return delegate(double x)
            {
                double rtn = 0.0;
                // Horner's method. For example, coefficients {0, -3, 0.114} at x=10 give 0 - 30 +
                // 11.4 = -18.6. An empty array always returns 0.
                for (int i = koeffs.Length - 1; i >= 0; --i)
                {
                    rtn = rtn * x + koeffs[i];
                }
                return rtn;
            };
        }

        /// <summary>
        /// Always returns c.
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        public static Function Constant(double c)
        {
            return delegate(double x)
            {
                return c;
            };
        }

        /// <summary>
        /// identity function
        /// </summary>
        /// <returns></returns>
        public static Function Unity()
        {
            return delegate(double v)
            {
                return v;
            };
        }

        /// <summary>
        /// outer(inner(x))
        /// </summary>
        /// <param name="outer"></param>
        /// <param name="inner"></param>
        /// <returns></returns>
        public static Function Compose(Function outer, Function inner)
        {
            return delegate(double v)
            {
                return outer(inner(v));
            };
        }

        #region Table helpers
        /// <summary>
        /// Smallest and largest key of the table.
        /// </summary>
        /// <param name="values"></param>
        /// <param name="min"></param>
        /// <param name="max"></param>
        static void GetMinMax(Dictionary<double, double> values, out double min, out double max)
        {
            // With an empty table, min stays at MaxValue and max at MinValue, so every input falls
            // below min and gets smallerThanMin.
            min = double.MaxValue;
            max = double.MinValue;
            foreach (double k in values.Keys)
            {
                min = Math.Min(k, min);
                max = Math.Max(k, max);
            }
        }
        #endregion

        /// <summary>
        /// Table lookup; keys that are missing give smallerThanMin below the smallest key,
        /// largerThanMax above the largest key and def in between.
        /// </summary>
        /// <param name="values"></param>
        /// <param name="smallerThanMin"></param>
        /// <param name="largerThanMax"></param>
        /// <param name="def"></param>
        /// <returns></returns>
        public static Function Table(Dictionary<double, double> values, 
            double smallerThanMin, double largerThanMax, double def)
        {
            double minPresent, maxPresent;
            GetMinMax(values, out minPresent, out maxPresent); 

            return delegate(double v)
            {
                double r;
                // Keys are matched by exact double equality, so 2.0000001 does not find key 2 and
                // gets def, or a bound value when it lies outside the keys.
                if (!values.TryGetValue(v, out r))
                {
                    // not in the dictionary
                    if (v < minPresent)
                    {
                        r = smallerThanMin;
                    }
                    else if (v > maxPresent)
                    {
                        r = largerThanMax;
                    }
                    else
                    {
                        r = def;
                    }
                }
                return r;
            };
        }
    }
}
