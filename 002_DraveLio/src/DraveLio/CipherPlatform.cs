namespace DraveLio
{
    /// <summary>
    ///   Platform implementation of ICipher. Both helpers return null.
    /// </summary>
    public class CipherPlatform : ICipher
    {
        /// <summary>
        /// Both methods return null for any input, so callers must handle a null result.
        /// </summary>
        public string Encrypt(string cleartext, CipherType type)
        {
            return null;
        }

        public string Decrypt(string encrypted, CipherType type)
        {
            return null;
        }
    }
}
