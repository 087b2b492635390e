/*
 * Wraps Photon PUN matchmaking and messaging for a two-player card battle, as a scene singleton
 * reached through Instance. Connect starts a connection and stores a callback that OnJoinedLobby
 * runs once. That callback either joins a lobby room whose Rank is in the player's rating band,
 * creates a new ranked room, or joins a hidden room by name for friends. When the second player
 * arrives, the two clients trade names and the master client broadcasts BattleFound, which opens
 * the preparing screen. After that, each Send method fires a named RPC at the other client, whose
 * [PunRPC] handler forwards it to the registered IMultiplayerGame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MultiplayerManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the most recently awakened manager replaces any earlier one.
    /// </summary>
    public static MultiplayerManager Instance { get; private set; }

    private const string RoomName = "PowerRangersRoom";
    private const int MaxPlayerCount = 2;

    /// <summary>
    /// Rating that splits players into two matchmaking bands; see IsInPlayerBound.
    /// </summary>
    private const int RankTreshold = 2000;

    public bool IsSearchingNow { get; set; }
    public GameObject SearchingQueueScreenObject { get; set; }
    /// <summary>
    /// Starts as an empty delegate, so it is non-null unless a caller assigns null; OnCreatedRoom
    /// still checks before invoking.
    /// </summary>
    public System.Action OnRoomCreated = () => 
    {
    };
    public System.Action OnPlayerConnectedToRoom = () => 
    {
    };

    public BattlePreparingScreen BattlePreparingScreen { get; set; }

    /// <summary>
    /// Write-only from outside; invoked through ShowPlayerHasLeftScreen when the other player
    /// disconnects.
    /// </summary>
    public Action OnPlayerLeftGame { private get; set; }
    public Action OnDisconnected { get; set; }
    /// <summary>
    /// Write-only from outside; receives the flag the opponent passed to SendReadyRequest.
    /// </summary>
    public Action<bool> OnOpponentReady { private get; set; }

    /// <summary>
    /// Raised on both clients by the BattleFound RPC; Connect subscribes ShowBattlePreparingScreen
    /// to it and Disconnect removes that subscription.
    /// </summary>
    public event Action OnBattleFound;

    /// <summary>
    /// Lobby room list cached by OnReceivedRoomListUpdate and read only by GenerateRoomName; null
    /// until the first update arrives.
    /// </summary>
    RoomInfo[] roomsList;

    PhotonView photonView;
    /// <summary>
    /// Display name with the whole-number Elo rating appended, e.g. a player named Red with rating
    /// 1532.7 gives "Red(1532)"; it is sent to the opponent and shown on the preparing screen.
    /// </summary>
    private string PlayerName
    {
        get
        {
            return string.Format("{0}({1})", MainController.GameData.Player.PlayerName, ((int)(MainController.GameData.Player.EloRating.CurrentRating)).ToString());
        }
    }
    /// <summary>
    /// Filled by the SetOpponentName RPC before BattleFound can fire, so ShowBattlePreparingScreen
    /// sees it.
    /// </summary>
    private string _opponentName;

    /// <summary>
    /// Target of every deck-selection and game-scene RPC handler; set by RegisterGameInterface.
    /// </summary>
    IMultiplayerGame _multiplayerGame;
    public IMultiplayerMenuListener MultiplayerMenuListener;

    /// <summary>
    /// One-shot callbacks from Connect: the lobby one runs in OnJoinedLobby, the failure one in
    /// OnFailedToConnectToPhoton, and each is cleared after it runs and by CancelSearching.
    /// </summary>
    private Action _joinToLobbyCallback;
    private Action _failConnectCallback;
    private Action _joinedCallback;

    private void Awake()
    {
        if (Instance != null)
        {
            Instance = null;
        }

        Instance = this;

        // The PhotonView on this object carries every RPC sent and received here.
        photonView = PhotonView.Get(this);

        // Registers CardDeck with Photon's serializer under custom type code 0, so decks can be
        // passed as RPC arguments in the deck exchange.
        ExitGames.Client.Photon.PhotonPeer.RegisterType
        (typeof(CardDeck),
         (byte)0,
         Serializer.Serialize,
         Serializer.Deserialize
         );
    }

    void Start()
    {
        IsSearchingNow = false;

        GPGLocalManager.Instance.OnPhotonRoomNameReceived += OnPhotonRoomNameReceived;
    }

    void  OnPhotonRoomNameReceived(string roomName)
    {
        // The join is deferred until OnJoinedLobby runs this callback, once the connection has
        // reached the lobby.
        Connect(() => 
        {
            JoinOrCreateRoomForFriends(roomName);
        });
    }

    #region Photon Messages

    /// <summary>
    /// PUN calls the methods in this region by name as connection and room events occur; most of
    /// them only log.
    /// </summary>
    void OnConnectedToPhoton()
    {
        GameLogger.Log("OnConnectedToPhoton");
    }

    void OnLeftRoom()
    {
        GameLogger.Log("OnLeftRoom - OK");
    }

    void OnMasterClientSwitched(PhotonPlayer newMasterClient)
    {
        GameLogger.Log("OnMasterClientSwitched - OK");
    }

    void OnPhotonCreateRoomFailed()
    {
        GameLogger.Log("OnPhotonCreateRoomFailed - OK");
    }

    void OnCreatedRoom()
    {
        GameLogger.Log("OnCreateRoom - OK");

        if (OnRoomCreated != null)
        {
            OnRoomCreated();
        }
    }

    void OnJoinedLobby()
    {
        GameLogger.Log("OnJoinedLobby");

        // Cleared after one run, so a later lobby rejoin does not repeat matchmaking.
        if (_joinToLobbyCallback != null)
        {
            _joinToLobbyCallback();
            _joinToLobbyCallback = null;
        }
    }

    void OnLeftLobby()
    {
        GameLogger.Log("OnLeftLobby - OK");
    }

    void OnDisconnectedFromPhoton()
    {
        GameLogger.Log("OnDisconnectedFromPhoton - OK");

        if (OnDisconnected != null)
        {
            OnDisconnected();
        }
    }

    void OnConnectionFail()
    {
        GameLogger.Log("OnConnectionFail - OK");
    }

    void OnFailedToConnectToPhoton(DisconnectCause cause)
    {
        // Also run once and cleared, like the lobby callback.
        if (_failConnectCallback != null)
        {
            _failConnectCallback();
            _failConnectCallback = null;
        }

        GameLogger.Log(String.Format("OnFailedToConnectToPhoton - OK. Cause: {0}", cause.ToString()));
    }

    void OnReceivedRoomListUpdate()
    {
        GameLogger.Log("RoomList is filled");
        // Refreshes the cache GenerateRoomName checks to avoid clashing room names.
        roomsList = PhotonNetwork.GetRoomList();
    }

    void OnJoinedRoom()
    {
        GameLogger.Log("Photon Player has been joined to room.");
    }

    private void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
        GameLogger.Log("OnPhotonPlayerConnected " + newPlayer.ID);

        // Only the master client starts the name exchange, and only once the room holds
        // MaxPlayerCount (2) players; the other client's reply arrives in SetOpponentName.
        if (PhotonNetwork.isMasterClient && PhotonNetwork.playerList.Length == MaxPlayerCount)
        {
            if (OnPlayerConnectedToRoom != null)
            {
                OnPlayerConnectedToRoom();
            }

            SendSelfName(PlayerName);
        }
    }

    void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
    {
        GameLogger.Log(String.Format("onPhotonPlayerDisconnected - OK. PlayerName: {0}", otherPlayer.name));
        // Reports the departure through OnPlayerLeftGame; the room and connection are not touched
        // here.
        ShowPlayerHasLeftScreen();
    }

    void OnConnectedToMaster()
    {
        GameLogger.Log("OnConnectedToMaster");
    }

    void OnPhotonInstantiate()
    {
        GameLogger.Log("OnPhotonInstantiate - OK.");
    }

    #endregion

    #region Multiplayer Functions

    /// <summary>
    /// Shows the waiting screen and marks the search as running; BattleFound or CancelSearching
    /// destroys it.
    /// </summary>
    public void CreateSearchingQueueScreen()
    {
        SearchingQueueScreenObject = UIHelper.Instance.CreatePrefab<Transform>(PrefabName.SearchingQueueScreen).gameObject;
        IsSearchingNow = true;
    }

    /// <summary>
    /// Leaving and disconnecting happen only while connected; clearing the callbacks keeps a late
    /// lobby or failure event from resuming the search after a cancel.
    /// </summary>
    public void CancelSearching()
    {
        if (PhotonNetwork.connected)
        {
            PhotonNetwork.LeaveRoom();
            Disconnect();
        }

        _joinToLobbyCallback = null;
        _failConnectCallback = null;

        if (SearchingQueueScreenObject != null)
        {
            Destroy(SearchingQueueScreenObject);
        }

        IsSearchingNow = false;
    }   

    public void CloseBattlePreparingScreen()
    {
        if (BattlePreparingScreen != null)
        {
            BattlePreparingScreen.Hide();
            BattlePreparingScreen = null;
        }
    }

    /// <summary>
    /// Both callbacks are kept for a single use; passing none just connects. Removing before adding
    /// keeps ShowBattlePreparingScreen subscribed once however often Connect is called, so one
    /// BattleFound opens one screen.
    /// </summary>
    public void Connect(Action joinToLobbyCallback = null, Action failConnectCallback = null)
    {
        _joinToLobbyCallback = joinToLobbyCallback;
        _failConnectCallback = failConnectCallback;
        OnBattleFound -= ShowBattlePreparingScreen;
        OnBattleFound += ShowBattlePreparingScreen;

        string hash = ParseData.MPHash;

        GameLogger.Log("Photon trying connect using settings " + hash);
        PhotonNetwork.ConnectUsingSettings(hash);
    }

    public void Disconnect()
    {
        OnBattleFound -= ShowBattlePreparingScreen;
        PhotonNetwork.Disconnect();
    }

    public void RegisterGameInterface(IMultiplayerGame multiplayerGame)
    {
        _multiplayerGame = multiplayerGame;
    }

    public void UnregisterGameInterface()
    {
        _multiplayerGame = null;
    }

    public string GetRoomName()
    {
        return GenerateRoomName();
    }

    public IEnumerable<RoomInfo> GetRoomList() 
    {
        return PhotonNetwork.GetRoomList();
    }

    /// <summary>
    /// Picks "Game" plus a random number from 1 to 999 (Random.Range's int upper bound is
    /// exclusive) and retries while the name matches a room in the cached lobby list, e.g. "Game42"
    /// is rejected if a listed room already uses it. With no cached list the first pick is taken.
    /// </summary>
    string GenerateRoomName()
    {
        bool available = false;
        string roomName = String.Empty;

        while (!available)
        {
            roomName = String.Format("Game{0}", UnityEngine.Random.Range(1, 1000));

            if (this.roomsList != null)
            {
                List<RoomInfo> roomsList = new List<RoomInfo>(this.roomsList);
                available = !roomsList.Exists((room) => { return room.name.Equals(roomName); });
            }
            else
            {
                available = true;
            }
        }

        return roomName;
    }

    /// <summary>
    /// Matchmaking entry point: with no listed rooms it creates one; otherwise it joins the first
    /// open room in the player's rating band, or creates one when none qualifies.
    /// </summary>
    public void JoinOrCreateRoom()
    {
        if (PhotonNetwork.countOfRooms == 0)
        {
            CreateNewRoom();

            GameLogger.Log("Room created, because count of rooms is 0");
        }
        else if (PhotonNetwork.countOfRooms > 0)
        {
            string roomName = GetFreeRoomName();

            if (String.IsNullOrEmpty(roomName))
            {
                CreateNewRoom();

                GameLogger.Log("All rooms are busy. Let's create new one - OK");
            }
            else
            {
                PhotonNetwork.JoinRoom(roomName);

                GameLogger.Log(String.Format("Found room. Name is: {0}, and joined to it", roomName));
            }
        }
    }

    /// <summary>
    /// Friends' rooms are hidden from the lobby list, so they are reached only by name, and
    /// JoinOrCreateRoom makes whichever friend arrives first the creator.
    /// </summary>
    public void JoinOrCreateRoomForFriends(string roomName)
    {
        RoomOptions roomOptions = new RoomOptions();
        roomOptions.isVisible = false;
        roomOptions.isOpen = true;
        roomOptions.maxPlayers = MaxPlayerCount;

        PhotonNetwork.JoinOrCreateRoom(roomName, roomOptions, TypedLobby.Default);
    }

    /// <summary>
    /// Takes the first room with a free seat whose lobby-visible Rank is in the player's band and
    /// returns its name, or an empty string when none fits. A Rank that is missing, not a string or
    /// not an integer throws, and that room is logged and skipped.
    /// </summary>
    string GetFreeRoomName()
    {
        String roomName = String.Empty;
        RoomInfo[] roomsList = PhotonNetwork.GetRoomList();

        foreach (var room in roomsList)
        {
            if (room.playerCount < room.maxPlayers)
            {
                try
                {
                    string roomRank = (string)room.customProperties["Rank"];
                    int rank = int.Parse(roomRank);

                    if (!IsInPlayerBound(rank))
                    {
                        continue;
                    }

                    roomName = room.name;
                }
                catch (Exception ex)
                {
                    GameLogger.Log("GetFreeRoomName Exception: " + ex.Message);
                    continue;
                }
                // Reached only after a matching room's name was taken, which ends the search.
                break;
            }
        }

        return roomName;
    }

    /// <summary>
    /// True when both ratings are at most 2000 or both are above it. Self 1950 and room 1800 match;
    /// self 2000 and room 2001 do not, because 2000 falls in the lower band.
    /// </summary>
    bool IsInPlayerBound(int opponentRank)
    {
        int selfRank = (int)MainController.GameData.Player.EloRating.CurrentRating;
        
        if (selfRank <= RankTreshold && opponentRank <= RankTreshold)
        {
            return true;
        }

        if (selfRank > RankTreshold && opponentRank > RankTreshold)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Creates a visible two-seat room tagged with the creator's whole-number rating as Rank.
    /// Listing Rank in customRoomPropertiesForLobby is what puts it into other clients' lobby room
    /// info for GetFreeRoomName to read.
    /// </summary>
    void CreateNewRoom()
    {
        RoomOptions roomOptions = new RoomOptions();
        roomOptions.isVisible = true;
        roomOptions.maxPlayers = MaxPlayerCount;
        roomOptions.isOpen = true;

        roomOptions.customRoomProperties = new ExitGames.Client.Photon.Hashtable();
        roomOptions.customRoomProperties.Add("Rank", string.Format("{0}", (int)MainController.GameData.Player.EloRating.CurrentRating));

        roomOptions.customRoomPropertiesForLobby = new string[1] { "Rank" };

        PhotonNetwork.CreateRoom(GetRoomName(), roomOptions, TypedLobby.Default);
    }

    #endregion

    #region Photon RPC functions

    // Works in static scene.
    public void SendReadyRequest(bool ready)
    {
        GameLogger.Log("SendReadyRequest: " + ready);

        // PhotonTargets.Others sends to the other client only; the sender never runs its own
        // handler, unlike SendBattleFound.
        photonView.RPC("ReadyRequest", PhotonTargets.Others, ready);
    }

    // Works in deck selection scene.
    public void SendGetOpponentDeckRequest(CardDeck cardDeck, string playerName, int rank)
    {
        // Only the master client starts the deck exchange; the reply comes back in
        // GetOpponentDeckResponse, and calls on the other client do nothing.
        if (PhotonNetwork.isMasterClient)
        {
            GameLogger.Log("SendGetOpponentDeckRequest");
            photonView.RPC("GetOpponentDeckRequest", PhotonTargets.Others, cardDeck, playerName, rank);
        }
    }

    // Works in deck selection scene.
    public void SendGetRandomNumberRequest()
    {
        // Master-only as well; the other client answers through GetRandomNumberResponse.
        if (PhotonNetwork.isMasterClient)
        {
            GameLogger.Log("GetRandomNumber");
            photonView.RPC("GetRandomNumberRequest", PhotonTargets.Others);
        }
    }

    // Works in deck selection scene.
    public void SendStartGameRequest(bool isPlayer1, int seed)
    {
        if (PhotonNetwork.isMasterClient)
        {
            GameLogger.Log("StartGame");
            photonView.RPC("StartGameRequest", PhotonTargets.Others, isPlayer1, seed);
        }
    }

    public void SendGameScreenLoadedRequest()
    {
        GameLogger.Log("Game scene is loaded!");
        photonView.RPC("GameScreenLoadedRequest", PhotonTargets.Others);
    }

    // Works in game scene.
    public void SendDrawCardsComplete()
    {
        GameLogger.Log("Send Draw cards complete");
        photonView.RPC("DrawCardsCompleteRequest", PhotonTargets.Others);
    }

    // Works in game scene.
    public void SendDrawCardRequest(int cardTag)
    {
        // Card actions travel as cardTag, plus board index and slot where given; the receiving
        // handler passes them to IMultiplayerGame unchanged.
        photonView.RPC("DrawCardRequest", PhotonTargets.Others, cardTag);
    }

    // Works in game scene.
    public void SendPlaceCardRequest(int cardTag, int index, int slot)
    {
        photonView.RPC("PlaceCardRequest", PhotonTargets.Others, cardTag, index, slot);
    }

    // Works in game scene.
    public void SendPlayerUpdateRequest(Dictionary<string, object> data, bool isOpponent)
    {
        photonView.RPC("PlayerUpdateRequest", PhotonTargets.Others, data, isOpponent);
    }

    // Works in game scene.
    public void SendRoundChangeRequest(int roundState)
    {
        photonView.RPC("RoundChangeRequest", PhotonTargets.Others, roundState);
    }

    // Works in game scene.
    public void SendAttackRequest()
    {
        photonView.RPC("AttackRequest", PhotonTargets.Others);
    }

    // Works in game scene.
    public void SendCardActivateRequest(int cardTag)
    {
        photonView.RPC("CardActivateRequest", PhotonTargets.Others, cardTag);
    }

    // Works in game scene.
    public void SendMoveElusiveCardRequest(int cardTag, int index, int slot)
    {
        photonView.RPC("MoveElusiveCardRequest", PhotonTargets.Others, cardTag, index, slot);
    }

    // Works in game scene.
    public void SendMoveCardToDiscardPileRequest(int cardTag)
    {
        photonView.RPC("MoveCardToDiscardPileRequest", PhotonTargets.Others, cardTag);
    }

    // Works in game scene.
    public void SendOnDeckClickedRequest()
    {
        photonView.RPC("OnDeckClickedRequest", PhotonTargets.Others);
    }

    // Works in game scene.
    public void SendTargetCardRequest(int cardTag, int slotIndex, int slotType)
    {
        photonView.RPC("TargetCardRequest", PhotonTargets.Others, cardTag, slotIndex, slotType);
    }

    // Works in game scene.
    public void SendOpponentSurrended()
    {
        photonView.RPC("OpponentSurrendedRequest", PhotonTargets.Others);
    }

    public void SendSelfName(string selfName)
    {
        photonView.RPC("SetOpponentName", PhotonTargets.Others, selfName);
    }

    public void SendBattleFound()
    {
        // Sent to All so the master client runs BattleFound itself as well as the other client.
        photonView.RPC("BattleFound", PhotonTargets.All);
    }

    #endregion

    void ShowPlayerHasLeftScreen()
    {
        if (OnPlayerLeftGame != null)
        {
            OnPlayerLeftGame();
        }
    }

    /// <summary>
    /// Subscribed to OnBattleFound by Connect; relies on _opponentName having been set by
    /// SetOpponentName.
    /// </summary>
    void ShowBattlePreparingScreen()
    {
        BattlePreparingScreen = global::BattlePreparingScreen.Create(
            PlayerName,
            _opponentName);
    }

    #region Photon RPC methods.

    // Works in static scene.
    [PunRPC]
    void ReadyRequest(bool ready)
    {
        if (OnOpponentReady != null)
        {
            OnOpponentReady(ready);
        }
    }

    // Works in deck selection scene.
    [PunRPC]
    void GetOpponentDeckRequest(CardDeck deck, string playerName, int rank, PhotonMessageInfo info)
    {
        // Replies to the sender with this client's deck, name and rank before storing the
        // opponent's, so the master gets its counterpart in GetOpponentDeckResponse. The Deck,
        // Name and Rank entries must have these types or the casts throw.
        var selfParams = _multiplayerGame.GetSelfParams();

        CardDeck selfDeck = (CardDeck)selfParams["Deck"];
        string selfPlayerName = (string)selfParams["Name"];
        int selfRank = (int)selfParams["Rank"];

        photonView.RPC("GetOpponentDeckResponse", info.sender, selfDeck, selfPlayerName, selfRank);

        _multiplayerGame.SetOpponentParams(deck, playerName, rank);
    }

    [PunRPC]
    void GetOpponentDeckResponse(CardDeck deck, string playerName, int rank)
    {
        // Only the master client, which sent the request, stores the response and tries to start
        // the game.
        if (PhotonNetwork.isMasterClient)
        {
            _multiplayerGame.SetOpponentParams(deck, playerName, rank);
            _multiplayerGame.TryStartGame();
        }
    }

    // Works in deck selection scene.
    [PunRPC]
    void GetRandomNumberRequest(PhotonMessageInfo info)
    {
        // Random.Range with ints excludes the upper bound, so the value is 0 to 999.
        int selfRndNumber = UnityEngine.Random.Range(0, 1000);
        photonView.RPC("GetRandomNumberResponse", info.sender, selfRndNumber);
    }

    // Works in deck selection scene.
    [PunRPC]
    void GetRandomNumberResponse(int rndNumber)
    {
        // Ignored on a non-master client; the master stores the value through
        // SetRandomOpponentNumber.
        if (PhotonNetwork.isMasterClient)
        {
            _multiplayerGame.SetRandomOpponentNumber(rndNumber);
        }
    }

    // Works in deck selection scene.
    [PunRPC]
    void StartGameRequest(bool isPlayer1, int seed)
    {
        // Sent by the master client. This and the handlers below forward straight to
        // _multiplayerGame and need RegisterGameInterface to have been called, since a null
        // interface throws.
        _multiplayerGame.StartGame(isPlayer1, seed);
    }

    // Works in game scene.
    [PunRPC]
    void GameScreenLoadedRequest()
    {
        _multiplayerGame.GameScreenLoaded();
    }

    // Works in game scene.
    [PunRPC]
    void DrawCardsCompleteRequest()
    {
        _multiplayerGame.DrawCardsComplete();
    }

    // Works in game scene.
    [PunRPC]
    void DrawCardRequest(int cardTag)
    {
        _multiplayerGame.DrawCard(cardTag);
    }

    // Works in game scene.
    [PunRPC]
    void PlaceCardRequest(int cardTag, int index, int slot)
    {
        _multiplayerGame.PlaceCard(cardTag, index, slot);
    }

    // Works in game scene.
    [PunRPC]
    void PlayerUpdateRequest(Dictionary<string, object> data, bool isOpponent)
    {
        _multiplayerGame.UpdatePlayer(data, isOpponent);
    }

    // Works in game scene.
    [PunRPC]
    void RoundChangeRequest(int roundState)
    {
        _multiplayerGame.RoundChange(roundState);
    }

    // Works in game scene.
    [PunRPC]
    void AttackRequest()
    {
        _multiplayerGame.Attack();
    }

    // Works in game scene.
    [PunRPC]
    void CardActivateRequest(int cardTag)
    {
        _multiplayerGame.OpponentCardActivated(cardTag);
    }

    // Works in game scene.
    [PunRPC]
    void MoveElusiveCardRequest(int cardTag, int index, int slot)
    {
        _multiplayerGame.MoveElusiveCard(cardTag, index, slot);
    }

    // Works in game scene.
    [PunRPC]
    void MoveCardToDiscardPileRequest(int cardTag)
    {
        _multiplayerGame.MoveCardToDiscardPile(cardTag);
    }

    // Works in game scene.
    [PunRPC]
    void OnDeckClickedRequest()
    {
        _multiplayerGame.DeckClicked();
    }

    // Works in game scene.
    [PunRPC]
    void TargetCardRequest(int cardTag, int slotIndex, int slotType)
    {
        _multiplayerGame.TargetCard(cardTag, slotIndex, slotType);
    }

    // Works in game scene.
    [PunRPC]
    void OpponentSurrendedRequest()
    {
        _multiplayerGame.OpponentSurrended();
    }

    [PunRPC]
    void SetOpponentName(string opponentName)
    {
        // Stored first so BattleFound can show it. The master got the other client's reply and
        // announces the battle; the other client got the master's name and answers with its own,
        // completing the two-step exchange.
        _opponentName = opponentName;

        if (PhotonNetwork.isMasterClient)
        {
            SendBattleFound();
        }
        else
        {
            SendSelfName(PlayerName);
        }
    }

    [PunRPC]
    void BattleFound()
    {
        // Runs on both clients and clears the search state that CreateSearchingQueueScreen set.
        if (OnBattleFound != null)
        {
            OnBattleFound();
        }

        if (SearchingQueueScreenObject != null)
        {
            Destroy(SearchingQueueScreenObject);
        }

        IsSearchingNow = false;
    }

    #endregion
}
