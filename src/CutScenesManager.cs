using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays one phase's list of cut scenes in order, one per tap, and remembers per story, campaign
/// and battle when a list was finished or skipped so it does not play again.
/// </summary>
public class CutScenesManager : MonoBehaviour
{
	private const float MessageBoxThreshold = 0.0001f;
	private const float BgDecreasingThreshold = 0.001f;
	private const float BgIncreasingFactor = 2f;
	/// <summary>
	/// These keys are prefixes with ids appended, joined by "_" for campaign and battle phases:
	/// story 2, campaign 1, battle 3 gives "IsBattleStartCutSceneSkipped2_1_3".
	/// </summary>
	private const string SkippedUnlockStoryCutSceneStateKey = "IsUnlockStoryCutSceneSkipped";
	private const string SkippedStoryCutSceneStateKey = "IsStoryCutSceneSkipped";
	private const string SkippedCampaignCutSceneStateKey = "IsCampaignCutSceneSkipped";
	private const string SkippedBattleStartCutSceneStateKey = "IsBattleStartCutSceneSkipped";
	private const string SkippedBattleEndCutSceneStateKey = "IsBattleEndCutSceneSkipped";
	private const float DefaultMsgLabelAlpha = 1f;
	private const float AlphaChangingDuration = .5f;
	private const float MovingDelta = .15f;
	private const float DecreasingDelta = .025f;
	private const float SpawnPointsPosYAspect = .44f;

	[SerializeField]
	private UIWidget _bgContainer;
	[SerializeField]
	private UI2DSprite _backgroundSprite;
	[SerializeField]
	private GameObject _leftSpawnPoint;
	[SerializeField]
	private GameObject _rightSpawnPoint;
	[SerializeField]
	private UILabel _msgLabel;
	[SerializeField]
	private Transform _msgBoxPointOnScreen;
	[SerializeField]
	private UIEventListener _screenButton;
	[SerializeField]
	private UIEventListener _skipButton;

	private StoryData _storyData;
	private bool _unlockStoryCutSceneSkipped;
	private bool _storyCutSceneSkipped;
	private bool _campaignCutSceneSkipped;
	private bool _battleStartCutSceneSkipped;
	private bool _battleEndCutSceneSkipped;
	private string _spawnedFromSide;
	private int _storyId;
	private int _campaignId;
	private int _battleId;
	private CutScenePhase _cutScenePhase;
	private int _currentShownCutSceneId;
	private GameObject _messageBoxGo;
	private Vector3 _defaultBgScale;
	private string _rangerImgName;
	private string _cutSceneBgName;

	private CampaignData _campaignData;
	/// <summary>
	/// Taps are ignored until the current scene's text is on screen;
	/// UpdateCurrentShownCutSceneCounter clears this.
	/// </summary>
	private bool _isTapBlocked = true;
	private Action _showEndScreenCallback;
	private bool _isTextureChanged;

	/// <summary>
	/// Starts as a no-op so it can be invoked without a null check; it also fires when a phase
	/// closes without showing anything.
	/// </summary>
	public static Action OnCutSceneImageLoaded = EmptyCallback;


	private static void EmptyCallback()
	{
	}

	private void Awake()
	{
		LocalizationManager.Instance.SetFontForChilrenLabels(gameObject);
	}

	private void Start()
	{
		_screenButton.onClick = OnScreenButtonClick;
		_skipButton.onClick = OnSkipButtonClick;

		StartCoroutine(ResizeBackground(_bgContainer));
		_backgroundSprite.transform.localScale = new Vector3(1f, 1f, 1f);
		// The scale recorded here is what ZoomOutBg eases every new background back to.
		_defaultBgScale = _backgroundSprite.transform.localScale;
		_backgroundSprite.transform.localScale *= BgIncreasingFactor;

		// Both spawn points sit below centre at a Y derived from the field width: width 1280 gives
		// y = -563.2.
		_leftSpawnPoint.transform.localPosition = new Vector3(_leftSpawnPoint.transform.localPosition.x, -MainController.GameFieldSize.x * SpawnPointsPosYAspect, _leftSpawnPoint.transform.localPosition.z); 
		_rightSpawnPoint.transform.localPosition = new Vector3(_rightSpawnPoint.transform.localPosition.x, -MainController.GameFieldSize.x * SpawnPointsPosYAspect, _rightSpawnPoint.transform.localPosition.z); 
	}

	public static CutScenesManager Create(CutScenePhase cutScenePhase, int storyId, int campaignId = 0, int battleId = 0, 
		Action showEndScreenCallback = null)
	{
		var cutScenesManager = UIHelper.Instance.CreatePrefab<CutScenesManager>(PrefabName.CutScenesManager, null);
		cutScenesManager.Init(cutScenePhase, storyId, campaignId, battleId, showEndScreenCallback);
		return cutScenesManager;
	}

	private void Init(CutScenePhase cutScenePhase, int storyId, int campaignId = 0, int battleId = 0, 
		Action showEndScreenCallback = null)
	{
		// storyId must exist in Stories, and campaignId must exist in that story's CampaignsDatas
		// even for story-level phases, where it defaults to 0.
		_storyData = ConfigsReader.Instance.StoriesData.Stories[storyId];
		// Text, tap area and skip button stay hidden until ZoomOutBg turns them on after a
		// background has loaded.
		SetCutSceneManagerActivity(false);

		_cutScenePhase = cutScenePhase;
		_storyId = storyId;
		_campaignId = campaignId;
		_battleId = battleId;
		_currentShownCutSceneId = 0;
		_campaignData = _storyData.CampaignsDatas[campaignId];
		// Cleared so the first scene naming a background always starts a load.
		_cutSceneBgName = string.Empty;
		_backgroundSprite.width = (int) MainController.GameFieldSize.x;

		_showEndScreenCallback = showEndScreenCallback;

		ShowStoryCutScene();
	}

	/// <summary>
	/// Each tap shows the next scene while any remain; past the last one the phase is stored as
	/// skipped, so finishing counts the same as the skip button.
	/// </summary>
	private void OnScreenButtonClick(GameObject go)
	{
		if (_isTapBlocked)
		{
			return;
		}
			
		switch (_cutScenePhase)
		{
			case CutScenePhase.UnlockStoryCutScene:
				if (_currentShownCutSceneId < _storyData.UnlockCutScenesList.Count)
				{
					// Blocked again until the next scene's text has appeared, so fast taps cannot
					// jump past scenes mid-animation.
					_isTapBlocked = true;
					ShowStoryCutScene();
				}
				else
				{
					SetSkippedState(true);
					Hide();
				}
				break;
			case CutScenePhase.StoryCutScene:
				if (_currentShownCutSceneId < _storyData.StoryCutScenesList.Count)
				{
					_isTapBlocked = true;
					ShowStoryCutScene();
				}
				else
				{
					SetSkippedState(true);
					Hide();
				}
				break;
			case CutScenePhase.CampaignCutScene:
				if (_currentShownCutSceneId < GetCampaignCutScenesList().Count)
				{
					_isTapBlocked = true;
					ShowStoryCutScene();
				}
				else
				{
					SetSkippedState(true);
					Hide();
				}
				break;
			case CutScenePhase.BattleStartCutScene:
				if (_currentShownCutSceneId < GetBattleCutScenesList(CutScenePhase.BattleStartCutScene).Count)
				{
					_isTapBlocked = true;
					ShowStoryCutScene();
				}
				else
				{
					SetSkippedState(true);
					Hide();
				}
				break;
			case CutScenePhase.BattleEndCutScene:
				if (_currentShownCutSceneId < GetBattleCutScenesList(CutScenePhase.BattleEndCutScene).Count)
				{
					_isTapBlocked = true;
					ShowStoryCutScene();
				}
				else
				{
					SetSkippedState(true);
					Hide();
				}
				break;
		}
	}

	private void OnSkipButtonClick(GameObject go)
	{
		SetSkippedState(true);
		Hide();
	}

	private void Hide()
	{
		// The sprite is released and the main canvas restored before the callback runs once and
		// the object is destroyed.
		UnloadImage();
		UIHelper.Instance.ShowHideCanvas(true);
		if (_messageBoxGo != null)
		{
			Destroy(_messageBoxGo.transform.parent.gameObject);
		}

		if (_showEndScreenCallback != null)
		{
			_showEndScreenCallback();
			// Cleared so a second Hide before the object is destroyed cannot run the callback
			// twice.
			_showEndScreenCallback = null;
		}
		Destroy(gameObject);
	}

	private void UnloadImage()
	{
		if (_backgroundSprite.mainTexture == null)
		{
			return;
		}
		
		// The asset id is read before the sprite reference is dropped.
		string assetId = _backgroundSprite.sprite2D.name;
		_backgroundSprite.sprite2D = null;

		
		DownloadAssetsController.Instance.AssetRemoved(assetId, AssetType.CutSceneBg, 0f);
	}

	private void ShowStoryCutScene()
	{
		// The main canvas is hidden for every scene and restored only in Hide.
		UIHelper.Instance.ShowHideCanvas(false);

		// A stored skip flag or an empty list closes the screen at once; OnCutSceneImageLoaded
		// still fires so listeners are not left waiting.
		if (IsCutSceneSkipped(_cutScenePhase)) 
		{
			Hide();
			OnCutSceneImageLoaded();
			return;
		}

		var cutSceneData = new CutSceneData();
		switch (_cutScenePhase)
		{
			case CutScenePhase.UnlockStoryCutScene:
				if (_storyData.UnlockCutScenesList.Count == 0)
				{
					Hide();
					OnCutSceneImageLoaded();
					return;
				}
				// The index is always below the count here: the tap handler checks it, and the
				// first call uses 0 only after the empty check.
				cutSceneData = _storyData.UnlockCutScenesList[_currentShownCutSceneId];
				break;
			case CutScenePhase.StoryCutScene:
				if (_storyData.StoryCutScenesList.Count == 0)
				{
					Hide();
					OnCutSceneImageLoaded();
					return;
				}
				cutSceneData = _storyData.StoryCutScenesList[_currentShownCutSceneId];
				break;
			case CutScenePhase.CampaignCutScene:
				var campaignCutSceneList = GetCampaignCutScenesList();
				if (campaignCutSceneList.Count == 0)
				{
					Hide();
					OnCutSceneImageLoaded();
					return;
				}
				cutSceneData = campaignCutSceneList[_currentShownCutSceneId];
				break;
			case CutScenePhase.BattleStartCutScene:
				if (GetBattleCutScenesList(CutScenePhase.BattleStartCutScene).Count == 0)
				{
					Hide();
					OnCutSceneImageLoaded();
					return;
				}
				cutSceneData = GetBattleCutScenesList(CutScenePhase.BattleStartCutScene)[_currentShownCutSceneId];
				break;
			case CutScenePhase.BattleEndCutScene:
				if (GetBattleCutScenesList(CutScenePhase.BattleEndCutScene).Count == 0)
				{
					Hide();
					OnCutSceneImageLoaded();
					return;
				}
				cutSceneData = GetBattleCutScenesList(CutScenePhase.BattleEndCutScene)[_currentShownCutSceneId];
				break;
		}

		// Only "middle", "left" and "right" are handled; any other value shows nothing and leaves
		// taps blocked until skip is pressed.
		var side = cutSceneData.Position;

		// An empty name keeps the previous background, and the same name is not reloaded.
		if (!String.IsNullOrEmpty(cutSceneData.BgImageName) &&
		    _cutSceneBgName != cutSceneData.BgImageName)
		{
			// ZoomOutBg polls this flag, so it must be false before the load starts; the load
			// callback sets it.
			_isTextureChanged = false;
			DownloadAssetsController.Instance.LoadCutSceneBgSpriteAsync2((int) MainController.GameFieldSize.x, (int) MainController.GameFieldSize.y, cutSceneData.BgImageName,
				((sprite) =>
				{
					// A skip during the load has already closed the screen, so the new background
					// is released at once.
					if (this == null)
					{
						if (sprite != null) DownloadAssetsController.Instance.AssetRemoved(sprite.name, AssetType.CutSceneBg, 0f);
						return;
					}
					UnloadImage();
					_backgroundSprite.sprite2D = sprite;
					_isTextureChanged = true;
				}));
			StartCoroutine(ZoomOutBg());
			// Recorded at request time, not on load, so the same image is not requested again by
			// the next scene.
			_cutSceneBgName = cutSceneData.BgImageName;
		}

		// Hidden and fully transparent before each scene so middle text fades in from zero alpha.
		ResetMsgLabelState();
		switch (side)
		{
			case "middle":
				ShowMsgLabel(cutSceneData.Text);
				break;

			case "left":
				StartCoroutine(ShowCutSceneMsgBox(cutSceneData, side));
				break;

			case "right":
				StartCoroutine(ShowCutSceneMsgBox(cutSceneData, side));
				break;
		}
	}

	private void ShowMsgLabel(string text)
	{
		_msgLabel.gameObject.SetActive(true);
		TweenAlpha.Begin(_msgLabel.gameObject, AlphaChangingDuration, DefaultMsgLabelAlpha);
		_msgLabel.text = text;
		UpdateCurrentShownCutSceneCounter();
	}

	private void ResetMsgLabelState()
	{
		_msgLabel.color = new Color(_msgLabel.color.r, _msgLabel.color.g, _msgLabel.color.b, 0);
		_msgLabel.gameObject.SetActive(false);
	}

	private IEnumerator ShowCutSceneMsgBox(CutSceneData cutSceneData, string side)
	{
		// Same speaker on the same side: only the text changes and the box does not slide out and
		// back.
		if (_spawnedFromSide == side && _rangerImgName == cutSceneData.CharacterImgName)
		{
			var messageBoxView = _messageBoxGo.GetComponent<CutSceneMessageBoxView>();
			messageBoxView.MessageText = cutSceneData.Text;
			UpdateCurrentShownCutSceneCounter();
			yield break;
		}
		yield return StartCoroutine(MoveDialogueBack()); // check if current message box need to be moved away
		var cutSceneMsgBoxView = UIHelper.Instance.CreatePrefab<CutSceneMessageBoxView>(PrefabName.CutSceneMessageBox, null);
		_messageBoxGo = cutSceneMsgBoxView.transform.gameObject;
		cutSceneMsgBoxView.Init(cutSceneData.CharacterTitle, cutSceneData.Text, cutSceneData.CharacterImgName);

		switch (side)
		{
			case "left":
				_messageBoxGo.transform.localPosition = _leftSpawnPoint.transform.localPosition;
				yield return StartCoroutine(MoveDialogueToScreen(_msgBoxPointOnScreen));
				break;

			case "right":
				_messageBoxGo.transform.localPosition = _rightSpawnPoint.transform.localPosition;
				yield return StartCoroutine(MoveDialogueToScreen(_msgBoxPointOnScreen));
				break;
		}

		// Recorded only after the box has arrived, so MoveDialogueBack on the next scene knows
		// which spawn point to return to.
		_spawnedFromSide = side;
		_rangerImgName = cutSceneData.CharacterImgName;
		UpdateCurrentShownCutSceneCounter();
	}

	private List<CutSceneData> GetCampaignCutScenesList()
	{
		// A missing key gives an empty list, which closes the phase.
		return _campaignData.CampaignDetailsCutSceneDic.ContainsKey(_campaignId) ? _campaignData.CampaignDetailsCutSceneDic[_campaignId] : new List<CutSceneData>();
	}

	private List<CutSceneData> GetBattleCutScenesList(CutScenePhase cutScenePhase)
	{
		var battleCutSceneList = new List<CutSceneData>();

		switch (cutScenePhase)
		{
			case CutScenePhase.BattleStartCutScene:
				// The battle id is indexed directly, so it must be present in both battle
				// collections.
				if (_campaignData.BattleStartScenesDic[_battleId].Count > 0)
				{
					battleCutSceneList = _campaignData.BattleStartScenesDic[_battleId];
				}
				break;
			case CutScenePhase.BattleEndCutScene:
				if (_campaignData.BattleEndScenesDic[_battleId].Count > 0)
				{
					battleCutSceneList = _campaignData.BattleEndScenesDic[_battleId];
				}
				break;
		}

		return battleCutSceneList;
	}

	/// <summary>
	/// The index counts scenes shown so far. With three scenes it reaches 3 after the third, and
	/// the next tap sees 3 &lt; 3 fail and closes.
	/// </summary>
	private void UpdateCurrentShownCutSceneCounter()
	{
		int storyDataCount;

		if (_cutScenePhase == CutScenePhase.StoryCutScene)
		{
			storyDataCount = _storyData.StoryCutScenesList.Count;
		}
		else if (_cutScenePhase == CutScenePhase.UnlockStoryCutScene)
		{
			storyDataCount = _storyData.UnlockCutScenesList.Count;
		}
		else if (_cutScenePhase == CutScenePhase.CampaignCutScene)
		{
			storyDataCount = GetCampaignCutScenesList().Count;
		}
		else 
		{
			storyDataCount = GetBattleCutScenesList(_cutScenePhase).Count;
		}
			
		if (_currentShownCutSceneId < storyDataCount)
		{
			_currentShownCutSceneId++;
		}
		else
		{
			Hide();
		}

		_isTapBlocked = false;
	}

	/// <summary>
	/// The flag goes into the player's CutScenesProgress under the same key IsCutSceneSkipped
	/// reads.
	/// </summary>
	private void SetSkippedState(bool state)
	{
		switch (_cutScenePhase)
		{
			case CutScenePhase.StoryCutScene:
				_storyCutSceneSkipped = state;
				MainController.GameData.Player.CutScenesProgress.SetBool(SkippedStoryCutSceneStateKey + _storyId, _storyCutSceneSkipped);
				break;
			case CutScenePhase.CampaignCutScene:
				_campaignCutSceneSkipped = state;
				MainController.GameData.Player.CutScenesProgress.SetBool(SkippedCampaignCutSceneStateKey + _storyId + "_" + _campaignId, _campaignCutSceneSkipped);
				break;
			case CutScenePhase.BattleStartCutScene:
				_battleStartCutSceneSkipped = state;
				MainController.GameData.Player.CutScenesProgress.SetBool(SkippedBattleStartCutSceneStateKey + _storyId + "_" + _campaignId + "_" + _battleId, _battleStartCutSceneSkipped);
				break;
			case CutScenePhase.BattleEndCutScene:
				_battleEndCutSceneSkipped = state;
				MainController.GameData.Player.CutScenesProgress.SetBool(SkippedBattleEndCutSceneStateKey + _storyId + "_" + _campaignId + "_" + _battleId, _battleEndCutSceneSkipped);
				break;
			case CutScenePhase.UnlockStoryCutScene:
				_unlockStoryCutSceneSkipped = state;
				MainController.GameData.Player.CutScenesProgress.SetBool(SkippedUnlockStoryCutSceneStateKey + _storyId, _unlockStoryCutSceneSkipped);
				break;
		}
	}

	private bool IsCutSceneSkipped(CutScenePhase cutScenePhase)
	{
		bool result;
		switch (cutScenePhase)
		{
			case CutScenePhase.StoryCutScene:
				result = MainController.GameData.Player.CutScenesProgress.GetBool(SkippedStoryCutSceneStateKey + _storyId, false);
				break;
			case CutScenePhase.CampaignCutScene:
				result = MainController.GameData.Player.CutScenesProgress.GetBool(SkippedCampaignCutSceneStateKey + _storyId + "_" + _campaignId, false);
				break;
			case CutScenePhase.BattleStartCutScene:
				result = MainController.GameData.Player.CutScenesProgress.GetBool(SkippedBattleStartCutSceneStateKey + _storyId + "_" + _campaignId + "_" + _battleId, false);
				break;
			case CutScenePhase.BattleEndCutScene:
				result = MainController.GameData.Player.CutScenesProgress.GetBool(SkippedBattleEndCutSceneStateKey + _storyId + "_" + _campaignId + "_" + _battleId, false);
				break;
			case CutScenePhase.UnlockStoryCutScene:
				result = MainController.GameData.Player.CutScenesProgress.GetBool(SkippedUnlockStoryCutSceneStateKey + _storyId, false);
				break;
			default:
				// Unknown phases count as not skipped, so they play.
				result = false;
				break;
		}
		return result;
	}

	private void SetCutSceneManagerActivity(bool state)
	{
		_msgLabel.gameObject.SetActive(state);
		_screenButton.gameObject.SetActive(state);
		_skipButton.gameObject.SetActive(state);

		var screenButtonBoxCollider = _screenButton.GetComponent<BoxCollider>();
		// The tap area's collider follows the same state as the buttons.
		screenButtonBoxCollider.enabled = state;
	}

	private IEnumerator ResizeBackground(UIWidget background)
	{
		// Anchoring waits for the end of the first frame and stretches the container across
		// UIRoot.list[0] with no offsets, so at least one UIRoot must exist.
		yield return new WaitForEndOfFrame();
		background.leftAnchor.target = UIRoot.list[0].transform;
		background.rightAnchor.target = UIRoot.list[0].transform;
		background.leftAnchor.relative = 0;
		background.rightAnchor.relative = 1;
		background.leftAnchor.absolute = 0;
		background.rightAnchor.absolute = 0;
		background.ResetAnchors();
	}

	private IEnumerator MoveDialogueToScreen(Transform toPos)
	{
		// pos from MoveDialogueBack is null only before the first box exists, and then this exits
		// before using it.
		if (_messageBoxGo == null)
		{
			yield break;
		}

		var screenButtonBoxCollider = _screenButton.GetComponent<BoxCollider>();
		// Taps are disabled while the box slides so it cannot be advanced mid-move.
		screenButtonBoxCollider.enabled = false;

		var magn = (_messageBoxGo.transform.localPosition - toPos.localPosition).sqrMagnitude;
		while (magn >= MessageBoxThreshold)
		{
			magn = (_messageBoxGo.transform.localPosition - toPos.localPosition).sqrMagnitude;
			// Moves 15% of the remaining distance per frame: from 500 units away it drops under
			// 0.01 (squared 0.0001) after about 67 frames.
			_messageBoxGo.transform.localPosition = Vector3.Lerp(_messageBoxGo.transform.localPosition, toPos.localPosition, MovingDelta);
			yield return null;
		}
		screenButtonBoxCollider.enabled = true;
	}

	private IEnumerator MoveDialogueBack()
	{
		// need to be moved back only when used laso for previous message, if it's first time - skip this phase
		Transform pos = null;
		switch (_spawnedFromSide)
		{
			case "left":
				pos = _leftSpawnPoint.transform;
				break;
			case "right":
				pos = _rightSpawnPoint.transform;
				break;
		}

		// Slides the old box back to its spawn point, then destroys it.
		yield return StartCoroutine(MoveDialogueToScreen(pos));
		if (_messageBoxGo != null)
		{
			Destroy(_messageBoxGo.transform.parent.gameObject);
		}
	}

	private IEnumerator ZoomOutBg()
	{
		// Waits for the async load callback to set the flag.
		while (!_isTextureChanged)
		{
			yield return null;
		}

		SetCutSceneManagerActivity(true);
		OnCutSceneImageLoaded();
		// Each new background starts at twice its current scale and shrinks back.
		_backgroundSprite.transform.localScale *= BgIncreasingFactor;
		// Reset so the next background change waits for its own load.
		_isTextureChanged = false;

		var magn = (_backgroundSprite.transform.localScale - _defaultBgScale).sqrMagnitude;
		while (magn >= BgDecreasingThreshold)
		{
			magn = (_backgroundSprite.transform.localScale - _defaultBgScale).sqrMagnitude;
			// Closes 2.5% of the gap per frame; from twice the default (gap 1 per axis) it takes
			// about 158 frames to get under the squared threshold of 0.001.
			_backgroundSprite.transform.localScale = Vector3.Lerp(_backgroundSprite.transform.localScale, _defaultBgScale, DecreasingDelta);
			yield return null;
		}
	}
}
