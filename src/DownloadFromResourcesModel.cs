/*
 * Loads sprites, textures and animation spritesheets from Unity Resources and keeps
 * reference-counted caches so repeated requests for the same path share one asset. Each
 * asynchronous request is served from the cache, joins a load job already in flight for the same
 * key, or registers a new LoadFromResourcesJob whose finish action fills the cache and invokes the
 * callback. The owner must call Update every frame, because that is what advances the jobs and
 * drops the finished ones. Releases lower the reference counts, and once enough assets have been
 * released Resources.UnloadUnusedAssets is called. SaveData and LoadData write and read the model
 * as JSON under the persistent data path.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Holds every cache and pending job for the loader; one instance is expected to be driven by the
/// frame loop through IUpdatable.Update.
/// </summary>
[Serializable]
public class DownloadFromResourcesModel : IUpdatable {
    [NonSerialized] private const string FolderName = "SerializedClasses";
    [NonSerialized] private const string SerializedFileName = "DownloadingAssetsModel.txt";

    /// <summary>
    /// In-flight sprite jobs keyed by resource path. An entry stays until Update sees its job
    /// finish, so any request for the same key made before then joins that job instead of starting
    /// another.
    /// </summary>
    [NonSerialized] private readonly Dictionary<string, LoadFromResourcesJob<Sprite>> _spritesJobList =
        new Dictionary<string, LoadFromResourcesJob<Sprite>>();

    /// <summary>
    /// In-flight texture jobs. Image loads use the resource path as the key, while both animation
    /// overloads use the bare animation name, so all three share one key space.
    /// </summary>
    [NonSerialized] private readonly Dictionary<string, LoadFromResourcesJob<Texture2D>> _texturesJobList =
        new Dictionary<string, LoadFromResourcesJob<Texture2D>>();

    /// <summary>
    /// Keys of finished jobs are gathered here during Update and removed after enumeration, because
    /// removing from a dictionary while enumerating it throws.
    /// </summary>
    [NonSerialized] private readonly List<string> _spritesJobsForRemove = new List<string>();
    [NonSerialized] private readonly List<string> _texturesJobsForRemove = new List<string>();
    /// <summary>
    /// Card file name suffixes appended after the card name by GetSeriesAssetFilePath, one per
    /// AssetType.
    /// </summary>
    private const string CollectionAvailableCardFileNameSuffix = "_design~ipad";
    private const string CollectionBlockedCardFileNameSuffix = "_black~ipad";
    private const string DeckCardFileNameSuffix = "_dd~ipad";
    private const string ExplanationCardFileNameSuffix = "_large~ipad";
    private const string GameCardFileNameSuffix = "~ipad";

    private const string PathToAnimations = "Animations/Frames/";
    private const string AnimationSpritesheetSuffix = "~ipad";
    private const string AnimationConfigSuffix = "~ipad.plist";
    private const string CutSceneSuffix = "~ipad";
    /// <summary>
    /// The resolution-specific suffixes are picked by the UIHelper flags, with HD checked before
    /// WXGA and the ~ipad suffix used when neither is set.
    /// </summary>
    private const string CutSceneSuffix_hd = "_1080x1920";
    private const string CutSceneSuffix_wxga = "_800x1280";

    private const string StoryBackgroundName = "campaign_background~ipad";
    private const string StoryBackgroundName_hd = "campaign_background_1080x1920";
    private const string StoryBackgroundName_wxga = "campaign_background_800x1280";
    private const string CampaignImageActive = "foreground~ipad";
    private const string CampaignImageNotActive = "foreground_sepia~ipad";
    /// <summary>
    /// The arguments are the one-based story number, the one-based campaign number and an image
    /// name, for example "Stories/Story1/Campaign3/foreground~ipad".
    /// </summary>
    private const string PathToStoryBackgrounds = "Stories/Story{0}/Campaign{1}/{2}";

    /// <summary>
    /// Cache entry for a single sprite. The count is the number of outstanding users, and
    /// AssetRemoved evicts the entry when it reaches zero.
    /// </summary>
    private class SpriteCounter {
        public Sprite sprite;
        public int count;
    }

    /// <summary>
    /// Cache entry for the frames cut from one animation spritesheet, together with their user
    /// count.
    /// </summary>
    private class SpritesheetCounter {
        public Sprite[] sprites;
        public int count;
    }

    private class TexturesCounter {
        public Texture2D texture;
        public int count;
    }

    /// <summary>
    /// Cache entry for the texture-and-config overload of LoadAnimationSpritesAsync. It has no
    /// count and is only evicted as a whole.
    /// </summary>
    private class AnimationData {
        public Texture2D texture;
        public Dictionary<string, object> config;
    }

    /// <summary>
    /// Number of releases since the last unload. CheckUnusedAssetsCount triggers
    /// Resources.UnloadUnusedAssets at 15 and then resets it to zero.
    /// </summary>
    private int _releasedAssetsCount;
    private Dictionary<string, SpriteCounter> _downloadedSprites;
    private Dictionary<string, TexturesCounter> _downloadedTextures;
    private Dictionary<string, SpritesheetCounter> _downloadedAnims;
    private Dictionary<string, AnimationData> _downloadedAnimTextures;

    private object lockObj = new object();

    public DownloadFromResourcesModel() {
        _downloadedSprites = new Dictionary<string, SpriteCounter>();
        _downloadedTextures = new Dictionary<string, TexturesCounter>();
        _downloadedAnims = new Dictionary<string, SpritesheetCounter>();
        _downloadedAnimTextures = new Dictionary<string, AnimationData>();
    }

    /// <summary>
    /// Reports only jobs tracked in the two job dictionaries. Coroutine loads such as story
    /// backgrounds and spritesheet splitting are not covered.
    /// </summary>
    public bool IsAllAssetsDownloaded {
        get { return _spritesJobList.Count == 0 && _texturesJobList.Count == 0; }
    }

    /// <summary>
    /// Returns a new instance and leaves this one untouched, so the caller must use the returned
    /// model. It returns a fresh empty model when no saved file exists.
    /// </summary>
    public DownloadFromResourcesModel LoadData() {
        string folderToWrite = Path.Combine(Application.persistentDataPath, FolderName);
        string _fullname = Path.Combine(folderToWrite, SerializedFileName);

        if (File.Exists(_fullname)) {
            return JsonFx.Json.JsonReader.Deserialize<DownloadFromResourcesModel>(File.ReadAllText(_fullname));
        } else {
            return new DownloadFromResourcesModel();
        }
    }

    public void SaveData() {
        JsonFx.Json.JsonWriterSettings jsonSettings = new JsonFx.Json.JsonWriterSettings();
        StringBuilder strb = new StringBuilder();
        JsonFx.Json.JsonWriter writer = new JsonFx.Json.JsonWriter(strb, jsonSettings);
        // The whole model is serialized first. The file is then written in full, so a partially
        // written previous file is never appended to.
        writer.Write(this);

        string folderToWrite = Path.Combine(MainController.PersistentDataPath, FolderName);
        if (!Directory.Exists(folderToWrite)) {
            Directory.CreateDirectory(folderToWrite);
        }

        string _fullname = Path.Combine(folderToWrite, SerializedFileName);

        // Both branches truncate and rewrite the file, since StreamWriter with append false
        // overwrites an existing file.
        if (!File.Exists(_fullname)) {
            using (StreamWriter sw = File.CreateText(_fullname)) {
                sw.WriteLine(strb);
            }
        } else {
            using (StreamWriter sw = new StreamWriter(_fullname, false)) {
                sw.WriteLine(strb);
            }
        }
    }

    //Загрузить все карты синхронно
    public void CacheAllCardsSprite(AssetType assetType) {
        // Only DeckCard and GameCard have a preload folder. Any other asset type returns without
        // loading anything.
        var pathToFms = string.Empty;
        switch (assetType) {
            case AssetType.DeckCard:
                pathToFms = "Series/Deck/";
                break;
            case AssetType.GameCard:
                pathToFms = "Series/Game/";
                break;
            default:
                return;
        }

        var cards = Resources.LoadAll<Sprite>(pathToFms);
        foreach (var card in cards) {
            // Keys are the folder plus the sprite name, which is the same form LoadSpriteAsync
            // uses for its path keys. An existing entry is replaced and its count reset to 1.
            _downloadedSprites[pathToFms + card.name] = new SpriteCounter {sprite = card, count = 1};
        }
    }

    public void LoadCardSpriteAsync(int width, int height, AssetType assetType,
        string imageName,
        string seriesName, bool isCardOpened,
        Action<Sprite> finishCallback) {
        // The width and height arguments play no part in the path. The result goes through the
        // shared sprite cache keyed by the generated path.
        string filePath = GetSeriesAssetFilePath(assetType, imageName, seriesName, isCardOpened);
        LoadSpriteAsync(filePath, finishCallback);
    }

    public void LoadSpriteAsync(string filePath, Action<Sprite> finishCallback) {
        string imageKey = filePath;

        // On a cache hit the callback runs synchronously, before this method returns, so callers
        // must not assume it is deferred.
        if (_downloadedSprites.ContainsKey(imageKey)) {
            _downloadedSprites[imageKey].count++;

            GameLogger.Log(string.Format("Image {0} was loaded from cache, link count = {1}", filePath,
                _downloadedSprites[imageKey].count));

            finishCallback(_downloadedSprites[imageKey].sprite);
            return;
        }

        // Joins the pending job for this path. The added action takes a reference only if the
        // cache holds the key when it runs, so a load that failed gives every joined caller null
        // as well.
        if (_spritesJobList.ContainsKey(imageKey)) {
            var job = _spritesJobList[imageKey];
            if (job != null) {
                job.FinishActions.Add(() => {
                    if (_downloadedSprites.ContainsKey(imageKey)) {
                        _downloadedSprites[imageKey].count++;
                        finishCallback(_downloadedSprites[imageKey].sprite);
                    }
                    else {
                        GameLogger.LogWarning("Sprite with name " + imageKey + "was not found.");
                        finishCallback(null);
                    }
                });
                return;
            }
        }

        LoadFromResourcesJob<Sprite> loadSpriteJob = new LoadFromResourcesJob<Sprite>(filePath);

        // Runs once the job completes. A missing asset is reported as null and is not cached, so
        // the next request starts a fresh load.
        loadSpriteJob.FinishActions.Add(() => {
            var newSprite = (Sprite) loadSpriteJob.LoadedAsset;

            if (newSprite == null) {
                GameLogger.LogWarning("Sprite with name " + imageKey + " was not found.");
                finishCallback(null);
                return;
            }

            // Renaming the sprite to its cache key lets callers pass sprite.name back to
            // AssetRemoved to release it.
            newSprite.name = imageKey;

            // Example: one caller starts the job and a second joins it. After both callbacks the
            // count is 2, and two AssetRemoved calls are needed before the entry is evicted.
            if (_downloadedSprites.ContainsKey(imageKey)) {
                _downloadedSprites[imageKey].count++;
                GameLogger.Log(string.Format("Count of sprite {0} ({1})", filePath, _downloadedSprites[imageKey].count));
            }
            else {
                _downloadedSprites.Add(imageKey, new SpriteCounter {sprite = newSprite, count = 1});
            }

            finishCallback(newSprite);
        });

        // The job is registered before Start, so requests made while it runs will find and join
        // it.
        _spritesJobList.Add(imageKey, loadSpriteJob);
        loadSpriteJob.Start();
    }

    public void LoadImageAsync(string filePath, Action<Texture2D> finishCallback) {
        string imageKey = filePath;

        // Mirrors LoadSpriteAsync but uses the texture cache. Sprites and textures loaded from the
        // same path are cached and counted separately.
        if (_downloadedTextures.ContainsKey(imageKey)) {
            _downloadedTextures[imageKey].count++;
            GameLogger.Log(string.Format("Texture {0} count = {1}", imageKey, _downloadedTextures[imageKey].count));
            finishCallback(_downloadedTextures[imageKey].texture);
            return;
        }

        if (_texturesJobList.ContainsKey(imageKey)) {
            var job = _texturesJobList[imageKey];
            if (job != null) {
                job.FinishActions.Add(() => {
                    if (_downloadedTextures.ContainsKey(imageKey)) {
                        _downloadedTextures[imageKey].count++;
                        finishCallback(_downloadedTextures[imageKey].texture);
                    }
                    else {
                        GameLogger.LogWarning("Texture with name " + imageKey + "was not found.");
                        finishCallback(null);
                    }
                });
                return;
            }
        }


        LoadFromResourcesJob<Texture2D> loadTextureJob = new LoadFromResourcesJob<Texture2D>(filePath);

        loadTextureJob.FinishActions.Add(() => {
            var newTexture = (Texture2D) loadTextureJob.LoadedAsset;
            if (newTexture == null) {
                GameLogger.LogWarning("Texture with name " + imageKey + "was not found.");
                finishCallback(null);
                return;
            }

            newTexture.name = imageKey;

            // If an entry already exists, its texture is returned and its count is left unchanged.
            // Otherwise the new texture is cached with a count of 1.
            if (!_downloadedTextures.ContainsKey(imageKey)) {
                _downloadedTextures.Add(imageKey, new TexturesCounter {texture = newTexture, count = 1});
            }

            finishCallback(_downloadedTextures[imageKey].texture);
        });

        _texturesJobList.Add(imageKey, loadTextureJob);
        loadTextureJob.Start();
    }

    public void LoadCardImageAsync(int width, int height, AssetType assetType, IReadOnlyCardDefinition cardDefinition,
        bool isCardOpened,
        Action<Texture2D> finishCallback) {
        // The path is built from the definition's image name and series, for example a
        // CollectionCard in series "Core" named "Fire Ball" maps to
        // "Series/Core/Fire_Ball_design~ipad".
        string filePath = GetSeriesAssetFilePath(assetType, cardDefinition.ImageName, cardDefinition.Series.ToString(),
            isCardOpened);
        LoadImageAsync(filePath, finishCallback);
    }

    public void LoadStoreImageAsync(int width, int height, string fileName, Action<Texture2D> finishCallback) {
        // Example: fileName "bundle" becomes "Store/bundle~ipad", which is cached like any other
        // texture.
        string filePath = string.Format("Store/{0}~ipad", fileName);
        LoadImageAsync(filePath, finishCallback);
    }

    public void LoadCutSceneBgSpriteAsync(int width, int height, string fileName, Action<Texture2D> finishCallback) {
        // Example: fileName "intro" with UseHD set becomes "CutScenes/intro_1080x1920". With
        // neither flag set it becomes "CutScenes/intro~ipad".
        string filePath = string.Format("CutScenes/{0}{1}", fileName,
            UIHelper.Instance.UseHD ? CutSceneSuffix_hd :
            UIHelper.Instance.UseWXGA ? CutSceneSuffix_wxga : CutSceneSuffix);
        LoadImageAsync(filePath, finishCallback);
    }

    public void LoadCutSceneBgSpriteAsync2(int width, int height, string fileName, Action<Sprite> finishCallback) {
        // Same path rule as the texture version, but the result is cached and counted in the
        // sprite cache.
        string filePath = string.Format("CutScenes/{0}{1}", fileName,
            UIHelper.Instance.UseHD ? CutSceneSuffix_hd :
                UIHelper.Instance.UseWXGA ? CutSceneSuffix_wxga : CutSceneSuffix);
        LoadSpriteAsync(filePath, finishCallback);
    }

    public void LoadStoryBackgroundAsync(int storyId, int campaignId, Action<Sprite> finishCallback) {
        // Story and campaign ids are zero-based here. Example: storyId 0 and campaignId 2 with no
        // HD or WXGA flag give "Stories/Story1/Campaign3/campaign_background~ipad".
        string pathToSprite = string.Format(
            PathToStoryBackgrounds, (storyId + 1).ToString(), (campaignId + 1).ToString(),
            UIHelper.Instance.UseHD
                ? StoryBackgroundName_hd
                : UIHelper.Instance.UseWXGA ? StoryBackgroundName_wxga : StoryBackgroundName);

        // Loaded by a coroutine outside the caches and job lists, so it is not reference counted,
        // not released by AssetRemoved and not reflected in IsAllAssetsDownloaded.
        MainController.StartPersonalCoroutine(StartLoadAssetAsync(pathToSprite, finishCallback));
    }

    public void LoadCampaignImageAsync(int storyId, int campaignId, bool active, Action<Sprite> finishCallback) {
        string pathToSprite = string.Format(
            PathToStoryBackgrounds, (storyId + 1).ToString(), (campaignId + 1).ToString(),
            active ? CampaignImageActive : CampaignImageNotActive);

        MainController.StartPersonalCoroutine(StartLoadAssetAsync(pathToSprite, finishCallback));
    }

    /// <summary>
    /// Polls the request every 0.1 seconds, so the callback can arrive up to about that long after
    /// loading completes. A null callback is allowed, and a missing or non-Sprite asset yields
    /// null.
    /// </summary>
    private IEnumerator StartLoadAssetAsync(string pathToAsset, Action<Sprite> finishCallback) {
        ResourceRequest request = Resources.LoadAsync<Sprite>(pathToAsset);
        while (!request.isDone) {
            yield return new WaitForSeconds(0.1f);
        }

        if (finishCallback != null) {
            finishCallback(request.asset as Sprite);
        }
    }

    public void LoadAnimationSpritesAsync(string animationName, Action<Sprite[]> finishCallback) {
        // A cache hit returns the cached frames without raising their count. An entry that is null
        // returns without invoking the callback at all.
        if (_downloadedAnims.ContainsKey(animationName)) {
            if (_downloadedAnims[animationName] != null) {
                finishCallback(_downloadedAnims[animationName].sprites);
            }

            return;
        }

        string configPath = GetAnimationConfigPath(animationName);
        string texturePath = GetAnimationSpritesheetPath(animationName);

        // The config is read synchronously on every call that misses the cache. If no config
        // exists the callback receives null and no job is started.
        var config = ConfigsReader.Instance.ReadAnimationConfigFromResources(configPath);
        if (config == null) {
            finishCallback(null);
            return;
        }

        if (_texturesJobList.ContainsKey(animationName)) {
            var job = _texturesJobList[animationName];
            if (job != null) {
                job.FinishActions.Add(() => {
                    if (_downloadedAnims.ContainsKey(animationName)) {
                        _downloadedAnims[animationName].count++;
                        finishCallback(_downloadedAnims[animationName].sprites);
                    }
                    else if (job.LoadedAsset == null) {
                        finishCallback(null);
                    }
                    else {
                        // The first caller's frames are cached only once their split ends, so a
                        // joined caller splits the loaded sheet itself.
                        MainController.StartPersonalCoroutine(GameTools.SplitSpriteSheetToFrames(
                            (Texture2D) job.LoadedAsset, config, finishCallback));
                    }
                });
                return;
            }
        }

        // Size is expected as text like "{64,32}", which is trimmed to "64,32" and split into 64
        // and 32. A config without a metadata or size entry, or with non-integer parts, throws
        // here before any job is registered.
        var metadata = (Dictionary<string, object>) config["metadata"];
        var sizeArray = ((string) metadata["size"]).Trim('{', '}').Split(',');
        int spriteWidth = int.Parse(sizeArray[0]);
        int spriteHeigth = int.Parse(sizeArray[1]);

        // The job is keyed by the animation name, not by the texture path, so both animation
        // overloads see and join each other's jobs.
        LoadFromResourcesJob<Texture2D> loadAnimTexJob = new LoadFromResourcesJob<Texture2D>(texturePath);

        loadAnimTexJob.FinishActions.Add(() => {
            var newTexture = (Texture2D) loadAnimTexJob.LoadedAsset;
            if (newTexture == null) {
                GameLogger.LogWarning("Texture with name " + animationName + " was not found.");
                finishCallback(null);
                return;
            }

            newTexture.name = animationName;

            // Delegate combination invokes handlers in the order added. The caller's callback
            // therefore receives the frames before the caching handler stores them.
            var finsihSpritesSplit = finishCallback;
            finsihSpritesSplit += sprites => {
                if (_downloadedAnims.ContainsKey(animationName)) {
                    _downloadedAnims[animationName].count++;
                    GameLogger.Log(string.Format("Animation {0} was loaded from cache, link count = {1}", animationName,
                        _downloadedAnims[animationName].count));
                }
                else {
                    _downloadedAnims.Add(animationName, new SpritesheetCounter {sprites = sprites, count = 1});
                }
            };

            // Splitting runs as a coroutine, so the frames reach the callback and the cache only
            // after it finishes, some time after the job has completed.
            MainController.StartPersonalCoroutine(GameTools.SplitSpriteSheetToFrames(newTexture, config,
                finsihSpritesSplit));
        });

        _texturesJobList.Add(animationName, loadAnimTexJob);
        loadAnimTexJob.Start();
    }

    public void LoadAnimationSpritesAsync(string animationName,
        Action<Texture2D, Dictionary<string, object>> finishCallback) {
        // This overload caches the raw spritesheet texture and its parsed config rather than split
        // frames, and it keeps no user count.
        if (_downloadedAnimTextures.ContainsKey(animationName)) {
            if (_downloadedAnimTextures[animationName] != null) {
                finishCallback(_downloadedAnimTextures[animationName].texture,
                    _downloadedAnimTextures[animationName].config);
            }

            return;
        }

        string configPath = GetAnimationConfigPath(animationName);
        string texturePath = GetAnimationSpritesheetPath(animationName);

        var config = ConfigsReader.Instance.ReadAnimationConfigFromResources(configPath);
        if (config == null) {
            finishCallback(null, null);
            return;
        }

        if (_texturesJobList.ContainsKey(animationName)) {
            var job = _texturesJobList[animationName];
            if (job != null) {
                // A joined caller receives the cached texture with the config it read itself. It
                // gets two nulls if the cache has no entry for the name when the action runs.
                job.FinishActions.Add(() => {
                    if (_downloadedAnimTextures.ContainsKey(animationName)) {
                        finishCallback(_downloadedAnimTextures[animationName].texture, config);
                    }
                    else {
                        finishCallback(null, null);
                    }
                });
                return;
            }
        }

        var metadata = (Dictionary<string, object>)config["metadata"];
        var sizeArray = ((string)metadata["size"]).Trim('{', '}').Split(',');
        int spriteWidth = int.Parse(sizeArray[0]);
        int spriteHeigth = int.Parse(sizeArray[1]);

        LoadFromResourcesJob<Texture2D> loadAnimTexJob = new LoadFromResourcesJob<Texture2D>(texturePath);

        loadAnimTexJob.FinishActions.Add(() => {
            var newTexture = (Texture2D)loadAnimTexJob.LoadedAsset;
            if (newTexture == null) {
                GameLogger.LogWarning("Texture with name " + animationName + " was not found.");
                finishCallback(null, null);
                return;
            }

            newTexture.name = animationName;

            // An existing entry is kept as it is. The callback still receives the newly loaded
            // texture together with this call's config.
            if (!_downloadedAnimTextures.ContainsKey(animationName)) {
                _downloadedAnimTextures.Add(animationName, new AnimationData {texture = newTexture, config = config});
            }

            finishCallback(newTexture, config);
        });

        _texturesJobList.Add(animationName, loadAnimTexJob);
        loadAnimTexJob.Start();
    }

    public string GetSeriesAssetFilePath(AssetType assetType, string cardName, string cardSeries,
        bool isCardOpened = false) {
        // Spaces become underscores and both straight and curly apostrophes are dropped. Example:
        // GameCard "King's Guard" gives "Series/Game/Kings_Guard~ipad".
        cardName = cardName.Replace(" ", "_");
        cardName = cardName.Replace("’", string.Empty);
        cardName = cardName.Replace("'", string.Empty);
        string cardSuffix = string.Empty;

        string path = string.Empty;

        switch (assetType) {
            case AssetType.CollectionCard:
                cardSuffix = CollectionAvailableCardFileNameSuffix;
                break;
            case AssetType.DeckCard:
                cardSuffix = DeckCardFileNameSuffix;
                break;
            case AssetType.DefinitionCard:
                cardSuffix = ExplanationCardFileNameSuffix;
                break;
            case AssetType.GameCard:
                cardSuffix = GameCardFileNameSuffix;
                break;
        }

        // Game and deck cards live in shared folders with no series level. Every other type,
        // including those without a suffix case, goes under "Series/{series}/" and uses an empty
        // suffix where none was set.
        if (assetType == AssetType.GameCard) {
            path = string.Format("Series/Game/{0}{1}", cardName, cardSuffix);
        } else {
            if (assetType == AssetType.DeckCard) {
                path = string.Format("Series/Deck/{0}{1}", cardName, cardSuffix);
            }
            else {
                path = string.Format("Series/{0}/{1}{2}", cardSeries, cardName, cardSuffix);
            }
        }

        return path;
    }

    /// <summary>
    /// Example: "hero_idle" maps to the spritesheet "Animations/Frames/hero_idle~ipad" and to the
    /// config "Animations/Frames/hero_idle".
    /// </summary>
    private string GetAnimationSpritesheetPath(string animationName) {
        return string.Format("{0}{1}{2}", PathToAnimations, animationName, AnimationSpritesheetSuffix);
    }

    private string GetAnimationConfigPath(string animationName) {
        return string.Format("{0}{1}", PathToAnimations, animationName);
    }

    public void UpdateAnimations(List<string> neededAnimations) {
        // Only the texture-and-config cache is examined. Split frames held in the sprite-array
        // animation cache are left alone.
        List<string> unNeededAnimations = _downloadedAnimTextures
            .Where(pair => !neededAnimations.Contains(pair.Key))
            .Select(pair => pair.Key).ToList();

        // Example: with 3 cached animations missing from the needed list nothing is evicted. With
        // 4 missing, all 4 are evicted together.
        if (unNeededAnimations.Count > 3) {
            //чистить кеш спрайтов, если достигли определенного их количества
            SpritesheetsRemoved(unNeededAnimations);
        }
    }

    /// <summary>
    /// Meant to be run as a coroutine, so the release happens after removeDelay seconds. The key is
    /// checked in both the sprite and texture caches, because the same path can be cached in each.
    /// </summary>
    public IEnumerator AssetRemoved(string removedSprite, AssetType assetType, float removeDelay) {
        yield return new WaitForSeconds(removeDelay);

        string spriteKey = removedSprite;

        if (_downloadedSprites.ContainsKey(spriteKey)) {
            _downloadedSprites[spriteKey].count--;
            // The entry is evicted only when its count reaches exactly zero. Each eviction adds
            // one towards the unload threshold, so with 15 evictions the 15th triggers an unload.
            if (_downloadedSprites[spriteKey].count == 0) {
                _downloadedSprites[spriteKey].sprite = null;
                _downloadedSprites.Remove(spriteKey);
                _releasedAssetsCount += 1;
            }
        }

        if (_downloadedTextures.ContainsKey(spriteKey)) {
            _downloadedTextures[spriteKey].count--;
            if (_downloadedTextures[spriteKey].count == 0) {
                _downloadedTextures[spriteKey].texture = null;
                _downloadedTextures.Remove(spriteKey);
                _releasedAssetsCount += 1;
            }
        }

        CheckUnusedAssetsCount();
    }

    /// <summary>
    /// Evicts entries outright, whatever their user counts. Setting the counter to 15 forces an
    /// immediate unload through CheckUnusedAssetsCount.
    /// </summary>
    public void RemoveLoadedAssets(List<string> assetsNames, AssetType assetsType) {
        foreach (var assetsName in assetsNames) {
            string key = assetsName;
            if (_downloadedSprites.ContainsKey(key)) {
                _downloadedSprites[key].sprite = null;
                _downloadedSprites.Remove(key);
            }

            if (_downloadedTextures.ContainsKey(key)) {
                _downloadedTextures[key] = null;
                _downloadedTextures.Remove(key);
            }
        }

        _releasedAssetsCount = 15;
        CheckUnusedAssetsCount();
    }

    /// <summary>
    /// The release counter rises by one per call, not per animation removed. No check is made here,
    /// so the next CheckUnusedAssetsCount call decides whether to unload.
    /// </summary>
    private void SpritesheetsRemoved(List<string> animations) {
        foreach (var animName in animations) {
            if (_downloadedAnimTextures.ContainsKey(animName)) {
                _downloadedAnimTextures[animName].texture = null;
                _downloadedAnimTextures.Remove(animName);
            }
        }

        _releasedAssetsCount++;
    }

    /// <summary>
    /// References are cleared before the dictionaries are emptied, and the forced unload can then
    /// free those assets. Pending jobs are not cancelled, so their finish actions can repopulate
    /// the caches afterwards.
    /// </summary>
    public void ClearAllCache() {
        foreach (var pair in _downloadedAnims) {
            pair.Value.sprites = null;
        }

        foreach (var pair in _downloadedSprites) {
            pair.Value.sprite = null;
        }

        foreach (var pair in _downloadedAnimTextures) {
            pair.Value.texture = null;
        }

        foreach (var pair in _downloadedTextures) {
            pair.Value.texture = null;
        }

        _downloadedSprites.Clear();
        _downloadedTextures.Clear();
        _downloadedAnims.Clear();
        _downloadedAnimTextures.Clear();

        _releasedAssetsCount = 15;
        CheckUnusedAssetsCount();
    }

    private void CheckUnusedAssetsCount() {
        GameLogger.Log("_releasedAssetsCount: " + _releasedAssetsCount);
        // The counter is reset only when the threshold is reached. Calls below 15 leave it
        // unchanged so releases keep accumulating.
        if (_releasedAssetsCount >= 15) {
            Resources.UnloadUnusedAssets();
            GameLogger.Log(string.Format("DownloadManager.Unused assets unloaded - OK"));
            _releasedAssetsCount = 0;
        }
    }

    /// <summary>
    /// Driven once per frame. A job's Update returns true when it has finished. A job that throws
    /// counts as finished and is dropped.
    /// </summary>
    public void Update() {
        // Returns early when no jobs are pending, which makes the per-frame call cheap once
        // loading is idle.
        if (_spritesJobList.Count == 0 && _texturesJobList.Count == 0) {
            return;
        }

        if (_spritesJobList.Count > 0) {
            foreach (var keyValuePair in _spritesJobList) {
                bool result = false;
                try {                
                    result = keyValuePair.Value.Update();
                } catch (Exception e) {
                    if (keyValuePair.Value != null) {
                        GameLogger.LogError("Exception during load sprite :" + keyValuePair.Value.pathToImage + ". Message: " + e.Message );
                    } else {
                        GameLogger.LogError("Exception during load sprite the value is null. Message: " + e.Message);
                    }
                    // Marking the job as finished removes it from the list, so a failing job is
                    // not retried on every frame.
                    result = true;
                }

                if (result) {
                    _spritesJobsForRemove.Add(keyValuePair.Key);
                }
            }
        }

        if (_texturesJobList.Count > 0) {
            foreach (var keyValuePair in _texturesJobList) {
                bool result = false;
                try {
                    result = keyValuePair.Value.Update();
                } catch (Exception e) {
                    if (keyValuePair.Value != null) {
                        GameLogger.LogError("Exception during load texture: " + keyValuePair.Value.pathToImage + " . Message: " + e.Message);
                    } else {
                        GameLogger.LogError("Exception during load texture the value is null . Message : " + e.Message);
                    }
                    result = true;
                }

                if (result) {
                    _texturesJobsForRemove.Add(keyValuePair.Key);
                }
            }
        }

        // Keys are removed only after both dictionaries have been enumerated. The buffers are then
        // cleared so the next frame starts empty.
        foreach (var key in _spritesJobsForRemove) {
            _spritesJobList.Remove(key);
        }

        foreach (var key in _texturesJobsForRemove) {
            _texturesJobList.Remove(key);
        }

        _spritesJobsForRemove.Clear();
        _texturesJobsForRemove.Clear();
    }
}
