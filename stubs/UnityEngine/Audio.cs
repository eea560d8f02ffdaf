// Stand-in for Unity's audio: AudioSource keeps its settings and plays a clip on the engine's
// clock (isPlaying until the clip's length has passed, or while looping); nothing is heard.
namespace UnityEngine
{
    /// <summary>A clip with a length only (the sound files are not here).</summary>
    public class AudioClip : Object
    {
        public float length = 1f;
        public int frequency = 44100;
        public int samples { get { return (int)(length * frequency); } }
    }

    public enum AudioRolloffMode { Logarithmic, Linear, Custom }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool mute;
        public bool playOnAwake = true;
        public float pan, panLevel = 1f, spread, dopplerLevel = 1f, minDistance = 1f, maxDistance = 500f;
        public AudioRolloffMode rolloffMode;
        public bool bypassEffects, bypassListenerEffects, bypassReverbZones;
        public int priority = 128;
        public bool m_Playing, m_Paused;
        public float m_StartedAt, m_PausedAt;

        public bool isPlaying
        {
            get
            {
                if (!m_Playing || m_Paused) return false;
                if (loop || clip == null) return m_Playing;
                if (time >= clip.length) m_Playing = false;
                return m_Playing;
            }
        }
        public float time
        {
            get { return ((m_Paused ? m_PausedAt : Time.time) - m_StartedAt) * Mathf.Abs(pitch); }
            set { m_StartedAt = Time.time - value / Mathf.Max(Mathf.Abs(pitch), 1e-4f); }
        }
        public void Play()
        {
            if (m_Paused) { m_StartedAt += Time.time - m_PausedAt; m_Paused = false; m_Playing = true; return; }
            m_Playing = true; m_StartedAt = Time.time;
        }
        public void Play(ulong delay) { Play(); }
        public void Stop() { m_Playing = false; m_Paused = false; }
        public void Pause() { if (m_Playing && !m_Paused) { m_Paused = true; m_PausedAt = Time.time; } }
        public void PlayOneShot(AudioClip c) { PlayOneShot(c, 1f); }
        /// <summary>One-shots are not tracked: they only count.</summary>
        public void PlayOneShot(AudioClip c, float volumeScale) { oneShots++; }
        public int oneShots;
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }

    public class AudioLowPassFilter : Behaviour
    {
        public float cutoffFrequency = 5000f;
        public float lowpassResonaceQ = 1f;
    }
}
