/*
 * Declares loading from an XmlNode plus a readable, writable Penalty value.
 */
using System.Xml;

namespace Telvonix.SequenceFramework.Analysis
{
	public interface ITestCase
	{
		void Load(XmlNode xmlTestCase);

		double Penalty
		{
			set;
			get;
		}
	}
}
