// Stand-in for the WaveEngine 2.x engine, written from the game's calls.
//
// Test-only hook: InAppPurchase.TestOnlyMarkPurchased(productId) marks a product as bought in this store.
// Nothing in the engine, the game or a start path calls it; only a test's own call does. Without it every
// product is unpaid and every purchase fails.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using WaveEngine.Common;
using WaveEngine.Common.Guide;

namespace WaveEngine.Framework.Services
{
    /// <summary>
    /// The device's store: it connects, lists the products asked for (or the simulated ones given) as unpaid,
    /// and refuses every purchase, unless a test marked the product bought.
    /// </summary>
    public class InAppPurchase : Service
    {
        private readonly HashSet<string> markedByTest = new HashSet<string>();
        private List<Product> simulatedProducts = new List<Product>();

        public bool SimulationMode { get; set; }

        public Task<bool> Initialize(Dictionary<string, string> data)
        {
            return Task.FromResult(true);
        }

        public void SetSimulatedProducts(List<Product> products)
        {
            this.simulatedProducts = products ?? new List<Product>();
        }

        public Task<List<Product>> LoadProductsAsync(List<string> productIds)
        {
            var products = productIds.Select(id =>
            {
                Product known = this.simulatedProducts.FirstOrDefault(p => p.ID == id);
                return new Product
                {
                    ID = id,
                    Name = known != null ? known.Name : id,
                    Description = known != null ? known.Description : string.Empty,
                    FormattedPrice = known != null ? known.FormattedPrice : string.Empty,
                    Purchased = this.IsMarked(id),
                };
            }).ToList();
            return Task.FromResult(products);
        }

        public Task<bool> PurchaseProductAsync(string productId)
        {
            return Task.FromResult(this.IsMarked(productId));
        }

        /// <summary>For tests only: marks a product as bought in this store.</summary>
        public void TestOnlyMarkPurchased(string productId)
        {
            lock (this.markedByTest)
            {
                this.markedByTest.Add(productId);
            }
        }

        private bool IsMarked(string productId)
        {
            lock (this.markedByTest)
            {
                return productId != null && this.markedByTest.Contains(productId);
            }
        }
    }
}
