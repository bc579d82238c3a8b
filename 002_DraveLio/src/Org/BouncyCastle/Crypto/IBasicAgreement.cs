/*
 * Key agreement: Init with own parameters, then CalculateAgreement with the peer's public key.
 */
using BigInteger = Org.BouncyCastle.Math.BigInteger;

namespace Org.BouncyCastle.Crypto
{
	public interface IBasicAgreement
	{
		void Init(ICipherParameters parameters);

		int GetFieldSize();

		BigInteger CalculateAgreement(ICipherParameters pubKey);
	}
}
