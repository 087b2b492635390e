using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Shows one mission's briefing and rewards; the start button checks restricted card types and the
/// deck, then plays battle-start cut scenes or starts the battle.
/// </summary>
public class MissionStartView : MonoBehaviour
{
	private const float LeftRelativeAnchorWithCard = 0.24f;
	private const float CoinsRewardAspect = 0.1f;
	private const float RandomCardAspect = 0.17f;
	private const float RewardsGridCellWidthAspect = 0.22f;

	private const float Threshold = 0.01f;
	private const float TweenDuration = 0.2f;
	private const float StandartAlphaValue = 1f;

	[SerializeField]
	private UI2DSprite _missionIconSprite;
	[SerializeField]
	private UILabel _missionNameLabel;
	[SerializeField]
	private UILabel _missionDescriptionLabel;
	[SerializeField]
	private UI2DSprite _randomCardSprite;
	[SerializeField]
	private UILabel _coinsCountLabel;
	[SerializeField]
	private UIEventListener _startBattleButton;
	[SerializeField]
	private UIGrid _rewardsGrid;
	[SerializeField]
	private GameObject _randomCardPrefab;
	[SerializeField]
	private UIScrollBar _missionDescriptionScrollBar;

	private CampaignMissionData _missionData;
	private int _storyId;
	private int _campaignId;
	private int _battleNumber;
	private GameObject _createdRandomCard;
	private UIWidget _rewardsContainerWidget;
	private float _missionDescrLabelAlphaValue;
	private float _leftDefaultRelativeAnchor = .5f;

	private IMainMenuListener _mainMenuListener;

	private void OnEnable()
	{
		// Runs on every enable because reward widths follow the background width.
		ResizeRewards();
	}

	private IEnumerator Start()
	{
		_startBattleButton.onClick = OnStartBattleButtonClick;

		yield return new WaitForEndOfFrame();
		StartCoroutine(ShowMissionDescriptionLabel());

		ResizeRewards();
	}

	public void Init(IMainMenuListener mainMenuListener, int storyId, int campaignId, int battleNumber) 
	{
		// Init may run again on the same view; the old random card is removed so the grid does not
		// gain a second one.
		if (_createdRandomCard != null)
		{
			NGUITools.Destroy(_createdRandomCard);
		}
			
		_mainMenuListener = mainMenuListener;

		// battleNumber is a zero-based index into MissionsList; battle cut scenes and the mission
		// sprite use it plus 1, so 0 becomes battle 1.
		_missionData = ConfigsReader.Instance.StoriesData.Stories[storyId].CampaignsDatas[campaignId].MissionsList[battleNumber];
		_storyId = storyId;
		_campaignId = campaignId;
		_battleNumber = battleNumber;
		// GetBattleState in SetMissionStartScreenParameters reads these globals and
		// MainController.CurrentStoryId, which must already match storyId.
		MainController.CurrentCampaignId = _campaignId;
		MainController.CurrentBattleNumber = _battleNumber;
		_rewardsContainerWidget = _rewardsGrid.transform.GetComponent<UIWidget>();

		SetMissionStartScreenParameters();
	}

	private void OnStartBattleButtonClick(GameObject go)
	{
		string checkMessage = CheckForRestrictions();
		// An empty message means no restriction applies.
		if (!String.IsNullOrEmpty(checkMessage))
		{
			MessagePopup.Create(checkMessage);
			return;
		}

		DownloadAssetsController.Instance.ClearAllCache();
		AudioController.Instance.PlayButtonSound();

		// A negative index means no deck is selected.
		if (MainController.GameData.Player.SelectedDeckIndex >= 0 && MainController.GameData.Player.SelectedDeck.IsCorrect)
		{
			if (ConfigsReader.Instance.StoriesData.Stories[_storyId].CampaignsDatas[_campaignId].BattleStartScenesDic[_battleNumber + 1].Count > 0)
			{
				// OnCutSceneEnded runs after the cut scenes; if they were already skipped, the cut
				// scene screen closes at once and still calls it.
				CutScenesManager.Create(CutScenePhase.BattleStartCutScene, _storyId, _campaignId, _battleNumber + 1, OnCutSceneEnded);
			}
			else
			{
				Hide();
				_mainMenuListener.Play();
			}
		}
		else
		{
			FailDeckPopup.Create(null);
		}
	}

	/// <summary>
	/// Returns the localized feedback only if some card in the deck has a restricted type,
	/// otherwise an empty string.
	/// </summary>
	private string CheckForRestrictions()
	{
		var campaignData = ConfigsReader.Instance.StoriesData.GetCampaignData(_storyId, _campaignId);
		if (campaignData.RestrictedCardTypes.Count == 0)
		{
			return string.Empty;
		}
		   
		var selectedDeck = MainController.GameData.Player.SelectedDeck;
		var hasRestrictedCards = false;
		var wrongCardNames = new List<string>();
		foreach (var card in selectedDeck.GetCardNames())
		{
			if (campaignData.RestrictedCardTypes.Contains(CardDatabase.GetCardType(card)))
			{
				hasRestrictedCards = true;
				wrongCardNames.Add(card);
			}
		}

		if (hasRestrictedCards)
		{
			GameLogger.Log("Before start battle. Wrong cards: " + wrongCardNames.ToPrintString());
		}

		var restrictionStatus = LocalizationManager.Instance.GetLocalizedStringForKey(campaignData.RestrictedCardTypesFeedback);
		return hasRestrictedCards ? restrictionStatus : String.Empty;
	}

	private void OnCutSceneEnded()
	{
		Hide();
		_mainMenuListener.Play();
	}

	private void OnBackButtonClick(GameObject go)
	{
		AudioController.Instance.PlayButtonSound();
	}

	private void SetMissionStartScreenParameters()
	{
		_missionDescrLabelAlphaValue = _missionDescriptionLabel.color.a;
		// 2.8% of field height, truncated: height 1080 gives size 30.
		_missionDescriptionLabel.fontSize = (int) (MainController.GameFieldSize.y * 0.028f);
		_missionIconSprite.sprite2D = UIHelper.Instance.GetMissionSprite(_storyId + 1, _campaignId + 1, _battleNumber + 1);

		_missionIconSprite.material.SetTextureScale("_Mask", Vector2.one);

		_missionNameLabel.text = _missionData.MissionTitle.ToUpper();
		_missionDescriptionLabel.text = _missionData.MissionDescription;

		// Rewards are shown only while GetBattleState returns false for this battle.
		if (!MainController.GameData.Player.GetBattleState(MainController.CurrentStoryId, 
			MainController.CurrentCampaignId, MainController.CurrentBattleNumber))
		{
			NGUITools.SetActive(_rewardsContainerWidget.gameObject, true);
			// Throws if the MissionType text matches no enum name.
			MissionType missionType = (MissionType)Enum.Parse(typeof(MissionType), _missionData.MissionType);
			if (missionType == MissionType.Reward)
			{
				_createdRandomCard = NGUITools.AddChild(_rewardsGrid.gameObject, _randomCardPrefab);
				_createdRandomCard.name = "RandomCard";
				_createdRandomCard.GetComponent<UIWidget>().depth = 21;
				var rewardsList = _rewardsGrid.GetChildList();
				// Moves the third grid child to the front and keeps the others in order: a, b, c
				// becomes c, a, b. Needs at least three children.
				rewardsList[1].SetSiblingIndex(2);
				rewardsList[0].SetSiblingIndex(1);
				rewardsList[2].SetSiblingIndex(0);
				// The container starts further left to make room for the card.
				_rewardsContainerWidget.leftAnchor.relative = LeftRelativeAnchorWithCard;
			}
			else
			{
				_rewardsContainerWidget.leftAnchor.relative = _leftDefaultRelativeAnchor;
			}

			_coinsCountLabel.text = _missionData.RewardsCoins.ToString();
		}
		else
		{
			NGUITools.SetActive(_rewardsContainerWidget.gameObject, false);
		}

		// Reset so a reused view does not keep the previous scroll position.
		_missionDescriptionScrollBar.value = 0;
	}

	private void Hide()
	{
		// Hides the parent object, not only this view.
		transform.parent.gameObject.SetActive(false);
	}

	private void ResizeRewards()
	{
		var background = GetComponent<UI2DSprite>();
		// Widths follow the background: width 1000 gives cell 220, coins box 100, card 170.
		_rewardsGrid.cellWidth = background.width * RewardsGridCellWidthAspect;
		_rewardsGrid.repositionNow = true;
		_coinsCountLabel.transform.parent.GetComponent<UIWidget>().width = (int)(background.width * CoinsRewardAspect);
		if (_randomCardSprite != null)
		{
			_randomCardSprite.GetComponent<UI2DSprite>().width = (int)(background.width * RandomCardAspect);
		}
	}

	private IEnumerator ShowMissionDescriptionLabel()
	{
		// Fades the text to full alpha over 0.2 s; the loop ends when alpha is within 0.01 of the
		// value saved in SetMissionStartScreenParameters.
		var difference = Math.Abs(_missionDescrLabelAlphaValue - _missionDescriptionLabel.color.a);
		TweenAlpha.Begin(_missionDescriptionLabel.gameObject, TweenDuration, StandartAlphaValue);
		while (difference > Threshold) 
		{
			difference = Math.Abs(_missionDescrLabelAlphaValue - _missionDescriptionLabel.color.a);
			yield return null;
		}
	}
}
