/*
 * Gives store catalogues one common product shape. It is filled either by hand or from a
 * GoogleProductTemplate or a ProductData, so callers read the same fields whichever store supplied
 * them.
 */
using System;
using JsonFx.Json;
using com.amazon.device.iap.cpt;
using UnityEngine;

public class ProductDataAdapter
{
    public bool IsPurchased;
    public string PriceCode;
    public string ProductDescription;
    public string ProductId;
    public string ProductPrice;
    public string ProductTitle;

    public ProductDataAdapter()
    {

    }

    public ProductDataAdapter(GoogleProductTemplate prodInfo)
    {
        IsPurchased = GoogleIAPManager.IsProductPurchased(prodInfo.SKU);
        PriceCode = prodInfo.PriceCurrencyCode;
        ProductDescription = prodInfo.Description;
        ProductId = prodInfo.SKU;
        // Fixed two decimals in the current culture, e.g. 1.5 gives "1.50", or "1,50" where the
        // comma is the decimal separator.
        ProductPrice = prodInfo.Price.ToString("F2");
        ProductTitle = prodInfo.Title;
    }

    public ProductDataAdapter(ProductData prodData)
    {
        // ProductData supplies no purchase state or currency code here, so these stay fixed; its
        // price is copied as the store's own string.
        IsPurchased = false;
        PriceCode = String.Empty;
        ProductDescription = prodData.Description;
        ProductId = prodData.Sku;
        ProductPrice = prodData.Price;
        ProductTitle = prodData.Title;
    }
}
