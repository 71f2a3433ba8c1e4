/*
 * A thin IDBMPurchaser that forwards purchases and product loads to the engine's InAppPurchase. It
 * catches only exceptions thrown synchronously while starting a call, logs them, and returns false
 * for a purchase or an empty list for a load. Failures inside the returned tasks reach whoever
 * awaits them.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using WaveEngine.Framework.Services;
using WaveEngine.Common.Guide;

using DBM.Services.Log;

namespace DBM.Services.AppPurchase
{
    public class DBMPurchaser : IDBMPurchaser
    {
        private InAppPurchase inAppPurchase;

        public DBMPurchaser(InAppPurchase inAppPurchase)
        {
            this.inAppPurchase = inAppPurchase;
        }

        public Task<bool> PurchaseProductAsync(string productId)
        {
            try
            {
                return inAppPurchase.PurchaseProductAsync(productId);
            }
            catch (Exception e)
            {
                // The params overload formats the stack trace into the message.
                LogService.Instance.LogError(LogCategory.Purchase, "Fail at purchase: {0}", e.StackTrace);
            }

            return Task.FromResult(false);
        }

        public Task<List<Product>> LoadProductsAsync(List<string> productIds)
        {
            try
            {
                return inAppPurchase.LoadProductsAsync(productIds);
            }
            catch (Exception e)
            {
                LogService.Instance.LogError(LogCategory.Purchase, "Fail at Load Products: {0}", e.StackTrace);
            }

            return Task.FromResult(new List<Product>());
        }
    }
}
