// Stand-in for the store's game service front (GameManager: Google Play Games / GameCircle / Game Center sign-in,
// achievements, leaderboards): sign-in is refused here, so the player stays signed out; reports are written to the log.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameManager
{
    private static GameManager _instance;

    public event Action<bool> OnConnectionStateChanged;

    public static GameManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new GameManager();
            }
            return _instance;
        }
    }

    public bool IsSignedIn
    {
        get { return false; }
    }

    public StoreType StoreType
    {
        get { return StoreSelector.Instance != null ? StoreSelector.Instance.storeType : StoreType.Google; }
    }

    public bool IsAmazon
    {
        get { return StoreType == StoreType.Amazon; }
    }

    public string PlayerId
    {
        get { return null; }
    }

    public string PlayerName
    {
        get { return null; }
    }

    public string Email
    {
        get { return null; }
    }

    public string MarketLink
    {
        get
        {
            switch (StoreType)
            {
                case StoreType.Amazon:
                    return "amzn://apps/android?p=YOUR_ANDROID_PACKAGE";
                case StoreType.iTunes:
                    return GameCenterLocalManager.MarketLink;
                default:
                    return "market://details?id=YOUR_ANDROID_PACKAGE";
            }
        }
    }

    #region Achievement ids
    public readonly string Go_Power_Rangers = "Go_Power_Rangers";
    public readonly string Go_Go_Power_Rangers = "Go_Go_Power_Rangers";
    public readonly string Hi_Tech = "Hi_Tech";
    public readonly string Ultra_Hi_Tech = "Ultra_Hi_Tech";
    public readonly string On_The_Edge = "On_The_Edge";
    public readonly string Over_The_Edge = "Over_The_Edge";
    public readonly string Megazord_Master = "Megazord_Master";
    public readonly string Megazord_Mega_Master = "Megazord_Mega_Master";
    public readonly string Power_Surge = "Power_Surge";
    public readonly string Mega_Power_Surge = "Mega_Power_Surge";
    public readonly string Morphin_Power = "Morphin_Power";
    public readonly string Mighty_Morphin_Power = "Mighty_Morphin_Power";
    public readonly string Super_Samurai = "Super_Samurai";
    public readonly string Supreme_Samurai = "Supreme_Samurai";
    public readonly string Mega_Force_10 = "Mega_Force_10";
    public readonly string Mega_Force_100 = "Mega_Force_100";
    public readonly string Super_Mega_Force_10 = "Super_Mega_Force_10";
    public readonly string Super_Mega_Force_100 = "Super_Mega_Force_100";
    public readonly string Dino_Charged = "Dino_Charged";
    public readonly string Dino_Supercharged = "Dino_Supercharged";
    public readonly string Dino_Steel = "Dino_Steel";
    public readonly string Monster_Extinction = "Monster_Extinction";
    public readonly string The_Green_Ranger_Rises = "The_Green_Ranger_Rises";
    public readonly string The_Green_Ranger_Legend = "The_Green_Ranger_Legend";
    public readonly string Power_Rangers_Unite = "Power_Rangers_Unite";
    public readonly string Samurai_Rangers_Unite = "Samurai_Rangers_Unite";
    public readonly string Megaforce_Rangers_Unite = "Megaforce_Rangers_Unite";
    public readonly string Super_Megaforce_Rangers_Unite = "Super_Megaforce_Rangers_Unite";
    public readonly string All_Stars_From_The_Shadows = "All_Stars_From_The_Shadows";
    public readonly string All_Stars_Overload = "All_Stars_Overload";
    public readonly string All_Stars_Lunar_Eclipse = "All_Stars_Lunar_Eclipse";
    public readonly string All_Stars_Warped = "All_Stars_Warped";
    #endregion

    /// <summary>
    /// Sign-in is refused here: the state change and the callback both report false, at once.
    /// </summary>
    public void Authenticate(Action<bool> callback)
    {
        Debug.Log("GameManager.Authenticate: sign-in refused (no game service here)");
        if (OnConnectionStateChanged != null)
        {
            OnConnectionStateChanged(false);
        }
        if (callback != null)
        {
            callback(false);
        }
    }

    public void Disconnect()
    {
        Debug.Log("GameManager.Disconnect");
        if (OnConnectionStateChanged != null)
        {
            OnConnectionStateChanged(false);
        }
    }

    /// <summary>
    /// Ends at once with no scores.
    /// </summary>
    public IEnumerator LoadScores(Action<Dictionary<string, int>> callback)
    {
        if (callback != null)
        {
            callback(new Dictionary<string, int>());
        }
        yield break;
    }

    public void ShowAchievementsUI()
    {
        Debug.Log("GameManager.ShowAchievementsUI: not signed in, nothing shown");
    }

    public void ShowLeaderboardsUI()
    {
        Debug.Log("GameManager.ShowLeaderboardsUI: not signed in, nothing shown");
    }

    public void ReportPlayerRank(int rank, bool resetPrevValue = true)
    {
        Debug.Log("GameManager.ReportPlayerRank: " + rank);
    }

    public void ReportMissionStars(int missionStars, bool resetPrevValue)
    {
        Debug.Log("GameManager.ReportMissionStars: " + missionStars);
    }

    public void UnlockAchievement(string achievementId)
    {
        Debug.Log("GameManager.UnlockAchievement: " + achievementId);
    }

    public void IncrementAchievement(string achievementId, int progress, int maxProgress)
    {
        Debug.Log(string.Format("GameManager.IncrementAchievement: {0} {1}/{2}", achievementId, progress, maxProgress));
    }
}
