// Stand-in for Google Play billing behind IAPManagerInterface (GoogleIAPManager): a product request answers with the
// store's product ids; every purchase is answered unpaid (see StandInStore) and nothing is owned.
using System;
using System.Collections.Generic;
using UnityEngine;

public class GoogleIAPManager : IAPManagerInterface
{
    private bool _isInited;

    public bool IsInited { get { return _isInited; } }

    public void Init()
    {
        Debug.Log("Google billing (stand-in) ready");
        _isInited = true;
    }

    public void RequestProductsData(Action<Dictionary<string, ProductDataAdapter>> completionHandler)
    {
        var products = new Dictionary<string, ProductDataAdapter>();
        foreach (string id in StandInStore.RequestedIds())
        {
            var product = new GoogleProductTemplate { SKU = id, Title = id, Description = id, Price = 0.99f, PriceCurrencyCode = "USD" };
            products[id] = new ProductDataAdapter(product);
        }
        completionHandler(products);
    }

    public void PurchaseConsumableProduct(string productId, Action<bool, string> completionHandler)
    {
        completionHandler(StandInStore.AnswerPurchase(productId), productId);
    }

    public static bool IsProductPurchased(string sku)
    {
        return false;
    }
}
