using DraveLio.Internal;

namespace DraveLio
{
    /// <summary>
    /// The coupon view's location, shown with UIView.Show; it reports REWARDED once a coupon is
    /// used.
    /// </summary>
    public class Coupon
    {
        private static CouponBase coupon;
        private static CouponBase CouponImpl
        {
            get
            {
                if (coupon == null)
                {
                    coupon = ClassLoader.GetTargetClass("Coupon") as CouponBase;
                    Log.Debug("[Coupon] Version : " + coupon.VERSION);
                }
                return coupon;
            }
        }

        public static int COUPON { get { return CouponImpl.COUPON; } }
    }
}
