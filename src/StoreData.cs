using System;
using System.Collections.Generic;
#if UNITY_ANDROID || UNITY_WSA
#endif
using UnityEngine;

public class StoreSeries
{
    public Series SeriesType { get; set; }
    public string ProductID { get; set; }
    public string Coins { get; set; }
 
    public StoreSeries(){}
}

public class StoreData
{
    public readonly Dictionary<Series, List<StoreSeries>> SeriesDic;
    public readonly List<StorePackDescription> PacksDescriptionsList;

    public StoreData()
    {
        SeriesDic = new Dictionary<Series, List<StoreSeries>>();
        PacksDescriptionsList = new List<StorePackDescription>();
    }

    public bool EnabledOnlineStore { get; set; }

    public int PlayerStartCoins { get; set; }

    public int CardRarityUpgradeChance { get; set; }

    public List<string> GetPruductIds() {
        List<string> ids = new List<string>();
        foreach (var storeSeriesList in SeriesDic.Values) {
            foreach (var storeSeries in storeSeriesList) {
                if (!String.IsNullOrEmpty(storeSeries.ProductID) && !ids.Contains(storeSeries.ProductID.ToLower())) {
                    ids.Add(storeSeries.ProductID.ToLower());
                }
            }
        }
        return ids;
    }
}
