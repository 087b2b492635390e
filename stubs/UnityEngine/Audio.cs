// Stand-in for the Unity engine (audio): AudioClip, AudioSource, AudioType. State is kept; nothing is heard.
namespace UnityEngine
{
    public enum AudioType
    {
        UNKNOWN = 0, ACC = 1, AIFF = 2, IT = 10, MOD = 12, MPEG = 13, OGGVORBIS = 14, S3M = 17, WAV = 20, XM = 21,
        XMA = 22, VAG = 23, AUDIOQUEUE = 24
    }

    public class AudioClip : Object
    {
        public float length { get { return 1f; } }
    }

    public class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_Clip;
        [SerializeField] float m_Volume = 1f;
        bool _playing;
        double _endsAt;

        public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }

        // A clip plays for its length on the virtual clock.
        public bool isPlaying
        {
            get { return _playing && Time.s_time < _endsAt && isActiveAndEnabled; }
        }

        public void Play()
        {
            if (m_Clip == null) return;
            _playing = true;
            _endsAt = Time.s_time + m_Clip.length;
        }
        public void Stop() { _playing = false; }
        public void PlayOneShot(AudioClip clip) { }
    }
}
