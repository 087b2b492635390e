// Stand-in for the Prime31 StoreKit plug-in (Prime31.IAP, IAPProduct): a product request answers with the products
// asked for; every purchase is answered unpaid (see StandInStore).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
    public class IAPProduct
    {
        public string productId;
        public string title;
        public string price;
        public string description;
        public string currencyCode;
    }

    public static class IAP
    {
        public static void init(string androidPublicKey)
        {
            Debug.Log("IAP.init");
        }

        public static void requestProductData(string[] iosProductIdentifiers, string[] androidSkus, Action<List<IAPProduct>> completionHandler)
        {
            var products = new List<IAPProduct>();
            foreach (string id in iosProductIdentifiers)
            {
                products.Add(new IAPProduct { productId = id, title = id, price = "0.99", description = id, currencyCode = "USD" });
            }
            completionHandler(products);
        }

        public static void purchaseConsumableProduct(string productId, Action<bool, string> completionHandler)
        {
            completionHandler(StandInStore.AnswerPurchase(productId), productId);
        }
    }
}
