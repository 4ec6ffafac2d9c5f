/*
 * Parses one store product entry into price fields and derives a display price and a numeric price
 * from the amount in micros. The constructor fills the raw fields first and then runs both
 * derivations, so they always see the final values.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace IAPSystem
{
    public class IapProductStoreItem
    {
        public IapProductStoreItem(IDictionary<string, object> jsonData)
        {

            if (jsonData.ContainsKey("price"))
            {
                // as string leaves the property null when the value is not a string.
                Price = jsonData["price"] as string;
            }
            if (jsonData.ContainsKey("price_currency_code"))
            {
                PriceCurrencyCode = jsonData["price_currency_code"] as string;
            }
            if (jsonData.ContainsKey("productId"))
            {
                ProductId = jsonData["productId"] as string;
            }
            if (jsonData.ContainsKey("price_amount_micros"))
            {
                // Only a boxed long is read; an int, a double or a missing value leaves
                // PriceAmountMicros at 0, which makes both prices 0.
                long? amountMicros = jsonData["price_amount_micros"] as long?;
                if (amountMicros != null) PriceAmountMicros = (long)amountMicros;
            }
            FormatPriceText();
            GetPriceDoubleText();
        }
        public string Price { get; private set; }
        public string PriceCurrencyCode { get; private set; }
        public string PriceWithFormat { get; private set; }
        public double PriceDoubleText { get; private set; }
        public long PriceAmountMicros { get; private set; }
        public string ProductId { get; private set; }

        private void FormatPriceText()
        {
            string text = String.Empty;
            float moneyValue = PriceAmountMicros/1000000f;
            // For example, 4990000 micros with "USD" gives "4.99 USD"; a missing currency code
            // leaves a trailing space.
            text = moneyValue + " " + PriceCurrencyCode;
            PriceWithFormat = text;
        }

        private void GetPriceDoubleText()
        {
            float moneyValue = PriceAmountMicros/1000000f;
            // The value is rounded to two decimals, so 4990000 micros gives 4.99.
            PriceDoubleText = Math.Round(moneyValue, 2);
        }

    }
}
