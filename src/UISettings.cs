using UnityEngine;
using System.Collections;
using System;
using System.IO;
using Ionic.Zip;
using System.Collections.Generic;
using System.Text;

public class UISettings : MonoBehaviour 
{   
    [SerializeField] UIEventListener _musicButton;
    [SerializeField] UIEventListener _soundButton;
    [SerializeField] UIEventListener _animationsButton;
    [SerializeField] UIEventListener _backButton;
    [SerializeField] UIEventListener _forumButton;
    [SerializeField] UIEventListener _rulebookButton;
    [SerializeField] UIEventListener _feedbackButton;
    [SerializeField] UIEventListener _surrenderButton;
    [SerializeField] UIEventListener _gameCenterButton;
    [SerializeField] UIEventListener _selectLanguageButton;
    [SerializeField] UIEventListener _testPanelButton;
    [SerializeField] Sprite _musicOffSprite;
    [SerializeField] Sprite _musicOnSprite;

    [SerializeField] Sprite _effectsOffSprite;
    [SerializeField] Sprite _effectOnSprite;

    [SerializeField] Sprite _animationsOffSprite;
    [SerializeField] Sprite _animationsOnSprite;
    [SerializeField] UILabel _gameVersion;
    
    GameObject _supportScreen;

    public Action OnSurrenderButtonClicked;
        
    public Action OnSettingsClosed;

    MainMenuView _mainMenuView;

    UI2DSprite _background;

    int _webViewWidth;
    int _webViewHeight;

    void OnEnable()
    {        
        MainController.OnHWBackButton += OnBackButtonClick; 
        NGUITools.SetActive(_surrenderButton.gameObject, MainController.IsGameStarted);
        UpdateGameCenterButton();
        GameManager.Instance.OnConnectionStateChanged += OnConnectionStateChanged;
        UIHelper.Instance.ShowHideCanvas(false);

        LocalizationManager.Instance.OnLanguageChanged += OnLanguageChanged;
        OnLanguageChanged();

        UIButton langButtom = _selectLanguageButton.GetComponent<UIButton>();
        langButtom.isEnabled = !MainController.IsGameStarted;
    }

    // Use this for initialization
    void Start () 
    {
        _supportScreen = transform.FindChild("SupportScreen").gameObject;

        NGUITools.SetActive(_testPanelButton.gameObject, false);
        _backButton.onClick = OnBackButtonClick;
        _forumButton.onClick = OnForumButtonClick;
        _rulebookButton.onClick = OnRulebookButtonClick;
        _surrenderButton.onClick = OnSurrenderButtonClick;
        _feedbackButton.onClick = OnFeedbackButtonClick;
        _musicButton.onClick = OnMusicButtonClick;
        _soundButton.onClick = OnSoundButtonClick;
        _animationsButton.onClick = OnAnimationsButtonClick;        
        _gameCenterButton.onClick = OnGameCenterClick;
        _selectLanguageButton.onClick = OnSelectLanguageClick;

        if (_testPanelButton != null)
        {
            _testPanelButton.onClick = OnTestPanelButtonClick;
        }

        ResizeBackground();

        _gameVersion.text = MainController.VersionAndBuild;
    }

    void OnDisable()
    {
        UserSettings.Instance.Save();
        MainController.OnHWBackButton -= OnBackButtonClick;
        GameManager.Instance.OnConnectionStateChanged -= OnConnectionStateChanged;
        if (OnSettingsClosed != null)
        {
            OnSettingsClosed();
        }

        UIHelper.Instance.ShowHideCanvas(true);

        LocalizationManager.Instance.OnLanguageChanged -= OnLanguageChanged;
    }

    public static UISettings Create(MainMenuView mainMenuView = null)
    {
        UISettings settingsView = UIHelper.Instance.GetScreen<UISettings>(PrefabName.SettingsScreen);
        settingsView.Init(mainMenuView);
        return settingsView;
    }

    private void Init(MainMenuView mainMenuView = null)
    {
        if (mainMenuView != null)
        {
            _mainMenuView = mainMenuView;
        }

        UpdateAnimationsButton();
        UpdateMusicButton();
        UpdateSoundButton();
    }        

    private void UpdateGameCenterButton()
    {
        UILabel label = _gameCenterButton.transform.FindChild("Label").GetComponent<UILabel>();
        string labelLocId = string.Empty;
        switch (GameManager.Instance.StoreType)
        {
        case StoreType.Amazon:
            labelLocId = "GAME CIRCLE";
            break;
        case StoreType.Google:
            // "@Menus.GPGScreen.LogInButton.label" is the "SIGN IN" button that initiates the GPG sign in process.  
            // "GOOGLE PLAY" is the "Achievements" string from the string table.
            labelLocId = GameManager.Instance.IsSignedIn ? "GOOGLE PLAY" : "@Menus.GPGScreen.LogInButton.label";
            break;
        case StoreType.iTunes:
            labelLocId = "GAME CENTER";
            break;
        }

        label.text = LocalizationManager.Instance.GetLocalizedStringForKey(labelLocId);

        bool isActive = !MainController.IsGameStarted;
        UI2DSprite icon = _gameCenterButton.GetComponent<UI2DSprite>();
        icon.color = isActive ? Color.white : new Color(0.5f, 0.5f, 0.5f);
        _gameCenterButton.GetComponent<Collider>().enabled = isActive;
    }

    private void OnConnectionStateChanged(bool status)
    {
        UpdateGameCenterButton();
    }

    private void OnMusicButtonClick(GameObject go)
    {
        AudioController.Instance.PlaySound(AudioTitleEnum.SettingsButton);
        AudioController.Instance.MusicEnabled = !AudioController.Instance.MusicEnabled;
        UpdateMusicButton();
    }
    private void OnSoundButtonClick(GameObject go)
    {
        AudioController.Instance.PlaySound(AudioTitleEnum.SettingsButton);
        AudioController.Instance.SoundEnabled = !AudioController.Instance.SoundEnabled;
        UpdateSoundButton();
    }

    private void OnAnimationsButtonClick(GameObject go)
    {
        AudioController.Instance.PlaySound(AudioTitleEnum.SettingsButton);        
        UserSettings.Instance.AnimationsEnabled = !UserSettings.Instance.AnimationsEnabled;
        UpdateAnimationsButton();
    }

    private void OnBackButtonClick(GameObject go)
    {
        gameObject.SetActive(false);
    }
    private void OnForumButtonClick(GameObject go)
    {
        AudioController.Instance.PlaySound(AudioTitleEnum.SettingsButton);

        MainController.RunAfterSeconds(0.5f, () => {
            MainController.NeedUpdateRunCount = false;

            Prime31.EtceteraCrossPlat.showWebView(ParseData.ForumURL);
        });
    }

    private void OnRulebookButtonClick(GameObject go)
    {
        AudioController.Instance.PlaySound(AudioTitleEnum.SettingsButton);

        MainController.OnHWBackButton -= OnBackButtonClick;
        UIRulebook rulebook = UIHelper.Instance.CreatePrefab<UIRulebook>(PrefabName.Rulebook);
        rulebook.OnClose = () => {
            MainController.OnHWBackButton += OnBackButtonClick;
        };

        Fabric.Answers.Answers.LogContentView("Rulebook", "rulebook", "rulebook");
    }

    private void OnGameCenterClick(GameObject go)
    {
        AudioController.Instance.PlaySound(AudioTitleEnum.SettingsButton);

        MainController.OnHWBackButton -= OnBackButtonClick;
        GPGView gpgView = UIHelper.Instance.CreatePrefab<GPGView>(PrefabName.GPGScreen);
        gpgView.OnClose = () =>
        {
            MainController.OnHWBackButton += OnBackButtonClick;
        };
    }

    private void OnSurrenderButtonClick(GameObject go)
    {
        AudioController.Instance.PlaySound(AudioTitleEnum.SettingsButton);
        if (OnSurrenderButtonClicked != null)
        {
            OnSurrenderButtonClicked();
        }
        OnSurrenderButtonClicked = null;
        gameObject.SetActive(false);
    }

    private void OnFeedbackButtonClick(GameObject go)
    {
        AudioController.Instance.PlaySound(AudioTitleEnum.SettingsButton);

        Fabric.Answers.Answers.LogContentView("FAQ", "faq", "faq");

        if (string.IsNullOrEmpty(ParseData.ReportProblemURL))
        {            
            StartCoroutine(CreateDebugLogZipFile(CompleteCreateZipFileAction));
        }
        else
        {
            MainController.OnHWBackButton -= OnBackButtonClick;
            MainController.OnHWBackButton += OnFeedbackBackButtonClick;
            UIEventListener backButton = _supportScreen.transform.FindChild("BackButton").GetComponent<UIEventListener>();
            backButton.onClick = OnFeedbackBackButtonClick;

            UIEventListener sendReportButton = _supportScreen.transform.FindChild("ReportProblemButton").GetComponent<UIEventListener>();
            sendReportButton.onClick = (GameObject o) =>
            {
                MainController.OnHWBackButton -= OnFeedbackBackButtonClick;
                MainController.OnHWBackButton += OnBackButtonClick;
                Prime31.EtceteraCrossPlat.inlineWebViewClose();
                NGUITools.SetActive(_supportScreen, false);
                StartCoroutine(CreateDebugLogZipFile(CompleteCreateZipFileAction));
            };

            switch (StoreSelector.Instance.storeType)
            {
                case StoreType.Amazon:
                    _webViewWidth = (int)(DisplayMetricsAndroid.WidthPixels / Math.Truncate(DisplayMetricsAndroid.Density));
                    _webViewHeight = (int)(DisplayMetricsAndroid.HeightPixels / Math.Truncate(DisplayMetricsAndroid.Density));
                    break;
                case StoreType.Google:
                    _webViewWidth = (int)(DisplayMetricsAndroid.WidthPixels / Math.Round(DisplayMetricsAndroid.Density, MidpointRounding.ToEven));
                    _webViewHeight = (int)(DisplayMetricsAndroid.HeightPixels / Math.Round(DisplayMetricsAndroid.Density, MidpointRounding.ToEven));
                    break;
                case StoreType.iTunes:
                    _webViewWidth = ScreenMetricsIOS.WidthPoints;
                    _webViewHeight = ScreenMetricsIOS.HeightPoints;
                    break;
            }
            _webViewHeight -= (int)(_webViewHeight * 0.15f);
            GameLogger.Log("Opening web size:" + _webViewWidth + "x" + _webViewHeight);

            NGUITools.SetActive(_supportScreen, true);
            Prime31.EtceteraCrossPlat.inlineWebViewShow(ParseData.ReportProblemURL, 0, (int)(_webViewHeight * 0.07f), _webViewWidth, _webViewHeight);
        }
    }

    private void OnFeedbackBackButtonClick(GameObject go)
    {
        AudioController.Instance.PlaySound(AudioTitleEnum.SettingsButton);
        MainController.OnHWBackButton -= OnFeedbackBackButtonClick;
        MainController.OnHWBackButton += OnBackButtonClick;
        Prime31.EtceteraCrossPlat.inlineWebViewClose();
        NGUITools.SetActive(_supportScreen, false);
    }

    private void OnSelectLanguageClick(GameObject go)
    {
        MainController.OnHWBackButton -= OnBackButtonClick;
        UISelectLanguage selectLanguageScreen = UISelectLanguage.Create();
        selectLanguageScreen.OnClosed = () => {
            MainController.OnHWBackButton += OnBackButtonClick;
        };
    }

    private void OnLanguageChanged()
    {
        UpdateGameCenterButton();

        UI2DSprite langButtonSprite = _selectLanguageButton.GetComponent<UI2DSprite>();

        DownloadAssetsController.Instance.LoadSpriteAsync(
            LocalizationManager.Instance.GetPathToFlagForLanguage(LocalizationManager.Instance.CurrentLanguage), 
        (Sprite sprite) => {
            langButtonSprite.sprite2D = sprite;
        });
    }

    private void CompleteCreateZipFileAction(string pathToFile)
    {
        MainController.NeedUpdateRunCount = false;
#if UNITY_ANDROID
        EtceteraAndroid.showEmailComposer("support@gamestudio.example", "Power Rangers feedback", string.Empty, true, pathToFile);
#else
        Prime31.EtceteraCrossPlat.showEmailComposer("support@gamestudio.example", "Power Rangers feedback", string.Empty, true, pathToFile, Path.GetFileName(pathToFile));
#endif
    }

    private void OnTestPanelButtonClick(GameObject go)
    {
        AudioController.Instance.PlaySound(AudioTitleEnum.SettingsButton);
        TestPanelView.Create(gameObject);
    }

    IEnumerator CreateDebugLogZipFile(Action<string> completeAction)
    {
        yield return new WaitForEndOfFrame();

        string pathToFile = CreateZipFile();

        completeAction(pathToFile);
    }

    private string CreateZipFileFromText(string text)
    {
        byte[] textAsBytes = ASCIIEncoding.ASCII.GetBytes(text);

        DateTime time = DateTime.Now;
        string fileName = string.Format("debuglogs.{0}.{1}.{2}.{3}.{4}.zip", time.Year.ToString(), time.Month.ToString(), time.Day.ToString(),
                time.Hour.ToString(), time.Minute.ToString());

        string path = Path.Combine(Application.persistentDataPath, fileName);
        string asciiText = Encoding.UTF8.GetString(textAsBytes);
        GameLogger.Log(path);
        
        using(ZipFile zip = new ZipFile()) 
        {
            zip.AddEntry("debuglog", asciiText);
            zip.Save(path);
        }
        return path;
    }

    private string CreateZipFile()
    {
        DateTime time = DateTime.Now;
        string fileName = string.Format("debuglogs.{0}.{1}.{2}.{3}.{4}.zip", time.Year.ToString(), time.Month.ToString(), time.Day.ToString(),
                                                time.Hour.ToString(), time.Minute.ToString());
        string path = Path.Combine(Application.persistentDataPath, fileName);
        GameLogger.Log(path);

        using(ZipFile zip = new ZipFile()) 
        {
            foreach (KeyValuePair<string, string> logName_LogText in DebugLogWriter.GetDebugFilesText())
            {
                zip.AddEntry(logName_LogText.Key, logName_LogText.Value);
            }
            zip.Save(path);
        }
        return path;
    }

    private void ResizeBackground()
    {
        _background = transform.FindChild("Background").GetComponent<UI2DSprite>();
        _background.leftAnchor.target = UIRoot.list[0].transform;
        _background.rightAnchor.target = UIRoot.list[0].transform;
        _background.bottomAnchor.target = UIRoot.list[0].transform;
        _background.topAnchor.target = UIRoot.list[0].transform;
        _background.leftAnchor.relative = 0.04810085f;
        _background.rightAnchor.relative = 0.9509168f;
        _background.bottomAnchor.relative = 0.02777778f;
        _background.topAnchor.relative = 0.9736111f;
        _background.leftAnchor.absolute = 0;
        _background.rightAnchor.absolute = 0;
        _background.bottomAnchor.absolute = 0;
        _background.topAnchor.absolute = 0;        
        _background.ResetAnchors();
    }

    private void UpdateMusicButton()
    {
        UI2DSprite musicButtonSprite = _musicButton.GetComponent<UI2DSprite>();
        UIButton musicButton = _musicButton.GetComponent<UIButton>();

        if (AudioController.Instance.MusicEnabled)
        {
            musicButtonSprite.sprite2D = _musicOnSprite;
            musicButton.normalSprite2D = _musicOnSprite;
        }
        else
        {
            musicButtonSprite.sprite2D = _musicOffSprite;
            musicButton.normalSprite2D = _musicOffSprite;
        }
    }
    private void UpdateSoundButton()
    {
        UI2DSprite soundButtonSprite = _soundButton.GetComponent<UI2DSprite>();
        UIButton soundButton = _soundButton.GetComponent<UIButton>();
    
        if (AudioController.Instance.SoundEnabled)
        {
            soundButtonSprite.sprite2D = _effectOnSprite;
            soundButton.normalSprite2D = _effectOnSprite;
        }
        else
        {
            soundButtonSprite.sprite2D = _effectsOffSprite;
            soundButton.normalSprite2D = _effectsOffSprite;
        }
    }
    private void UpdateAnimationsButton()
    {
        UI2DSprite animationButtonSprite = _animationsButton.GetComponent<UI2DSprite>();
        UIButton animationsButton = _animationsButton.GetComponent<UIButton>();

        if (UserSettings.Instance.AnimationsEnabled)
        {
            animationButtonSprite.sprite2D = _animationsOnSprite;
            animationsButton.normalSprite2D = _animationsOnSprite;
        }
        else
        {
            animationButtonSprite.sprite2D = _animationsOffSprite;
            animationsButton.normalSprite2D = _animationsOffSprite;
        }
    }    
}
