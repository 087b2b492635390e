/*
 * Implements IAPManagerInterface without contacting any store. Init only logs, IsInited always
 * reports true, and RequestProductsData answers at once with a fixed catalogue of five booster
 * packs. That lets the catalogue flow run end to end in the editor.
 */
using System;
using System.Collections.Generic;
using JsonFx.Json;
using com.amazon.device.iap.cpt;
using UnityEngine;

public class EditorIAPManager : IAPManagerInterface
{
    public EditorIAPManager()
    {

    }

    public void Init() {  
        GameLogger.Log("Mock IAP Manager Init");
    }

    /// <summary>
    /// Always true, so callers that gate requests on IsInited, such as
    /// IAPManager.RequestProductsData, proceed immediately.
    /// </summary>
    public bool IsInited
    {
        get {
            return true;
        }
    }

    /// <summary>
    /// The handler runs before this method returns, on the caller's thread, with a new dictionary
    /// keyed by product id on each call.
    /// </summary>
    public void RequestProductsData(Action<Dictionary<string, ProductDataAdapter>> completionHandler)
    {
        Dictionary<string, ProductDataAdapter> info = new Dictionary<string, ProductDataAdapter>();
        // Key matches ProductId; PriceCode holds a symbol here, while the GoogleProductTemplate
        // constructor of ProductDataAdapter fills it with the store's currency code.
        info.Add("pack1",new ProductDataAdapter { 
            ProductTitle = "Pack1",
            ProductPrice = "0.99",
            ProductId = "pack1",
            ProductDescription="8 Card Booster 1 Rare Guaranteed",
            PriceCode = "$"
        });

        info.Add("pack2",new ProductDataAdapter { 
            ProductTitle = "Pack2",
            ProductPrice = "1.99",
            ProductId = "pack2",
            ProductDescription="12 Card Booster 3 Rare Guaranteed",
            PriceCode = "$"
        });

        info.Add("pack3",new ProductDataAdapter { 
            ProductTitle = "Pack3",
            ProductPrice = "2.99",
            ProductId = "pack3",
            ProductDescription="16 Card Booster 4 Rares Guaranteed",
            PriceCode = "$"
        });
        info.Add("pack4",new ProductDataAdapter { 
            ProductTitle = "Pack4",
            ProductPrice = "3.99",
            ProductId = "pack4",
            ProductDescription="24 Card Booster 5 Rares Guaranteed",
            PriceCode = "$"
        });
        info.Add("pack5",new ProductDataAdapter { 
            ProductTitle = "Pack5",
            ProductPrice = "4.99",
            ProductId = "pack5",
            ProductDescription="30 Card Booster 6 Rares Guaranteed",
            PriceCode = "$"
        });
        // Dictionary.Add throws on a repeated key, so each pack id must appear once.
        completionHandler(info);
    }

    public void PurchaseConsumableProduct(string productId, Action<bool, string> completionHandler)
    {
    }

}
