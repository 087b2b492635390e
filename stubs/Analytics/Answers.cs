// Stand-in for Fabric Answers (Fabric.Answers.Answers): each event is written to the log instead of being sent.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Fabric.Answers
{
    public static class Answers
    {
        public static void LogCustom(string eventName, Dictionary<string, object> customAttributes)
        {
            Send("Custom", eventName, customAttributes);
        }

        public static void LogLogin(string method, bool success, Dictionary<string, object> customAttributes)
        {
            Send("Login", string.Format("method={0}, success={1}", method, success), customAttributes);
        }

        public static void LogPurchase(decimal price, string currency, bool success, string itemName)
        {
            Send("Purchase", string.Format("item={0}, price={1} {2}, success={3}", itemName, price, currency, success), null);
        }

        public static void LogLevelStart(string level, Dictionary<string, object> customAttributes)
        {
            Send("LevelStart", level, customAttributes);
        }

        public static void LogLevelEnd(string level, double score, bool success, Dictionary<string, object> customAttributes)
        {
            Send("LevelEnd", string.Format("{0}, score={1}, success={2}", level, score, success), customAttributes);
        }

        public static void LogContentView(string contentName, string contentType, string contentId)
        {
            Send("ContentView", string.Format("name={0}, type={1}, id={2}", contentName, contentType, contentId), null);
        }

        /// <summary>
        /// In this stub, events are only written to the Unity log, whereas Fabric Answers sends
        /// each event to its analytics service.
        /// </summary>
        private static void Send(string kind, string text, Dictionary<string, object> attributes)
        {
            string extra = attributes == null ? string.Empty
                : " {" + string.Join(", ", attributes.Select(a => a.Key + "=" + a.Value)) + "}";
            Debug.Log("Answers." + kind + ": " + text + extra);
        }
    }
}
