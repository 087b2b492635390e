/*
 * Asset contract covering archive downloads, then loading card, store, cut scene, story, campaign
 * and animation images asynchronously, with caching and removal. Init receives the
 * IMainController, and download progress is exposed as a float, a state string, and remaining and
 * current package counts. Each Load method returns nothing and hands its result to finishCallback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public interface IDownloadAssetsController
{
    void Init(IMainController mainController);

    bool IsAllNeededArchivesDownloaded { get; }

    void DownloadAssetsIfNeed();

    float DownloadProgress { get; }

    string DownloadState { get; }

    int RemainingPackagesCount { get; }

    int CurrentDownloadingPackage { get; }

    bool IsAllAssetsDownloaded { get; }

    void CacheAllCardsSprite(AssetType assetType);

    /// <summary>
    /// Takes the card's image name and series as separate strings, unlike LoadCardImageAsync, which
    /// takes a whole card definition.
    /// </summary>
    void LoadCardSpriteAsync(int width, int height, AssetType assetType, string imageName, string seriesName, bool isCardOpened, System.Action<Sprite> finishCallback);

    void LoadSpriteAsync(string filePath, System.Action<Sprite> finishCallback);

    void LoadCardImageAsync(int width, int height, AssetType assetType, IReadOnlyCardDefinition cardDefinition, bool isCardOpened,
        System.Action<Texture2D> finishCallback);

    void LoadStoreImageAsync(int width, int height, string fileName, System.Action<Texture2D> finishCallback);

    void LoadCutSceneBgSpriteAsync(int width, int height, string fileName, System.Action<Texture2D> finishCallback);

    /// <summary>
    /// Takes the same inputs as LoadCutSceneBgSpriteAsync but delivers a Sprite instead of a
    /// Texture2D.
    /// </summary>
    void LoadCutSceneBgSpriteAsync2(int width, int height, string fileName, System.Action<Sprite> finishCallback);

    void LoadStoryBackgroundAsync(int storyId, int campaignId, System.Action<Sprite> finishCallback);

    void LoadCampaignImageAsync(int storyId, int campaignId, bool active, System.Action<Sprite> finishCallback);

    void LoadAnimationSpritesAsync(string animationName, System.Action<Sprite[]> finishCallback);

    /// <summary>
    /// This overload delivers one Texture2D with a string-keyed dictionary instead of a Sprite
    /// array.
    /// </summary>
    void LoadAnimationSpritesAsync(string animationName, System.Action<Texture2D, Dictionary<string, object>> finishCallback);

    /// <summary>
    /// Returns an IEnumerator rather than taking a callback, so callers step through it, for
    /// example with Unity's StartCoroutine.
    /// </summary>
    IEnumerator PreloadAnimations(List<string> animations);

    void AssetRemoved(string removedSprite, AssetType assetType, float removeDelay);

    void RemoveLoadedAssets(List<string> assetsList, AssetType assetsType);

    void UpdateAnimationsCache(List<string> neededAnimations);

    void ClearAllCache();

    string GetSeriesAssetFilePath(AssetType assetType, string cardName, string cardSeries, bool isCardOpened);
}
