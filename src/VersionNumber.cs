/*
 * Logs the running assembly's version when this component starts, and keeps the component alive
 * across scene loads.
 */
using UnityEngine;

public class VersionNumber : MonoBehaviour
{
    public bool ShowVersionInformation;
    public bool ShowVersionDuringTheFirst20Seconds = true;

    Rect position = new Rect(0, 0, 100, 20);
    static string version;



    public VersionNumber()
    {

    }

    public static string Version
    {
        get
        {
            // Reads the version by reflection on first access and caches it in the static field
            // for later calls.
            if (version == null)
                version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();

            return version;
        }
    }
    // Use this for initialization
    void Start()
    {
        DontDestroyOnLoad(this);

        GameLogger.Log(string.Format("Currently running version is {0}", Version));
    }


}
