namespace DraveLio
{
    /// <summary>
    /// The outcome every SDK callback gets: a domain, a code (0 is success), a detail code from
    /// the server and a message. Set only in the constructor.
    /// </summary>
    public class Result
    {
        private string domain;
        private int code;
        private int detailCode;
        private string message;

        public string Domain { get { return domain; } }
        public int Code { get { return code; } }
        public int DetailCode { get { return detailCode; } }
        public string Message { get { return message; } }

        public Result(string domain, int code, string message) : this(domain, code, 0, message)
        {
        }

        public Result(string domain, int code, int detailCode, string message)
        {
            this.domain = domain;
            this.code = code;
            this.detailCode = detailCode;
            this.message = message;
        }

        public bool IsSuccess()
        {
            return code == 0;
        }

        public override string ToString()
        {
            return "[Result] domain(" + domain + "), code(" + code + "), detailCode(" + detailCode + "), message(" + message + ")";
        }
    }
}
