// Stand-in for Amazon In-App Purchasing behind IAPManagerInterface (AmazonIAPManager): a product request answers with
// the store's product ids; every purchase is answered unpaid (see StandInStore).
using System;
using System.Collections.Generic;
using com.amazon.device.iap.cpt;
using UnityEngine;

public class AmazonIAPManager : IAPManagerInterface
{
    private bool _isInited;

    public bool IsInited { get { return _isInited; } }

    public void Init()
    {
        Debug.Log("Amazon IAP (stand-in) ready");
        _isInited = true;
    }

    public void RequestProductsData(Action<Dictionary<string, ProductDataAdapter>> completionHandler)
    {
        var products = new Dictionary<string, ProductDataAdapter>();
        foreach (string id in StandInStore.RequestedIds())
        {
            var product = new ProductData { Sku = id, Title = id, Description = id, Price = "0.99" };
            products[id] = new ProductDataAdapter(product);
        }
        completionHandler(products);
    }

    public void PurchaseConsumableProduct(string productId, Action<bool, string> completionHandler)
    {
        completionHandler(StandInStore.AnswerPurchase(productId), productId);
    }
}
