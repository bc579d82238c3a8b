namespace DraveLio
{
    /// <summary>The HOME..INQUIRY_HISTORY locations are handled by UIViewManaged,
    /// which opens the consult page in the system browser.</summary>
    public class CustomerSupportManaged : ICustomerSupport
    {
        public string VERSION { get { return "1.2.0.4002.1"; } }
        /// <summary>
        /// Codes 12001 to 12005 must stay within the range UIViewManaged sends to the consult page.
        /// </summary>
        public int HOME { get { return 12001; } }
        public int FAQ { get { return 12002; } }
        public int INQUIRY { get { return 12003; } }
        public int GUIDE { get { return 12004; } }
        public int INQUIRY_HISTORY { get { return 12005; } }
        /// <summary>
        /// The view configuration is accepted and discarded.
        /// </summary>
        public void SetViewConfiguration(string configuration) { }
    }
}
