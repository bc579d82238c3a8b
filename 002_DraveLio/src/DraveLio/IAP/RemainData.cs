/*
 * Collects the purchases that share the first purchase's store type, in their input order, and
 * records that store type and application id for the group.
 */
using System.Collections.Generic;

namespace DraveLio.IAP
{
    /// <summary>
    /// RemainData
    /// </summary>
    public class RemainData
    {
        private List<Purchase> mPurchases = null;

        private string storeType = string.Empty;
        private string applicationId = string.Empty;

        public RemainData(List<Purchase> purchases)
        {
            mPurchases = new List<Purchase>();

            sortByStoreType(purchases);
        }

        public string getStoreType()
        {
            return storeType;
        }

        public string getApplicationId()
        {
            return applicationId;
        }

        public List<Purchase> getRemainData()
        {
            return this.mPurchases;
        }

        private void sortByStoreType(List<Purchase> purchases)
        {
            // A null or empty list leaves no purchases and leaves the store type and application
            // id empty.
            if (purchases == null || purchases.Count <= 0)
                return;

            storeType = purchases[0].getStoreType();
            applicationId = purchases[0].getApplicationId();

            // When the first purchase has no store type, IAP.getStoreType() supplies one, and the
            // first purchase then fails the comparison below and is left out. For example, store
            // types ["", "GooglePlay"] with IAP.getStoreType() returning "GooglePlay" keep only
            // the second purchase.
            if (storeType == null || storeType.Length <= 0)
            {
                storeType = IAP.getStoreType();
            }

            if (applicationId == null || applicationId.Length <= 0)
            {
                applicationId = IAP.getApplicationId();
            }

            for (int i = 0; i < purchases.Count; ++i)
            {
                if (purchases[i].getStoreType().Equals(storeType))
                {
                    mPurchases.Add(purchases[i]);
                }
            }
        }
    }
}
