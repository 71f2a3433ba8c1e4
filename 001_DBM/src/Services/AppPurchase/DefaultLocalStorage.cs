/*
 * Implements ILocalStorage by passing each call straight to one PurchasedItems instance created in
 * the constructor.
 */
using System.Collections.Generic;
using DBMGameProject.Storage;

namespace DBM.Services.AppPurchase
{
	public class DefaultLocalStorage : ILocalStorage
	{
		/// <summary>
		/// Owned by this object, which does all loading, lookup, recording and saving of purchases
		/// through it.
		/// </summary>
		PurchasedItems purchased;
        public DefaultLocalStorage()
        {
			purchased = new PurchasedItems();
        }

		public void LoadPurchases()
		{
			purchased.LoadPurchases();
		}

		public bool IsPurchased(string marketId)
		{

			return purchased.IsPurchased(marketId);
		}

		public void Purchase(string marketID)
		{
			purchased.Purchase(marketID);
		}

		public IEnumerable<string> GetPurchasedID()
		{
			return purchased.GetPurchasedID();
		}

		public void SaveChanges()
		{
			purchased.SaveChanges();
		}
	}
}
