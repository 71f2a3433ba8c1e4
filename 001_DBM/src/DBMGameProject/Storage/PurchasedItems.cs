/*
 * Tracks which store items are owned as a map from market ID to a flag, loaded from and written
 * back to engine storage.
 */
using System.Collections.Generic;
using DBM.Storage;
using WaveEngine.Framework.Services;

namespace DBMGameProject.Storage
{
    public class PurchasedItems
    {
        public Dictionary<string, bool> Purchased;

        public PurchasedItems()
        {
            Purchased = new Dictionary<string, bool>();
        }

        public virtual void LoadPurchases()
        {
            var state = new PurchasedItems();
            if (WaveServices.Storage.Exists<PurchasedItems>())
            {
                state = StorageHelper.SafeStorageRead<PurchasedItems>();
            }
            else
            {
                // Nothing stored yet, so the empty record is written, making the next Exists check
                // succeed.
                state.SaveChanges();
            }

            this.Purchased = state.Purchased;
        }
       
        public void SaveChanges()
        {
            StorageHelper.SafeStorageWrite<PurchasedItems>(this);
        }

        public bool IsPurchased(string marketId)
        {
            bool result = false;

            // Unknown IDs count as not purchased; a stored false also returns false.
            if (this.Purchased.ContainsKey(marketId))
            {
                result = this.Purchased[marketId];
            }

            return result;
        }

        public void Purchase(string marketID)
        {
            // Changes memory only; call SaveChanges to keep it. Repeated purchases just overwrite
            // true.
            Purchased[marketID] = true;
        }

        public IEnumerable<string> GetPurchasedID()
        {
            return Purchased.Keys;
        }
    }
}
