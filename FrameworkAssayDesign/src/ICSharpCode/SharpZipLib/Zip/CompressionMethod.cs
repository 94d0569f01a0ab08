/*
 * Names ZIP compression method codes: 0 stores data uncompressed, 8 means deflate.
 */
namespace ICSharpCode.SharpZipLib.Zip
{
	public enum CompressionMethod : int
	{
		Stored = 0,
		Deflated = 8,
	}
}
