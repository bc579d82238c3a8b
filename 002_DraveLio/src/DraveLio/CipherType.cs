/*
 * Cipher choices passed to ICipher; RC4_40 is 0 and the default.
 */
namespace DraveLio
{
	public enum CipherType
	{
		RC4_40,
		AES_128_CBC
	}
}
