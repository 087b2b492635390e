using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Fabric.Answers;
using UnityEngine;

public class TutorialScreenView : MonoBehaviour
{
    public static TutorialScreenView Instance { get; private set; }

	private const float VillainDialogueBoxSizeAspect = 0.825f;
	private const float VillainDialoguePosXInPercents = 0.083f;
	private const float VillainDialoguePosYInPercents = 0.104f;

	private const float RangerDialogueBoxSizeAspect = 0.8f;
	private const float RangerDialoguePosXInPercents = 0.0924f;
	private const float RangerDialoguePosYInPercents = 0.16f;

	private const float ArrowWidthAspect = 0.15f;
	private const float ArrowOverCardPosYInHandAspect = 0.26f;
	private const float ArrowOverCardPosYInFirstLineAspect = 0.09f;
	private const float ArrowOverCardPosYInSecondLineAspect = 0.083f;

	private const float Threshold = 0.001f;

	public const int DepthForShownGameObj = 140;

	[SerializeField]
	private UIWidget _rightSpawnPoint;
	[SerializeField]
	private UIWidget _leftSpawnPoint;
	[SerializeField]
	private UIWidget _darkenBackground;
	[SerializeField]
	private UIWidget _blockWidget;
	[SerializeField]
	private UIPanel _globalBlockPanel;

	private GameObject _arrowGameObject;
	private GameObject _messageDialogueGameObject;

	private int _tutorialActionId;

	private List<bool> _dialogueShowingPossibilityFlags;
	private bool _isPossibleShowNextDialogue;

	private GameObject _shownGameObject;

	private readonly ArrowInfo _healthArrowInfo = new ArrowInfo()
	{
		ArrowPositionInPercents = new Vector2(0.37f, 0.375f),
		Angle = -45f
	};

	private readonly ArrowInfo _opponentDeckArrowInfo = new ArrowInfo()
	{
		ArrowPositionInPercents = new Vector2(0.27f, 0.44f),
		Angle = -45f
	};

	private readonly ArrowInfo _turnButtonArrowInfo = new ArrowInfo()
	{
		ArrowPositionInPercents = new Vector2(-0.34f, -0.264f),
		Angle = 145f
	};

	private readonly ArrowInfo _playerDeckArrowInfo = new ArrowInfo()
	{
		ArrowPositionInPercents = new Vector2(0.315f, 0.33f),
		Angle = -135f
	};

	private readonly ArrowInfo _overCardArrowInfo = new ArrowInfo()
	{
		Angle = -180f
	};

	private string _spawnedFromSide = string.Empty;

    private readonly TutorialCampaignData _tutorialMission = ConfigsReader.Instance.StoriesData.Stories[0].
        CampaignsDatas[0].MissionsList[0].Tutorial;

    private event System.Action _tutorialTapScreenEvent; 

    #region Все касания

    public int TutorialActionId
    {
        get
        {
            return _tutorialActionId;
        }
    }

    public bool IsDraggingCardStarted
    {
        private get;
        set;
    }

	public bool IsCardDroppedOnBoard
    {
        private get;
        set;
    }

	public bool IsTurnButtonClicked
    {
        private get;
        set;
    }

	public bool IsPlayerDeckClicked
    {
        private get;
        set;
    }

	public bool IsCardDoubleTapped
    {
        private get;
        set;
    }

    #endregion

    void Awake()
    {
        Instance = this;
    }

	private void Start()
	{
		_tutorialActionId = 0;

		StartCoroutine(ResizeBackground());
	}

	public static TutorialScreenView Create(GameObject parent, GameView gameView)
	{
		var tutorialScreenView = UIHelper.Instance.CreatePrefab<TutorialScreenView>(PrefabName.TutorialScreen, parent);

        tutorialScreenView.Init(gameView);

		return tutorialScreenView;
	}

    private void Init(GameView gameView)
	{
		GameTools.AdjustDepth(gameObject, 110);

		_dialogueShowingPossibilityFlags = new List<bool>();
		for (int i = 0; i < 29; i++)
		{
			_dialogueShowingPossibilityFlags.Add(false);
		}

        _gameView = gameView;
        _gameView.SetSettingsButtonOverAll(110);


        _tutorialTapScreenEvent += TutorialTapEvent_0;
	}

	private void OnDialogueButtonClick(GameObject go)
	{
		if (_tutorialActionId == TutorialTipIds.AfterTheNextMavrosTurn_AfterLongTap1)
		{
			return;
		}

		HideDialogue();
	}

	private UIWidget CreateArrow(ArrowFor arrowFor, Vector3 cardPos = new Vector3())
	{
		var arrow = UIHelper.Instance.CreatePrefab<UIWidget>(PrefabName.ArrowPrefab);
        arrow.transform.SetParent(transform);

		arrow.width = (int)(MainController.GameFieldSize.x * ArrowWidthAspect);

		_arrowGameObject = arrow.gameObject;

		float xPos = 0f;
		float yPos = 0f;
		float angle = 0f;

	    var width = MainController.GameFieldSize.x;
	    var height = MainController.GameFieldSize.y;

		switch (arrowFor)
		{
			case ArrowFor.Health:
				var opponentHealthPos = transform.InverseTransformPoint(_gameView.OpponentUI.PlayerHealth.transform.position);

				xPos = opponentHealthPos.x - arrow.width * 0.5f;
				yPos = opponentHealthPos.y - arrow.height * 0.5f;
				angle = _healthArrowInfo.Angle;
			break;
			case ArrowFor.OpponentDeck:
				var opponentFullDeckCountPos = transform.InverseTransformPoint(_gameView.OpponentUI.FullDeckCount.transform.position);

				xPos = opponentFullDeckCountPos.x - arrow.width * 0.5f;
				yPos = opponentFullDeckCountPos.y - arrow.height * 0.5f;
				angle = _opponentDeckArrowInfo.Angle;
			break;
			case ArrowFor.TurnButton:
				var turnButtonPos = transform.InverseTransformPoint(_gameView.GetGameViewObjByName(TutorialGameViewObjects.TurnButton).transform.position);

				xPos = turnButtonPos.x + arrow.width * 0.6f;
				yPos = turnButtonPos.y + arrow.height * 0.9f;
				angle = _turnButtonArrowInfo.Angle;
			break;
			case ArrowFor.PlayerDeck:
				var playerDeckButtonPos = transform.InverseTransformPoint(_gameView.PlayerUI.FullDeckButton.transform.position);
				var fullDeckSize = _gameView.PlayerUI.FullDeckButton.GetComponent<UI2DSprite>();

				xPos = playerDeckButtonPos.x - (arrow.width * 0.5f + fullDeckSize.width * 0.5f);
				yPos = playerDeckButtonPos.y + (arrow.height * 0.5f + fullDeckSize.height * 0.5f);
				angle = _playerDeckArrowInfo.Angle;
			break;
			case ArrowFor.OverCardInHand:
				xPos = cardPos.x;
				yPos = cardPos.y - _gameView.PlayerCardSize.y * 0.6f;
				angle = _overCardArrowInfo.Angle;
			break;
			case ArrowFor.OverCardInFirstLine:
				xPos = cardPos.x;
				yPos = height * ArrowOverCardPosYInFirstLineAspect;
				angle = _overCardArrowInfo.Angle;
			break;
			case ArrowFor.OverCardInSecondLine:
				xPos = cardPos.x;
				yPos = -height * ArrowOverCardPosYInSecondLineAspect;
				angle = _overCardArrowInfo.Angle;
			break;
		}

		arrow.transform.localPosition = new Vector3(xPos, yPos);
		arrow.transform.localEulerAngles = new Vector3(0f, 0f, angle);

		return arrow;
	}

	private void DestroyArrow()
	{
		Destroy(_arrowGameObject);
	}

	private void ShowMessageDialogue(string side, PrefabName messagePrefabName)
	{
		var dialogueWidget = UIHelper.Instance.CreatePrefab<UIWidget>(messagePrefabName);
        dialogueWidget.transform.SetParent(transform);

		_messageDialogueGameObject = dialogueWidget.gameObject;

		float dialogueWidgetWidth = 0f;
		float posXInPercent = 0f;
		float posYInPercent = 0f;
		float xPos = 0f;
		float yPos = 0f;

		Vector3 moveToPos = new Vector3();

		var dialogueView = _messageDialogueGameObject.GetComponent<DialogueView>();
		dialogueView.Init(_tutorialActionId, messagePrefabName);

		switch (messagePrefabName)
		{
			case PrefabName.RangerDialoguePrefab:
				dialogueWidgetWidth = MainController.GameFieldSize.x * RangerDialogueBoxSizeAspect;
				posXInPercent = MainController.GameFieldSize.x * RangerDialoguePosXInPercents;
				posYInPercent = MainController.GameFieldSize.y * RangerDialoguePosYInPercents;
				xPos = -posXInPercent;
				yPos = posYInPercent;

				moveToPos = new Vector3(xPos, yPos);
				break;
			case PrefabName.VillainDialoguePrefab:
				dialogueWidgetWidth = MainController.GameFieldSize.x * VillainDialogueBoxSizeAspect;
				posXInPercent = MainController.GameFieldSize.x * VillainDialoguePosXInPercents;
				posYInPercent = MainController.GameFieldSize.y * VillainDialoguePosYInPercents;
                xPos = -posXInPercent;
				yPos = posYInPercent;

				moveToPos = new Vector3(xPos, yPos);
				break;
		}

		switch (side)
		{
			case "right":
				_spawnedFromSide = side;
				_rightSpawnPoint.transform.localPosition = new Vector3(_rightSpawnPoint.transform.localPosition.x, posYInPercent);
				_messageDialogueGameObject.transform.localPosition = _rightSpawnPoint.transform.localPosition;
				StartCoroutine(MoveDialogueTo(moveToPos));
				break;
			case "left":
				_spawnedFromSide = side;
				_leftSpawnPoint.transform.localPosition = new Vector3(_leftSpawnPoint.transform.localPosition.x, posYInPercent);
				_messageDialogueGameObject.transform.localPosition = _leftSpawnPoint.transform.localPosition;
				StartCoroutine(MoveDialogueTo(moveToPos));
				break;
		}

		dialogueWidget.width = (int)dialogueWidgetWidth;
		GameTools.AdjustDepth(dialogueWidget.gameObject, depth: DepthForShownGameObj + 5);
		dialogueWidget.GetComponent<UIEventListener>().onClick = OnDialogueButtonClick;
	}

	private void SetDarkenBackgroundVisibility(bool state)
	{
		_darkenBackground.gameObject.SetActive(state);
	}

	private void SetBlockWindowVisibility(bool state)
	{
		_blockWidget.gameObject.SetActive(state);
	}

	private void UpdateFlagsAndCounter()
	{
		_dialogueShowingPossibilityFlags[_tutorialActionId] = false;
		_tutorialActionId++;
		if (_tutorialActionId < _dialogueShowingPossibilityFlags.Count)
		{
			_dialogueShowingPossibilityFlags[_tutorialActionId] = true;
		}

		GameLogger.Log("Counter incremented and equals now: " + _tutorialActionId);
	}

	private void HideDialogue()
	{
		Vector3 destPos = _spawnedFromSide == "right" ? _rightSpawnPoint.transform.localPosition : _leftSpawnPoint.transform.localPosition;
		StartCoroutine(MoveDialogueBack(destPos));

        if (_tutorialTapScreenEvent != null)
            _tutorialTapScreenEvent();
	}

    private GameView _gameView;

	public void EnablePlayerCardsToSeeDefinition(int depth, bool dragDropComponentState)
	{
		var playerHand = _gameView.GetGameViewObjByName(TutorialGameViewObjects.PlayerHand);
		for (int i = 0; i < playerHand.transform.childCount; i++)
		{
			if (playerHand.transform.childCount > 0)
			{
				var cardGameObject = playerHand.transform.GetChild(i);
				GameTools.AdjustDepth(cardGameObject.gameObject, depth: depth);
				cardGameObject.GetComponent<UIDragDropCard>().enabled = dragDropComponentState;
			}
		}

		// First line
		var ownContainersFirstLine = _gameView.GetOwnContainersByLineId((int)ContainerOfLine.First);
		for (int i = 0; i < ownContainersFirstLine.Length; i++)
		{
			if (ownContainersFirstLine[i].transform.childCount > 1)
			{
				GameTools.AdjustDepth(ownContainersFirstLine[i].transform.GetChild(1).gameObject, depth: depth);
				ownContainersFirstLine[i].transform.GetChild(1).gameObject.GetComponent<UIDragDropCard>().enabled = dragDropComponentState;
			}
		}

		// Second line
		var ownContainersSecondLine = _gameView.GetOwnContainersByLineId((int)ContainerOfLine.Second);
		for (int i = 0; i < ownContainersSecondLine.Length; i++)
		{
			if (ownContainersSecondLine[i].transform.childCount > 1)
			{
				GameTools.AdjustDepth(ownContainersSecondLine[i].transform.GetChild(1).gameObject, depth: depth);
				ownContainersSecondLine[i].transform.GetChild(1).gameObject.GetComponent<UIDragDropCard>().enabled = dragDropComponentState;
			}
		}

		var playerDiscardPile = _gameView.GetGameViewObjByName(TutorialGameViewObjects.PlayerDiscardPile);
		GameTools.AdjustDepth(playerDiscardPile, depth: depth);
	}

	public void ShowTutorial()
	{
		switch (_tutorialActionId)
		{
            case 0:
                StartCoroutine(ShowIntroductionCoroutine());
                break;
			case 4:
				ShowFourthDialogue();
				break;
		}
	}

    private void SendTutorialStepToFlurry(int step)
    {
#if UNITY_ANDROID || UNITY_IOS
        Analytics.Flurry.Instance.LogEvent("Tutorial" + step.ToString());
#endif
#if UNITY_IOS||UNITY_ANDROID
        string eventName = "Tutorial";
        var eventParams = new Dictionary<string, object>
            {
                { "step", step }
            };
        Answers.LogCustom(eventName, eventParams);
#endif
    }

    #region Обработка тапворов

    private void TutorialTapEvent_0()
    {
        GameLogger.Log("Tap Event 0");
        ResignEvent(TutorialTapEvent_0, TutorialTapEvent_1);
    }

    private void TutorialTapEvent_1()
    {
        GameLogger.Log("Tap Event 1");
        HideArrowAndDarkenBackground();
        var opponentHealth = _gameView.GetGameViewObjByName(TutorialGameViewObjects.OpponentHealth);
        GameTools.AdjustDepth(opponentHealth, -DepthForShownGameObj);

        SendTutorialStepToFlurry(1);
        ResignEvent(TutorialTapEvent_1, TutorialTapEvent_2);
    }

    private void TutorialTapEvent_2()
    {
        GameLogger.Log("Tap Event 2");
		HideArrowAndDarkenBackground();
		var opponentFullDeck = _gameView.GetGameViewObjByName(TutorialGameViewObjects.OpponentFullDeck).transform.GetChild(0).gameObject;
		GameTools.AdjustDepth(opponentFullDeck, -DepthForShownGameObj);

        SendTutorialStepToFlurry(2);
        ResignEvent(TutorialTapEvent_2, TutorialTapEvent_3);
    }

    private void TutorialTapEvent_3()
    {
        GameLogger.Log("Tap Event 3");
        SendTutorialStepToFlurry(3);
        ResignEvent(TutorialTapEvent_3, TutorialTapEvent_4);
    }

    private void TutorialTapEvent_4()
    {
        GameLogger.Log("Tap Event 4");
        HideArrowAndDarkenBackground();
        SendTutorialStepToFlurry(4);
        ResignEvent(TutorialTapEvent_4, TutorialTapEvent_5);
    }

    private void TutorialTapEvent_5()
    {
        GameLogger.Log("Tap Event 5");
        SetBlockWindowVisibility(false);
        var firstLineId = (int)ContainerOfLine.First;
        var ownContainersFirstLine = _gameView.GetOwnContainersByLineId(firstLineId);
        foreach (var container in ownContainersFirstLine)
        {
            GameTools.AdjustDepth(container, -DepthForShownGameObj);
        }

        SendTutorialStepToFlurry(5);
        ResignEvent(TutorialTapEvent_5, TutorialTapEvent_6);
    }

    private void TutorialTapEvent_6()
    {
        GameLogger.Log("Tap Event 6");
        EnablePlayerCardsToSeeDefinition(-DepthForShownGameObj, true);
        StartCoroutine(ShowTurnButtonTipCoroutine());

        SendTutorialStepToFlurry(6);
        ResignEvent(TutorialTapEvent_6, TutorialTapEvent_7);
    }

    private void TutorialTapEvent_7()
    {
        GameLogger.Log("Tap Event 7");
        SendTutorialStepToFlurry(7);
        ResignEvent(TutorialTapEvent_7, TutorialTapEvent_8);
    }

    private void TutorialTapEvent_8()
    {
        GameLogger.Log("Tap Event 8");
        HideArrowAndDarkenBackground();
        var turnButton = _gameView.GetGameViewObjByName(TutorialGameViewObjects.TurnButton);
        GameTools.AdjustDepth(turnButton, -DepthForShownGameObj);

        SendTutorialStepToFlurry(8);
        ResignEvent(TutorialTapEvent_8, TutorialTapEvent_9);
    }

    private void TutorialTapEvent_9()
    {
        GameLogger.Log("Tap Event 9");
        EnablePlayerCardsToSeeDefinition(-DepthForShownGameObj, true);

        SendTutorialStepToFlurry(9);
        ResignEvent(TutorialTapEvent_9, TutorialTapEvent_10);
    }

    private void TutorialTapEvent_10()
    {
        GameLogger.Log("Tap Event 10");
        EnablePlayerCardsToSeeDefinition(-DepthForShownGameObj, true);
        StartCoroutine(ShowPowerStrikeDraggingCoroutine());

        SendTutorialStepToFlurry(10);
        ResignEvent(TutorialTapEvent_10, TutorialTapEvent_11);
    }

    private void TutorialTapEvent_11()
    {
        GameLogger.Log("Tap Event 11");
        SendTutorialStepToFlurry(11);
        ResignEvent(TutorialTapEvent_11, TutorialTapEvent_12);
    }

    private void TutorialTapEvent_12()
    {
        GameLogger.Log("Tap Event 12");
        HideArrowAndDarkenBackground();
        SendTutorialStepToFlurry(12);
        ResignEvent(TutorialTapEvent_12, TutorialTapEvent_13);
    }

    private void TutorialTapEvent_13()
    {
        GameLogger.Log("Tap Event 13");
        var firstLineId = (int)ContainerOfLine.First;
        var opponentsContainersFirstLine = _gameView.GetOpponentContainersByLineId(firstLineId);
        foreach (var container in opponentsContainersFirstLine)
        {
            GameTools.AdjustDepth(container, -DepthForShownGameObj);
        }

        SendTutorialStepToFlurry(13);
        ResignEvent(TutorialTapEvent_13, TutorialTapEvent_14);
    }

    private void TutorialTapEvent_14()
    {
        GameLogger.Log("Tap Event 14");
        SendTutorialStepToFlurry(14);
        ResignEvent(TutorialTapEvent_14, TutorialTapEvent_15);
    }

    private void TutorialTapEvent_15()
    {
        GameLogger.Log("Tap Event 15");
        HideArrowAndDarkenBackground();
        var playerDeck = _gameView.GetGameViewObjByName(TutorialGameViewObjects.PlayerFullDeck);
        GameTools.AdjustDepth(playerDeck, -DepthForShownGameObj);

        SendTutorialStepToFlurry(15);
        ResignEvent(TutorialTapEvent_15, TutorialTapEvent_16);
    }

    private void TutorialTapEvent_16()
    {
        GameLogger.Log("Tap Event 16");
        EnablePlayerCardsToSeeDefinition(-DepthForShownGameObj, true);
        StartCoroutine(ShowTurnButtonTipCoroutine());

        SendTutorialStepToFlurry(16);
        ResignEvent(TutorialTapEvent_16, TutorialTapEvent_17);
    }

    private void TutorialTapEvent_17()
    {
        GameLogger.Log("Tap Event 17");
        SendTutorialStepToFlurry(17);
        ResignEvent(TutorialTapEvent_17, TutorialTapEvent_18);
    }

    private void TutorialTapEvent_18()
    {
        GameLogger.Log("Tap Event 18");
        HideArrowAndDarkenBackground();
        var turnButton = _gameView.GetGameViewObjByName(TutorialGameViewObjects.TurnButton);
        GameTools.AdjustDepth(turnButton, -DepthForShownGameObj);

        SendTutorialStepToFlurry(18);
        ResignEvent(TutorialTapEvent_18, TutorialTapEvent_19);
    }

    private void TutorialTapEvent_19()
    {
        GameLogger.Log("Tap Event 19");
        EnablePlayerCardsToSeeDefinition(-DepthForShownGameObj, false);

        SendTutorialStepToFlurry(19);
        ResignEvent(TutorialTapEvent_19, TutorialTapEvent_20);
    }

    private void TutorialTapEvent_20()
    {
        GameLogger.Log("Tap Event 20");
        EnablePlayerCardsToSeeDefinition(-DepthForShownGameObj, true);
        StartCoroutine(ShowDraggingCardTipCoroutine(TutorialGameViewObjects.JakeCard, (int)ContainerOfLine.First));

        SendTutorialStepToFlurry(20);
        ResignEvent(TutorialTapEvent_20, TutorialTapEvent_21);
    }

    private void TutorialTapEvent_21()
    {
        GameLogger.Log("Tap Event 21");
        SendTutorialStepToFlurry(21);
        ResignEvent(TutorialTapEvent_21, TutorialTapEvent_22);
    }

    private void TutorialTapEvent_22()
    {
        GameLogger.Log("Tap Event 22");
        HideArrowAndDarkenBackground();

        SendTutorialStepToFlurry(22);
        ResignEvent(TutorialTapEvent_22, TutorialTapEvent_23);
    }

    private void TutorialTapEvent_23()
    {
        GameLogger.Log("Tap Event 23");
        var firstLineId = (int)ContainerOfLine.First;
        var ownContainersFirstLine = _gameView.GetOwnContainersByLineId(firstLineId);
        foreach (var container in ownContainersFirstLine)
        {
            GameTools.AdjustDepth(container, -DepthForShownGameObj);
        }

        SendTutorialStepToFlurry(23);
        ResignEvent(TutorialTapEvent_23, TutorialTapEvent_24);
    }

    private void TutorialTapEvent_24()
    {
        GameLogger.Log("Tap Event 24");
        SendTutorialStepToFlurry(24);
        ResignEvent(TutorialTapEvent_24, TutorialTapEvent_25);
    }

    private void TutorialTapEvent_25()
    {
        GameLogger.Log("Tap Event 25");
		HideArrowAndDarkenBackground();
        SendTutorialStepToFlurry(25);
        ResignEvent(TutorialTapEvent_25, TutorialTapEvent_26);
    }

    private void TutorialTapEvent_26()
    {
        GameLogger.Log("Tap Event 26");
        var ownContainersSecondLine = _gameView.GetOwnContainersByLineId((int) ContainerOfLine.Second);
        foreach (var container in ownContainersSecondLine)
        {
            GameTools.AdjustDepth(container, -DepthForShownGameObj);
        }

        SendTutorialStepToFlurry(26);
        ResignEvent(TutorialTapEvent_26, TutorialTapEvent_27);
        StartCoroutine(ShowDrawCardsTipCoroutine());
    }

    private void TutorialTapEvent_27()
    {
        GameLogger.Log("Tap Event 27");
        SendTutorialStepToFlurry(27);
        ResignEvent(TutorialTapEvent_27, TutorialTapEvent_28);
    }

    private void TutorialTapEvent_28()
    {
        GameLogger.Log("Tap Event 28");
		HideArrowAndDarkenBackground();
        var playerDeck = _gameView.GetGameViewObjByName(TutorialGameViewObjects.PlayerFullDeck);
        GameTools.AdjustDepth(playerDeck, -DepthForShownGameObj);

        SendTutorialStepToFlurry(28);
        ResignEvent(TutorialTapEvent_28, TutorialTapEvent_29);
    }

    private void TutorialTapEvent_29()
    {
        GameLogger.Log("Tap Event 29");
		SendTutorialStepToFlurry(29);
        ResignEvent(TutorialTapEvent_29, TutorialTapEvent_30);
    }

    private void TutorialTapEvent_30()
    {
        GameLogger.Log("Tap Event 30");
		HideArrowAndDarkenBackground();
        var turnButton = _gameView.GetGameViewObjByName(TutorialGameViewObjects.TurnButton);
        GameTools.AdjustDepth(turnButton, -DepthForShownGameObj);

        SendTutorialStepToFlurry(30);
        ResignEvent(TutorialTapEvent_30, TutorialTapEvent_31);
    }

    private void TutorialTapEvent_31()
    {
        GameLogger.Log("Tap Event 31");
		EnablePlayerCardsToSeeDefinition(-DepthForShownGameObj, true);
        SendTutorialStepToFlurry(31);
        ResignEvent(TutorialTapEvent_31, TutorialTapEvent_32);
    }

    private void TutorialTapEvent_32()
    {
        GameLogger.Log("Tap Event 32");
        SendTutorialStepToFlurry(32);
        ResignEvent(TutorialTapEvent_32, TutorialTapEvent_33);
    }

    private void TutorialTapEvent_33()
    {
        GameLogger.Log("Tap Event 33");
        HideArrowAndDarkenBackground();
        var cardToFind = _tutorialMission.ActionSequence[_tutorialActionId].Board;
        var ownContainersFirstLine = _gameView.GetOwnContainersByLineId((int)ContainerOfLine.First);
        for (int i = 0; i < ownContainersFirstLine.Length; i++)
        {
            if (ownContainersFirstLine[i].transform.childCount > 1)
            {
                var cardView = ownContainersFirstLine[i].transform.GetChild(1).GetComponent<CardView>();
                if (cardView.Card.Name == cardToFind)
                {
                    GameTools.AdjustDepth(cardView.gameObject, -DepthForShownGameObj);
                }
            }
        }

        SendTutorialStepToFlurry(33);
        ResignEvent(TutorialTapEvent_33, TutorialTapEvent_34);
        StartCoroutine(ShowDraggingCardTipCoroutine(TutorialGameViewObjects.SamuraiBlueRanger, (int)ContainerOfLine.First));
    }

    private void TutorialTapEvent_34()
    {
        GameLogger.Log("Tap Event 34");
        SendTutorialStepToFlurry(34);
        ResignEvent(TutorialTapEvent_34, TutorialTapEvent_35);
    }

    private void TutorialTapEvent_35()
    {
        GameLogger.Log("Tap Event 35");
		HideArrowAndDarkenBackground();
		SendTutorialStepToFlurry(35);
        ResignEvent(TutorialTapEvent_35, TutorialTapEvent_36);
    }

    private void TutorialTapEvent_36()
    {
        GameLogger.Log("Tap Event 36");
        var firstLineId = (int)ContainerOfLine.First;
        var ownContainersFirstLine = _gameView.GetOwnContainersByLineId(firstLineId);
        foreach (var container in ownContainersFirstLine)
        {
            GameTools.AdjustDepth(container, -DepthForShownGameObj);
        }

        StartCoroutine(ShowDrawCardsTipCoroutine());

        SendTutorialStepToFlurry(36);
        ResignEvent(TutorialTapEvent_36, TutorialTapEvent_37);
    }

    private void TutorialTapEvent_37()
    {
        GameLogger.Log("Tap Event 37");
        SendTutorialStepToFlurry(37);
        ResignEvent(TutorialTapEvent_37, TutorialTapEvent_38);
    }

    private void TutorialTapEvent_38()
    {
        GameLogger.Log("Tap Event 38");
		HideArrowAndDarkenBackground();
        var playerDeck = _gameView.GetGameViewObjByName(TutorialGameViewObjects.PlayerFullDeck);
        GameTools.AdjustDepth(playerDeck, -DepthForShownGameObj);

        StartCoroutine(ShowDraggingCardTipCoroutine(TutorialGameViewObjects.PowerDisc, (int)ContainerOfLine.Second));

        SendTutorialStepToFlurry(38);
        ResignEvent(TutorialTapEvent_38, TutorialTapEvent_39);
    }

    private void TutorialTapEvent_39()
    {
        GameLogger.Log("Tap Event 39");
        SendTutorialStepToFlurry(39);
        ResignEvent(TutorialTapEvent_39, TutorialTapEvent_40);
    }

    private void TutorialTapEvent_40()
    {
        GameLogger.Log("Tap Event 40");
		HideArrowAndDarkenBackground();
		SendTutorialStepToFlurry(40);
        ResignEvent(TutorialTapEvent_40, TutorialTapEvent_41);
    }

    private void TutorialTapEvent_41()
    {
        GameLogger.Log("Tap Event 41");
        var secondLineId = (int)ContainerOfLine.Second;
        var ownContainersSecondLine = _gameView.GetOwnContainersByLineId(secondLineId);
        foreach (var container in ownContainersSecondLine)
        {
            GameTools.AdjustDepth(container, -DepthForShownGameObj);
        }

        SendTutorialStepToFlurry(41);
        ResignEvent(TutorialTapEvent_41, TutorialTapEvent_42);
    }

    private void TutorialTapEvent_42()
    {
        GameLogger.Log("Tap Event 42");
        SendTutorialStepToFlurry(42);
        ResignEvent(TutorialTapEvent_42, TutorialTapEvent_43);
    }

    private void TutorialTapEvent_43()
    {
		GameLogger.Log("Tap Event 43");
		HideArrowAndDarkenBackground();
		StartCoroutine(ShowActionCardTipCoroutine());

        SendTutorialStepToFlurry(43);
        ResignEvent(TutorialTapEvent_43, TutorialTapEvent_44);
    }

    private void TutorialTapEvent_44()
    {
        GameLogger.Log("Tap Event 44");
        SendTutorialStepToFlurry(44);
        ResignEvent(TutorialTapEvent_44, TutorialTapEvent_45);
    }

    private void TutorialTapEvent_45()
    {
        GameLogger.Log("Tap Event 45");
        HideArrowAndDarkenBackground();
        SendTutorialStepToFlurry(45);
        ResignEvent(TutorialTapEvent_45, TutorialTapEvent_46);
    }

    private void TutorialTapEvent_46()
    {
        GameLogger.Log("Tap Event 46");
        var firstLineId = (int)ContainerOfLine.First;
        var secondLineId = (int)ContainerOfLine.Second;
        var ownContainersFirstLine = _gameView.GetOwnContainersByLineId(firstLineId);
		var ownContainersSecondLine = _gameView.GetOwnContainersByLineId(secondLineId);
		var opponentContainersFirstLine = _gameView.GetOpponentContainersByLineId(firstLineId);
		var opponentContainersSecondLine = _gameView.GetOpponentContainersByLineId(secondLineId);

		for (int i = 0; i < ownContainersFirstLine.Length; i++)
		{
			GameTools.AdjustDepth(ownContainersFirstLine[i], -DepthForShownGameObj);
			GameTools.AdjustDepth(ownContainersSecondLine[i], -DepthForShownGameObj);
			GameTools.AdjustDepth(opponentContainersFirstLine[i], -DepthForShownGameObj);
			GameTools.AdjustDepth(opponentContainersSecondLine[i], -DepthForShownGameObj);
		}

        SendTutorialStepToFlurry(46);
        ResignEvent(TutorialTapEvent_46, TutorialTapEvent_47);
    }

    private void TutorialTapEvent_47()
    {
        GameLogger.Log("Tap Event 47");
        SendTutorialStepToFlurry(47);
        ResignEvent(TutorialTapEvent_47, TutorialTapEvent_48);
    }

    private void TutorialTapEvent_48()
    {
        GameLogger.Log("Tap Event 48");
        HideArrowAndDarkenBackground();
        var turnButton = _gameView.GetGameViewObjByName(TutorialGameViewObjects.TurnButton);
        GameTools.AdjustDepth(turnButton, -DepthForShownGameObj);

        SendTutorialStepToFlurry(48);
        ResignEvent(TutorialTapEvent_48, TutorialTapEvent_49);
    }

    private void TutorialTapEvent_49()
    {
        GameLogger.Log("Tap Event 49");
        EnablePlayerCardsToSeeDefinition(-DepthForShownGameObj, true);

        SendTutorialStepToFlurry(49);
        ResignEvent(TutorialTapEvent_49, TutorialTapEvent_50);
    }

    private void TutorialTapEvent_50()
    {
        GameLogger.Log("Tap Event 50");
        EnablePlayerCardsToSeeDefinition(-DepthForShownGameObj, true);
        StartCoroutine(ShowInfoDialogue());

        SendTutorialStepToFlurry(50);
        ResignEvent(TutorialTapEvent_50, TutorialTapEvent_51);
    }

    private void TutorialTapEvent_51()
    {
        GameLogger.Log("Tap Event 51");
        SetBlockWindowVisibility(false);
        EnablePlayerCardsToSeeDefinition(-DepthForShownGameObj, true);

        SendTutorialStepToFlurry(51);
        ResignEvent(TutorialTapEvent_50, null);
    }

    #endregion

    private void ResignEvent(System.Action oldAction, System.Action newAction)
    {
        _tutorialTapScreenEvent -= oldAction;

        if (newAction != null)
            _tutorialTapScreenEvent += newAction;
        else
            _tutorialTapScreenEvent = null;
    }

    private void HideInfoDialogue()
    {
        SetBlockWindowVisibility(false);
        EnablePlayerCardsToSeeDefinition(-DepthForShownGameObj, true);
    }

	private void HideAllSignsAndBlocks()
	{
		SetDarkenBackgroundVisibility(false);
		SetBlockWindowVisibility(false);
		DestroyArrow();
	}

	private void HideArrowAndDarkenBackground()
	{
		SetDarkenBackgroundVisibility(false);
		DestroyArrow();
	}

	private IEnumerator MoveDialogueTo(Vector3 moveToPos)
	{
		_globalBlockPanel.gameObject.SetActive(true);
		_isPossibleShowNextDialogue = false;

		_messageDialogueGameObject.GetComponent<BoxCollider>().enabled = false;

		var distance = _messageDialogueGameObject.transform.localPosition - moveToPos;
		float magn = distance.sqrMagnitude;
		while (magn >= Threshold)
		{
			magn = (_messageDialogueGameObject.transform.localPosition - moveToPos).sqrMagnitude;
			_messageDialogueGameObject.transform.localPosition = Vector3.Lerp(_messageDialogueGameObject.transform.localPosition, moveToPos, 0.3f);

			yield return null;
		}

        _messageDialogueGameObject.GetComponent<BoxCollider>().enabled = true;
		_globalBlockPanel.gameObject.SetActive(false);
	}

	private IEnumerator ResizeBackground()
	{
		yield return new WaitForEndOfFrame();

		_darkenBackground.leftAnchor.target = UIRoot.list[0].transform;
		_darkenBackground.rightAnchor.target = UIRoot.list[0].transform;

		_darkenBackground.leftAnchor.relative = 0f;
		_darkenBackground.rightAnchor.relative = 1f;

		_darkenBackground.leftAnchor.absolute = 0;
		_darkenBackground.rightAnchor.absolute = 0;

		_darkenBackground.ResetAnchors();
	}

	private IEnumerator MoveDialogueBack(Vector3 spawnPointPos)
	{
		yield return StartCoroutine(MoveDialogueTo(spawnPointPos));

		Destroy(_messageDialogueGameObject);

		UpdateFlagsAndCounter();
		_isPossibleShowNextDialogue = true;
		GameLogger.Log("Move dialogue back - OK");
	}

	private IEnumerator ShowIntroductionCoroutine()
	{
		var side = string.Empty;
		var sound = string.Empty;

		_dialogueShowingPossibilityFlags[0] = true;
		SetBlockWindowVisibility(true);
		side = _tutorialMission.ActionSequence[0].Side;
		sound = _tutorialMission.ActionSequence[0].Sound;
	    if (!string.IsNullOrEmpty(sound))
	    {
            AudioController.Instance.PlayEffectSound(sound);
	    }
	    ShowMessageDialogue(side, PrefabName.VillainDialoguePrefab);

		while (!_isPossibleShowNextDialogue && _dialogueShowingPossibilityFlags[0])
		{
			yield return new WaitForSeconds(1f);
		}

		SetDarkenBackgroundVisibility(true);
		side = _tutorialMission.ActionSequence[1].Side;

		var opponentHealthObj = _gameView.GetGameViewObjByName(TutorialGameViewObjects.OpponentHealth);
		GameTools.AdjustDepth(opponentHealthObj, DepthForShownGameObj);
		CreateArrow(ArrowFor.Health);
		ShowMessageDialogue(side, PrefabName.RangerDialoguePrefab);

		while (!_isPossibleShowNextDialogue && _dialogueShowingPossibilityFlags[1])
		{
			yield return new WaitForSeconds(1f);
		}

        SetDarkenBackgroundVisibility(true);
		side = _tutorialMission.ActionSequence[2].Side;

		var opponentFullDeckGo = _gameView.GetGameViewObjByName(TutorialGameViewObjects.OpponentFullDeck).transform.GetChild(0).gameObject;
		GameTools.AdjustDepth(opponentFullDeckGo, DepthForShownGameObj);
		CreateArrow(ArrowFor.OpponentDeck);
		ShowMessageDialogue(side, PrefabName.RangerDialoguePrefab);

        yield return StartCoroutine(ShowDraggingCardTipCoroutine(TutorialGameViewObjects.SuperMegaforceRedCard, (int)ContainerOfLine.First));
    }

	public IEnumerator ShowDraggingCardTipCoroutine(TutorialGameViewObjects gameViewObjectToGet, int playerLineId)
	{
		yield return StartCoroutine(AnimationController.Instance.WaitForAnimations());

		while (!_isPossibleShowNextDialogue)
		{
			yield return new WaitForSeconds(1f);
		}

		IsDraggingCardStarted = false;
		IsCardDroppedOnBoard = false;
		string side = string.Empty;
		SetBlockWindowVisibility(true);
		SetDarkenBackgroundVisibility(true);

		side = _tutorialMission.ActionSequence[_tutorialActionId].Side;
		ShowMessageDialogue(side, PrefabName.RangerDialoguePrefab);

		var cardTransform = _gameView.GetGameViewObjByName(gameViewObjectToGet).transform;
		GameTools.AdjustDepth(cardTransform.gameObject, DepthForShownGameObj);

		var arrow = CreateArrow(ArrowFor.OverCardInHand);
		arrow.transform.SetParent(cardTransform);
		arrow.transform.localPosition = new Vector3(0f, _gameView.PlayerCardSize.y * 0.6f + arrow.height * 0.5f);

		while (!IsDraggingCardStarted)
		{
			yield return new WaitForSeconds(0.1f);
		}

		var ownContainers = _gameView.GetOwnContainersByLineId(playerLineId);
		for (int i = 0; i < ownContainers.Length; i++)
		{
			GameTools.AdjustDepth(ownContainers[i], DepthForShownGameObj);
		}

		if (!_isPossibleShowNextDialogue)
		{
			HideDialogue();
		}

		_globalBlockPanel.gameObject.SetActive(false);

		if (_tutorialTapScreenEvent != null)
			_tutorialTapScreenEvent();

		while (!IsCardDroppedOnBoard)
		{
			yield return new WaitForSeconds(1f);
		}

		if (_tutorialTapScreenEvent != null)
			_tutorialTapScreenEvent();

		while (!_isPossibleShowNextDialogue)
		{
			yield return new WaitForSeconds(1f);
		}

        if (_tutorialActionId == 15)
        {
            yield return StartCoroutine(ShowDraggingCardTipCoroutine(TutorialGameViewObjects.MentorJiCard, (int) ContainerOfLine.Second));
        }

        if (_tutorialActionId == 23)
        {
            yield return StartCoroutine(ShowDoubleTapOnCardTipCoroutine((int)ContainerOfLine.Second));
        }
    }

	private void ShowFourthDialogue()
	{
		var side = string.Empty;

		side = _tutorialMission.ActionSequence[_tutorialActionId].Side;
		SetBlockWindowVisibility(true);
		ShowMessageDialogue(side, PrefabName.RangerDialoguePrefab);
		EnablePlayerCardsToSeeDefinition(DepthForShownGameObj, false);
	}

    private IEnumerator ShowTurnButtonTipCoroutine()
    {
		yield return StartCoroutine(AnimationController.Instance.WaitForAnimations());

		while (!_isPossibleShowNextDialogue)
		{
			yield return new WaitForSeconds(1f);
		}

        IsTurnButtonClicked = false;
		string side = string.Empty;

		SetDarkenBackgroundVisibility(true);
		SetBlockWindowVisibility(true);

		side = _tutorialMission.ActionSequence[_tutorialActionId].Side;
        ShowMessageDialogue(side, PrefabName.RangerDialoguePrefab);
        CreateArrow(ArrowFor.TurnButton);

        var turnButton = _gameView.GetGameViewObjByName(TutorialGameViewObjects.TurnButton);
        GameTools.AdjustDepth(turnButton, DepthForShownGameObj);

        while (!IsTurnButtonClicked)
        {
            yield return new WaitForSeconds(0.1f);
        }

		if (!_isPossibleShowNextDialogue)
		{
			HideDialogue();
		}

		if (_tutorialTapScreenEvent != null)
			_tutorialTapScreenEvent();
    }

    public IEnumerator ShowMavroMockeryDialogue()
    {
        while (!_isPossibleShowNextDialogue)
        {
            yield return new WaitForSeconds(1f);
        }

        var side = string.Empty;
        var soundName = string.Empty;

        side = _tutorialMission.ActionSequence[_tutorialActionId].Side;
        soundName = _tutorialMission.ActionSequence[_tutorialActionId].Sound;
        if (!string.IsNullOrEmpty(soundName))
        {
            AudioController.Instance.PlayEffectSound(soundName);
        }

        SetBlockWindowVisibility(true);
        ShowMessageDialogue(side, PrefabName.VillainDialoguePrefab);
        EnablePlayerCardsToSeeDefinition(DepthForShownGameObj, false);

        while (!_isPossibleShowNextDialogue)
        {
            yield return new WaitForSeconds(0.5f);
        }
    }

	public IEnumerator ShowInfoDialogue()
	{
		while (!_isPossibleShowNextDialogue)
		{
			yield return new WaitForSeconds(1f);
		}

		yield return StartCoroutine(AnimationController.Instance.WaitForAnimations());

		var side = string.Empty;

		side = _tutorialMission.ActionSequence[_tutorialActionId].Side;
		SetBlockWindowVisibility(true);
		EnablePlayerCardsToSeeDefinition(DepthForShownGameObj, false);
		ShowMessageDialogue(side, PrefabName.RangerDialoguePrefab);
	}

	private IEnumerator ShowPowerStrikeDraggingCoroutine()
	{
		yield return StartCoroutine(AnimationController.Instance.WaitForAnimations());

		while (!_isPossibleShowNextDialogue)
		{
			yield return new WaitForSeconds(1f);
		}

		IsDraggingCardStarted = false;
		IsCardDroppedOnBoard = false;
		var side = string.Empty;
		side = _tutorialMission.ActionSequence[_tutorialActionId].Side;

		SetBlockWindowVisibility(true);
		SetDarkenBackgroundVisibility(true);

		var powerStrikeCard = _gameView.GetGameViewObjByName(TutorialGameViewObjects.PowerStrikeCard).transform;
		GameTools.AdjustDepth(powerStrikeCard.gameObject, DepthForShownGameObj);

		ShowMessageDialogue(side, PrefabName.RangerDialoguePrefab);
		var arrow = CreateArrow(ArrowFor.OverCardInHand);
		arrow.transform.SetParent(powerStrikeCard);
		arrow.transform.localPosition = new Vector3(0f, _gameView.PlayerCardSize.y * 0.6f + arrow.height * 0.5f);

		while (!IsDraggingCardStarted)
		{
			yield return new WaitForSeconds(0.1f);
		}

		var firstLineId = (int)ContainerOfLine.First;
		var opponentsContainers = _gameView.GetOpponentContainersByLineId(firstLineId);
		for (int i = 0; i < opponentsContainers.Length; i++)
		{
			GameTools.AdjustDepth(opponentsContainers[i], DepthForShownGameObj);
		}

        yield return new WaitForSeconds(0.1f);

		if (!_isPossibleShowNextDialogue)
		{
			HideDialogue();
		}

		_globalBlockPanel.gameObject.SetActive(false);

        if (_tutorialTapScreenEvent != null)
            _tutorialTapScreenEvent();

        while (!IsCardDroppedOnBoard)
        {
            yield return new WaitForSeconds(1f);
        }

        if (_tutorialTapScreenEvent != null)
            _tutorialTapScreenEvent();

		yield return StartCoroutine(ShowDrawCardsTipCoroutine());
    }

    private IEnumerator ShowDrawCardsTipCoroutine()
    {
        yield return StartCoroutine(AnimationController.Instance.WaitForAnimations());

        while (!_isPossibleShowNextDialogue)
        {
            yield return new WaitForSeconds(1f);
        }

        IsPlayerDeckClicked = false;
        string side = string.Empty;

        side = _tutorialMission.ActionSequence[_tutorialActionId].Side;
        SetBlockWindowVisibility(true);
        SetDarkenBackgroundVisibility(true);
        CreateArrow(ArrowFor.PlayerDeck);

        ShowMessageDialogue(side, PrefabName.RangerDialoguePrefab);

        var playerDeckGameObject = _gameView.GetGameViewObjByName(TutorialGameViewObjects.PlayerFullDeck);
        GameTools.AdjustDepth(playerDeckGameObject, DepthForShownGameObj);

        while (!IsPlayerDeckClicked)
        {
            yield return new WaitForSeconds(0.1f);
        }

        if (_tutorialTapScreenEvent != null)
            _tutorialTapScreenEvent();

        if (!_isPossibleShowNextDialogue)
        {
            HideDialogue();
        }

        while (!_isPossibleShowNextDialogue)
        {
            yield return new WaitForSeconds(1f);
        }

        switch (_tutorialActionId)
        {
            case 10:
                yield return StartCoroutine(ShowTenthDialogue());
                break;
            case 17:
                yield return StartCoroutine(ShowTurnButtonTipCoroutine());
                break;
        }
    }

	private IEnumerator ShowTenthDialogue()
	{
		while (!_isPossibleShowNextDialogue)
		{
			yield return new WaitForSeconds(1f);
		}

		yield return StartCoroutine(AnimationController.Instance.WaitForAnimations());

		var side = string.Empty;
		side = _tutorialMission.ActionSequence[_tutorialActionId].Side;

		SetBlockWindowVisibility(true);
		ShowMessageDialogue(side, PrefabName.RangerDialoguePrefab);
		EnablePlayerCardsToSeeDefinition(DepthForShownGameObj, false);
	}

	public IEnumerator ShowDoubleTapOnCardTipCoroutine(int containerLineId)
	{
		yield return StartCoroutine(AnimationController.Instance.WaitForAnimations());

		while (!_isPossibleShowNextDialogue)
		{
			yield return new WaitForSeconds(1f);
		}

		IsCardDoubleTapped = false;
		var side = string.Empty;

		side = _tutorialMission.ActionSequence[_tutorialActionId].Side;
		SetDarkenBackgroundVisibility(true);
		SetBlockWindowVisibility(true);

		var lineOfContainers = _gameView.GetOwnContainersByLineId(containerLineId);
		var cardOnBoard = _tutorialMission.ActionSequence[_tutorialActionId].Board;
		GameObject foundContainerGameObject = null;

		for (int i = 0; i < lineOfContainers.Length; i++)
		{
			if (lineOfContainers[i].transform.childCount > 1)
			{
				var cardView = lineOfContainers[i].transform.GetChild(1).GetComponent<CardView>();
				if (cardView.Card.Name == cardOnBoard)
				{
					GameTools.AdjustDepth(cardView.gameObject, DepthForShownGameObj);
					foundContainerGameObject = lineOfContainers[i];
				}
			}
		}

		ShowMessageDialogue(side, PrefabName.RangerDialoguePrefab);
		ArrowFor arrowFor = default(ArrowFor);
		switch (containerLineId)
		{
			case (int)ContainerOfLine.First:
				arrowFor = ArrowFor.OverCardInFirstLine;
				break;
			case (int)ContainerOfLine.Second:
				arrowFor = ArrowFor.OverCardInSecondLine;
				break;
		}
        CreateArrow(arrowFor, foundContainerGameObject.transform.localPosition);
		while (!IsCardDoubleTapped)
		{
			yield return new WaitForSeconds(0.2f);
		}

		GameTools.ResetDepth(foundContainerGameObject.transform.GetChild(1).gameObject, 100);

		if (!_isPossibleShowNextDialogue)
		{
			HideDialogue();
		}

		if (_tutorialTapScreenEvent != null)
			_tutorialTapScreenEvent();

		while (!_isPossibleShowNextDialogue)
		{
			yield return new WaitForSeconds(1f);
		}

		yield return StartCoroutine(AnimationController.Instance.WaitForAnimations());
	}

	private IEnumerator ShowActionCardTipCoroutine()
    {
        yield return StartCoroutine(AnimationController.Instance.WaitForAnimations());

        while (!_isPossibleShowNextDialogue)
        {
            yield return new WaitForSeconds(1f);
        }

        IsDraggingCardStarted = false;
        IsCardDroppedOnBoard = false;
        string side = string.Empty;

        SetBlockWindowVisibility(true);
        SetDarkenBackgroundVisibility(true);
        side = _tutorialMission.ActionSequence[_tutorialActionId].Side;
        ShowMessageDialogue(side, PrefabName.RangerDialoguePrefab);

        var cardTransform = _gameView.GetGameViewObjByName(TutorialGameViewObjects.CriticalHit).transform;
        GameTools.AdjustDepth(cardTransform.gameObject, DepthForShownGameObj + 20);

        var arrow = CreateArrow(ArrowFor.OverCardInHand);
        arrow.transform.SetParent(cardTransform);
        arrow.transform.localPosition = new Vector3(0f, _gameView.PlayerCardSize.y * 0.6f + arrow.height * 0.5f);

        while (!IsDraggingCardStarted)
        {
            yield return new WaitForSeconds(0.1f);
        }

        var firstLineId = (int)ContainerOfLine.First;
        var secondLineId = (int)ContainerOfLine.Second;
        var ownContainersFirstLine = _gameView.GetOwnContainersByLineId(firstLineId);
        var ownContainersSecondLine = _gameView.GetOwnContainersByLineId(secondLineId);
        var opponentContainersFirstLine = _gameView.GetOpponentContainersByLineId(firstLineId);
        var opponentContainersSecondLine = _gameView.GetOpponentContainersByLineId(secondLineId);
        for (int i = 0; i < ownContainersFirstLine.Length; i++)
        {
            GameTools.AdjustDepth(ownContainersFirstLine[i], DepthForShownGameObj);
            GameTools.AdjustDepth(ownContainersSecondLine[i], DepthForShownGameObj);
            GameTools.AdjustDepth(opponentContainersFirstLine[i], DepthForShownGameObj);
            GameTools.AdjustDepth(opponentContainersSecondLine[i], DepthForShownGameObj);
        }

        if (!_isPossibleShowNextDialogue)
        {
            HideDialogue();
        }

        _globalBlockPanel.gameObject.SetActive(false);

        if (_tutorialTapScreenEvent != null)
            _tutorialTapScreenEvent();

        while (!IsCardDroppedOnBoard)
        {
            yield return new WaitForSeconds(1f);
        }

        if (_tutorialTapScreenEvent != null)
            _tutorialTapScreenEvent();

        while (!_isPossibleShowNextDialogue)
        {
            yield return new WaitForSeconds(1f);
        }

        yield return new WaitForSeconds(2.5f);

        yield return StartCoroutine(ShowTurnButtonTipCoroutine());
    }

	/// <summary>
	/// Values of TutorialActionId (the number of the tutorial dialogue) at which the AI's turn shows
	/// one: Mavros mocks the player when his turn starts; when it ends, the player is told to long
	/// tap a card to read it, or to double tap a card to use it.
	/// </summary>
	public static class TutorialTipIds
	{
		public const int onMavrosToFirstAttack = 6;
		public const int AfterMavrosFirstTurn_NeedLongTap1 = 7;
		public const int AfterPayToDraw_Blocker = 12;
		public const int AfterMavrosFifthTurn_NeedLongTap2 = 13;
		public const int onMavrosToOpenMillPile = 18;
		public const int AfterTheNextMavrosTurn_AfterLongTap1 = 19;
		public const int OnMavrosStartNextSix = 26;
		public const int AfterMavrosSecondSixTurns_NeedLongTap3 = 27;
	}

	public class ArrowInfo
	{
		public Vector2 ArrowPositionInPercents { get; set; }
		public float Angle { get; set; }
	}
}
