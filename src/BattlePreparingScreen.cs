/*
 * Runs the pre-battle lobby where both players mark themselves ready before a multiplayer match
 * starts. Create fetches the screen through UIHelper, and Init wires the button handlers and
 * MultiplayerManager callbacks and resets both ready flags to false. The local ready button and
 * the OnOpponentReady callback each update one flag. Whichever of them finds both flags true hides
 * the screen, hides the views, clears the asset cache and starts the game. Hide fades the screen
 * out, deactivates it when the fade ends, and unhooks handlers through Deinit.
 */
using System.Collections;
using UnityEngine;

public class BattlePreparingScreen : MonoBehaviour
{
	[SerializeField] private UIWidget _background;

	[SerializeField] private UIEventListener _backButton;

	[SerializeField] private UI2DSprite _opponentImage;
	[SerializeField] private UI2DSprite _opponentReadyIndicator;
	[SerializeField] private UILabel _opponentNameLbl;

	[SerializeField] private UI2DSprite _playerImage;
	[SerializeField] private UIEventListener _playerDeckButton;
	[SerializeField] private UIEventListener _playerReadyButton;
	[SerializeField] private UI2DSprite _playerReadyIndicator;
	[SerializeField] private UILabel _playerNameLbl;

	[SerializeField] private UIEventListener _startChatButton;

	[SerializeField] private GameObject _cancelGameWindow;
	[SerializeField] private UIEventListener _cancelButton;
	[SerializeField] private UIEventListener _okButton;

	private bool _isSelfReady;
	private bool _isOpponentReady;
	private TweenAlpha _tweener;
	private EventDelegate _tweenAlphaFinish;

	/// <summary>
	/// The hardware back subscription follows the active state, so deactivating the screen also
	/// drops it until the screen is enabled again.
	/// </summary>
	private void OnEnable()
	{
		MainController.OnHWBackButton += OnBackButtonClick;
	}

	private void OnDisable()
	{
		MainController.OnHWBackButton -= OnBackButtonClick;
	}
    
	/// <summary>
	/// Init runs on every call, whether the screen was already registered or newly created, so
	/// names, flags and callbacks are reset for each match.
	/// </summary>
	public static BattlePreparingScreen Create(string selfName, string opponentName)
	{
		var comp = UIHelper.Instance.GetScreen<BattlePreparingScreen>(PrefabName.BattlePreparingScreen);
		comp.Init(selfName, opponentName);

		return comp;
	}

	private void Init(string selfName, string opponentName)
	{
		_playerNameLbl.text = selfName;
		_opponentNameLbl.text = opponentName;

		// These callbacks are assigned, not added, so each one replaces whatever handler was set
		// before.
		MultiplayerManager.Instance.OnOpponentReady = OnOpponentReady;
		StartCoroutine(ResizeBackground());
        MultiplayerManager.Instance.OnPlayerLeftGame = OnPlayerLeftGame;
		MultiplayerManager.Instance.OnDisconnected = () =>
			{
				MultiplayerManager.Instance.CancelSearching();
				MultiplayerManager.Instance.CloseBattlePreparingScreen();
			};

		ShowReadyIndicator(_playerReadyIndicator, false);
		ShowReadyIndicator(_opponentReadyIndicator, false);

		_isSelfReady = false;
		_isOpponentReady = false;

		_backButton.onClick = OnBackButtonClick;
		_playerDeckButton.onClick = OnPlayerDeckButtonClicked;

		_startChatButton.onClick = OnStartChatButtonClick;
		_playerReadyButton.onClick = OnPlayerReadyButtonClick;
		_cancelButton.onClick = OnCancelButtonClick;
		_okButton.onClick = OnOkButtonClick;

		// A duration of 0 sets alpha straight to 1, undoing the fade to 0 left by an earlier Hide.
		TweenAlpha.Begin(gameObject, 0f, 1f);
	}

	private void Deinit()
	{
		_backButton.onClick = null;
		_playerDeckButton.onClick = null;

		_startChatButton.onClick = null;
		_playerReadyButton.onClick = null;
		_cancelButton.onClick = null;
		_okButton.onClick = null;

		MultiplayerManager.Instance.OnPlayerLeftGame = null;
		MultiplayerManager.Instance.OnDisconnected = null;
	}

	/// <summary>
	/// While the player-left popup is open, the back-button handler is removed, and only the
	/// popup's callback restores it. A back press during the popup therefore does not open this
	/// screen's cancel window.
	/// </summary>
	private void OnPlayerLeftGame()
	{
		MultiplayerManager.Instance.CancelSearching();
		MainController.OnHWBackButton -= OnBackButtonClick;
		PlayerLeftGameScreen.Create( () =>
			{
				MainController.OnHWBackButton += OnBackButtonClick;
			});
	}

	private void OnBackButtonClick(GameObject go)
	{
		ShowCancelGameWindow(true);
	}

	/// <summary>
	/// Called when player deck button is clicked.
	/// </summary>
	/// <param name="go">Go.</param>
	private void OnPlayerDeckButtonClicked(GameObject go)
	{
		// Deactivating fires OnDisable, and reactivating it from the designer's closed callback
		// fires OnEnable, which re-subscribes the back button.
		NGUITools.SetActive(gameObject, false);
		MainController.Instance.OnDeckDesignerClosed = () =>
			{
				NGUITools.SetActive(gameObject, true);
			};
		MainController.Instance.ShowDeckDesigner(true);
	}

	private void OnStartChatButtonClick(GameObject go)
	{
		
	}

	private void OnPlayerReadyButtonClick(GameObject go)
	{
		// Readiness is refused with a popup when no deck is selected (negative index) or the
		// selected deck fails IsCorrect; the flag stays unchanged.
		if (MainController.GameData.Player.SelectedDeckIndex < 0 || !MainController.GameData.Player.SelectedDeck.IsCorrect)
		{
			FailDeckPopup.Create(null);
			return;
		}
		AudioController.Instance.PlaySound("ready1");
		if (_isSelfReady)
		{
			_isSelfReady = false;
			// The player's own indicator follows the player's own flag, whatever the opponent's is.
			ShowReadyIndicator(_playerReadyIndicator, _isSelfReady);
			MultiplayerManager.Instance.SendReadyRequest(_isSelfReady);
		}
		else
		{
			_isSelfReady = true;
			// If the opponent is already ready, this press starts the match directly with the same
			// steps OnOpponentReady runs, so the indicator is not shown.
			MultiplayerManager.Instance.MultiplayerMenuListener.PrepareNewGame();
			MultiplayerManager.Instance.SendReadyRequest(_isSelfReady);

			if (!_isOpponentReady)
			{
				ShowReadyIndicator(_playerReadyIndicator, _isSelfReady);
			}
			else
			{
                Hide();
			    MainController.Instance.HideAllViews();
				DownloadAssetsController.Instance.ClearAllCache();
				MultiplayerManager.Instance.MultiplayerMenuListener.StartNewGame();
			}
		}
	}

	private void OnCancelButtonClick(GameObject go)
	{
		ShowCancelGameWindow(false);
	}

	private void OnOkButtonClick(GameObject go)
	{
		ShowCancelGameWindow(false);
		Hide();
		MultiplayerManager.Instance.CancelSearching();
	}

	/// <summary>
	/// The ready argument may be false when the opponent withdraws. The match starts only on the
	/// call that finds both flags true.
	/// </summary>
	private void OnOpponentReady(bool ready)
	{
	    AudioController.Instance.PlaySound("ready2");
	    _isOpponentReady = ready;

		ShowReadyIndicator(_opponentReadyIndicator, ready);

		if (_isSelfReady && _isOpponentReady)
		{
            Hide();
            MainController.Instance.HideAllViews();
			DownloadAssetsController.Instance.ClearAllCache();
			MultiplayerManager.Instance.MultiplayerMenuListener.StartNewGame();
		}
	}

	public void ShowReadyIndicator(UI2DSprite indicatorSprite, bool isVisible)
	{
		indicatorSprite.gameObject.SetActive(isVisible);
	}

	public void ShowCancelGameWindow(bool isVisible)
	{
		_cancelGameWindow.SetActive(isVisible);
	}

	public void Hide()
	{
		// OnOpponentReady is cleared here, while OnDisconnected is cleared in Deinit.
		MultiplayerManager.Instance.OnPlayerLeftGame = null;
		MultiplayerManager.Instance.OnOpponentReady = null;
		_tweenAlphaFinish = new EventDelegate(SetNoActive);
		_tweener = TweenAlpha.Begin(gameObject, 1f, 0f);
		_tweener.AddOnFinished(_tweenAlphaFinish);
		_tweener.PlayForward();

		Deinit();
	}

	private void SetNoActive()
	{
		// The callback unregisters itself so a later tween on the same TweenAlpha does not fire it
		// again.
		_tweener.RemoveOnFinished(_tweenAlphaFinish);
		gameObject.SetActive(false);
	}

	private IEnumerator ResizeBackground()
	{
		yield return new WaitForEndOfFrame();

		// With relative 0 and 1 and zero offsets, the left and right edges stretch the background
		// across the full width of the first UIRoot; the vertical anchors are not changed.
		_background.leftAnchor.target = UIRoot.list[0].transform;
		_background.rightAnchor.target = UIRoot.list[0].transform;
		_background.leftAnchor.relative = 0f;
		_background.rightAnchor.relative = 1f;
		_background.leftAnchor.absolute = 0;
		_background.rightAnchor.absolute = 0;

		_background.ResetAnchors();
	}
}
