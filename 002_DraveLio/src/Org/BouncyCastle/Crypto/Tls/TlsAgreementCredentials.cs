/*
 * TLS credentials that derive agreement bytes from a peer public key.
 */
namespace Org.BouncyCastle.Crypto.Tls
{
	public interface TlsAgreementCredentials : TlsCredentials
	{
		byte[] GenerateAgreement(AsymmetricKeyParameter peerPublicKey);
	}
}
