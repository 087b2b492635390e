// Stand-in for the app stores' billing (shared by the IAP stand-ins here): every purchase is answered unpaid;
// only a test's own SetPaidForTest call lets the next purchase of one product be answered paid.
using System.Collections.Generic;
using UnityEngine;

public static class StandInStore
{
    private static readonly HashSet<string> _paidForTest = new HashSet<string>();

    /// <summary>
    /// For tests only (the game never calls it): the next purchase of productId is answered paid.
    /// </summary>
    public static void SetPaidForTest(string productId)
    {
        _paidForTest.Add(productId.ToLower());
    }

    public static void ResetForTest()
    {
        _paidForTest.Clear();
    }

    internal static bool AnswerPurchase(string productId)
    {
        bool paid = productId != null && _paidForTest.Remove(productId.ToLower());
        Debug.Log("Store: purchase of " + productId + (paid ? " answered paid (set by a test)" : " answered unpaid"));
        return paid;
    }

    internal static List<string> RequestedIds()
    {
        return ConfigsReader.Instance.StoreData.GetPruductIds();
    }
}
