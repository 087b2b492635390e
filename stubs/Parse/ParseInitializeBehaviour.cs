// Stand-in for the Parse SDK (Parse.ParseInitializeBehaviour): the scene component that initializes ParseClient.
using UnityEngine;

namespace Parse
{
    public class ParseInitializeBehaviour : MonoBehaviour
    {
        public string applicationID;
        public string dotnetKey;

        private void Awake()
        {
            ParseClient.Initialize(new ParseClient.Configuration { ApplicationId = applicationID, WindowsKey = dotnetKey });
        }
    }
}
