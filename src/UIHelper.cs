/*
 * Acts as the registry and factory for UI objects: it maps PrefabName values either to screens
 * already placed in the inspector or to Resources paths, builds card views and images, and loads
 * sprites. Awake sets the static Instance and takes the first UIRoot. It also computes the aspect
 * ratio that chooses HD, WXGA or default prefab variants, and fills the menu dictionary. GetScreen
 * prefers a registered scene object and otherwise calls CreatePrefab. CreatePrefab resolves a path
 * through GetPrefabName and instantiates under the NGUI root, or under the canvas for the
 * raw-image animation. One shared preload panel serves both the spinner and the text overlay.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// This class contains all UI prefabs and sprite related data
/// with helper methods.
/// </summary>
public class UIHelper : MonoBehaviour
{
	#region Singleton

	public static UIHelper Instance { get; private set; }

	#endregion

	#region Private member

	private UIRoot _uiRoot;
	private GameObject _cardPrefab;
	private readonly Dictionary<Series, FactionInfo> _factionInfos = new Dictionary<Series, FactionInfo>();
	/// <summary>
	/// Holds screens already in the scene, keyed by PrefabName; GetScreen reuses these instead of
	/// loading a prefab.
	/// </summary>
	private readonly Dictionary<PrefabName, GameObject> _menuList = new Dictionary<PrefabName, GameObject>();
	/// <summary>
	/// Holds the last texture loaded by CreateSprite until FreeEndScreenImage drops the reference.
	/// </summary>
	private Texture2D _finishGameImage;

	#endregion

	#region Support nested data types

	[Serializable]
	public class PrefabData
	{
		public PrefabName PrefabName;
		public GameObject Prefab;
	}

	[Serializable]
	public class SpritePack
	{
		public Series Faction;
		public Sprite Sprite;
	}

	[Serializable]
	public class MenuItem
	{
		public PrefabName PrefabName;
		public GameObject MenuObject;
	}

	#endregion

	#region Inspector

	[SerializeField]
	private List<MenuItem> Menus;

    public Sprite[] DeckSelectionSprites;

	[SerializeField]
	private Transform _canvasTransform;

	/// <summary>
	/// GetCardTypeIconSprite reads both icon lists by position: 0 Action, 1 Edge, 2 Gear, 3 shared
	/// by Ordinary, Ranger, Zord and MegaZord, and 4 Tactic, so each list needs at least five
	/// entries.
	/// </summary>
	[SerializeField] private List<Sprite> _smallCardTypeSprites;

	[SerializeField] private List<Sprite> _largeCardTypeSprites;

	/// <summary>
	/// GetSeriesSprite reads this list by position, from MightyMorphin at 0 to DinoCharge at 4.
	/// </summary>
	[SerializeField] private List<Sprite> _seriesSprites;
	
	// Panels
    public GameObject PreloadPanel;

	#endregion


	#region Properties

	public float ScreenAspectRatio { get; private set; }

	public bool UseWXGA { get; private set; }

	public bool UseHD { get; private set; }

	#endregion

	#region Public methods

	//-----------------------------------------------------------------------------
	// Methods
	//	

	/// <summary>   
	/// Unity method: Initialization.
	/// </summary>
	private void Awake()
	{
	    Instance = this;
		_uiRoot = UIRoot.list[0];
		
		// The ratio is width over height, so portrait screens give values below 1. For example,
		// 1080 by 1920 gives 0.5625, which is at most 0.5634, so UseHD is true and UseWXGA is
		// false.
		ScreenAspectRatio = Screen.width / (float)Screen.height;
	    // The two flags never both hold, because WXGA needs a ratio above 0.5634 and HD needs one
	    // at or below it. Ratios above 0.6255 set neither flag and use the default prefabs.
	    UseWXGA = ScreenAspectRatio <= 0.6255f && ScreenAspectRatio > 0.5634;
		UseHD = ScreenAspectRatio <= 0.5634f;

		FindAllMenus();
	}

	// For init all screens from inspector. Need for building performance. 
	private void FindAllMenus()
	{
		// Dictionary.Add throws on a duplicate key, so each entry in Menus needs a distinct
		// PrefabName.
		foreach (var menuItem in Menus)
		{
			_menuList.Add(menuItem.PrefabName, menuItem.MenuObject);
		}
	}

	/// <summary>
	/// Show or hide preloader panel to display "uploading" like indicator.
	/// </summary>
	/// <param name="show">True to show, false to hide.</param>
	public void ShowPreloadPanel(bool show)
	{
		ShowBlockPanel(show, true, false);
	}

	public void ShowTextPanel(bool show, string text = null, Action tapAction = null)
	{
		ShowBlockPanel(show, false, true, text, tapAction);
	}

	/// <summary>
	/// The child objects are found by name on every show. Hiding only deactivates the panel and
	/// leaves its children and tap handler as they were.
	/// </summary>
	private void ShowBlockPanel(bool show, bool withPreload, bool withText, string text = null, Action tapAction = null)
	{
		NGUITools.SetActive(PreloadPanel, show);
		if (show)
		{
			var preloader = PreloadPanel.transform.FindChild("Preloader").gameObject;
			var labelGo = PreloadPanel.transform.FindChild("Text").gameObject;

			NGUITools.SetActive(preloader, withPreload);
			NGUITools.SetActive(labelGo, withText);

			// A null or empty text keeps whatever the label showed last.
			if (!string.IsNullOrEmpty(text))
			{
				var label = labelGo.GetComponent<UILabel>();
				label.text = text;
			}

			var sprite = PreloadPanel.transform.FindChild("Sprite").GetComponent<UIEventListener>();
			// The handler is replaced on every show, so only the latest tapAction runs; when none
			// is given, a tap does nothing.
			sprite.onClick = (o) =>
			{
				if (tapAction != null) tapAction();
			};
		}
	}

	public void ShowHideCanvas(bool show)
	{
		_canvasTransform.GetComponent<Canvas>().sortingOrder = show ? 1 : 0;
	}

	/// <summary>
	/// A registered screen is activated and returned without instantiation, and parentForCreate is
	/// ignored. Otherwise a new instance is made, which may be null if the prefab lacks T.
	/// </summary>
	public T GetScreen<T>(PrefabName prefabName, GameObject parentForCreate = null) where T:Component
	{
		if (_menuList.ContainsKey(prefabName))
		{
			var comp = _menuList[prefabName].GetComponent<T>();
			comp.gameObject.SetActive(true);
			return comp;
		}

		return CreatePrefab<T>(prefabName, parentForCreate);
	}

	public void HideAllActiveScreens()
	{
		// Deactivates every active registered screen except the battle-preparing one.
		foreach (var item in _menuList)
		{
			if (item.Key == PrefabName.BattlePreparingScreen)
				continue;

			if (!item.Value.activeSelf)
				continue;

			item.Value.SetActive(false);
		}
	}

	/// <summary>
	/// Create and display any prefab from prefabs list.
	/// </summary>
	/// <returns>Component instance of input prefab</returns>
	public T CreatePrefab<T>(PrefabName prefabName, GameObject parent = null) where T : Component
	{
		// A null parent falls back to the NGUI root, but the raw-image animation always goes under
		// the canvas, whatever parent is passed.
		var par = parent ?? _uiRoot.gameObject;
		if (prefabName == PrefabName.RawImageAnimation)
		{
			par = _canvasTransform.gameObject;
		}

		var prefabToLoad = Resources.Load<GameObject>(GetPrefabName(prefabName));
		GameObject go;
		if (prefabName == PrefabName.RawImageAnimation)
		{
			// This prefab is parented by hand: local position, rotation and scale are reset, and
			// the parent's layer is copied.
			go = Instantiate(prefabToLoad);
			var tf = go.transform;
			go.transform.SetParent(par.transform);
			tf.localPosition = Vector3.zero;
			tf.localRotation = Quaternion.identity;
			tf.localScale = Vector3.one;
			go.layer = par.layer;
		}
		else
		{
			go = NGUITools.AddChild(par, prefabToLoad);
		}
        
		// The component is looked for on the root object first, then in its children. If neither
		// has it, a warning is logged and null is returned.
		T component = go.GetComponent<T>();

		if (component == null)
			component = go.GetComponentInChildren<T>();

		if (component == null)
			GameLogger.LogWarning("Prefab " + prefabName + " was not found");

		return component;
	}

	private string GetPrefabName(PrefabName prefabName)
	{
		// Screens with size variants take the _hd path when UseHD is true. The three-way cases
		// also have a _wxga path; otherwise the default path is used. A name without a case gives
		// an empty path.
		switch (prefabName)
		{
			case PrefabName.CardInfoView:
				return "Prefabs/CardInfo";
			case PrefabName.DeckDesignView:
			    return UseHD
			        ? "Prefabs/DeckDesignerScreen_hd"
			        : "Prefabs/DeckDesignerScreen";
			case PrefabName.DeckSelectionView:
			    return UseHD
			        ? "Prefabs/DeckSelectionScreen_hd"
			        : "Prefabs/DeckSelectionScreen";
			case PrefabName.GameView:
			    return UseHD
			        ? "Prefabs/GameScreen_hd"
			        : "Prefabs/GameScreen";
			case PrefabName.LabelAnimation:
				return "Prefabs/LabelAnimation";
			case PrefabName.HomeScreen:
			    return UseHD
			        ? "Prefabs/HomeScreen_hd"
			        : "Prefabs/HomeScreen";
			case PrefabName.MultiplayerView:
			    return UseHD
                    ? "Prefabs/MultiplayerScreen_hd"
			        : "Prefabs/MultiplayerScreen";
			case PrefabName.SettingsScreen:
				return "Prefabs/SettingsScreen";
			case PrefabName.FinishGameScreen:
				return "Prefabs/FinishGameScreen";
			case PrefabName.SpriteAnimation:
				return "Prefabs/SpriteAnimation";
			case PrefabName.TestPanel:
				return "Prefabs/TestPanel";
			case PrefabName.DownloadingScreen:
				return "Prefabs/DownloadingScreen";
			case PrefabName.CardDefinitionPopUp:
				return "Cards/CardDefinitionView";
			case PrefabName.GameCardDefinitionPopUp:
				return "Cards/GameCardDefinitionView";
			case PrefabName.StoryModeScreen:
			    return UseHD
			        ? "Prefabs/StoryModeScreen_hd"
			        : "Prefabs/StoryModeScreen";
			case PrefabName.BattlesContainer:
				return "Prefabs/BattlesContainer";
			case PrefabName.BattlePrefab:
				return "Prefabs/BattlePrefab";
			case PrefabName.WinScreenView:
				return "Prefabs/WinScreenPanel";
			case PrefabName.AudioPlayer:
				return "Prefabs/AudioPlayer";
			case PrefabName.TutorialScreen:
				return "Prefabs/Tutorial/TutorialScreen";
			case PrefabName.ArrowPrefab:
				return "Prefabs/Tutorial/TutotrialArrowPrefab";
			case PrefabName.RangerDialoguePrefab:
				return "Prefabs/Tutorial/RangerDialogueBox";
			case PrefabName.VillainDialoguePrefab:
				return "Prefabs/Tutorial/VillainDialogueBox";
			case PrefabName.RawImageAnimation:
				return "Prefabs/RawImageAnimation";
			case PrefabName.StoreScreen:
			    return UseHD
		            ? "Prefabs/StoreScreen_hd"
                    : "Prefabs/StoreScreen";
			case PrefabName.StorePack:
				return "Prefabs/StorePack";
			case PrefabName.StorePackMega:
				return "Prefabs/StorePackMega";
			case PrefabName.StoreUnwrapperScreen:
                return UseHD
                    ? "Prefabs/StoreUnwrappingScreen_hd"
                    : "Prefabs/StoreUnwrappingScreen";
			case PrefabName.MessageBox:
				return "Prefabs/MessageBox";
			case PrefabName.EndScreen:
				return "Prefabs/EndScreen";
			case PrefabName.LostScreen:
				return "Prefabs/LostScreen";
			case PrefabName.PlayerLeftGameScreen:
				return "Prefabs/PlayerLeftGameScreen";
			case PrefabName.BattlePreparingScreen:
			    return UseHD
			        ? "Prefabs/BattlePreparingScreen_hd"
			        : "Prefabs/BattlePreparingScreen";
			case PrefabName.SearchingQueueScreen:
				return UseHD
					? "Prefabs/MultiplayerSearchingQueue_hd"
					: (UseWXGA
						? "Prefabs/MultiplayerSearchingQueue_wxga"
						: "Prefabs/MultiplayerSearchingQueue");
			case PrefabName.CutSceneMessageBox:
				return "Prefabs/CutSceneMessageBoxPanel";
			case PrefabName.CutScenesManager:
				return UseHD
					? "Prefabs/CutScenesManager_hd"
					: (UseWXGA
						? "Prefabs/CutScenesManager_wxga"
						: "Prefabs/CutScenesManager");
			case PrefabName.LaunchScreen:
				return UseHD
					? "Prefabs/LaunchScreen_hd"
					: (UseWXGA
						? "Prefabs/LaunchScreen_wxga"
						: "Prefabs/LaunchScreen");
			case PrefabName.GPGScreen:
				return "Prefabs/GPGScreen";
			case PrefabName.Rulebook:
				return UseHD
					? "Prefabs/Rulebook_hd"
					: (UseWXGA
						? "Prefabs/Rulebook_wxga"
						: "Prefabs/Rulebook");
			case PrefabName.DeckDesignerHints:
				return UseHD
					? "Prefabs/DeckDesignerHints_hd"
					: (UseWXGA
						? "Prefabs/DeckDesignerHints_wxga"
						: "Prefabs/DeckDesignerHints");
			case PrefabName.LanguageSelectPopup:
				return "Prefabs/SelectLanguagePopup";
			default:
				return string.Empty;
		}
	}

	public CardView CreateCardView(GameCard card, GameObject parent = null)
	{
		// Each call reloads its prefab into _cardPrefab, a field that all three card factories
		// share and overwrite.
		_cardPrefab = Resources.Load<GameObject>("Cards/Card");
		var par = parent ?? _uiRoot.gameObject;
		var cardObject = NGUITools.AddChild(par, _cardPrefab);
		var cardView = cardObject.GetComponent<CardView>();
		cardView.Init(card);

		return cardView;
	}
  
	public UnwrappingCardView CreateUnwrappingCardView(GameCard card, GameObject parent = null)
	{
		_cardPrefab = Resources.Load<GameObject>("Cards/UnwrappingCardView");
		var par = parent ?? _uiRoot.gameObject;
		var cardObject = NGUITools.AddChild(par, _cardPrefab);
		var cardView = cardObject.GetComponent<UnwrappingCardView>();
		cardView.Init(card);

		return cardView;
	}

	public DesignerCardView CreateDesignerCardPrefab(GameCard card, GameObject parent = null, bool isDeckCard = false, bool isCardOpened = false)
	{ 
		_cardPrefab = Resources.Load<GameObject>(isDeckCard ? "Cards/SelectedCardTex" : "Cards/CollectionsCardTex");
		var par = parent ?? _uiRoot.gameObject;
		var cardObject = NGUITools.AddChild(par, _cardPrefab);
		var cardView = cardObject.GetComponent<DesignerCardView>();
		cardView.Init(card, isDeckCard, isCardOpened);

		return cardView;
	}

	/// <summary>
	/// Returns card image prefab by card name and faction
	/// </summary>
	public GameObject CreateCardImage (GameCard card, Transform parent)
	{
		// For example, a Samurai card named Foo loads "Cards/Samurai/Foo". The instance is renamed
		// to the prefab's own name.
		string prefabName = string.Format("Cards/{0}/{1}", card.Series.ToString(), card.Name);
		GameObject prefab = Resources.Load(prefabName) as GameObject;
		var par = parent ?? _uiRoot.transform;
		if (prefab != null)
		{
			GameObject go = NGUITools.AddChild(par.gameObject, prefab);
			go.name = prefab.name;
			return go;
		}
		else 
		{
			GameLogger.LogWarning("Card prefab with name " + card.Name + " was not found!");
			// A missing prefab logs a warning and returns null, so callers get no object.
			return null;
		}
	}

	public Sprite GetMissionSprite(int storyId, int campaignId, int battleId)
	{
		// For example, story 1, campaign 2, battle 3 loads
		// "Stories/Story1/Campaign2/3_mission~ipad"; Resources.Load returns null when nothing of
		// that type is found there.
		var path = string.Format("Stories/Story{0}/Campaign{1}/{2}_mission~ipad"
			, storyId, campaignId, battleId);

		return Resources.Load<Sprite>(path);
	}

	public Sprite GetEndScreenImage(Series faction, bool win, int playerLevel = -1)
	{
		var path = "EndGameImages/";

		// A loss ignores both faction and level.
		if (!win)
		{
			return CreateSprite(path + "loss");
		} 

		// The checks run in order: a multiple of ten, such as 20, gives levelup_every_ten; exactly
		// 95 gives levelup_max; any other positive level gives the faction's level-up image. A
		// level of 0 or the default -1 counts as a plain win.
		if (playerLevel > 0)
		{
			if (playerLevel % 10 == 0)
			{
				path += "levelup_every_ten";
				return CreateSprite(path);
			}
			if (playerLevel == 95)
			{
				path += "levelup_max";
				return CreateSprite(path);
			}
			path += "levelup_" + faction.ToString().ToLower();
			return CreateSprite(path);
		}

		// With int arguments the upper bound is excluded, so the suffix is 1 or 2, as in
		// "win_samurai2".
		var randomNumner = UnityEngine.Random.Range(1, 3);
		path += "win_" + faction.ToString().ToLower() + randomNumner.ToString();
		return CreateSprite(path);
	}
        
	public void FreeEndScreenImage()
	{
	    // This only clears the class's own reference; sprites already created from the texture
	    // still point to it.
	    _finishGameImage = null;
	}

	private Sprite CreateSprite(string pathToResource)
	{
	    _finishGameImage = Resources.Load<Texture2D>(pathToResource);
		// The sprite covers the whole texture with its pivot at the centre, so the path must
		// resolve to a Texture2D.
		return Sprite.Create(_finishGameImage, new Rect(0.0f, 0.0f, _finishGameImage.width, _finishGameImage.height), new Vector2(0.5f, 0.5f));
	}

	public Sprite GetCardTypeIconSprite(IconSize iconSize, CardType cardType)
	{
		switch (iconSize)
		{
			case IconSize.Large:
				{
					switch (cardType)
					{
						case CardType.Action:
							return _largeCardTypeSprites[0];
						case CardType.Edge:
							return _largeCardTypeSprites[1];
						case CardType.Gear:
							return _largeCardTypeSprites[2];
						case CardType.Ordinary:
						case CardType.Ranger:
						case CardType.Zord:
						case CardType.MegaZord:
							return _largeCardTypeSprites[3];
						case CardType.Tactic:
							return _largeCardTypeSprites[4];
					}
					break;
				}
			case IconSize.Small:
				{
					switch (cardType)
					{
						case CardType.Action:
							return _smallCardTypeSprites[0];
						case CardType.Edge:
							return _smallCardTypeSprites[1];
						case CardType.Gear:
							return _smallCardTypeSprites[2];
						case CardType.Ordinary:
						case CardType.Ranger:
						case CardType.Zord:
						case CardType.MegaZord:
							return _smallCardTypeSprites[3];
						case CardType.Tactic:
							return _smallCardTypeSprites[4];
					}
					break;
				}
		}

		// Reached for any icon size or card type that has no case above.
		return null;
	}

	public Sprite GetSeriesSprite(Series series)
	{
		switch (series)
		{
			case Series.MightyMorphin:
				return _seriesSprites[0];
			case Series.Samurai:
				return _seriesSprites[1];
			case Series.Megaforce:
				return _seriesSprites[2];
            case Series.SuperMegaforce:
			    return _seriesSprites[3];
            case Series.DinoCharge:
                return _seriesSprites[4];
            // Any series without an entry gets no sprite.
            default:
				return null;
		}
	}

	#endregion
}
