/*
 * Wraps the Prime31 IAP plugin behind IAPManagerInterface. Init stores the product ids from the
 * store config and starts the plugin. RequestProductsData sends those stored ids, so Init must run
 * first. It maps the returned products into ProductDataAdapter entries keyed by product id.
 * Purchases pass straight through to the plugin.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Prime31;

public class AppleIAPManager : IAPManagerInterface {

	private bool _isInited = false;
	private List<string> iosSKU = new List<string>();

 
	#region API
    public AppleIAPManager()
    {
    }

	public bool IsInited { get { return _isInited; } }

	public void Init()
	{
		// Clearing first keeps a repeated Init from listing the same ids twice.
		iosSKU.Clear();
		iosSKU.AddRange(ConfigsReader.Instance.StoreData.GetPruductIds());

		IAP.init( string.Empty );
		
		GameLogger.Log("Apple IAP Manager Ready");
		
		_isInited = true;
	}

	public void RequestProductsData(Action<Dictionary<string, ProductDataAdapter>> completionHandler)
	{
		// No Android ids are sent, so only the iOS list is queried.
		var androidSkus = new string[]{};

		IAP.requestProductData(iosSKU.ToArray(), androidSkus, (List<IAPProduct> productList) => {

			var productsData = new Dictionary<string, ProductDataAdapter>();

			// Dictionary.Add throws if the returned list repeats a productId.
			foreach (IAPProduct product in productList)
				productsData.Add(product.productId, new ProductDataAdapter()
				                 {
								  ProductTitle = product.title,
								  ProductPrice = product.price,
								  ProductId = product.productId,
								  ProductDescription = product.description,
								  PriceCode = product.currencyCode
								  });

			completionHandler(productsData);
		});
	}

	public void PurchaseConsumableProduct(string productId, Action<bool, string> completionHandler)
	{
		// The caller's handler goes straight to the plugin, which supplies its bool and string.
		IAP.purchaseConsumableProduct(productId, completionHandler);
	}
	#endregion
}
