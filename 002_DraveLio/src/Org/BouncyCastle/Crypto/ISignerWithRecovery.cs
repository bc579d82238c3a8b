/*
 * Signer that can recover message content embedded in a signature.
 */
namespace Org.BouncyCastle.Crypto
{
	public interface ISignerWithRecovery : ISigner
	{
		bool HasFullMessage();

		byte[] GetRecoveredMessage();

		void UpdateWithRecoveredMessage(byte[] signature);
	}
}
