// Plain stand-in for the Unity engine API (AudioSource, AudioClip, AudioListener), so the game's scripts run without Unity.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length => frequency > 0 ? (float)samples / frequency : 0f;

        AudioClip() { }

        /// <summary>
        /// _stream is ignored and the clip holds no sample data. In Unity, the flag makes the
        /// clip's data come on the fly from a reader callback.
        /// </summary>
        public static AudioClip Create(string _name, int _lengthSamples, int _channels, int _frequency, bool _stream)
            => new AudioClip { name = _name, samples = _lengthSamples, channels = _channels, frequency = _frequency };
    }

    // Nothing is heard: a source keeps its playback position, which runs on unscaled time times pitch
    // (held while paused, or while AudioListener.pause unless ignoreListenerPause). A clip that is not
    // looping ends after clip.length seconds.
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float pitch = 1f;
        float m_Volume = 1f;
        public float volume { get => m_Volume; set => m_Volume = Mathf.Clamp01(value); }
        public bool loop, ignoreListenerPause;
        public bool playOnAwake = true;
        [System.NonSerialized] bool m_Playing, m_Paused;
        [System.NonSerialized] float m_Time, m_OneShotLeft;
        [System.NonSerialized] double m_Stamp;

        static readonly HashSet<AudioSource> s_Sounding = new HashSet<AudioSource>();

        [ModuleInitializer]
        internal static void Init() { Host.OnReset += () => { s_Sounding.Clear(); AudioListener.s_Pause = false; AudioListener.volume = 1f; }; }

        public bool isPlaying { get { Advance(); return isActiveAndEnabled && ((m_Playing && !m_Paused) || m_OneShotLeft > 0f); } }
        public float time { get { Advance(); return m_Time; } set { Advance(); m_Time = value; } }

        // Plays the clip when the source first wakes in an active object.
        internal override void OnEngineAwake() { if (playOnAwake) Play(); }

        public void Play()
        {
            Advance();
            if (m_Playing && !m_Paused) m_Time = 0f;
            m_Playing = clip != null;
            m_Paused = false;
            Track();
        }

        /// <summary>
        /// The volume scale is ignored; in Unity it multiplies the source's volume for this one
        /// shot.
        /// </summary>
        public void PlayOneShot(AudioClip _clip, float _volumeScale = 1f)
        {
            Advance();
            if (_clip != null) m_OneShotLeft = Mathf.Max(m_OneShotLeft, _clip.length);
            Track();
        }

        public void Pause() { Advance(); m_Paused = true; }

        public void Stop()
        {
            Advance();
            m_Playing = m_Paused = false;
            m_Time = m_OneShotLeft = 0f;
        }

        void Track()
        {
            m_Stamp = Time.unscaledTime;
            s_Sounding.Add(this);
        }

        internal static void AdvanceAll()
        {
            foreach (AudioSource s in s_Sounding) s.Advance();
            s_Sounding.RemoveWhere(s => s == null || (!s.m_Playing && s.m_OneShotLeft <= 0f));
        }

        void Advance()
        {
            double now = Time.unscaledTime;
            float run = (float)(now - m_Stamp) * pitch;
            m_Stamp = now;
            if (m_Paused || (AudioListener.pause && !ignoreListenerPause) || run <= 0f) return;
            m_OneShotLeft = Mathf.Max(m_OneShotLeft - run, 0f);
            if (!m_Playing) return;
            m_Time += run;
            float length = clip != null ? clip.length : 0f;
            if (m_Time < length) return;
            if (loop && length > 0f) m_Time %= length;
            else { m_Playing = false; m_Time = 0f; }
        }
    }

    public class AudioListener : Behaviour
    {
        internal static bool s_Pause;

        public static float volume { get; set; } = 1f;

        public static bool pause
        {
            get => s_Pause;
            set { AudioSource.AdvanceAll(); s_Pause = value; }
        }
    }
}
