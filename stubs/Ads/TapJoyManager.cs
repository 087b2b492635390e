// Stand-in for the Tapjoy ad front (TapJoyManager): never connected and no placement ever ready, so no ad is shown
// and OnClosed never fires.
using System;
using UnityEngine;

public class TapJoyManager
{
    private static TapJoyManager _instance;

    public event Action OnClosed;

    public static TapJoyManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new TapJoyManager();
            }
            return _instance;
        }
    }

    /// <summary>
    /// These are fixed false in this stub, unlike Tapjoy's live connection and placement state, and
    /// no Show call displays anything or raises OnClosed.
    /// </summary>
    public bool IsConnected { get { return false; } }
    public bool IsLaunchPlacementReady { get { return false; } }
    public bool IsWinPlacementReady { get { return false; } }
    public bool IsLosePlacementReady { get { return false; } }
    public bool IsOfferWallPlacementReady { get { return false; } }

    public void Init()
    {
        Debug.Log("TapJoyManager.Init: no connection (no ads here)");
    }

    public void ShowLaunchAd()
    {
        Debug.Log("TapJoyManager.ShowLaunchAd: placement not ready");
    }

    public void ShowWinAd()
    {
        Debug.Log("TapJoyManager.ShowWinAd: placement not ready");
    }

    public void ShowLoseAd()
    {
        Debug.Log("TapJoyManager.ShowLoseAd: placement not ready");
    }

    public void ShowOffers()
    {
        Debug.Log("TapJoyManager.ShowOffers: offer wall not ready");
    }
}
