// Stand-in for the Unity engine (UnityEngine): audio clips and sources; the speaker is a printed line "♪ <clip name>" when a source starts playing.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        int m_Samples, m_Frequency;

        public float length { get { return m_Frequency > 0 ? (float)m_Samples / m_Frequency : 0f; } }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, m_Samples = lengthSamples, m_Frequency = frequency };
        }
    }

    public sealed class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_Clip;
        [SerializeField] float m_Volume = 1f;
        [SerializeField] float m_Pitch = 1f;
        [SerializeField] float m_MinDistance = 1f;
        [SerializeField] bool m_Loop;
        [SerializeField] bool m_PlayOnAwake = true;
        bool m_Playing;
        double m_End, m_OneShotEnd = double.NegativeInfinity;

        public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
        public float pitch { get { return m_Pitch; } set { m_Pitch = value; } }
        public float minDistance { get { return m_MinDistance; } set { m_MinDistance = value; } }
        public bool loop { get { return m_Loop; } set { m_Loop = value; } }
        public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }

        public bool isPlaying
        {
            get { return (m_Playing && (m_Loop || Time.s_Time < m_End)) || Time.s_Time < m_OneShotEnd; }
        }

        public void Play()
        {
            if (!CanPlay() || m_Clip == null) return;
            m_Playing = true;
            // The end time ignores pitch; in Unity a pitch of 2 plays a clip in half its length,
            // so here isPlaying stays true longer for a raised pitch.
            m_End = Time.s_Time + m_Clip.length;
            Speak(m_Clip, m_Volume);
        }

        public void Stop() { m_Playing = false; m_OneShotEnd = double.NegativeInfinity; }

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            if (!CanPlay() || clip == null) return;
            m_OneShotEnd = System.Math.Max(m_OneShotEnd, Time.s_Time + clip.length);
            Speak(clip, m_Volume * volumeScale);
        }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1f)
        {
            if (clip == null) return;
            GameObject go = new GameObject("One shot audio");
            go.transform.position = position;
            AudioSource source = go.AddComponent<AudioSource>();
            source.clip = clip;
            source.volume = volume;
            source.Play();
            Destroy(go, clip.length);
        }

        bool CanPlay()
        {
            if (isActiveAndEnabled) return true;
            Engine.Print("Can not play a disabled audio source");
            return false;
        }

        // A source heard at no volume makes no sound.
        static void Speak(AudioClip clip, float volume)
        {
            if (volume > 0f) Engine.Print("♪ " + clip.name);
        }

        internal override void EngineEnable()
        {
            if (m_PlayOnAwake && m_Clip != null) Play();
        }

        internal override void EngineDisable() { Stop(); }
    }
}
