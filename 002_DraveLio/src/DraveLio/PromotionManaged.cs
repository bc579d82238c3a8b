/*
 * Exposes promotion location codes. MAIN equals BASE, and EVENT and ETC are BASE plus 1 and plus
 * 2. View configuration is ignored.
 */
namespace DraveLio
{
    public class PromotionManaged : IPromotion
    {
        public string VERSION { get { return "1.3.0.4000.3"; } }
        public int BASE { get { return Locations.PromotionBase; } }
        public int UPPER { get { return Locations.PromotionUpper; } }
        public int MAIN { get { return BASE; } }
        public int EVENT { get { return BASE + 1; } }
        public int ETC { get { return BASE + 2; } }
        public void SetViewConfiguration(string configuration) { }
    }
}
