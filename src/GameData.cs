/*
 * Holds the saved game state: starter deck, hint flag, config and game version, last save time and
 * the StoredPlayer. Save stamps the time and serialises the object through DataSaver. When asked
 * and online, it also starts a coroutine that uploads the player with that JSON.
 * LoadFromLegacyProfile copies an older profile into Player and StarterDeck. It records in
 * PlayerPrefs that migration has been handled, which isMigratedLegacy reads. Warning 618, use of
 * obsolete members, is suppressed for the whole file.
 */
#pragma warning disable 618

using UnityEngine;
using System;
using System.Collections;

[Serializable]
public class GameData
{
    /// <summary>
    /// PlayerPrefs key whose presence, not its value, marks migration as handled; isMigratedLegacy
    /// checks HasKey only.
    /// </summary>
    private const string IsMigratedKey = "IsUserMigratedLegacyProfile";


    public GameData()
    {
        IsDDHintsShowed = false;
        GameVersion = string.Empty;
        // Starts at a fixed past time, stored as a UTC file-time tick count, until the first Save
        // overwrites it.
        LastSaveData = new DateTime(2000, 01, 01).ToFileTimeUtc();

        Player = new StoredPlayer();
    }

    public string StarterDeck { get; set; }

    public bool IsDDHintsShowed { get; set; }

    #region Game config

    public int ConfigVersion { get; set; }

    public string GameVersion { get; set; }

    #endregion

    #region Last modification data

    public long LastSaveData { get; private set; }
    #endregion

    #region Player data
    /// <summary>
    /// Stored player data
    /// </summary>
    public StoredPlayer Player { get; set; }
    #endregion

    public void Save(bool saveToParse, bool incrementRunCount = false)
    {
        // Stamped before serialising, so the JSON carries the new save time.
        LastSaveData = DateTime.Now.ToFileTimeUtc();

        // Serialised on every call, whether or not the upload below runs.
        var jsonString = DataSaver.SaveData(this);
        // Used only in the log line; falls back to the identifier when no player name is set.
        var playerName = !string.IsNullOrEmpty(Player.PlayerName) ? Player.PlayerName : Player.PlayerIdentifier;

        if (saveToParse && MainController.IsInternetAvailable)
        {
            GameLogger.Log(string.Format("Start saving to Parse: Username = {0}, ID = {1}", playerName, Player.PlayerIdentifier));
            // The upload runs as a coroutine, so Save returns before it finishes.
            MainController.StartPersonalCoroutine(ParseData.SavePlayerData(Player, jsonString, incrementRunCount));
        }
    }

    public static bool isMigratedLegacy()
    {
        return UnityEngine.PlayerPrefs.HasKey(IsMigratedKey);
    }

    /// <summary>
    /// Returns true only when legacy data loaded into Player. The migration flag is set on that
    /// success and when no legacy profile exists, but not when loading fails or throws, so a later
    /// call can try again.
    /// </summary>
    public bool LoadFromLegacyProfile()
    {
        if (LegacyStoreData.IsLeacyProfileExist())
        {
            try
            {
                var hashtable = LegacyStoreData.GetLegacyStoreData();

                if (hashtable != null)
                {
                    if (Player.LoadFromHashtable(hashtable))
                    {
                        //This property not stored in Player class but stored in GameData. We need to handle it separetly
                        if (hashtable.ContainsKey("Player") && ((Hashtable)hashtable["Player"]).ContainsKey("firstStarterDeckName")) {
                            StarterDeck = (string)((Hashtable)hashtable["Player"])["firstStarterDeckName"];
                        } else {
                            GameLogger.Log("Failed to get firstStarterDeckname");
                        }

                        // Age is copied only when positive; zero or a negative value keeps
                        // Player's current AgeRecorded.
                        int age = LegacyStoreData.getAge();

                        if (age > 0)
                        {
                            GameLogger.Log("set age:" + age);
                            Player.AgeRecorded = age;
                        }

                        PlayerPrefs.SetInt(IsMigratedKey, 1);
                        return true;
                    }
                }
            }
            catch (Exception err)
            {
                GameLogger.Log("Failed to migrate old user data error:" + err.Message + ":" + err.StackTrace);
                return false;
            }
        }
        else
        {
            GameLogger.Log("Legacy Profile not exists");
            PlayerPrefs.SetInt(IsMigratedKey, 1);
            return false;
        }

        return false;
    }
}
