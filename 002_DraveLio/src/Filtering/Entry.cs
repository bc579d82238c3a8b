/*
 * Entry keyed by one char, with a short Next and a Node value.
 */
namespace Filtering
{
	public struct Entry
	{
		public char Key;

		public short Next;

		public Node Value;
	}
}
