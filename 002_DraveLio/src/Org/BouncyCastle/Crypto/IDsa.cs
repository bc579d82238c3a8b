/*
 * DSA-style signer: Init selects signing or verifying, and signatures travel as two BigIntegers, r
 * and s.
 */
using BigInteger = Org.BouncyCastle.Math.BigInteger;

namespace Org.BouncyCastle.Crypto
{
	public interface IDsa
	{
		string AlgorithmName { get; }

		void Init(bool forSigning, ICipherParameters parameters);

		BigInteger[] GenerateSignature(byte[] message);

		bool VerifySignature(byte[] message, BigInteger r, BigInteger s);
	}
}
