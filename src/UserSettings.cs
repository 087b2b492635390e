/*
 * Keeps the music volume, sound volume and animations switch in a lazily created singleton backed
 * by PlayerPrefs. The first access to Instance loads the stored values. Changes stay in memory
 * until Save writes them back.
 */
using UnityEngine;

public class UserSettings
{
	private const string MusicVolumeKey = "MusicVolume";
	private const string SoundVolumeKey = "SoundVolume";
	private const string AnimationsStatusKey = "Animations";

	private static UserSettings _instance;

	public float MusicVolume { get; set; }

	public float SoundsVolume { get; set; }

	public bool AnimationsEnabled { get; set; }

    public static UserSettings Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new UserSettings();
                _instance.Load();
            }
            return _instance;
        }
    }

	public void Load()
	{
		// Reads the user's settings from the stored game preferences
		MusicVolume = PlayerPrefs.GetFloat(MusicVolumeKey, 0.2f);
		SoundsVolume = PlayerPrefs.GetFloat(SoundVolumeKey, 1f);
		// Save stores this flag as 1 or 0. When a key is missing, the defaults are music 0.2,
		// sound 1 and animations on.
		AnimationsEnabled = PlayerPrefs.GetInt(AnimationsStatusKey, 1) > 0;
	}

	public void Save()
	{
		PlayerPrefs.SetFloat(MusicVolumeKey, MusicVolume);
		PlayerPrefs.SetFloat(SoundVolumeKey, SoundsVolume);
		PlayerPrefs.SetInt(AnimationsStatusKey, AnimationsEnabled ? 1 : 0);
	}
}
