/// <summary>
/// Titles of the sounds played through AudioController.PlaySound; each name is the sound's name.
/// </summary>
public enum AudioTitleEnum
{
    SettingsButton
}
