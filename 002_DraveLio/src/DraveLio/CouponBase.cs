namespace DraveLio
{
    /// <summary>
    /// Public fields with no checks, set by the implementation's constructor.
    /// </summary>
    public abstract class CouponBase
    {
        /// <summary>
        /// SDK Version
        /// </summary>
        public string VERSION;
        public int COUPON;
    }
}
