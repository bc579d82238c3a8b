/*
 * Block padding contract: AddPadding pads from inOff and returns the count added, and PadCount
 * reads that count back.
 */
using Org.BouncyCastle.Security;

namespace Org.BouncyCastle.Crypto.Paddings
{
	public interface IBlockCipherPadding
	{
		string PaddingName { get; }

		void Init(SecureRandom random);

		int AddPadding(byte[] input, int inOff);

		int PadCount(byte[] input);
	}
}
