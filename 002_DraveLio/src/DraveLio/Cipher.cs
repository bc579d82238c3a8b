namespace DraveLio
{
    /// <summary>
    /// A session's cipher: its type, key and data, set in the constructor.
    /// </summary>
    public class Cipher
    {
        private CipherType type;
        private string key;
        private string data;

        public CipherType Type { get { return type; } }
        public string Key { get { return key; } }
        public string Data { get { return data; } }

        public Cipher(CipherType type, string key, string data)
        {
            this.type = type;
            this.key = key;
            this.data = data;
        }
    }
}
