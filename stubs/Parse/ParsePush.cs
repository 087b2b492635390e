// Stand-in for the Parse SDK (Parse.ParsePush, ParsePushNotificationEventArgs): subscribing needs the server and fails
// as offline, so no push arrives from outside; only a test's own ReceiveForTest call delivers one.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Parse
{
    public static class ParsePush
    {
        public static event EventHandler<ParsePushNotificationEventArgs> ParsePushNotificationReceived;

        public static Task SubscribeAsync(IEnumerable<string> channels)
        {
            return ParseClient.Offline<bool>();
        }

        /// <summary>
        /// For tests only (the game never calls it): delivers a push with this JSON payload to the subscribers.
        /// </summary>
        public static void ReceiveForTest(string stringPayload)
        {
            var handler = ParsePushNotificationReceived;
            if (handler != null)
            {
                handler(null, new ParsePushNotificationEventArgs(stringPayload));
            }
        }
    }

    public class ParsePushNotificationEventArgs : EventArgs
    {
        internal ParsePushNotificationEventArgs(string stringPayload)
        {
            StringPayload = stringPayload;
        }

        public string StringPayload { get; private set; }
    }
}
