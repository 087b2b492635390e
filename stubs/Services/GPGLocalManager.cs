// Stand-in for the Google Play Games friend-invite front (GPGLocalManager): with no sign-in, an invite finds no one,
// so no invite room is made and no room name arrives.
using System;
using System.Collections.Generic;
using UnityEngine;

public class GPGLocalManager
{
    private static GPGLocalManager _instance;

    public Action<List<string>> OnRoomCreatedWithPlayers;

    public Action<string> OnPhotonRoomNameReceived;

    public static GPGLocalManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new GPGLocalManager();
            }
            return _instance;
        }
    }

    public void InviteFriend()
    {
        Debug.Log("GPGLocalManager.InviteFriend: not signed in, no one to invite");
    }

    public void SendMessage(string message)
    {
        Debug.Log("GPGLocalManager.SendMessage: no invite room, not sent: " + message);
    }

    public void LeaveRoom()
    {
        Debug.Log("GPGLocalManager.LeaveRoom");
    }
}
