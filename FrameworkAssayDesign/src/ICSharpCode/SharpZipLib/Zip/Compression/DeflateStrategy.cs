/*
 * Names deflate compression strategies as int codes, numbered like zlib's strategy constants.
 */
namespace ICSharpCode.SharpZipLib.Zip.Compression
{
	public enum DeflateStrategy : int
	{
		Default = 0,
		Filtered = 1,
		HuffmanOnly = 2,
	}
}
