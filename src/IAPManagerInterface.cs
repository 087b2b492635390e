/*
 * In-app purchase contract: setup through Init and IsInited, with product data and consumable
 * purchase results delivered through callbacks.
 */
using System;
using System.Collections.Generic;

public interface IAPManagerInterface
{
    void Init();

    bool IsInited { get; }

    void RequestProductsData(Action<Dictionary<string, ProductDataAdapter>> completionHandler);

    void PurchaseConsumableProduct(string productId, Action<bool, string> completionHandler);
}
