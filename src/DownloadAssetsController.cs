/*
 * Serves as a lazily created single access point for asset loading and for a queue of file
 * downloads. Most loading, caching and removal calls are passed straight through to a
 * DownloadFromResourcesModel loaded at construction. Each frame, Update lets the model run, checks
 * the active download for a stall and, once no download is active, takes the next queued task. A
 * finished download clears the current task and request state, and that is what lets the following
 * frame start the next one. A stalled download is aborted and restarted from zero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class DownloadAssetsController : IDownloadAssetsController, IUpdatable
{
    /// <summary>
    /// Seconds without enough progress after which the active request is aborted.
    /// </summary>
    private const float DownloadWaitTime = 60.0f;
    /// <summary>
    /// Seconds between progress checks, and also the wait between an abort and the restart.
    /// </summary>
    private const float CheckInterval = 10.0f;

    public class DownloadFileTask
    {
        public string FileName
        {
            get;
            set;
        }

        public string PathToSave
        {
            get;
            set;
        }

        public Action<float> UpdateDownloadProgressCallback
        {
            get;
            set;
        }

        public Action FinishDownloadCallback
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Created on the first read of Instance; the constructor is private, so no other instance can
    /// be made outside this class.
    /// </summary>
    static DownloadAssetsController _instance;

    WWW _source;

    DownloadFromResourcesModel _downloadAssetsModel;

    IMainController _mainController;

    int _downloadedPackagesCount;

    Queue<DownloadFileTask> _downloadQueue;
    /// <summary>
    /// Non-null while a download runs; its finish callback sets it back to null.
    /// </summary>
    DownloadFileTask _currentDownloadTask;
    int _remainingPackagesCount;
    /// <summary>
    /// A 1-based running count of started tasks, reset by Init; a restart does not raise it.
    /// </summary>
    int _currentDownloadingPackage;

    /// <summary>
    /// Handle of the active web request; null means there is no download to check for stalls.
    /// </summary>
    RequestState _currentRequestState = null;
    float _currentCheckTime = 0f;
    float _prevDownloadProgress = 0f;
    float _timeForRestart = 0f;

    DownloadAssetsController()
    {
        _downloadAssetsModel = new DownloadFromResourcesModel();
        // The result of LoadData replaces the fresh model, so the model used from here on is
        // whatever LoadData returns.
        _downloadAssetsModel = _downloadAssetsModel.LoadData();

        _downloadQueue = new Queue<DownloadFileTask>();

        DownloadState = string.Empty;
        _remainingPackagesCount = 0;
        _currentDownloadingPackage = 0;
    }

    /// <summary>
    /// The stall check runs before a new task can start, so a task started this frame is first
    /// checked on the next one.
    /// </summary>
    void IUpdatable.Update()
    {
        _downloadAssetsModel.Update();

        UpdateDownloadState();
        StartQueuedDownloadTask();
    }

    public static IUpdatable Updatable
    {
        get
        {
            // This cast always succeeds, since this class implements IUpdatable.
            return Instance as IUpdatable;
        }
    }

    public static IDownloadAssetsController Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new DownloadAssetsController();
            }

            return _instance;
        }
    }

    public void Init(IMainController mainController)
    {
        _mainController = mainController;
        _currentDownloadingPackage = 0;
    }

    public float DownloadProgress
    {
        get;
        private set;
    }

    public string DownloadState
    {
        get;
        private set;
    }

    public int RemainingPackagesCount
    {
        get { return _remainingPackagesCount; }
    }

    public int CurrentDownloadingPackage
    {
        get { return _currentDownloadingPackage; }
    }

    public bool IsAllNeededArchivesDownloaded
    {
        get
        {
            List<string> archiveList = ParseData.AssetsArchivesList;

            if (archiveList != null && archiveList.Count == 0)
            {
                return true;       
            }

            return true;
        }
    }

    public void DownloadAssetsIfNeed()
    {
    }

    public bool IsAllAssetsDownloaded
    {
        get
        {
            return _downloadAssetsModel.IsAllAssetsDownloaded;
        }
    }

    public void CacheAllCardsSprite(AssetType assetType)
    {
        _downloadAssetsModel.CacheAllCardsSprite(assetType);
    }

    public void LoadSpriteAsync(string filePath, Action<Sprite> finishCallback)
    {
        _downloadAssetsModel.LoadSpriteAsync(filePath, finishCallback);
    }

    public void LoadCardSpriteAsync(int width, int height, AssetType assetType, string imageName, string seriesName, bool isCardOpened, Action<Sprite> finishCallback)
    {
        _downloadAssetsModel.LoadCardSpriteAsync(width, height, assetType, imageName, seriesName, isCardOpened, finishCallback);
    }

    public void LoadCardImageAsync(int width, int height, AssetType assetType, IReadOnlyCardDefinition cardDefinition, bool isCardOpened, System.Action<Texture2D> finishCallback)
    {
        _downloadAssetsModel.LoadCardImageAsync(width, height, assetType, cardDefinition, isCardOpened, finishCallback);
    }

    public void LoadStoreImageAsync(int width, int height, string fileName, Action<Texture2D> finishCallback)
    {
        _downloadAssetsModel.LoadStoreImageAsync(width, height, fileName, finishCallback);
    }

    public void LoadCutSceneBgSpriteAsync(int width, int height, string fileName, Action<Texture2D> finishCallback)
    {
        _downloadAssetsModel.LoadCutSceneBgSpriteAsync(width, height, fileName, finishCallback);
    }

    public void LoadCutSceneBgSpriteAsync2(int width, int height, string fileName, Action<Sprite> finishCallback)
    {
        _downloadAssetsModel.LoadCutSceneBgSpriteAsync2(width, height, fileName, finishCallback);
    }

    public void LoadStoryBackgroundAsync(int storyId, int campaignId, Action<Sprite> finishCallback)
    {
        _downloadAssetsModel.LoadStoryBackgroundAsync(storyId, campaignId, finishCallback);
    }

    public void LoadCampaignImageAsync(int storyId, int campaignId, bool active, Action<Sprite> finishCallback)
    {
        _downloadAssetsModel.LoadCampaignImageAsync(storyId, campaignId, active, finishCallback);
    }

    public void LoadAnimationSpritesAsync(string animationName, Action<Sprite[]> finishCallback)
    {
        if (string.IsNullOrEmpty(animationName))
        {
            return;
        }

        _downloadAssetsModel.LoadAnimationSpritesAsync(animationName, finishCallback);
    }

    public void LoadAnimationSpritesAsync(string animationName, Action<Texture2D, Dictionary<string, object>> finishCallback)
    {
        if (string.IsNullOrEmpty(animationName))
        {
            return;
        }

        _downloadAssetsModel.LoadAnimationSpritesAsync(animationName, finishCallback);
    }
    
    /// <summary>
    /// Coroutine that starts loading each named animation and then polls every half second until as
    /// many finish callbacks have run as there are names; an empty list ends it at once. Counting
    /// is by callbacks, not by names, so each load has to call back exactly once for the loop to
    /// end.
    /// </summary>
    public IEnumerator PreloadAnimations(List<string> animations)
    {
        int loadedSpritesCount = 0;
        foreach (var animation in animations)
        {
            LoadAnimationSpritesAsync(animation,
                delegate(Texture2D sprite, Dictionary<string, object> objects)
                {
                    loadedSpritesCount++;
                });
        }

        while (loadedSpritesCount < animations.Count)
        {
            yield return new WaitForSeconds(0.5f);
        }
    }

    public void AssetRemoved(string removedSprite, AssetType assetType, float removeDelay)
    {
        // The model's removal routine is an enumerator, so it is run as a coroutine through
        // MainController rather than called directly.
        MainController.StartPersonalCoroutine(_downloadAssetsModel.AssetRemoved(removedSprite, assetType, removeDelay));
    }

    public void RemoveLoadedAssets(List<string> assetsList, AssetType assetsType)
    {
        _downloadAssetsModel.RemoveLoadedAssets(assetsList, assetsType);
    }

    public void UpdateAnimationsCache(List<string> neededAnimations)
    {
        _downloadAssetsModel.UpdateAnimations(neededAnimations);
    }
	
	public void ClearAllCache()
	{
		_downloadAssetsModel.ClearAllCache();
	}
	
	public string GetSeriesAssetFilePath(AssetType assetType, string cardName, string cardSeries, bool isCardOpened = false)
    {
    	return _downloadAssetsModel.GetSeriesAssetFilePath(assetType, cardName, cardSeries, isCardOpened);
    }

    private void StartQueuedDownloadTask()
    {
        // Only one download runs at a time; while one is active, queued tasks wait.
        if (_currentDownloadTask == null && _downloadQueue.Count > 0)
        {
            // Without a server URL the task stays in the queue, and this is tried again on the
            // next frame.
            if (string.IsNullOrEmpty(ParseData.ServerURL))
            {
                return;
            }

            GameLogger.Log("Download tasks in queue: " + _downloadQueue.Count);
            _currentDownloadTask = _downloadQueue.Dequeue();
            // Raised only here, so the counter counts dequeued tasks, not restarts.
            _currentDownloadingPackage++;

            GameLogger.Log(string.Format("DownloadFileTask started: fileName - {0}, pathToSave - {1}", _currentDownloadTask.FileName,
                _currentDownloadTask.PathToSave));

            DownloadState = "Downloading...";

            // Subscribed before the start because the callbacks are passed by value when the request
            // starts. The progress feeds the stall check. Clearing both fields lets the next frame
            // dequeue the next task. A restart reuses this task, so the handlers are not added twice.
            _currentDownloadTask.UpdateDownloadProgressCallback += progress => DownloadProgress = progress;
            _currentDownloadTask.FinishDownloadCallback += () =>
            {
                _currentDownloadTask = null;
                _currentRequestState = null;
            };

            StartDownloadTask(_currentDownloadTask);
        }
    }

    private void StartDownloadTask(DownloadFileTask task)
    {
        // The URL is the server URL, a slash and the file name: a server URL S and a file F give
        // "S/F".
        string uri = ParseData.ServerURL + "/" + task.FileName;

        // Resetting the progress and all three timers makes a restart begin a fresh stall window
        // instead of inheriting the old one.
        DownloadProgress = 0.0f;
        _currentCheckTime = 0.0f;
        _prevDownloadProgress = 0.0f;
        _timeForRestart = 0.0f;

        _currentRequestState = GameTools.DownloadFileFromWeb(uri, task.PathToSave, task.UpdateDownloadProgressCallback, task.FinishDownloadCallback);
    }

    /// <summary>
    /// Stall watchdog. Example: progress was 0.30 when the window began, and at 10 s it is 0.305, a
    /// delta of 0.005. The timer keeps running and the delta is rechecked each frame against 0.30.
    /// If progress reaches 0.32 at 25 s, the window restarts from there. If it never gains more
    /// than 0.01, the request is aborted at 60 s and restarted 10 s later.
    /// </summary>
    private void UpdateDownloadState()
    {
        if (_currentRequestState == null)
        {
            return;
        }

        _currentCheckTime += Time.deltaTime;
        if (_currentCheckTime >= CheckInterval)
        {
            var delta = DownloadProgress - _prevDownloadProgress;
            if (delta > 0.01f)
            {
                GameLogger.Log("Check download progress: " + delta);

                _prevDownloadProgress = DownloadProgress;
                _currentCheckTime = 0.0f;

                return;
            }
        }

        // The WasAborted guard keeps Abort from being called again on every frame after the first.
        if (_currentCheckTime >= DownloadWaitTime && !_currentRequestState.WasAborted)
        {
            GameLogger.Log("Aborting current download task!");
            _currentRequestState.Abort();
        }

        // While the request is aborted, restart time builds up. Once it reaches CheckInterval, the
        // same task is started again with fresh counters and its existing callbacks.
        if (_currentRequestState.WasAborted)
        {
            _timeForRestart += Time.deltaTime;
            if (_timeForRestart >= CheckInterval)
            {
                GameLogger.Log("Restart current download task!");
                StartDownloadTask(_currentDownloadTask);
            }
        }
    }
}
