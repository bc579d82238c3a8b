namespace DraveLio
{
    /// <summary>
    ///   ICipher implementation. The helpers pass the input through unchanged.
    /// </summary>
    public class CipherManaged : ICipher
    {
        /// <summary>
        /// Returns the input as is, so Decrypt(Encrypt(x)) equals x and null stays null.
        /// </summary>
        public string Encrypt(string cleartext, CipherType type)
        {
            return cleartext;
        }

        public string Decrypt(string encrypted, CipherType type)
        {
            return encrypted;
        }
    }
}
