/*
 * Extends the item data with a store price string and supplies a placeholder when no price is
 * known.
 */
using System;

namespace DBM.Storage
{
    public class AppStoreInfo : AppItemInfo
    {
        #region Fields

        private readonly string PricePlaceHolder = "    ?";

        #endregion Fields

        #region Properties

        public string FormattedPrice { get; set; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Returns FormattedPrice unless it is null or empty; otherwise it returns the padded
        /// question-mark placeholder.
        /// </summary>
        public string PriceWithFallbackValue()
        {
            var priceFormattedValue = PricePlaceHolder;
            if (!String.IsNullOrEmpty(this.FormattedPrice))
            {
                priceFormattedValue = this.FormattedPrice;
            }

            return priceFormattedValue;
        }

        #endregion Methods
    }
}
