// Stand-in for the Parse SDK (Parse.ParseClient): keeps the configuration; there is no Parse server here.
using UnityEngine;

namespace Parse
{
    public static class ParseClient
    {
        public struct Configuration
        {
            public string ApplicationId { get; set; }
            public string WindowsKey { get; set; }
            public string Server { get; set; }
        }

        public static Configuration CurrentConfiguration { get; private set; }

        /// <summary>
        /// Unlike the Parse SDK, this only stores the configuration and logs a message, and Server
        /// goes unused.
        /// </summary>
        public static void Initialize(Configuration configuration)
        {
            CurrentConfiguration = configuration;
            Debug.Log("Parse: initialized (stand-in, no server here; requests fail as offline)");
        }

        internal static System.Threading.Tasks.Task<T> Offline<T>()
        {
            return System.Threading.Tasks.Task.FromException<T>(
                new System.Net.Http.HttpRequestException("Parse: no connection to the server (offline)"));
        }
    }
}
