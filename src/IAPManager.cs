using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// IAP Manager
/// </summary>
public static class IAPManager
{
    private static Action<Dictionary<string, ProductDataAdapter>> _completionHandler;
    private static Action _failLoadProducts;
    private static bool _productsLoaded = false;

    private static IAPManagerInterface _iapManager;

    static IAPManager(){

        if (StoreSelector.Instance != null) {
            IsAmazon = StoreSelector.Instance.IsAmazon;
        } else {
            IsAmazon = false;
        }
    }

    public static bool IsAmazon {
        get;
        private set;
    }

    public static bool IsInited
    {
        get 
        {
            return _iapManager != null && _iapManager.IsInited;
        }
    }

    /// <summary>
    /// Init IAP Manager
    /// </summary>
    public static void Init()
    {
        switch (StoreSelector.Instance.storeType)
        {
            case StoreType.Amazon:
                _iapManager = new AmazonIAPManager();
            break;

            case StoreType.Google:
#if UNITY_EDITOR
                _iapManager = new EditorIAPManager();
#else
                _iapManager = new GoogleIAPManager();
#endif
                break;

            case StoreType.iTunes:
#if UNITY_EDITOR
                _iapManager = new EditorIAPManager();
#else
                _iapManager = new AppleIAPManager();
#endif
                break;
        }
        
        _iapManager.Init();
    }

    /// <summary>
    /// Request the products catalog details.
    /// </summary>
    public static void RequestProductsData(Action<Dictionary<string, ProductDataAdapter>> completionHandler, Action failLoadProducts)
    {
        if (!IsInited){
            return;
        }
        
        _completionHandler = completionHandler;
        _failLoadProducts = failLoadProducts;
        _productsLoaded = false;
        MainController.StartPersonalCoroutine(WaitForProductsLoading());
        _iapManager.RequestProductsData(OnRequestProductDataCompletionHandler);
    }

    public static void ResetProductDataRequest()
    {
        _completionHandler = null;
        _failLoadProducts = null;
    }

    private static void OnRequestProductDataCompletionHandler(Dictionary<string, ProductDataAdapter> productDatas)
    {
        GameLogger.Log("Request Data Callback: data = " + productDatas);
        GameLogger.Log("Request Data Callback: completion handler = " + _completionHandler);
        
        _productsLoaded = true;

        if (_completionHandler != null) {
            _completionHandler(productDatas);
            _completionHandler = null;
        }
    }

    private static System.Collections.IEnumerator WaitForProductsLoading()
    {
        float savedTime = Time.time;
        float elapsedTime = 0.0f;
        while(elapsedTime < 30.0f)
        {
            yield return new WaitForSeconds(0.5f);
            elapsedTime = Time.time - savedTime;
            if (_productsLoaded){
                break;
            }
        }

        if (!_productsLoaded){
            if (_failLoadProducts != null){
                _failLoadProducts();
            }
            _failLoadProducts = null;
            _completionHandler = null;
        }else{
            _productsLoaded = false;
        }  
    }

    /// <summary>
    /// Purchase product
    /// </summary>
    /// <param name="productId">Product identifier.</param>
    /// <param name="completionHandler">Completion handler.</param>
    public static void PurchaseConsumableProduct(string productId, Action<bool, string> completionHandler)
    {
        _iapManager.PurchaseConsumableProduct(productId, completionHandler);
    }
}
