using DraveLio.Internal;

namespace DraveLio
{
    /// <summary>
    /// The promotion view's locations, read from the loaded IPromotion; shown with UIView.Show.
    /// </summary>
    public class Promotion
    {
        private static IPromotion promotion;
        private static IPromotion PromotionImpl
        {
            get
            {
                if (promotion == null)
                {
                    promotion = ClassLoader.GetTargetClass("Promotion") as IPromotion;
                    Log.Debug("[Promotion] Version : " + promotion.VERSION);
                }
                return promotion;
            }
        }

        public static int MAIN { get { return PromotionImpl.MAIN; } }
    }
}
