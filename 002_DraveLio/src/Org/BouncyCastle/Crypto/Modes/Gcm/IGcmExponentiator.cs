/*
 * GCM helper: Init with x, then raise it to a power into output.
 */
namespace Org.BouncyCastle.Crypto.Modes.Gcm
{
	public interface IGcmExponentiator
	{
		void Init(byte[] x);

		void ExponentiateX(long pow, byte[] output);
	}
}
