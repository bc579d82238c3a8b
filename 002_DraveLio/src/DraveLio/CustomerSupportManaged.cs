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
        public int HOME { get { return Locations.SupportHome; } }
        public int FAQ { get { return Locations.SupportFaq; } }
        public int INQUIRY { get { return Locations.SupportInquiry; } }
        public int GUIDE { get { return Locations.SupportGuide; } }
        public int INQUIRY_HISTORY { get { return Locations.SupportHistory; } }
        /// <summary>
        /// The view configuration is accepted and discarded.
        /// </summary>
        public void SetViewConfiguration(string configuration) { }
    }
}
