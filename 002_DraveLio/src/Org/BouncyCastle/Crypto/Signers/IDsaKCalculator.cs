/*
 * Source of per-signature k values: the random Init suits nondeterministic calculators, and the
 * Init taking d and the message suits ones where IsDeterministic is true.
 */
using BigInteger = Org.BouncyCastle.Math.BigInteger;
using SecureRandom = Org.BouncyCastle.Security.SecureRandom;

namespace Org.BouncyCastle.Crypto.Signers
{
	public interface IDsaKCalculator
	{
		bool IsDeterministic { get; }

		void Init(BigInteger n, SecureRandom random);

		void Init(BigInteger n, BigInteger d, byte[] message);

		BigInteger NextK();
	}
}
