/*
 * Exposes the customer-support view's location numbers and its layout setting. It reads both from
 * the ICustomerSupport implementation, which ClassLoader loads on first use and keeps for later
 * calls.
 */
using DraveLio.Internal;

namespace DraveLio
{
    /// <summary>
    /// The customer-support view's locations, shown with UIView.Show, and its layout.
    /// </summary>
    public class CustomerSupport
    {
        private static ICustomerSupport customerSupport;
        private static ICustomerSupport CustomerSupportImpl
        {
            get
            {
                if (customerSupport == null)
                {
                    customerSupport = ClassLoader.GetTargetClass("CustomerSupport") as ICustomerSupport;
                    Log.Debug("[CustomerSupport] Version : " + customerSupport.VERSION);
                }
                return customerSupport;
            }
        }

        /// <summary>
        /// These location numbers come from the implementation rather than constants, so their
        /// values are set by whichever module ClassLoader picked.
        /// </summary>
        public static int FAQ { get { return CustomerSupportImpl.FAQ; } }
        public static int GUIDE { get { return CustomerSupportImpl.GUIDE; } }

        public static void SetViewConfiguration(CustomerSupportViewConfiguration configuration)
        {
            Log.Debug("[CustomerSupport] SetViewConfiguration");
            // The layout is handed over as a JSON string, so a null configuration throws here
            // before the implementation is reached.
            CustomerSupportImpl.SetViewConfiguration(configuration.ToJsonString());
        }
    }
}
