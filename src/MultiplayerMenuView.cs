/*
 * Drives the multiplayer menu: starting or cancelling a random opponent search, a
 * challenge-a-friend flow, and help and error windows. While a search or connection is pending,
 * buttons dim to half alpha with colliders off; they return to full alpha when a battle is found
 * or searching stops. The friend flow is a chain of one-shot event handlers: the invite creates a
 * room with players, their ids build a shared room name, that name is sent once the network room
 * exists, and the invite room is left when a player joins. Init must run before Start so the
 * listener is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MultiplayerMenuView : MonoBehaviour
{
    /// <summary>
    /// Fade length in seconds for button tweens; AlphaValue is the alpha of a dimmed, disabled
    /// button.
    /// </summary>
    private const float ChangingAlphaDuration = 0.1f;
    private const float AlphaValue = 0.5f;
    [SerializeField]
    private UIWidget _background;
    [SerializeField]
    private UILabel _rankLabel;
    [SerializeField]
    private UIEventListener _backButton;
    [SerializeField]
    private UIEventListener _findOppBtn;
    [SerializeField]
    private UIEventListener _challengeAFriendBtn;
    [SerializeField]
    private UIEventListener _closeHelpWindowBtn;
    [SerializeField]
    private UIEventListener _closeErrorWindowBtn;
    [SerializeField]
    private UIEventListener _helpButton;
    [SerializeField]
    private GameObject _helpWindow;
    [SerializeField]
    private GameObject _errorWindow;
    private IMultiplayerMenuListener _listener;
    private IMainController _mainController;
    /// <summary>
    /// Room name shared with an invited friend, built from player ids plus a random number.
    /// </summary>
    private string _friendRoomName = String.Empty;

    /// <summary>
    /// If a search is already running when the screen is re-enabled, only the friend button is
    /// dimmed and the spinner is shown again; the find button stays clickable so it can cancel.
    /// </summary>
    void OnEnable()
    {
        MainController.OnHWBackButton += OnBackButtonClick;
        MultiplayerManager.Instance.OnBattleFound += OnBattleFound;
        _rankLabel.text = MainController.GameData.Player.EloRating.CurrentRating.ToString();
        if (MultiplayerManager.Instance.IsSearchingNow)
        {
            ChangeButtonState(_challengeAFriendBtn.gameObject, AlphaValue, false);
            ShowSearchingSprite(true);
        }
    }

    void Start()
    {
        _backButton.onClick = OnBackButtonClick;
        _findOppBtn.onClick = OnFindOpponentButtonClick;
        _closeHelpWindowBtn.onClick = OnHelpWindowClick;
        _closeErrorWindowBtn.onClick = OnCloseErrorBtnClick;
        _challengeAFriendBtn.onClick = OnChallengeAFriedndButtonClick;
        _helpButton.onClick = OnHelpButtonClick;
        StartCoroutine(ResizeBackground());
        // Hands the listener given in Init to the manager, so Init has to come first.
        MultiplayerManager.Instance.MultiplayerMenuListener = _listener;
    }

    void OnDisable()
    {
        MainController.OnHWBackButton -= OnBackButtonClick;
        MultiplayerManager.Instance.OnBattleFound -= OnBattleFound;
    }

    public static MultiplayerMenuView Create()
    {
        return UIHelper.Instance.GetScreen<MultiplayerMenuView>(PrefabName.MultiplayerView);
    }

    public void Init(IMultiplayerMenuListener listener, IMainController mainController)
    {
        this._listener = listener;
        _mainController = mainController;
    }

    /// <summary>
    /// Acts as a toggle. While searching, a click cancels. Otherwise both buttons are disabled
    /// until the connect callback either starts the search or reports failure.
    /// </summary>
    private void OnFindOpponentButtonClick(GameObject go)
    {
        AudioController.Instance.PlayButtonSound();
        GameLogger.Log("OnFindOpponentButtonClick");

        if (MultiplayerManager.Instance.IsSearchingNow)
        {
            StopSearching();
        }
        else
        {
            ChangeButtonState(_findOppBtn.gameObject, AlphaValue, false);
            ChangeButtonState(_challengeAFriendBtn.gameObject, AlphaValue, false);
            MultiplayerManager.Instance.Connect(StartSearchingGame, FailConnectCallback);
        }
    }

    private void OnChallengeAFriedndButtonClick(GameObject go)
    {
        AudioController.Instance.PlayButtonSound();
        // When GameManager reports IsAmazon, only the click sound plays.
        if (GameManager.Instance.IsAmazon)
        {
            return;
        }

        // Removing the handler before adding it keeps it attached at most once across repeated
        // clicks.
        GPGLocalManager.Instance.OnRoomCreatedWithPlayers -= OnRoomCreatedWithPlayers;
        GPGLocalManager.Instance.OnRoomCreatedWithPlayers += OnRoomCreatedWithPlayers;
        MainController.RunAfterSeconds(0.5f, GPGLocalManager.Instance.InviteFriend);
    }

    /// <summary>
    /// Detaches itself so it runs once per invite. Example: ids "a" and "b" with a random 42 give
    /// "ab42"; the int Range(0, 1000) yields 0 to 999.
    /// </summary>
    private void OnRoomCreatedWithPlayers(List<string> playerIds)
    {
        GPGLocalManager.Instance.OnRoomCreatedWithPlayers -= OnRoomCreatedWithPlayers;
        _friendRoomName = String.Empty;
        foreach (string playerId in playerIds)
        {
            _friendRoomName += playerId;
        }
        _friendRoomName += UnityEngine.Random.Range(0, 1000);
        MultiplayerManager.Instance.Connect(() =>
        {
            // The room-created handler is attached before joining, so it is in place when the room
            // event comes.
            MultiplayerManager.Instance.OnRoomCreated += OnPhotonRoomCreated;
            MultiplayerManager.Instance.JoinOrCreateRoomForFriends(_friendRoomName);
        }, null
        );
    }

    /// <summary>
    /// Swaps to waiting for a player to join, then sends the room name to the invite room as
    /// "RoomName:&lt;name&gt;".
    /// </summary>
    private void OnPhotonRoomCreated()
    {
        MultiplayerManager.Instance.OnRoomCreated -= OnPhotonRoomCreated;
        MultiplayerManager.Instance.OnPlayerConnectedToRoom += OnPlayerConnectedToPhotonRoom;
        string message = String.Format("{0}:{1}", "RoomName", _friendRoomName);
        GPGLocalManager.Instance.SendMessage(message);
    }

    /// <summary>
    /// Runs once: when someone joins the network room, the invite room is left.
    /// </summary>
    private void OnPlayerConnectedToPhotonRoom()
    {
        MultiplayerManager.Instance.OnPlayerConnectedToRoom -= OnPlayerConnectedToPhotonRoom;
        GPGLocalManager.Instance.LeaveRoom();
    }

    private void OnHelpWindowClick(GameObject go)
    {
        _helpWindow.SetActive(false);
    }

    private void OnHelpButtonClick(GameObject go)
    {
        _helpWindow.SetActive(true);
    }

    private void OnCloseErrorBtnClick(GameObject go)
    {
        _errorWindow.SetActive(false);
    }

    private void OnBackButtonClick(GameObject go)
    {
        AudioController.Instance.PlayButtonSound();
        _listener.Back();
    }

    private void OnBattleFound()
    {
        ChangeButtonState(_findOppBtn.gameObject, 1.0f, true);
        ChangeButtonState(_challengeAFriendBtn.gameObject, 1.0f, true);
        ShowSearchingSprite(false);
        GameLogger.Log("MultiplayerMenuView.CreateBattleScreen - OK");
    }

    public void BackToMultiplayerView()
    {

    }

    /// <summary>
    /// A failed connect restores the buttons through StopSearching and shows the error window.
    /// </summary>
    private void FailConnectCallback()
    {
        StopSearching();
        _errorWindow.SetActive(true);
    }

    private void StopSearching()
    {
        MultiplayerManager.Instance.CancelSearching();
        ChangeButtonState(_findOppBtn.gameObject, 1.0f, true);
        ChangeButtonState(_challengeAFriendBtn.gameObject, 1.0f, true);
        ShowSearchingSprite(false);
    }

    private void StartSearchingGame()
    {
        StartCoroutine(StartSearchingFreeRoom());
    }

    /// <summary>
    /// The collider toggle is what blocks clicks; the alpha tween is only visual. The button must
    /// have a Collider.
    /// </summary>
    private void ChangeButtonState(GameObject button, float toAlpha, bool isColliderEnabled)
    {
        GameLogger.Log("ChangeButtonState");
        TweenAlpha.Begin(button, ChangingAlphaDuration, toAlpha);
        button.GetComponent<Collider>().enabled = isColliderEnabled;
    }

    private void ShowSearchingSprite(bool isVisible)
    {
        // Needs a child named SearchingSprite under the find button.
        Transform rotationSpriteTransform = _findOppBtn.transform.FindChild("SearchingSprite");
        rotationSpriteTransform.gameObject.SetActive(isVisible);
    }

    /// <summary>
    /// After one end of frame, stretches the background across the first UIRoot: left anchor at
    /// relative 0, right at relative 1, with no pixel offsets.
    /// </summary>
    private IEnumerator ResizeBackground()
    {
        yield return new WaitForEndOfFrame();
        _background.leftAnchor.target = UIRoot.list[0].transform;
        _background.rightAnchor.target = UIRoot.list[0].transform;

        _background.leftAnchor.relative = 0.0f;
        _background.rightAnchor.relative = 1.0f;
        _background.leftAnchor.absolute = 0;
        _background.rightAnchor.absolute = 0;
        _background.ResetAnchors();
    }

    /// <summary>
    /// Re-enables only the find button, so it can cancel; the friend button stays dimmed during the
    /// search.
    /// </summary>
    private IEnumerator StartSearchingFreeRoom()
    {
        MultiplayerManager.Instance.CreateSearchingQueueScreen();
        yield return new WaitForSeconds(0.5f);
        ChangeButtonState(_findOppBtn.gameObject, 1.0f, true);
        ShowSearchingSprite(true);
        MultiplayerManager.Instance.JoinOrCreateRoom();
    }
}
