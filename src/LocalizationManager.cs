/*
 * Keeps one lazily created instance that holds a LanguageInfo per SystemLanguage, each with a
 * key-to-text dictionary parsed from JSON and a font. LoadLocalizationConfig adds or replaces a
 * language and then re-resolves the current language. The current language is a saved PlayerPrefs
 * choice, else the system language if loaded, else English. GetLocalizedStringForKey translates
 * only keys that start with "@", as the constants below do. SetLanguage saves the choice, applies
 * that language's font to the UILabels under the first UIRoot, and raises OnLanguageChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LocalizationManager
{
    public class LanguageInfo: ILanguageInfo
    {
        /// <summary>
        /// Keys are stored without the leading "@"; GetLocalizedStringForKey trims it before
        /// lookup.
        /// </summary>
        public Dictionary<string, string> LanguageDic;

        #region ILanguageInfo implementation
        public string DisplayName {get;set;}
        public SystemLanguage Name {get;set;}
        public string Flag {get;set;}
        public Font Font {get;set;}
        #endregion
    }

    public interface ILanguageInfo
    {
        string DisplayName { get; }
        SystemLanguage Name { get; }
        string Flag { get; }
        Font Font { get; }
    }

    private const string SelectedLanguageKey = "SelectedLanguage";
    
    #region Singletone
    private static LocalizationManager _instance;
    /// <summary>
    /// Created on first access; the constructor loads the default font from Resources at that
    /// moment.
    /// </summary>
    public static LocalizationManager Instance
    {
        get
        {
            if (_instance == null){
                _instance = new LocalizationManager();
            }
            return _instance;
        }
    }

    /// <summary>
    /// At most one entry per language; loading the same language again replaces its entry.
    /// </summary>
    private readonly Dictionary<SystemLanguage, LanguageInfo> _languages = new Dictionary<SystemLanguage, LanguageInfo>();

    private Font _defaultFont;

    private LocalizationManager(){
        _defaultFont = Resources.Load<Font>("Fonts/AgencyFB_Bold");
    }
    #endregion

    //Localization constants
    public const string X86ArchMessage = "@Menus.x86MultiplayerMessage.text";
    public const string GameTurnBtnAttack = "@Game.TurnButton.textAttack";
    public const string GameTurnBtnAttacking = "@Game.TurnButton.textAttacking";
    public const string GameTurnBtnDiscard = "@Game.TurnButton.textDiscard";
    public const string GameTurnBtnEndTurn = "@Game.TurnButton.textEndTurn";
    public const string GameTurnBtnWait = "@Game.TurnButton.textWait";

    public const string GameMultiplayerWait = "@Game.Multiplayer.WaitForOpponent.text";
    public const string UnwrappingCardUpgradeText = "@Menus.UnwrappingCard.Upgraded.text";

    public const string WinScreenWinText = "@Game.WinScreen.winText";
    public const string WinScreenLostText = "@Game.WinScreen.loseText";
    public const string WinScreenYourRankText = "@Game.WinScreen.YourRank.text";

    public const string GPGScreenLogInText = "@Menus.GPGScreen.LogInButton.label";
    public const string GPGScreenLogOutText = "@Menus.GPGScreen.LogOutButton.label";

    public const string StoreErrorText = "@Menus.Store.ErrorMessage";
    public const string StoreGetItText = "@Menus.Store.GetPurchasedItem.label";
    public const string StorePurchasePopupTitle = "@Menus.Store.PurchasePopup.title";
    public const string StorePurchasePopupMessage = "@Menus.Store.PurchasePopup.message";

    public const string ButtonNotNowText = "@Menus.NotNowLabel";
    public const string ButtonYesText = "@Menus.YesLabel";

    public const string MBPopupTitle = "@Menus.MBPopup.title";
    public const string MBPopupMessage = "@Menus.MBPopup.message";

    public const string TJPopupTitle = "@Menus.TJPopup.title";
    public const string TJPopupMessage = "@Menus.TJPopup.message";

    /// <summary>
    /// Starts with an empty handler, so raising the event needs no null check.
    /// </summary>
    public event Action OnLanguageChanged = () => { };

    /// <summary>
    /// The first read resolves the language through SetCurrentLanguage. The setter persists the
    /// choice, so a language picked with SetLanguage wins over the system language on every later
    /// resolution.
    /// </summary>
    public SystemLanguage CurrentLanguage
    {
        get{
            if (!_isLanguageInited){
                SetCurrentLanguage();
            }

            return _currentLanguage;
        }
        private set{
            _currentLanguage = value;
            PlayerPrefs.SetString(SelectedLanguageKey, _currentLanguage.ToString());
        }
    }

    public List<ILanguageInfo> GetLanguagesList()
    {
        return _languages.Values.Select(info => (ILanguageInfo)info).ToList();
    }

    public string GetPathToFlagForLanguage(SystemLanguage lang)
    {
        if (!_languages.ContainsKey(lang)){
            return string.Empty;
        }

        // For example, Flag "fr" gives "Images/Flags/fr", a Resources-style path without
        // extension.
        return "Images/Flags/"+_languages[lang].Flag;
    }

    public void LoadLocalizationConfig(string displayName, string name, string flag, string font, string localConfig)
    {
        GameLogger.Log(string.Format("Parsed language: displayName({0}), name({1}), flag({2})", displayName, name, flag));
        
        var langInfo = new LanguageInfo();
        langInfo.DisplayName = displayName;
        langInfo.Flag = flag;

        // When no font of that name exists under Fonts, the default font loaded in the constructor
        // is used.
        var customFont = Resources.Load<Font>("Fonts/"+font);
        if (customFont != null){
            langInfo.Font = customFont;
        }else{
            langInfo.Font = _defaultFont;
        }
        var json = new JSONObject(localConfig);
        langInfo.LanguageDic = json.ToDictionary();
        GameLogger.Log(string.Format("{0} successful loaded. Numbers of keys: {1}", name, langInfo.LanguageDic.Count));
        // Enum.Parse is case-sensitive: "French" gives SystemLanguage.French, while an unknown
        // name throws before the language is added.
        var languageName = (SystemLanguage)Enum.Parse(typeof(SystemLanguage), name);
        langInfo.Name = languageName;

        if (_languages.ContainsKey(languageName)){
            _languages.Remove(languageName);
        }
        _languages.Add(languageName, langInfo);

        // Resolved again with this language loaded, so the system language replaces the English
        // fallback once its own config loads.
        SetCurrentLanguage();
        // Fonts are reapplied only when the loaded language is the current one and at least one
        // UIRoot exists.
        if (languageName == CurrentLanguage && UIRoot.list.Count > 0){
            SetFontForChilrenLabels(UIRoot.list[0].gameObject);
        }
    }

    public void SetLanguage(SystemLanguage language)
    {
        if (CurrentLanguage != language){
            CurrentLanguage = language;
            // Order matters: the setter saves the choice, fonts are swapped, and only then do
            // listeners redraw their text in the new language.
            SetFontForChilrenLabels(UIRoot.list[0].gameObject);
            OnLanguageChanged();
        }
    }

    public void SetFontForChilrenLabels(GameObject go)
    {
        var labels = go.GetComponentsInChildren<UILabel>(true);
        // The current language must be loaded; otherwise the dictionary indexer throws
        // KeyNotFoundException.
        var font = _languages[CurrentLanguage].Font;
        foreach (var label in labels) {
            label.trueTypeFont = font;
        }

        var rootLabel = go.GetComponent<UILabel>();
        if (rootLabel != null){
            rootLabel.trueTypeFont = font;
        }
    }

    public bool IsLanguageAvailable(string languageCode)
    {
        // Unrecognised codes map to English, so for "de" the result only says whether English is
        // loaded.
        return _languages.ContainsKey(GetLanguageByCode(languageCode));
    }

    private string GetLocalizedStringForKey(string key, SystemLanguage language)
    {
        if (string.IsNullOrEmpty(key)){
            return key;
        }
        
        if (!key.StartsWith("@")){
            return key;
        }
        
        if (!_isLanguageInited){
            SetCurrentLanguage();
        }
        
        // TrimStart removes every leading '@', so "@@X" looks up "X".
        key = key.TrimStart('@');
        
        try{
            var langInfo = _languages[language];

            if (langInfo.LanguageDic.ContainsKey(key)){
                return langInfo.LanguageDic[key];
            }else{
                GameLogger.LogWarning(string.Format("Language Key \"{0}\" was not found for language {1}", key, language));
                return "$$$ "+key+" $$$";
            }
            
        }catch (Exception){
            // The thrown exception carries only the trimmed key; the original exception is not
            // attached.
            throw new KeyNotFoundException("Exception during get localized strring for key: " + key);
        }
    }

    public string GetEnglishStringForKey(string key)
    {
        return GetLocalizedStringForKey(key, SystemLanguage.English);
    }
    
    public string GetLocalizedStringForKey(string key)
    {
        // Goes through the CurrentLanguage getter, so the first call also resolves the language.
        return GetLocalizedStringForKey(key, CurrentLanguage);
    }

    private bool _isLanguageInited;
    private SystemLanguage _currentLanguage;

    /// <summary>
    /// A saved choice is used as stored, even when that language has no config loaded, and
    /// Enum.Parse throws if the stored text is not a SystemLanguage name. Only the system-language
    /// branch falls back to English.
    /// </summary>
    public void SetCurrentLanguage()
    {
        if (PlayerPrefs.HasKey(SelectedLanguageKey)){
            _currentLanguage = (SystemLanguage)Enum.Parse(typeof(SystemLanguage), PlayerPrefs.GetString(SelectedLanguageKey));
        }else{
            _currentLanguage = Application.systemLanguage;
            if (!_languages.ContainsKey(_currentLanguage)){
                _currentLanguage = SystemLanguage.English; //Default
            }
        }

        _isLanguageInited = true;
        GameLogger.Log("System Language: "+Application.systemLanguage);
    }

    /// <summary>
    /// Only English and French codes are recognised; anything else, including null, ends at
    /// English.
    /// </summary>
    private SystemLanguage GetLanguageByCode(string languageCode)
    {
        switch (languageCode){
            case "en":
            case "en_US":
            case "en_GB":
                return SystemLanguage.English;
            case "fr":
            case "fr_FR":
                return SystemLanguage.French;
        }

        return SystemLanguage.English;
    }
}
