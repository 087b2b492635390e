/*
 * Plays short sounds, one-shot effects and background music through two AudioSources, and keeps
 * one name-to-clip cache that all of them share. Awake publishes the static Instance, reads the
 * name mapping and preloads every clip under Audio/Music and Audio/Themes. PlaySound and
 * PlayEffectSound both translate a requested name through the mapping. PlaySound loads the clip at
 * once from a list of Resources folders and plays it on soundSource. PlayEffectSound loads from
 * Audio/Effects in a coroutine and plays on a temporary spawned source. PlayGameMusic and
 * PlayTheme only set flags, and LateUpdate starts a random track whenever the music source has
 * stopped.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AudioController : MonoBehaviour
{
    //External clips
    public const string CardPlaceOnBoardAudioName = "CardPlaceOnBoard";
    public const string DrawCardAudioName = "DrawCard";
    public const string CounterAudioName = "counter";
    public const string CounterAndKeepAudioName = "counterAndKeep";
    public const string MyTurnStartAudioName = "MyTurnStart";
    public const string OpponentTurnStartAudioName = "OpponentTurnStart";
    public const string CoinsAudioName = "Coins";
    public const string CardToHandAudioName = "CardToHand";
    public const string AttackButtonAudioName = "AttackButton";
    public const string SelectedAudioName = "Selected";
    public const string SettingsButtonAudioName = "SettingsButton";
    public const string ShowSharacterAudioName = "ShowCharacter";
    public const string ChatPingAudioName = "ChatPing";
    public const string MultiplayerReady1 = "ready1";
    public const string MultiplayerReady2 = "ready2";
    public const string TimerWarning = "30secondwarning";
    /// <summary>
    /// Maps requested names to clip names; a name with no entry is used as the clip name unchanged.
    /// </summary>
    private Dictionary<string, string> _mappingDictionary;
    /// <summary>
    /// Set only by PlayGameMusic and PlayTheme, each of which clears the other flag when turning
    /// itself on, so LateUpdate sees at most one of them as true.
    /// </summary>
    private bool _playMusic;
    private bool _playTheme;

    [SerializeField]
    private AudioSource soundSource;

    [SerializeField]
    private AudioSource musicSource;

    /// <summary>
    /// Cache keyed by the generated MusicTrackN/ThemeTrackN names or by clip name, filled at Awake
    /// and on each successful lookup.
    /// </summary>
    private readonly Dictionary<string, AudioClip> _audioDictionary = new Dictionary<string, AudioClip>();
    private readonly List<string> _musicNamesList = new List<string>();

    private readonly List<string> _themeNamesList = new List<string>();
    /// <summary>
    /// Searched in this order by LoadAudioClip, and the first folder holding a clip of the
    /// requested name wins, so a clip in Audio/General/ hides one of the same name in a later
    /// folder.
    /// </summary>
    private readonly List<string> clipsSources = new List<string>() { "Audio/General/", "Audio/Lost/", "Audio/Won/", "Audio/SceneTutorial/" };

    /// <summary>
    /// Starts at -1, which matches no index, so the first random pick accepts any track.
    /// </summary>
    private int _lastMusicTrackIndex = -1;
    private int _lastThemeTrackIndex = -1;

    private string effectsAudioExtension = "mp3";
    private AudioType audioType = AudioType.MPEG;

    public static AudioController Instance { get; private set; }

    /// <summary>
    /// The setter writes both the live source volume and UserSettings, so a change is stored as
    /// soon as it is made.
    /// </summary>
    public float SoundsVolume
    {
        get { return soundSource.volume; }
        set
        {
            soundSource.volume = value;
            UserSettings.Instance.SoundsVolume = value;
        }
    }

    public float MusicVolume
    {
        get { return musicSource.volume; }
        set
        {
            musicSource.volume = value;
            UserSettings.Instance.MusicVolume = value;
        }
    }

    /// <summary>
    /// Turning sound on sets the volume to 1 and turning it off sets 0, so any earlier in-between
    /// level is lost.
    /// </summary>
    public bool SoundEnabled
    {
        get { return SoundsVolume > 0f; }
        set { SoundsVolume = !value ? 0 : 1; }
    }

    public bool MusicEnabled
    {
        get { return MusicVolume > 0f; }
        // Enabling music restores a fixed 0.2 volume rather than the previous level.
        set { MusicVolume = !value ? 0 : 0.2f; }
    }

    public string EffectAudioExtension
    {
        get { return effectsAudioExtension; }
    }

    public AudioType EffectAudioType
    {
        get { return audioType; }
    }

    public void SetEffectsAudioParams(string fileExt, AudioType type)
    {
        effectsAudioExtension = fileExt;
        audioType = type;
    }

    /// <summary>
    /// Instance is assigned first, then the mapping is read before anything can call PlaySound, and
    /// the music and theme clips are cached before LateUpdate first looks for a track.
    /// </summary>
    private void Awake()
    {
        Instance = this;

        CreateMappingDictionary();

        LoadGameMusic();
        LoadThemes();
    }

    private void OnEnable()
    {
        // Going through the setters applies the stored volumes to both sources and writes the same
        // values back to UserSettings.
        MusicVolume = UserSettings.Instance.MusicVolume;
        SoundsVolume = UserSettings.Instance.SoundsVolume;
    }

    /// <summary>
    /// Runs every frame; a new track starts only when a mode is on, the music volume is above 0.05
    /// and nothing is playing, so a track ending or StopMusic leads to the next random pick on a
    /// later frame.
    /// </summary>
    private void LateUpdate()
    {
        if (_playMusic || _playTheme)
        {
            if (MusicVolume > 0.05f && !musicSource.isPlaying)
            {
                string musicName = string.Empty;
                if (_playMusic)
                {
                    musicName = GetRandomGameMusic();
                }

                if (_playTheme)
                {
                    musicName = GetRandomTheme();
                }

                PlayMusic(musicName);
            }
        }
    }

    private void CreateMappingDictionary()
    {
        _mappingDictionary = ConfigsReader.Instance.ReadAudioMappingConfig();
    }

    /// <summary>
    /// Picks a random index other than the previous one by drawing again until it differs. For
    /// example, with 3 tracks and a last index of 1, only 0 or 2 are accepted; Random.Range
    /// excludes its upper bound, so indices stay in range.
    /// </summary>
    private string GetRandomGameMusic()
    {
        if (_musicNamesList.Count == 0)
        {
            return string.Empty;
        }

        if (_musicNamesList.Count == 1)
        {
            return _musicNamesList[0];
        }

        int musicIndex = _lastMusicTrackIndex;
        while (musicIndex == _lastMusicTrackIndex)
        {
            musicIndex = UnityEngine.Random.Range(0, _musicNamesList.Count);
        }

        _lastMusicTrackIndex = musicIndex;

        return _musicNamesList[musicIndex];
    }

    private string GetRandomTheme()
    {
        if (_themeNamesList.Count == 0)
        {
            return string.Empty;
        }

        if (_themeNamesList.Count == 1)
        {
            return _themeNamesList[0];
        }

        int musicIndex = _lastThemeTrackIndex;
        while (musicIndex == _lastThemeTrackIndex)
        {
            musicIndex = UnityEngine.Random.Range(0, _themeNamesList.Count);
        }

        _lastThemeTrackIndex = musicIndex;

        return _themeNamesList[musicIndex];
    }

    /// <summary>
    /// Each clip is keyed by its position in the loaded array, e.g. the third one as MusicTrack2,
    /// so names follow the order LoadAll returns.
    /// </summary>
    private void LoadGameMusic()
    {
        AudioClip[] clips = Resources.LoadAll<AudioClip>("Audio/Music/");

        for (int i = 0; i < clips.Length; i++)
        {
            string trackName = string.Format("MusicTrack{0}", i);
            _audioDictionary.Add(trackName, clips[i]);
            _musicNamesList.Add(trackName);
        }
    }

    private void LoadThemes()
    {
        AudioClip[] clips = Resources.LoadAll<AudioClip>("Audio/Themes/");

        for (int i = 0; i < clips.Length; i++)
        {
            string trackName = string.Format("ThemeTrack{0}", i);
            _audioDictionary.Add(trackName, clips[i]);
            _themeNamesList.Add(trackName);
        }
    }

    /// <summary>
    /// Checks the cache first, then tries each folder in clipsSources and caches the first hit. If
    /// no folder has the clip, it logs a warning and returns null without caching, so each later
    /// call for that name searches the folders again.
    /// </summary>
    private AudioClip LoadAudioClip(string clipName)
    {
        if (_audioDictionary.ContainsKey(clipName))
        {
            return _audioDictionary[clipName];
        }

        string clipPath = string.Empty;

        foreach (string source in clipsSources)
        {
            clipPath = source + clipName;
            AudioClip clip = Resources.Load<AudioClip>(clipPath);

            if (clip != null)
            {
                _audioDictionary.Add(clipName, clip);
                return clip;
            }
        }

        GameLogger.LogWarning("AudioClip with name " + clipName + " was not found");

        return null;
    }

    /// <summary>
    /// Polls once per frame until the async load ends. It caches the clip only if it loaded and is
    /// not cached yet, because another effect coroutine for the same name may have cached it first.
    /// The callback always runs, with null when nothing loaded.
    /// </summary>
    private IEnumerator LoadEffectAudioClip(string clipName, Action<AudioClip> callback)
    {
        ResourceRequest request = Resources.LoadAsync<AudioClip>("Audio/Effects/" + clipName);

        while (!request.isDone)
        {
            yield return null;
        }

        AudioClip clip = request.asset as AudioClip;

        if (clip != null && !_audioDictionary.ContainsKey(clipName))
        {
            _audioDictionary.Add(clipName, clip);
        }

        callback.Invoke(clip);
    }

    public bool IsExist(string soundName)
    {
        return true;
    }

    /// <summary>
    /// Unmapped names pass through as clip names, and PlayOneShot lets several sounds overlap on
    /// the one source without cutting each other off.
    /// </summary>
    public void PlaySound(string soundName)
    {
        string clipName;

        if (_mappingDictionary.ContainsKey(soundName))
        {
            clipName = _mappingDictionary[soundName];
        }
        else
        {
            clipName = soundName;
        }

        PlayAudio(clipName, soundSource);
    }

    public void PlaySound(AudioTitleEnum soundTitle)
    {
        // The enum member's name is used as the lookup key.
        PlaySound(soundTitle.ToString());
    }

    public void PlayEffectSound(string effectName)
    {
        string clipName;

        if (_mappingDictionary.ContainsKey(effectName))
        {
            clipName = _mappingDictionary[effectName];
        }
        else
        {
            clipName = effectName;
        }

        // Runs as a coroutine on this component, so it needs this GameObject to be active.
        StartCoroutine(PlayEffectAudio(clipName));
    }

    /// <summary>
    /// Returning early when nothing changes keeps the current track playing. Otherwise the music
    /// stops, the theme flag is cleared when turning game music on, and LateUpdate starts a new
    /// track on a later frame.
    /// </summary>
    public void PlayGameMusic(bool play)
    {
        if (_playMusic == play)
        {
            return;
        }

        StopMusic();

        if (play && _playTheme)
        {
            _playTheme = false;
        }

        _playMusic = play;
    }

    public void PlayTheme(bool play)
    {
        if (_playTheme == play)
        {
            return;
        }

        StopMusic();

        if (play && _playMusic)
        {
            _playMusic = false;
        }

        _playTheme = play;
    }

    public void PlayButtonSound()
    {
        PlaySound("ButtonPing");
    }

    public void PlayWinMusic()
    {
        PlaySound("victory");
    }

    public void PlayLostMusic()
    {
        PlaySound("lost");
    }

    private void PlayAudio(string audioName, AudioSource source)
    {
        AudioClip clip = LoadAudioClip(audioName);

        if (clip != null)
        {
            source.PlayOneShot(clip);
        }
    }

    /// <summary>
    /// Each effect gets its own spawned source, so effects play at the same time and are removed
    /// one by one. The volume is copied once at the start, so later volume changes don't affect an
    /// effect already playing. The source is polled every 0.2 s and destroyed once it stops, also
    /// when no clip was found.
    /// </summary>
    private IEnumerator PlayEffectAudio(string clipName)
    {
        AudioSource source = UIHelper.Instance.CreatePrefab<AudioSource>(PrefabName.AudioPlayer, null);

        source.volume = SoundsVolume;

        AudioClip clip = null;

        if (_audioDictionary.ContainsKey(clipName))
        {
            clip = _audioDictionary[clipName];
        }
        else
        {
            yield return StartCoroutine(LoadEffectAudioClip(clipName, (audioClip) => { clip = audioClip; }));
        }

        GameLogger.Log(string.Format("Audio {0} loaded and clip = {1}", clipName, clip));

        if (clip != null)
        {
            source.clip = clip;
            source.Play();
        }

        while (source.isPlaying)
        {
            yield return new WaitForSeconds(0.2f);
        }

        source.clip = null;
        clip = null;

        Destroy(source.gameObject);
    }

    /// <summary>
    /// A clip not found in any folder leaves the music source stopped, so LateUpdate tries again on
    /// a later frame.
    /// </summary>
    private void PlayMusic(string musicName)
    {
        AudioClip clip = LoadAudioClip(musicName);

        if (clip != null)
        {
            musicSource.clip = clip;
            musicSource.Play();
        }
    }

    private void StopMusic()
    {
        musicSource.Stop();
    }

    public void StopSound()
    {
        soundSource.Stop();
    }
}
