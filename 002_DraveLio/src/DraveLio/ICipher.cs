/*
 * String encryption and decryption, with the algorithm chosen per call through CipherType.
 */
namespace DraveLio
{
	public interface ICipher
	{
		string Encrypt(string cleartext, CipherType type);

		string Decrypt(string encrypted, CipherType type);
	}
}
