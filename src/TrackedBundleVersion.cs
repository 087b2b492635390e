/// <summary>
/// The version of this build of the game. MainController reads current.version: it is stored in
/// GameData (a new version reloads the configs) and names the server configuration and the push
/// channel.
/// </summary>
public class TrackedBundleVersion
{
    public class VersionInfo
    {
        public readonly string version;

        public VersionInfo(string version)
        {
            this.version = version;
        }
    }

    public readonly VersionInfo current = new VersionInfo("1.0.0");
}
