/*
 * Declares a readable and writable Xml string property for serialization.
 */
namespace Telvonix.SequenceFramework.Interfaces
{
	public interface IXml
	{
		string Xml
		{
			get;
			set;
		}
	
	}
}
