/*
 * Subscribes the player to Parse push channels and turns each received payload into an optional
 * sound, an optional gold reward and a message box.
 */
using System;
using Parse;
using SimpleJSON;

public static class PushNotificationManager
{
    #region Variables

    /// <summary>
    /// Three channels: one shared by all players, one per player identifier and one per game
    /// version.
    /// </summary>
    private static string[] _channels = new string[3];

    #endregion
    #region Methods

    public static void Init()
    {
        _channels[0] = "global";
        _channels[1] = "pid" + MainController.GameData.Player.PlayerIdentifier;                
        _channels[2] = "v" + MainController.GameVersion;
        GameLogger.Log(string.Format("Push Notifications Subscribed to channels: {0}, {1}, {2}", _channels[0], _channels[1], _channels[2]));
        ParsePush.SubscribeAsync(_channels);
        // Each call to Init adds another handler, so Init should run once.
        ParsePush.ParsePushNotificationReceived += ParsePushNotificationReceived;
    }
    #endregion

    private static void ParsePushNotificationReceived(object sender, ParsePushNotificationEventArgs args) 
    {
        GameLogger.Log("Parse Push: Payload string = " + args.StringPayload);

        try
        {
            JSONNode jsonObject = JSON.Parse(args.StringPayload);

            string message = (string)jsonObject["alert"];

            string soundClip = jsonObject["sound"].Value;

		    int gold = jsonObject["upGold"].AsInt;

            // A sound such as "Effects/Coin" plays as effect "Coin"; sound values without
            // "Effects" are not played.
            if (soundClip.Contains("Effects"))
            {
                string soundClipName = soundClip.Replace("Effects/", string.Empty);
                AudioController.Instance.PlayEffectSound(soundClipName);
            }

            // Only a positive upGold changes the balance, though the message box always shows the
            // gold value.
            if (gold > 0)
            {
                MainController.GameData.Player.UpdateGoldBy(gold);
            }
		
            MessageBox.Create("Congratulations!", string.Format("{0} \n Gold:{1}", message, gold));
        }
        catch (Exception e)
        {
            // A malformed payload is only logged; no gold or message is given.
            GameLogger.Log("Exception during parsing push notification message. Error: " + e.Message);
        }
    }
}
