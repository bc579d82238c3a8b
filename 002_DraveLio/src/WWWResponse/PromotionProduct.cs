/*
 * Not derived from Empty: a bare holder of product ids, each with an end_time.
 */
using System;

namespace WWWResponse
{
    public class PromotionProduct
    {
        [Serializable]
        public class Promotion
        {
            public int  product_id;
            public long end_time;
        }

        public Promotion[] arrProduct;
    }
}
