/*
 * Loads downloaded card, store, cut-scene and animation images from the persistent data folder
 * into textures and sprites. It caches them with use counts and saves the list of downloaded
 * archive names as JSON. Each Load method first serves a cached asset, then joins a pending
 * LoadTextureJob under the same key, and otherwise resolves a file path, registers a finish action
 * on a new job and stores it in _jobList. Update must be called repeatedly so that pending jobs
 * advance and finished ones leave _jobList. Release methods lower counts or drop entries, and call
 * Resources.UnloadUnusedAssets once enough releases accumulate.
 */
using System;
using System.IO;
using System.Text;
using System.Linq;
using JsonFx.Json;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Implements IUpdatable so that an outside loop calls Update, which is what advances every pending
/// load job held in _jobList.
/// </summary>
[Serializable]
public class DownloadAssetsModel : IUpdatable
{
	// Each asset file includes one or more assets/sprites.
	// Each asset/sprite is normally used in multiple places.
	// Hence we track each sprite use and count, which are multiple counts,
	// so that we know when we are finished with an asset and can unload it.
	private class SpriteCounter
	{
		public Sprite sprite;
		public int count;
	}

	private class SpritesheetCounter
	{
		public Sprite[] sprites;
		public int count;
	}

	private class TexturesCounter
	{
		public Texture2D texture;
		public int count;
	}

	/// <summary>
	/// Holds a whole spritesheet texture with its parsed config, unsplit, for the second
	/// LoadAnimationSpritesAsync overload. It carries no use count, so entries leave only through
	/// SpritesheetsRemoved or ClearAllCache.
	/// </summary>
	private class AnimationData
	{
		public Texture2D texture;
		public Dictionary<string, object> config;
	}

	[NonSerialized]
	private const string FolderName = "SerializedClasses";
	[NonSerialized]
	private const string SerializedFileName = "DownloadingAssetsModel.txt";

	[NonSerialized]
	private const string CollectionAvailableCardFileNameSuffix = "_design~ipad.jpg";
	[NonSerialized]
	private const string CollectionBlockedCardFileNameSuffix = "_black~ipad.jpg";
	[NonSerialized]
	private const string DeckCardFileNameSuffix = "_dd~ipad.png";
	[NonSerialized]
	private const string ExplanationCardFileNameSuffix = "_large~ipad.jpg";
	[NonSerialized]
	private const string GameCardFileNameSuffix = "~ipad.png";

	[NonSerialized]
	private const string PathToAnimations = "Animations/Frames/";
	[NonSerialized]
	private const string AnimationSpritesheetSuffix = "~ipad.png";
	[NonSerialized]
	private const string AnimationConfigSuffix = "~ipad.plist";
	[NonSerialized]
	private const string CutSceneSuffix = "~ipad.jpg";
	[NonSerialized]
	private const string CutSceneSuffix_hd = "_1080x1920.jpg";
	[NonSerialized]
	private const string CutSceneSuffix_wxga = "_800x1280.jpg";

	[NonSerialized]
	private const string StoryBackgroundName = "campaign_background~ipad";
	[NonSerialized]
	private const string StoryBackgroundName_hd = "campaign_background_1080x1920";
	[NonSerialized]
	private const string StoryBackgroundName_wxga = "campaign_background_800x1280";
	[NonSerialized]
	private const string PathToStoryBackgrounds = "Campaigns/Campaign{0}/{1}";

	/// <summary>
	/// The only public field, and the list that SaveData writes and LoadData reads back. Names are
	/// added through AddNewFileName.
	/// </summary>
	public List<string> DownloadedArchives;
	[NonSerialized]
	private Dictionary<string, LoadTextureJob> _jobList = new Dictionary<string, LoadTextureJob>();
	[NonSerialized]
	private List<string> _jobsForRemove = new List<string>();
	private object lockObj = new object();

	/// <summary>
	/// Weighted tally of releases since the last unload: 1 per sprite and 5 per texture, and bulk
	/// removals set it to 10. CheckUnusedAssetsCount unloads at 5 or more.
	/// </summary>
	private int _releasedAssetsCount;
	private Dictionary<string, SpriteCounter> _downloadedSprites;
	private Dictionary<string, TexturesCounter> _downloadedTextures;
	private Dictionary<string, SpritesheetCounter> _downloadedAnims;
	private Dictionary<string, AnimationData> _downloadedAnimTextures;

	public DownloadAssetsModel()
	{
		DownloadedArchives = new List<string>();
		_downloadedSprites = new Dictionary<string, SpriteCounter>();
		_downloadedTextures = new Dictionary<string, TexturesCounter>();
		_downloadedAnims = new Dictionary<string, SpritesheetCounter>();
		_downloadedAnimTextures = new Dictionary<string, AnimationData>();
	}

	/// <summary>
	/// Does not fill this instance; it returns either a deserialized one or a fresh model with an
	/// empty archive list, so callers must keep the returned object.
	/// </summary>
	public DownloadAssetsModel LoadData()
	{
		var folderPath = Path.Combine(Application.persistentDataPath, FolderName);
		var filePath = Path.Combine(folderPath, SerializedFileName);

		if (File.Exists(filePath))
		{
			var resultData = File.ReadAllText(filePath);

			return JsonReader.Deserialize<DownloadAssetsModel>(resultData);
		}
		else
		{
			var downloadAssetsModel = new DownloadAssetsModel();
			downloadAssetsModel.DownloadedArchives = new List<string>();
			return downloadAssetsModel;
		}
	}

	/// <summary>
	/// Serializes this object with JsonFx and overwrites the file. Both branches replace any
	/// earlier contents, since StreamWriter with append false truncates.
	/// </summary>
	public void SaveData()
	{
		var writerSettings = new JsonWriterSettings();
		var output = new StringBuilder();
		var writer = new JsonWriter(output, writerSettings);

		writer.Write(this);

		string folderPath = Path.Combine(MainController.PersistentDataPath, FolderName);

		if (!Directory.Exists(folderPath))
			Directory.CreateDirectory(folderPath);

		var filePath = Path.Combine(folderPath, SerializedFileName);

		//check existance of file
		if (!File.Exists(filePath))
		{
			using (StreamWriter sw = File.CreateText(filePath))
			{
				{
					sw.WriteLine(output);
				}
			}
		}
		else
		{
			using (var sw = new StreamWriter(filePath, false))
			{
				{
					sw.WriteLine(output);
				}
			}
		}
	}


	/// <summary>
	/// Duplicate names are logged and not added, so DownloadedArchives holds each name at most
	/// once.
	/// </summary>
	public void AddNewFileName(string fileName)
	{
		if (!DownloadedArchives.Contains(fileName))
		{
			DownloadedArchives.Add(fileName);
		}
		else
		{
			GameLogger.LogError("This file already exists! ");
		}
	}

	/// <summary>
	/// Same membership test as IsArchiveDownloaded.
	/// </summary>
	public bool IsFileAlreadyDownloaded(string fileName)
	{
		return DownloadedArchives.Contains(fileName);
	}

	public bool IsArchiveDownloaded(string archiveName)
	{
		return DownloadedArchives.Contains(archiveName);
	}

	#region LoadCardSprites

	public void LoadCardSpriteAsync(int width, int height, AssetType assetType, IReadOnlyCardDefinition cardDefinition, bool isCardOpened, Action<Sprite> finishCallback)
	{
		// Cache and job key: the enum name joined to the image name, e.g. DeckCard with "Ace"
		// gives "DeckCardAce". The same image under another asset type is cached separately.
		var imageKey = assetType + cardDefinition.ImageName;
		if (_downloadedSprites.ContainsKey(imageKey))
		{
			_downloadedSprites[imageKey].count++;
			GameLogger.Log(string.Format("Image {0} ({2}) was loaded from cache, link count = {1}", cardDefinition.ImageName, _downloadedSprites[imageKey].count, assetType));
			finishCallback(_downloadedSprites[imageKey].sprite);
			return;
		}

		//if texture not downloaded but job exist then subscribe to this job
		if (_jobList.ContainsKey(imageKey) && _jobList[imageKey] != null)
		{
			// A joined caller is answered only if the first load put the sprite into
			// _downloadedSprites, and each such answer adds one to its count.
			_jobList[imageKey].FinishActions.Add(() =>
			{
				if (_downloadedSprites.ContainsKey(imageKey))
				{
					_downloadedSprites[imageKey].count++;
					finishCallback(_downloadedSprites[imageKey].sprite);
				}
			});
			return;
		}

		Texture2D tex = null;
		// The series path may not exist as built; GetRealPathToFile returns null when neither
		// variant is on disk, and the caller then receives null.
		var filePath = GetSeriesAssetFilePath(assetType, cardDefinition.ImageName, cardDefinition.Series.ToString(), isCardOpened);
		filePath = GetRealPathToFile(filePath);

		if (!String.IsNullOrEmpty(filePath))
		{
			// The width and height are only initial values; LoadImage resizes the texture to the
			// decoded image.
			tex = new Texture2D(width, height, TextureFormat.ARGB32, false);

			var job = new LoadTextureJob
			{
				PathToImage = filePath,
			};

			job.FinishActions.Add(
				() =>
				{
					tex.LoadImage(job.LoadedBytes);
					Sprite newSprite = Sprite.Create(tex,
													 new Rect(0, 0, tex.width, tex.height),
													 new Vector2(0.5f, 0.5f));
					newSprite.name = cardDefinition.ImageName;


					//add new sprite to dictionary
					if (_downloadedSprites.ContainsKey(imageKey))
					{
						_downloadedSprites[imageKey].count++;
						GameLogger.Log(string.Format("Count of sprite {0} ({2}) = {1}", cardDefinition.ImageName, _downloadedSprites[imageKey].count, assetType.ToString()));
					}
					else
					{
						// The first completion stores the sprite with count 1. If the key is
						// already present, only the count rises and the caller gets this newly
						// built sprite rather than the cached one.
						_downloadedSprites.Add(imageKey, new SpriteCounter
						{
							sprite = newSprite,
							count = 1,
						});
					}

					finishCallback(newSprite);
				});

			// Registering before Start lets requests that arrive while loading find and join this
			// job.
			_jobList.Add(imageKey, job);

			job.Start();
		}
		else
		{
			finishCallback(null);
		}
	}

	#endregion

	#region Image assets

	public void LoadImageAsync(int width, int height, AssetType assetType, string imageName, string filePath, Action<Texture2D> finishCallback)
	{
		var imageKey = assetType + imageName;

		//if this texture already downloaded then return it
		if (_downloadedTextures.ContainsKey(imageKey))
		{
			_downloadedTextures[imageKey].count++;
			GameLogger.Log(string.Format("Texture {0} count = {1}", imageKey, _downloadedTextures[imageKey].count));
			finishCallback(_downloadedTextures[imageKey].texture);
			return;
		}

		//if texture not downloaded but job exist then subscribe to this job
		if (_jobList.ContainsKey(imageKey) && _jobList[imageKey] != null)
		{
			_jobList[imageKey].FinishActions.Add(() =>
			{
				if (_downloadedTextures.ContainsKey(imageKey))
				{
					_downloadedTextures[imageKey].count++;
					finishCallback(_downloadedTextures[imageKey].texture);
				}
			});
			return;
		}

		Texture2D tex = null;
		// Unlike the sprite path, filePath arrives already built by the caller and only gets the
		// "~ipad" fallback applied here.
		filePath = GetRealPathToFile(filePath);

		if (!String.IsNullOrEmpty(filePath))
		{
			tex = new Texture2D(width, height, TextureFormat.ARGB32, false);

			var job = new LoadTextureJob
			{
				PathToImage = filePath,
				TextureName = imageKey,
			};

			job.FinishActions.Add(
			() =>
			{
				tex.LoadImage(job.LoadedBytes);
				tex.name = imageName;

				//add new texture to dictionary
				if (!_downloadedTextures.ContainsKey(imageKey))
				{
					// If the key was already cached, the existing texture is kept and returned,
					// and the freshly decoded tex is not stored.
					_downloadedTextures.Add(imageKey, new TexturesCounter
					{
						texture = tex,
						count = 1,
					});
				}
				finishCallback(_downloadedTextures[imageKey].texture);
			});

			_jobList.Add(imageKey, job);

			job.Start();
		}
		else
		{
			finishCallback(null);
		}
	}

	public void LoadCardImageAsync(int width, int height, AssetType assetType, IReadOnlyCardDefinition cardDefinition, bool isCardOpened, Action<Texture2D> finishCallback)
	{
		var filePath = GetSeriesAssetFilePath(assetType, cardDefinition.ImageName, cardDefinition.Series.ToString(), isCardOpened);
		LoadImageAsync(width, height, assetType, cardDefinition.ImageName, filePath, finishCallback);
	}


	public void LoadStoreImageAsync(int width, int height, string fileName, Action<Texture2D> finishCallback)
	{
		// For fileName "pack1" this reads persistentDataPath/Store/pack1~ipad.png, or pack1.png
		// through the fallback.
		var filePath = String.Format("{0}/Store/{1}~ipad.png", Application.persistentDataPath, fileName);
		LoadImageAsync(width, height, AssetType.StorePack, fileName, filePath, finishCallback);
	}

	public void LoadCutSceneBgSpriteAsync(int width, int height, string fileName, Action<Texture2D> finishCallback)
	{
		string suffix;
		// HD is checked first, so when both flags are set the 1080x1920 image is used.
		if (UIHelper.Instance.UseHD)
			suffix = CutSceneSuffix_hd;
		else if (UIHelper.Instance.UseWXGA)
			suffix = CutSceneSuffix_wxga;
		else
			suffix = CutSceneSuffix;

		var filePath = String.Format("{0}/CutScenes/{1}{2}", Application.persistentDataPath, fileName, suffix);
		LoadImageAsync(width, height, AssetType.CutSceneBg, fileName, filePath, finishCallback);
	}

	public void LoadStoryBackgroundAsync(int storyId, Action<Texture2D> finishCallback)
	{
		// Campaign folders are 1-based, so storyId 0 maps to "Campaigns/Campaign1/…". This loads
		// from Resources and bypasses the counted caches and _jobList.
		var fileName = String.Format(PathToStoryBackgrounds, (storyId + 1).ToString(), (UIHelper.Instance.UseHD ? StoryBackgroundName_hd : (UIHelper.Instance.UseWXGA ? StoryBackgroundName_wxga : StoryBackgroundName)));
		MainController.StartPersonalCoroutine(StartLoadAssetAsync(fileName, finishCallback));
	}

	private IEnumerator StartLoadAssetAsync(string pathToAsset, Action<Texture2D> finishCallback)
	{
		// Polls every 0.1 seconds; if nothing is found at the path, the callback receives null.
		ResourceRequest request = Resources.LoadAsync<Texture2D>(pathToAsset);
		while (!request.isDone)
		{
			yield return new WaitForSeconds(.1f);
		}

		if (finishCallback != null)
			finishCallback(request.asset as Texture2D);
	}

	#endregion

	#region Animations

	public void LoadAnimationSpritesAsync(string animationName, Action<Sprite[]> finishCallback)
	{

		// A cached entry is returned without raising its count; a present key holding null returns
		// without calling back.
		if (_downloadedAnims.ContainsKey(animationName))
		{
			if (_downloadedAnims[animationName] != null)
			{
				finishCallback(_downloadedAnims[animationName].sprites);
			}
			return;
		}
		var pathToConfig = GetAnimationConfigPath(animationName);
		var pathToImage = GetAnimationSpritesheetPath(animationName);

		if (!File.Exists(pathToConfig) || !File.Exists(pathToImage))
		{
			GameLogger.LogWarning("Animation with name " + animationName + " not exists");
			finishCallback(null);
			return;
		}

		// The config is read before the pending-job check so that a joined caller can split the
		// sheet with it.
		var config = ConfigsReader.Instance.ReadAnimationConfig(pathToConfig);

		if (_jobList.ContainsKey(animationName) && _jobList[animationName] != null)
		{
			var pendingJob = _jobList[animationName];
			pendingJob.FinishActions.Add(() =>
			{
				if (_downloadedAnims.ContainsKey(animationName))
				{
					_downloadedAnims[animationName].count++;
					finishCallback(_downloadedAnims[animationName].sprites);
				}
				else
				{
					// The first caller's frames are cached only once their split ends, so a joined
					// caller splits the loaded sheet itself.
					var joinedTex = new Texture2D(2, 2, TextureFormat.ARGB32, false);
					joinedTex.LoadImage(pendingJob.LoadedBytes);
					MainController.StartPersonalCoroutine(GameTools.SplitSpriteSheetToFrames(joinedTex, config, finishCallback));
				}
			});
			return;
		}

		// The size entry looks like "{512,256}": braces are trimmed and the text split on the
		// comma, giving width 512 and height 256.
		var metadata = (Dictionary<string, object>)config["metadata"];
		var size = ((string)metadata["size"]).Trim(new char[] { '{', '}' }).Split(new char[] { ',' });
		var width = int.Parse(size[0]);
		var height = int.Parse(size[1]);

		var tex = new Texture2D(width, height, TextureFormat.ARGB32, false);
		tex.name = animationName;

		var job = new LoadTextureJob
		{
			PathToImage = pathToImage,
		};

		job.FinishActions.Add(() =>
		{
			tex.LoadImage(job.LoadedBytes);

			Action<Sprite[]> completeAction = finishCallback;
			// A multicast delegate runs its targets in the order added, so the caller receives the
			// frames before they are cached with count 1, or before the count is raised if another
			// split finished first.
			completeAction += delegate (Sprite[] sprites)
			{
				if (_downloadedAnims.ContainsKey(animationName))
				{
					_downloadedAnims[animationName].count++;
					GameLogger.Log(string.Format("Animation {0} was loaded from cache, link count = {1}", animationName, _downloadedAnims[animationName].count));
				}
				else
				{
					_downloadedAnims.Add(animationName, new SpritesheetCounter
					{
						sprites = sprites,
						count = 1,
					});
				}
			};

			//split spritesheet to frames and return it
			MainController.StartPersonalCoroutine(GameTools.SplitSpriteSheetToFrames(tex, config, completeAction));
		});

		// Uses the same _jobList as image loads, keyed by the bare animation name.
		_jobList.Add(animationName, job);

		job.Start();
	}

	public void LoadAnimationSpritesAsync(string animationName, Action<Texture2D, Dictionary<string, object>> finishCallback)
	{
		// Cache hits here return the stored config, while joined callers get the config just read
		// from disk.
		if (_downloadedAnimTextures.ContainsKey(animationName))
		{
			if (_downloadedAnimTextures[animationName] != null)
			{
				finishCallback(_downloadedAnimTextures[animationName].texture, _downloadedAnimTextures[animationName].config);
			}
			return;
		}

		var pathToConfig = GetAnimationConfigPath(animationName);
		var pathToImage = GetAnimationSpritesheetPath(animationName);

		if (!File.Exists(pathToConfig) || !File.Exists(pathToImage))
		{
			GameLogger.LogWarning("Animation with name " + animationName + " not exists");
			finishCallback(null, null);
			return;
		}

		var config = ConfigsReader.Instance.ReadAnimationConfig(pathToConfig);

		if (_jobList.ContainsKey(animationName) && _jobList[animationName] != null)
		{
			_jobList[animationName].FinishActions.Add(() =>
			{
				// A joined caller is answered only if the first job has cached the texture.
				// Nothing is counted here.
				if (_downloadedAnimTextures.ContainsKey(animationName))
				{
					finishCallback(_downloadedAnimTextures[animationName].texture, config);
				}
			});
			return;
		}

		var metadata = (Dictionary<string, object>)config["metadata"];
		var size = ((string)metadata["size"]).Trim(new char[] { '{', '}' }).Split(new char[] { ',' });
		var width = int.Parse(size[0]);
		var height = int.Parse(size[1]);

		var tex = new Texture2D(width, height, TextureFormat.ARGB32, false);
		tex.name = animationName;

		var job = new LoadTextureJob
		{
			PathToImage = pathToImage,
		};

		job.FinishActions.Add(() =>
		{
			tex.LoadImage(job.LoadedBytes);

			if (!_downloadedAnimTextures.ContainsKey(animationName))
			{
				_downloadedAnimTextures.Add(animationName, new AnimationData
				{
					texture = tex,
					config = config,
				});
			}
			finishCallback(tex, config);
		});

		_jobList.Add(animationName, job);

		job.Start();
	}

	#endregion

	#region FilePath functions
	private string GetSeriesAssetFilePath(AssetType assetType, string cardName, string cardSeries, bool isCardOpened = false)
	{
		// Normalizes the name to the on-disk form, e.g. "King’s Guard" becomes "Kings_Guard".
		cardName = cardName.Replace(" ", "_");
		cardName = cardName.Replace("’", string.Empty);

		var cardSubfix = string.Empty;

		// Other asset types get no suffix, giving a path that ends with the bare name.
		switch (assetType)
		{
			case AssetType.CollectionCard:
				cardSubfix = isCardOpened ? CollectionAvailableCardFileNameSuffix : CollectionBlockedCardFileNameSuffix;
				break;
			case AssetType.DeckCard:
				cardSubfix = DeckCardFileNameSuffix;
				break;
			case AssetType.DefinitionCard:
				cardSubfix = ExplanationCardFileNameSuffix;
				break;
			case AssetType.GameCard:
				cardSubfix = GameCardFileNameSuffix;
				break;
		}

		return String.Format("{0}/Series/{1}/{2}{3}", Application.persistentDataPath, cardSeries, cardName, cardSubfix);
	}

	private string GetRealPathToFile(string pathToFile)
	{
		// Tries the exact path, then the same path with "~ipad" removed: "X_dd~ipad.png" becomes
		// "X_dd.png".
		if (System.IO.File.Exists(pathToFile))
		{
			return pathToFile;
		}
		pathToFile = pathToFile.Replace("~ipad", String.Empty);
		if (System.IO.File.Exists(pathToFile))
		{
			return pathToFile;
		}

		return null;
	}

	private string GetAnimationSpritesheetPath(string animationName)
	{
		return Path.Combine(Application.persistentDataPath, string.Format("{0}{1}{2}", PathToAnimations, animationName, AnimationSpritesheetSuffix));
	}

	private string GetAnimationConfigPath(string animationName)
	{
		return Path.Combine(Application.persistentDataPath, string.Format("{0}{1}{2}", PathToAnimations, animationName, AnimationConfigSuffix));
	}

	#endregion

	#region asset removing
	public void UpdateAnimations(List<string> neededAnimations)
	{
		// Collects cached spritesheets not in neededAnimations, and drops them only when there are
		// four or more.
		var texturesForRemove = _downloadedAnimTextures.Where(pair => !neededAnimations.Contains(pair.Key)).Select(pair => pair.Key).ToList();
		if (texturesForRemove.Count > 3)
		{
			SpritesheetsRemoved(texturesForRemove);
		}
	}

	/// <summary>
	/// Coroutine: waits removeDelay seconds, then lowers the count for one use. The same key is
	/// checked in both the sprite and texture caches, so a key present in both loses a use in each.
	/// </summary>
	public IEnumerator AssetRemoved(string removedSprite, AssetType assetType, float removeDelay)
	{
		yield return new WaitForSeconds(removeDelay);

		// Decrement the count
		// When count reaches 0 then remove and release asset
		var spriteKey = assetType + removedSprite;
		if (_downloadedSprites.ContainsKey(spriteKey))
		{
			_downloadedSprites[spriteKey].count--;
			if (_downloadedSprites[spriteKey].count == 0)
			{
				_downloadedSprites[spriteKey].sprite = null;
				_downloadedSprites.Remove(spriteKey);
				_releasedAssetsCount++;
			}
		}

		if (_downloadedTextures.ContainsKey(spriteKey))
		{
			_downloadedTextures[spriteKey].count--;
			if (_downloadedTextures[spriteKey].count == 0)
			{
				_downloadedTextures[spriteKey].texture = null;
				_downloadedTextures.Remove(spriteKey);
				// A texture release weighs 5, so it alone reaches the unload threshold; five
				// sprite releases are needed for the same.
				_releasedAssetsCount += 5;
			}
		}

		CheckUnusedAssetsCount();
	}

	/// <summary>
	/// Drops the named entries regardless of their counts, then forces an unload.
	/// </summary>
	public void RemoveLoadedAssets(List<string> assetsNames, AssetType assetsType)
	{
		foreach (var asset in assetsNames)
		{
			var spriteKey = assetsType + asset;
			if (_downloadedSprites.ContainsKey(spriteKey))
			{
				_downloadedSprites[spriteKey].sprite = null;
				_downloadedSprites.Remove(spriteKey);
			}

			if (_downloadedTextures.ContainsKey(spriteKey))
			{
				_downloadedTextures[spriteKey] = null;
				_downloadedTextures.Remove(spriteKey);
			}
		}
		_releasedAssetsCount = 10;   // provoke to do asset unload
		CheckUnusedAssetsCount();
	}

	/// <summary>
	/// Only called from UpdateAnimations; it drops whole spritesheet textures and forces an unload.
	/// </summary>
	private void SpritesheetsRemoved(List<string> animations)
	{
		foreach (var animation in animations)
		{
			if (_downloadedAnimTextures.ContainsKey(animation))
			{
				_downloadedAnimTextures[animation].texture = null;
				_downloadedAnimTextures.Remove(animation);
			}
		}
		_releasedAssetsCount = 10;   // provoke to do asset unload
		CheckUnusedAssetsCount();
	}

	/// <summary>
	/// Empties all four caches but leaves _jobList alone, so jobs still pending will refill the
	/// caches when they finish.
	/// </summary>
	public void ClearAllCache()
	{
		foreach (var item in _downloadedAnims)
		{
			item.Value.sprites = null;
		}

		foreach (var item in _downloadedSprites)
		{
			item.Value.sprite = null;
		}

		foreach (var item in _downloadedAnimTextures)
		{
			item.Value.texture = null;
		}

		_downloadedSprites.Clear();
		_downloadedTextures.Clear();
		_downloadedAnims.Clear();
		_downloadedAnimTextures.Clear();

		_releasedAssetsCount = 10;   // provoke to do asset unload
		CheckUnusedAssetsCount();
	}

	private void CheckUnusedAssetsCount()
	{
		GameLogger.Log("_releasedAssetsCount: " + _releasedAssetsCount);

		// At 5 or more, e.g. one texture or five sprites released, Unity frees assets with no
		// remaining references, and the tally restarts at zero.
		if (_releasedAssetsCount >= 5)
		{
			Resources.UnloadUnusedAssets();
			GameLogger.Log(string.Format("DownloadManager.Unused assets unloaded - OK", _releasedAssetsCount));
			_releasedAssetsCount = 0;
		}
	}

	#endregion

	#region IUpdatable impl

	/// <summary>
	/// Finished keys are gathered first and removed after the loop, because a Dictionary cannot be
	/// modified while it is being enumerated.
	/// </summary>
	public void Update()
	{
		if (_jobList.Count == 0)
			return;

		foreach (var job in _jobList)
		{
			if (job.Value.Update())
			{
				_jobsForRemove.Add(job.Key);
			}
		}

		foreach (var key in _jobsForRemove)
		{
			_jobList.Remove(key);
		}
		_jobsForRemove.Clear();
	}

	#endregion
}
