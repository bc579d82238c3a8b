/*
 * GCM helper: Init with H, then multiply x by it in place.
 */
namespace Org.BouncyCastle.Crypto.Modes.Gcm
{
	public interface IGcmMultiplier
	{
		void Init(byte[] H);

		void MultiplyH(byte[] x);
	}
}
