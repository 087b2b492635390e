using ExitGames.Client.Photon;
using UnityEngine;

/// <summary>
/// Can be implemented to handle callbacks from PUN.
/// </summary>
public interface IPunCallbacks
{
    /// <summary>Called when the initial connection got established but before you can use the server.</summary>
    void OnConnectedToPhoton();

    /// <summary>Called after leaving a multiplayer room.</summary>
    void OnLeftRoom();

    /// <summary>Called after switching to a new MasterClient when the current one leaves.</summary>
    void OnMasterClientSwitched(PhotonPlayer newMasterClient);

    /// <summary>Called after a CreateRoom() call failed.</summary>
    /// <param name="codeAndMsg">codeAndMsg[0] is an int ErrorCode. codeAndMsg[1] is a string debug msg.</param>
    void OnPhotonCreateRoomFailed(object[] codeAndMsg);

    /// <summary>Called after JoinRoom() call failed.</summary>
    /// <param name="codeAndMsg">codeAndMsg[0] is an int ErrorCode. codeAndMsg[1] is a string debug msg.</param>
    void OnPhotonJoinRoomFailed(object[] codeAndMsg);

    /// <summary>Called when you create a room and it is entered.</summary>
	void OnCreatedRoom();

    /// <summary>Called on entering a lobby on the Master Server.</summary>
    void OnJoinedLobby();

    /// <summary>Called after leaving a lobby.</summary>
    void OnLeftLobby();

    /// <summary>Called when an attempt to connect to the Photon server failed.</summary>
    /// <param name="cause">The disconnect cause.</param>
    void OnFailedToConnectToPhoton(DisconnectCause cause);

    /// <summary>Called when something causes the connection to fail (after it was established), followed by a call to OnDisconnectedFromPhoton().</summary>
    void OnConnectionFail(DisconnectCause cause);

    /// <summary>Called after disconnecting from the Photon server.</summary>
    void OnDisconnectedFromPhoton();

    /// <summary>Called when a remote player instantiated a prefab in a PhotonView with "Network.Instantiate".</summary>
    /// <param name="info">Photon provides an extra PhotonMessageInfo for network instantiations.</param>
    void OnPhotonInstantiate(PhotonMessageInfo info);

    /// <summary>Called when the custom authentication failed. Followed by disconnect!</summary>
    /// <param name="debugMessage">Contains a debug message why authentication failed.</param>
    void OnCustomAuthenticationFailed(string debugMessage);

    /// <summary>Called when the server sent the response to a FindFriends request.</summary>
    void OnUpdatedFriendList();

    /// <summary>Called when the response to a WebRPC operation is available.</summary>
    /// <param name="response">The response of the server.</param>
    void OnWebRpcResponse(OperationResponse response);

    /// <summary>Called by PUN when a remote player requests ownership of a PhotonView.</summary>
    /// <param name="viewAndPlayer">Size 2 array: view being requested and the player requesting it.</param>
    void OnOwnershipRequest(object[] viewAndPlayer);

    /// <summary>Called when the room list was updated.</summary>
    void OnReceivedRoomListUpdate();

    /// <summary>Called when entering a room (by creating or joining it).</summary>
    void OnJoinedRoom();

    /// <summary>Called when another player entered the room.</summary>
    void OnPhotonPlayerConnected(PhotonPlayer newPlayer);

    /// <summary>Called when a remote player left the room.</summary>
    void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer);

    /// <summary>Called when a JoinRandom() call failed. The parameter provides ErrorCode and message.</summary>
    /// <param name="codeAndMsg">codeAndMsg[0] is short ErrorCode. codeAndMsg[1] is string debug msg.</param>
    void OnPhotonRandomJoinFailed(object[] codeAndMsg);

    /// <summary>Called after the connection to the master is established and authenticated.</summary>
    void OnConnectedToMaster();

    /// <summary>Called when the server limit of users is reached and the client can not connect.</summary>
    void OnPhotonMaxCccuReached();

    /// <summary>Called when custom room properties changed to propertiesThatChanged.</summary>
    void OnPhotonCustomRoomPropertiesChanged(Hashtable propertiesThatChanged);

    /// <summary>Called when custom player-properties are changed. Player and the changed properties are passed as object[].</summary>
    void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps);

    /// <summary>Called when lobby statistics were updated.</summary>
    void OnLobbyStatisticsUpdate();
}
