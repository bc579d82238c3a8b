/*
 * Wraps a single uint, so this size_t value is 32 bits wide.
 */
namespace FFmpeg.AutoGen
{
	public struct size_t
	{
		public uint value;
	}
}
