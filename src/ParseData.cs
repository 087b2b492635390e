/*
 * Fetches the remote game configuration for the current store and game version from Parse, copies
 * its settings into static properties, and downloads newer config and language files into
 * SecurePlayerPrefs. LoadData runs the query and waits through WaitForParseQuery. It then either
 * downloads files and parses card definitions with TSVToObjList, or uses the card data already
 * stored. Player save data is read and written on the Parse user through LogIn, LoadPlayerData and
 * SavePlayerData, which share the _logInSuccessful flag. Bundled defaults are copied from
 * StreamingAssets into SecurePlayerPrefs under the same file-name keys the downloads use.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System;
using System.Linq;
using System.Threading.Tasks;
using ExitGames.Client.Photon;
using Parse;
using RNCryptor;
using SimpleJSON;
using System.IO;

public static class ParseData
{
    /// <summary>
    /// Players whose recorded age is at least this have their email address saved on the Parse
    /// user.
    /// </summary>
    public const int MinAgeToStorgeEmail = 13;

    /// <summary>
    /// Set true only after LoadData finds a matching configuration within the wait limit; every
    /// failed LoadData sets it back to false.
    /// </summary>
    public static bool IsParseDataReceived {get; private set;}
    public static List<string> AssetsArchivesList { get; private set; }

	public static string ServerURL { get; private set; }
	public static string ForumURL { get; private set; }
	public static string ReportProblemURL { get; private set; }

    /// <summary>
    /// The constructor defaults apply until a configuration is found. After that, a missing key
    /// reads as false for all three flags, including AllowUnder13Email, whose default is true.
    /// </summary>
    public static bool AllowUnder13Ads { get; private set; }
    public static bool AllowUnder13Email { get; private set; }
    public static bool AllowUnder13IAP { get; private set; }

	public static int PlayerDefaultLife { get; private set; }
	public static int TurnTimer { get; private set; }
	public static int WinCoinsPVP { get; private set; }

	public static string GameShortVersion { get; private set; }

    // Advert services settings
    public static bool AdColonyEnabled { get; private set; }
    public static bool MediarixEnabled { get; private set; }
    public static bool TapjoyEnabled { get; private set; }
    public static bool EnableRateBox { get; private set; }
    public static bool ZendeskEnabled { get; private set; }

    //help service: Zendesk
    public static string ZendeskSectionId { get; private set;}

    public static List<string> AdsPriority { get; private set; }

    /// <summary>
    /// Holds the store-prefixed game version unless the configuration supplies its own MPHash
    /// value.
    /// </summary>
    public static string MPHash { get; private set; }

    // Config files
    private static string _cardDefinitionsFileUri    = string.Empty;
    private static string _campainsFileUri           = string.Empty;
    private static string _campainBattlesFileUri     = string.Empty;
    private static string _purchaseFileUri           = string.Empty;
    private static string _nodeListFileUri           = string.Empty;
    private static string _advertConfigFileUri       = string.Empty;

    /// <summary>
    /// These names double as SecurePlayerPrefs keys, both for bundled defaults and for downloaded
    /// files.
    /// </summary>
    public const string CampaignsFileName        = "Campaigns.plist";
    public const string CampaignsBattlesFileName = "CampaignBattles.plist";
    public const string PurchaseConfigFileName   = "PurchaseConfig.plist";
    public const string CardDefinitionsFileName  = "CardDefinitions.tsv";
    public const string NodeListsConfigFileName  = "NodeLists.plist";
    public const string AdvertConfigFileName     = "AdsConfig.json";

    /// <summary>
    /// Maps a language name from the Localisation list to its file URI; only languages whose
    /// ParseFile key exists on the configuration row are added.
    /// </summary>
    private static Dictionary<string, string> _languagesConfigsFilesUris = new Dictionary<string, string>();

    public const string LocalizationConfigFileName = "localization.json";
    /// <summary>
    /// Builds a language file's storage key, e.g. language "fr" is saved as "local-fr.json".
    /// </summary>
    public const string LanguageConfigFileFormat   = "local-{0}.json";

    /// <summary>
    /// Raw JSON text of the Localisation field, stored under LocalizationConfigFileName when newer
    /// data is downloaded.
    /// </summary>
    private static string _localizationJsonConfig = string.Empty;

    /// <summary>
    /// Seconds WaitForParseQuery waits before it stops waiting on a Parse task.
    /// </summary>
    private const int WaitTimeForLoadData = 30;

    /// <summary>
    /// These values are in effect before any configuration arrives or when none is found.
    /// </summary>
    static ParseData()
    {
        AdsPriority = new List<string>();
        IsParseDataReceived = false;

        GameShortVersion = string.Empty;
        ReportProblemURL = string.Empty;
        ForumURL = string.Empty;
        ServerURL = string.Empty;
        MPHash = string.Empty;

        AllowUnder13Ads = false;
        AllowUnder13Email = true;
        AllowUnder13IAP = true;

        AdColonyEnabled = false;
        MediarixEnabled = false;
        EnableRateBox = false;

        PlayerDefaultLife = 20;
        TurnTimer = 60;
        WinCoinsPVP = 8;

        ZendeskEnabled = false;
        ZendeskSectionId = string.Empty;
    }

    /// <summary>
    /// Converts tsv into a List.
    /// </summary>
    /// <returns>The list</returns>
    /// <param name="_data">Data.</param>
    public static List<CardDefinition> TSVToObjList(string _data)
    {
        List<CardDefinition> outList = new List<CardDefinition> ();
        // The first row is the header. Splitting on the two characters separately means CRLF input
        // yields an empty entry between lines, and that entry goes through the same series check
        // as any row.
        string[] rows = _data.Split ("\r\n".ToCharArray());
        // Each field looks up its header by name for every row, so column order in the file does
        // not matter; a missing header gives index -1 and logs a warning on each lookup.
        List<string> colNames = new List<string> (rows[0].Split ("\t".ToCharArray ()));

        for (int i = 1; i < rows.Length; i++) {
            string[] cols = rows [i].Split ("\t".ToCharArray ());
            string seriesValue = Value(GetIndexOfColumn("series", colNames), cols);
            Series cardSeries = CardDatabase.GetCardSeriesByString(seriesValue);
            // Rows whose series text maps to no known series are dropped.
            if(cardSeries == Series.None) {
                // Skip this card
                continue;
            }

            CardDefinition def = new CardDefinition();
            // Id comes from the raw row position, not from the count of kept rows: data row i = 3
            // gets Id 2 even if earlier rows were skipped.
            def.Id                = i-1;
            def.Name              = Value(GetIndexOfColumn("name", colNames), cols);
            def.DisplayName       = Value(GetIndexOfColumn("displayName", colNames), cols);
            def.Series            = cardSeries;
            def.CastSound         = Value(GetIndexOfColumn("castSound", colNames), cols);
            def.AiPlacement       = Value(GetIndexOfColumn("aiPlacement", colNames), cols);
            def.AiPlay            = Value(GetIndexOfColumn("aiPlay", colNames), cols);
            def.UniqueNumber      = IntValue(GetIndexOfColumn("uniqueNumber", colNames), cols);
            // Rarity and card type are stored lower-cased, whatever case the sheet uses.
            def.RarityType        = Value(GetIndexOfColumn("rarityType", colNames), cols).ToLower();
            def.CardTypeName      = Value(GetIndexOfColumn("cardTypeName", colNames), cols).ToLower();
            def.CastCostNumber    = IntValue(GetIndexOfColumn("castCostNumber", colNames), cols);
            def.CombatStrengthNumber = IntValue(GetIndexOfColumn("combatStrengthNumber", colNames), cols);
            def.HealthNumber      = IntValue(GetIndexOfColumn("healthNumber", colNames), cols);
            def.DurationNumber    = IntValue(GetIndexOfColumn("durationNumber", colNames), cols);
            def.QuickNumber       = IntValue(GetIndexOfColumn("quickNumber", colNames), cols);
            def.ElusiveNumber     = IntValue(GetIndexOfColumn("elusiveNumber", colNames), cols);
            def.ShieldNumber      = IntValue(GetIndexOfColumn("shieldNumber", colNames), cols);
            def.AnimationSelf     = Value(GetIndexOfColumn("animationSelf", colNames), cols);
            def.AnimationMelee    = Value(GetIndexOfColumn("animationMelee", colNames), cols);
            def.Animation         = Value(GetIndexOfColumn("animation", colNames), cols);
            def.AbilityCostNumber = IntValue(GetIndexOfColumn("abilityCostNumber", colNames), cols);
            def.AbilityText       = Value(GetIndexOfColumn("abilityText", colNames), cols);
            def.TriggerTiming     = Value(GetIndexOfColumn("triggerTiming", colNames), cols);
            def.TriggerCompareFunction    = Value(GetIndexOfColumn("triggerCompareFunction", colNames), cols);
            def.PrimaryTargetType         = Value(GetIndexOfColumn("primaryTargetType", colNames), cols);
            def.PrimaryFilterOr           = Value(GetIndexOfColumn("primaryFilterOr", colNames), cols);
            def.PrimaryFilterAnd          = Value(GetIndexOfColumn("primaryFilterAnd", colNames), cols);
            def.PrimaryCompareFunction    = Value(GetIndexOfColumn("primaryCompareFunction", colNames), cols);
            def.PrimaryTargetingMethod    = Value(GetIndexOfColumn("primaryTargetingMethod", colNames), cols);
            def.PrimaryEffect             = Value(GetIndexOfColumn("primaryEffect", colNames), cols);
            def.SecondaryTargetType       = Value(GetIndexOfColumn("secondaryTargetType", colNames), cols);
            def.SecondaryFilterOr         = Value(GetIndexOfColumn("secondaryFilterOr", colNames), cols);
            def.SecondaryFilterAnd        = Value(GetIndexOfColumn("secondaryFilterAnd", colNames), cols);
            def.SecondaryCompareFunction  = Value(GetIndexOfColumn("secondaryCompareFunction", colNames), cols);
            def.SecondaryTargetingMethod  = Value(GetIndexOfColumn("secondaryTargetingMethod", colNames), cols);
            def.SecondaryEffect      = Value(GetIndexOfColumn("secondaryEffect", colNames), cols);
            def.SpecialTypeNumber    = IntValue(GetIndexOfColumn("specialTypeNumber", colNames), cols);

            outList.Add (def);
        }
        return outList;
    }

    /// <summary>
    /// Returns the header's position, or -1 when it is absent; Value and IntValue both turn -1 into
    /// a fallback.
    /// </summary>
    private static int GetIndexOfColumn(string columnName, List<string> colNames)
    {
        int index = colNames.IndexOf(columnName);
        if (index < 0) GameLogger.LogWarning("Column with name " + columnName + " was not found!!!");
        return index;
    }

    // Test: make sure we're getting fields correctly.
    private static string Value(int i, string[] cols)
    {
        // An index past the row's columns, as in a short row, or -1 for a missing header, gives an
        // empty string.
        bool isGood = (cols.Length > i && i>=0);
        if(!isGood) GameLogger.LogWarning("Error get value from index = " + i);
        return isGood ? cols[i] : "";
    }

    private static int IntValue(int i, string[] cols)
    {
        int value = 0;
        try
        {
            // A column past the row end parses "0", and text that fails to parse leaves value at
            // 0. With i = -1 the length test is false, so cols[-1] throws and the catch returns 0.
            int.TryParse(cols.Length <= i ? "0" : cols[i], out value);
        }
        catch (Exception e)
        {
            GameLogger.LogWarning("Exception: " + e.Message + ", i = " + i);
        }
        return value;
    }

    /// <summary>
    /// Coroutine that first resets the URLs and language URIs, then queries the Configuration row
    /// whose gameAndroidVersion equals the store-prefixed version and waits for the answer. A query
    /// that times out, faults or finds nothing calls failAction. Otherwise, when the server's
    /// configVersion exceeds curConfigVer, it downloads every config and language file and passes
    /// the new version and the parsed cards to successAction. If the version is not newer, it
    /// passes curConfigVer and the stored card data.
    /// </summary>
    public static IEnumerator LoadData(int curConfigVer, System.Action<int, List<CardDefinition>> successAction, System.Action failAction = null)
    {
        ServerURL = string.Empty;
        ForumURL = string.Empty;
        ReportProblemURL = string.Empty;
        _languagesConfigsFilesUris.Clear();

        // These locals are written by the continuation below and read only after WaitForParseQuery
        // returns; -1 remains if no configuration was processed.
        int loadedConfigVersion = -1;
        string data = string.Empty;

        List<object> retrivedAssetsList = null;

        bool configNotFound = false;

        var storePrefix = new Dictionary<StoreType, string>()
        {
            { StoreType.Amazon, "A_" },
            { StoreType.Google, "G_" },
            { StoreType.iTunes, "I_" }
        };

        // For example, a Google build with game version 1.4 queries for "G_1.4"; a store type
        // missing from the table throws KeyNotFoundException here.
        var gameVersion = String.Format("{0}{1}", storePrefix[StoreSelector.Instance.storeType], MainController.GameVersion);

        MPHash = gameVersion;

        GameLogger.Log("Query config:" + gameVersion);

        var query = ParseObject.GetQuery("Configuration").WhereEqualTo("gameAndroidVersion", gameVersion);
        // The continuation writes the static settings directly. If the query faulted, reading
        // t.Result throws, so the continuation task itself faults and is treated as a failure
        // below.
        var result = query.FindAsync().ContinueWith((Task<IEnumerable<ParseObject>> t) =>
            {
                GameLogger.Log("In Continue");

                IEnumerable<ParseObject> results = t.Result;

                if (results.Any())
                {
                    var config = results.First();

                    // Each field falls back to a default when its key is absent, so a partly
                    // filled row still loads.
                    loadedConfigVersion = !config.ContainsKey("configVersion") ? 0 : config.Get<int>("configVersion");
                    retrivedAssetsList = !config.ContainsKey("assetsList") ? new List<object>() : config.Get<List<object>>("assetsList");

                    AdsPriority = !config.ContainsKey("advertPriorityOrder") ? new List<string>()
                        : config.Get<List<object>>("advertPriorityOrder").Select(o => o.ToString()).ToList();

                    ServerURL = !config.ContainsKey("assetsBaseURL") ? string.Empty : config.Get<string>("assetsBaseURL");
                    ForumURL = !config.ContainsKey("forumURL") ? string.Empty : config.Get<string>("forumURL");
                    ReportProblemURL = !config.ContainsKey("reportProblemURL") ? string.Empty : config.Get<string>("reportProblemURL");

                    AllowUnder13Ads = config.ContainsKey("allowUnder13Ads") && config.Get<bool>("allowUnder13Ads");
                    AllowUnder13Email = config.ContainsKey("allowUnder13Email") && config.Get<bool>("allowUnder13Email");
                    AllowUnder13IAP = config.ContainsKey("allowUnder13IAP") && config.Get<bool>("allowUnder13IAP");

                    PlayerDefaultLife = !config.ContainsKey("playerDefaultLife") ? 20 : config.Get<int>("playerDefaultLife");
                    TurnTimer = !config.ContainsKey("turnTimer") ? WaitTimeForLoadData : config.Get<int>("turnTimer");
                    WinCoinsPVP = !config.ContainsKey("winCoinsPVP") ? 5 : config.Get<int>("winCoinsPVP");

                    AdColonyEnabled = config.ContainsKey("adColonyEnabled") && config.Get<bool>("adColonyEnabled");
                    MediarixEnabled = config.ContainsKey("talmevelEnabled") && config.Get<bool>("talmevelEnabled");
                    TapjoyEnabled = config.ContainsKey("tapJoyEnabled") && config.Get<bool>("tapJoyEnabled");
                    EnableRateBox = config.ContainsKey("enableRateBox") && config.Get<bool>("enableRateBox");

                    MPHash = !config.ContainsKey("MPHash") ? gameVersion : config.Get<string>("MPHash");

                    ZendeskEnabled = config.ContainsKey("ZendeskEnabled") && config.Get<bool>("ZendeskEnabled");
                    ZendeskSectionId = !config.ContainsKey("ZendeskSectionId") ? string.Empty : config.Get<string>("ZendeskSectionId");
                    
                    _localizationJsonConfig = !config.ContainsKey("Localisation") ? string.Empty : config.Get<string>("Localisation");

                    // A missing assetsList has become an empty list above, so AssetsArchivesList
                    // is replaced by an empty list rather than kept.
                    SaveAssetsArchivesList(retrivedAssetsList);

                    // Turns a ParseFile field into its absolute download URL, or into an empty
                    // string when the key is absent.
                    Func<string, string> getParseFileUri = (key) =>
                    {
                        if(config.ContainsKey(key))
                        {
                            var configFile = config.Get<ParseFile>(key);
                            return configFile.Url.AbsoluteUri;
                        }

                        return string.Empty;
                    }; 

                    _cardDefinitionsFileUri    = getParseFileUri("cardDefinitionData");
                    _campainsFileUri           = getParseFileUri("campaignData");
                    _campainBattlesFileUri     = getParseFileUri("battleData");
                    _purchaseFileUri           = getParseFileUri("purchaseData");
                    _nodeListFileUri           = getParseFileUri("nodeListData");
                    _advertConfigFileUri       = getParseFileUri("advertConfig");

                    // Each language name in the Localisation JSON is also looked up as a ParseFile
                    // key on the same row; names without one are left out of the download map.
                    if(!string.IsNullOrEmpty(_localizationJsonConfig))
                    {
                        var languagesListFromParse = GetLanguagesList(_localizationJsonConfig);
                        if(languagesListFromParse.Count == 0)
                        {
                            GameLogger.Log("List of languages from Parse is empty.");
                        }
                        else
                        {
                            foreach (var lang in languagesListFromParse)
                            {
                                var fileUri = getParseFileUri(lang);
                                if(!string.IsNullOrEmpty(fileUri))
                                {
                                    _languagesConfigsFilesUris[lang] = fileUri;
                                }
                            }
                        }

                        GameLogger.Log(string.Concat("Count of languages in localization.json : ", languagesListFromParse.Count));
                        GameLogger.Log(string.Concat("Count of language configs : ", _languagesConfigsFilesUris.Count));
                    }
                }
                else
                {
                    GameLogger.Log("Parse: Configuration with androidGameVersion == " + gameVersion + " was not found");
                    configNotFound = true; 
                }
                return;
            });
        // Waits until the task completes or the 30-second limit passes; a timeout leaves result
        // incomplete.
        yield return MainController.StartPersonalCoroutine(WaitForParseQuery(result, "LoadData"));

        // configNotFound is set inside the continuation, so it only means something once the task
        // has completed.
        if (!result.IsCompleted || result.IsFaulted || configNotFound)
        {
            IsParseDataReceived = false;
            if (failAction != null) failAction();
            yield break;
        }

        IsParseDataReceived = true;

        // Files are downloaded only when the server holds a newer version; an equal or older
        // version uses what is already stored.
        if (loadedConfigVersion > curConfigVer)
        {
            // Downloads run one after another; a skipped or failed download leaves the previously
            // stored text for that key in place.
            yield return MainController.StartPersonalCoroutine(DownloadParseFile("cardDefinitionData"));
            yield return MainController.StartPersonalCoroutine(DownloadParseFile("campaignData"));
            yield return MainController.StartPersonalCoroutine(DownloadParseFile("battleData"));
            yield return MainController.StartPersonalCoroutine(DownloadParseFile("purchaseData"));
            yield return MainController.StartPersonalCoroutine(DownloadParseFile("nodeListData"));
            yield return MainController.StartPersonalCoroutine(DownloadParseFile("advertConfig"));

            SecurePlayerPrefs.SetString(LocalizationConfigFileName, _localizationJsonConfig);

            foreach (var langPair in _languagesConfigsFilesUris)
            {
                yield return MainController.StartPersonalCoroutine(DownloadParseFile(langPair.Key));
            }

            // Card definitions are read back from storage, so if their download failed, the older
            // stored table is parsed.
            data = SecurePlayerPrefs.GetString(CardDefinitionsFileName);
            List<CardDefinition> cardPackList = TSVToObjList(data);

            GameLogger.Log("Loading Parse config: " + loadedConfigVersion);

            if(successAction != null)
                successAction(loadedConfigVersion, cardPackList);
        }
        else
        {
            GameLogger.Log("Loading local config: " + curConfigVer);
            // Uses the card table already in SecurePlayerPrefs, from an earlier download or from
            // the bundled defaults.
            LoadOfflineCardData( (List<CardDefinition> list) =>
                {
                    successAction(curConfigVer, list);
                });
        }
    }

    /// <summary>
    /// Shared by LogIn, LoadPlayerData and SavePlayerData; holds the outcome of the last login
    /// continuation that ran.
    /// </summary>
    private static bool _logInSuccessful = false;

    /// <summary>
    /// Password used both for logging in and for signing up new users; the legacy password is tried
    /// only after this one fails.
    /// </summary>
    private const string UserCode = "<PARSE_USER_PASSWORD>";
    private const string UserLegacyCode = "<PARSE_USER_LEGACY_PASSWORD>";

    /// <summary>
    /// Tries the regular password first. If that login succeeds, the second continuation sees a
    /// completed task that did not fault and keeps _logInSuccessful true. If it fails, the legacy
    /// attempt's result sets the flag. On a timeout, the flag keeps whatever value was last
    /// written.
    /// </summary>
    private static IEnumerator LogIn(string username)
    {
        var logInTask = ParseUser.LogInAsync(username, UserCode).ContinueWith<Task>(task =>
            {
                GameLogger.Log("Login With Regular Password Status:" + !task.IsFaulted);
                _logInSuccessful = !task.IsFaulted;
                if (task.IsFaulted)
                    return ParseUser.LogInAsync(username, UserLegacyCode);
                else
                    return Task.FromResult(true);
            }).Unwrap().ContinueWith(task2 =>
                {
                    GameLogger.Log("Login With Legacy Password Status:" + !task2.IsFaulted);
                    _logInSuccessful = !task2.IsFaulted;
                    return Task.FromResult(!task2.IsFaulted);
                });

        yield return MainController.StartPersonalCoroutine(WaitForParseQuery(logInTask, "LogIn"));

        GameLogger.Log("ParseUser after log in = " + (ParseUser.CurrentUser == null ? "null" : ParseUser.CurrentUser.Username));
    }

    /// <summary>
    /// Logs in as the given user, then decodes the playerData string through DataSaver and passes
    /// the result to completeAction. Any exception while reading or decoding passes null instead,
    /// and a failed login never calls completeAction.
    /// </summary>
    public static IEnumerator LoadPlayerData(string username, System.Action<GameData> completeAction)
    {
        yield return MainController.StartPersonalCoroutine(LogIn(username));

        if (_logInSuccessful && ParseUser.CurrentUser != null)
        {
            try
            {
                var jsonData = ParseUser.CurrentUser.Get<string>("playerData");

                GameData data = DataSaver.LoadDataFromJson(jsonData);
                completeAction(data);
            }
            catch (Exception ex)
            {
                GameLogger.Log("Exception in function ParseData.LoadPlayerData. Message: " + ex.Message);
                completeAction(null);
            }
        }
    }

    /// <summary>
    /// Logs in first unless a successful session exists. With a session it updates the current
    /// user, optionally incrementing runCount; without one it signs up a new user named by
    /// PlayerIdentifier with runCount 1. The alias falls back to the identifier when PlayerName is
    /// empty.
    /// </summary>
    public static IEnumerator SavePlayerData(StoredPlayer player, string jsonData, bool addRunCount)
    {
        if(!_logInSuccessful || ParseUser.CurrentUser == null)
        {
            yield return MainController.StartPersonalCoroutine(LogIn(player.PlayerIdentifier));
        }

        GameLogger.Log("Player Data saved on Parse. CurrentUser = " + (ParseUser.CurrentUser == null ? "null" : ParseUser.CurrentUser.Username));

        var playerName = !string.IsNullOrEmpty(player.PlayerName) ? player.PlayerName : player.PlayerIdentifier;

        Task result;

        if (_logInSuccessful && ParseUser.CurrentUser != null)
        {
            GameLogger.Log("Updating current user");
            var user = ParseUser.CurrentUser;
            if (addRunCount) user.Increment("runCount");
            user.Username = player.PlayerIdentifier;
            user["playerID"] = player.PlayerIdentifier;
            user["playerAlias"] = playerName;
            user["playerData"] = jsonData;

            user["ageRecorded"] = player.AgeRecorded.ToString();
            // Email is set only for recorded ages of 13 or more; for younger players the field is
            // left as it was.
            if(player.AgeRecorded >=MinAgeToStorgeEmail) user.Email = GameManager.Instance.Email;

            result = user.SaveAsync();
        }
        else
        {
            GameLogger.Log("SignUp with new User");
            var user = new ParseUser();
            user.Username = player.PlayerIdentifier;
            user.Password = UserCode;
            user["playerAlias"] = playerName;
            user["playerID"] = player.PlayerIdentifier;
            user["playerData"] = jsonData;
            user["runCount"] = 1;
            user["ageRecorded"] = player.AgeRecorded.ToString();
            if(player.AgeRecorded >= MinAgeToStorgeEmail) user.Email = GameManager.Instance.Email;

            result = user.SignUpAsync();
        }
        // Waits for the update or sign-up; the outcome is only logged, not reported to the caller.
        yield return MainController.StartPersonalCoroutine(WaitForParseQuery(result, "SavePlayerData"));
    }

    /// <summary>
    /// Runs synchronously and parses whatever is stored under CardDefinitionsFileName.
    /// </summary>
    public static void LoadOfflineCardData(System.Action<List<CardDefinition>> successAction)
    {
        var data = SecurePlayerPrefs.GetString(CardDefinitionsFileName);
        List<CardDefinition> cardPackList = TSVToObjList(data);

        if(successAction != null)
            successAction(cardPackList);
    }

    /// <summary>
    /// Waiting while receive data from Parse
    /// </summary>
    /// <param name="task">Query to Parse</param>
    private static IEnumerator WaitForParseQuery(Task task, string taskName = "")
    {
        // Polls every half second. After WaitTimeForLoadData (30) seconds it stops waiting without
        // raising anything, so callers check the task state themselves.
        DateTime startLoadCardDataTime = DateTime.Now;
        while (!task.IsCompleted)
        {
            TimeSpan timeSpan = DateTime.Now - startLoadCardDataTime;
            if (timeSpan.TotalSeconds > WaitTimeForLoadData)
            {
                GameLogger.LogWarning(string.Format("QUERY TO PARSE.COM WAS NOT COMPLETED. TIME IS OUT"));
                yield break;
            }
            yield return new WaitForSeconds(0.5f);
        }

        // Faults are only logged, one block per inner exception; the caller decides what a failure
        // means.
        if (task.IsFaulted)
        {
            foreach (var ex in task.Exception.InnerExceptions)
            {
                GameLogger.LogWarning("TaskName = " + taskName);
                GameLogger.LogWarning("Error message = " + ex.Message);
                GameLogger.LogWarning("Help:" + ex.HelpLink);
                GameLogger.LogWarning("Data: " + ex.Data);
                GameLogger.LogWarning("Stack Trace: " + ex.StackTrace); 
            }

            // A failed save clears the session, so the next SavePlayerData logs in again.
            if (taskName.Equals("SavePlayerData")) ParseUser.LogOut();
        }
        else
        {
            GameLogger.Log("Parse Task Name:" + taskName + " completed");
        }
    }

    public static void UnzipInitialArchive(string zipName)
    {
        string fileName = Path.Combine(Application.streamingAssetsPath, zipName);
        string outputPath = Application.persistentDataPath;

        if (fileName.Contains("://"))
        {
            WWW www = new WWW(fileName);
            while (!www.isDone) {}

            var memoryStream = new MemoryStream(www.bytes);
            memoryStream.Close();
        }
    }

    /// <summary>
    /// A null list leaves the previous AssetsArchivesList unchanged; otherwise each entry is stored
    /// in its string form.
    /// </summary>
    private static void SaveAssetsArchivesList(List<object> archivesList)
    {
        if (archivesList == null)
        {
            return;
        }

        List<string> data = new List<string>();
        for (int i = 0; i < archivesList.Count; i++)
        {
            data.Add(archivesList[i].ToString());
        }

        AssetsArchivesList = data;
    }

    /// <summary>
    /// Maps a known config name to its stored URI and save key; any other name is looked up in the
    /// language map and saved under the local-{0}.json pattern. A known name with an empty URI ends
    /// the coroutine without a request.
    /// </summary>
    private static IEnumerator DownloadParseFile(string fileName)
    {
        string fileUri = string.Empty;
        string fileNameToSave = string.Empty;

        switch(fileName)
        {
            case "cardDefinitionData":
            {
                fileUri = _cardDefinitionsFileUri;
                    if(string.IsNullOrEmpty(fileUri)) yield break;

                fileNameToSave = CardDefinitionsFileName;
                break;
            }

            case "campaignData":
            {
                fileUri = _campainsFileUri;
                    if(string.IsNullOrEmpty(fileUri)) yield break;

                fileNameToSave = CampaignsFileName;
                break;
            }

            case "battleData":
            {
                fileUri = _campainBattlesFileUri;
                    if(string.IsNullOrEmpty(fileUri)) yield break;
                
                fileNameToSave = CampaignsBattlesFileName;
                break;
            }

            case "purchaseData":
            {
                fileUri = _purchaseFileUri;
                    if(string.IsNullOrEmpty(fileUri)) yield break;
                
                fileNameToSave = PurchaseConfigFileName;
                break;
            }

            case "nodeListData":
            {
                fileUri = _nodeListFileUri;
                    if(string.IsNullOrEmpty(fileUri)) yield break;
                
                fileNameToSave = NodeListsConfigFileName;
                break;
            }

            case "advertConfig":
            {
                fileUri = _advertConfigFileUri;
                    if(string.IsNullOrEmpty(fileUri)) yield break;
                
                fileNameToSave = AdvertConfigFileName;
                break;
            }

            default:
            {
                if(_languagesConfigsFilesUris.ContainsKey(fileName))
                {
                    fileUri = _languagesConfigsFilesUris[fileName];
                    fileNameToSave = string.Format(LanguageConfigFileFormat, fileName);
                }

                break;
            }
        }

        WWW fileRequest = new WWW(fileUri);
        yield return fileRequest;

        // Only a request without an error overwrites the stored text, which is decoded as UTF-8.
        if (string.IsNullOrEmpty(fileRequest.error))
            SecurePlayerPrefs.SetString(fileNameToSave, UTF8Encoding.UTF8.GetString(fileRequest.bytes));
        fileRequest.Dispose();
    }

    // Load .plist and .tsv file from StreamingAssets to PlayerPrefs
    public static void LoadConfigsFromStreamingAssets(bool replaceIfExist = false)
    {
        // The six bundled configs; language files are not among them.
        List<String> configs = new List<String>()
        {
            CampaignsFileName,
            CampaignsBattlesFileName,
            PurchaseConfigFileName,
            CardDefinitionsFileName,
            NodeListsConfigFileName,
            AdvertConfigFileName
        };

        foreach (var config in configs)
        {
            LoadDefaultConfig(config, replaceIfExist);
        }
    }

    // Load .plist and .tsv file from StreamingAssets to PlayerPrefs
    public static void LoadDefaultConfig(string configName, bool replaceIfExist = false)
    {
        string filePath = Path.Combine(Application.streamingAssetsPath, configName);
        // Existing keys are kept unless replaceIfExist is set, so a normal call does not overwrite
        // downloaded data with bundled copies.
        if (!replaceIfExist && SecurePlayerPrefs.HasKey(configName)) return;

       // A path containing "://", as on Android where StreamingAssets sits inside the APK, cannot
       // be read with File APIs, so WWW fetches it; the empty loop blocks the calling thread until
       // the read ends.
       if (filePath.Contains("://"))
        {
            WWW www = new WWW(filePath);

            while (!www.isDone) {}

            SecurePlayerPrefs.SetString(configName, www.text);
            www.Dispose();
        }
        else
        {
            string data = File.ReadAllText(filePath);
            SecurePlayerPrefs.SetString(configName, data);
        }
    }

    /// <summary>
    /// Expects a JSON array of objects and returns each object's name in order, e.g.
    /// [{"name":"fr"},{"name":"de"}] gives fr and de.
    /// </summary>
    private static List<string> GetLanguagesList(string json)
    {
        var languages = JSON.Parse(json);
        var list = new List<string>();

        for (int i = 0; i < languages.Count; i++)
        {
            string item = languages[i]["name"];
            list.Add(item);
        }

        return list;
    }
}
