using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This is a simple example demonstrating how to download a Main OBB file from GooglePlay
/// and launch the game level. Level is loaded asynchronously by default, so you don't need
/// to worry about search placing the loading progress bar over your level.
/// </summary>
public class DownloadObbExample : MonoBehaviour
{
    string nextScene = "Main_Normal";
    string nextScene_hd = "Main_HD";
    string nextScene_wxga = "Main_WXGA";
    string expPath;
    WWW www;
    string logTxt;
    AsyncOperation _loadLevelOperation;

    bool alreadyLogged = false;
    bool downloadStarted = false;
    float ScreenAspectRatio;
    bool UseHD;
    bool UseWXGA;
    public UISlider  _progressBar;
    public UILabel   _statusLabel;
    public UIEventListener _downloadButton;
    public Sprite BackgroundNormal;
    public Sprite BackgroundHD;
    public Sprite BackgroundWXGA;

    UI2DSprite _background;
    bool _showBackground = false;
    void log(string message)
    {
        logTxt += message + "\n";
    }


    void Start()
    {
        _background = transform.parent.GetComponent<UI2DSprite>();
        // Width over height, which is below 1 in portrait. For example, 1080x1920 gives 0.5625
        // (HD), 800x1280 gives 0.625 (WXGA) and 768x1024 gives 0.75 (Normal).
        ScreenAspectRatio = ((float)Screen.width / (float)Screen.height);
        // WXGA covers ratios above 0.5634 up to 0.6255, HD covers 0.5634 and below, and anything
        // larger uses Normal.
        UseWXGA = 0.6255f >= ScreenAspectRatio && ScreenAspectRatio  > 0.5634;
        UseHD   = 0.5634f >= ScreenAspectRatio;

        if (UseHD)
        {
            _background.sprite2D = BackgroundHD;
            _background.aspectRatio = 0.5625f; // 9:16
        }
        else if(UseWXGA)
        {
            _background.sprite2D = BackgroundWXGA;
            _background.aspectRatio = 0.625f;//5:8
        }
        else
        {
            _background.sprite2D = BackgroundNormal;
            _background.aspectRatio = 0.75f;  //3:4
        }

        // The fade starts on every path, including the early returns below.
        StartCoroutine(ShowBackground());

        //if the current platform isn't Android, or the optional expansion file
        // is already downloaded, no need to continue
        if (StoreSelector.Instance.IsAmazon || !GooglePlayDownloader.isBinarySplited())
        {
            StartCoroutine(LoadLevelAsync(1f));
            return;
        }

        if (!GooglePlayDownloader.RunningOnAndroid())
        {
            _statusLabel.text = "Use GooglePlayDownloader only on Android device!";
            return;
        }
        // This will return the path to the main expansion file if it exists on the file system
        expPath = GooglePlayDownloader.GetExpansionFilePath();
        // A null path means external storage is unavailable, and the loader stops here.
        if (expPath == null)
        {
            _statusLabel.text = "External storage is not available!";
        }
        else
        {
            // This return the Path where the ObbFile is located or Null if not found.
            string mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);

            if (!alreadyLogged)
            {
                alreadyLogged = true;
                if (mainPath != null)
                {
                    StartCoroutine(loadLevel());
                }
            }

            if (mainPath == null)
            {
                _statusLabel.text = "The game needs to download 70MB of game content.\n" +
                                    "It's recommended to use WIFI connection.";
                NGUITools.SetActive(_downloadButton.gameObject, true);
                // Every click starts another polling coroutine. The downloadStarted flag lets only
                // the first one that finds the file load it.
                _downloadButton.onClick = (go) => {GooglePlayDownloader.FetchOBB();StartCoroutine(loadLevel());};
            }
        }
    }

    void Update()
    {
        if (www != null)
        {
            // The bar follows the expansion file request while it is in progress.
            NGUITools.SetActive(_progressBar.gameObject, true);
            _progressBar.value = www.progress;
        }
    }

    IEnumerator ShowBackground()
    {
        // Fades the background in to full alpha over 0.5 seconds after the first frame.
        yield return new WaitForEndOfFrame();
        TweenAlpha.Begin(_background.gameObject, 0.5f, 1f);
    }
    /// <summary>
    /// Polls every 0.5 seconds until the main expansion file appears, with no time limit.
    /// </summary>
    IEnumerator loadLevel()
    {
        string mainPath;
        do
        {
            yield return new WaitForSeconds(.5f);
            mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
            _statusLabel.text = "mainPath = \n" + mainPath;
        } while (mainPath == null);
        if (!downloadStarted)
        {
            _statusLabel.text = "mainPath = \n" + mainPath;
            downloadStarted = true;
            string uri = "file://" + mainPath;
            _statusLabel.text = "Loading resources...";
            www = WWW.LoadFromCacheOrDownload(uri, 0);
            yield return www;
            // On error the message is shown and the scene is not loaded; a later click on the
            // download button may load the file again.
            if (www.error != null)
            {
                log("www error " + www.error);
                _statusLabel.text = "www error " + www.error;
                downloadStarted = false;
            }
            else
            {
                StartCoroutine(LoadLevelAsync(0));
            }
        }
    }

    IEnumerator LoadLevelAsync(float delay = 0)
    {
        yield return new WaitForSeconds(delay);
        NGUITools.SetActive(_progressBar.gameObject, true);
        _statusLabel.text = "Loading scene...";

        // The same aspect flags that picked the background also pick the scene.
        _loadLevelOperation = Application.LoadLevelAsync(UseHD ? nextScene_hd : (UseWXGA ? nextScene_wxga : nextScene));

        while (!_loadLevelOperation.isDone)
        {
            _progressBar.value = _loadLevelOperation.progress;
            // Wait while new scene load in background and set the progress bar
            yield return null; // Wait a frame and continue the loop
        }
    }
}
