namespace DraveLio
{
    /// <summary>
    /// The coupon view; UIViewManaged opens it in the system browser.
    /// </summary>
    public class CouponManaged : CouponBase
    {
        public CouponManaged()
        {
            VERSION = "1.0.1.4000";
            // 21001 is the location that UIViewManaged opens on the coupon page.
            COUPON = Locations.Coupon;
        }
    }
}
