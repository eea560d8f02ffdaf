// Stand-in for Unity's audio: AudioSource keeps its settings and plays a clip on the engine's
// unscaled clock, as audio ignores Time.timeScale (isPlaying until the clip's length has passed
// at its pitch, or while looping); it plays on enable when playOnAwake, and stops when disabled.
// Nothing is heard.
using System;

namespace UnityEngine
{
    /// <summary>A clip with a length only (the sound files are not here).</summary>
    public class AudioClip : Object
    {
        public float length = 1f;
    }

    public enum AudioRolloffMode { Logarithmic, Linear, Custom }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool playOnAwake = true;
        public float pan, panLevel = 1f, spread, dopplerLevel = 1f, minDistance = 1f, maxDistance = 500f;
        public AudioRolloffMode rolloffMode;
        public bool bypassEffects, bypassListenerEffects, bypassReverbZones;
        /// <summary>How many one-shot clips were played (they are not tracked further).</summary>
        [NonSerialized] public int oneShots;
        [NonSerialized] bool m_Playing, m_Paused;
        [NonSerialized] float m_StartedAt, m_PausedAt;

        public bool isPlaying
        {
            get
            {
                if (!m_Playing || m_Paused || clip == null) return false;
                if (!loop && time >= clip.length) m_Playing = false;
                return m_Playing;
            }
        }
        /// <summary>Seconds into the clip.</summary>
        float time
        {
            get
            {
                if (!m_Playing) return 0f;
                float t = ((m_Paused ? m_PausedAt : Time.unscaledTime) - m_StartedAt) * Mathf.Abs(pitch);
                return loop && clip != null && clip.length > 0f ? t % clip.length : t;
            }
        }
        /// <summary>From the start, or on from where Pause left it; nothing plays without a clip.</summary>
        public void Play()
        {
            if (clip == null) return;
            if (m_Paused) { m_StartedAt += Time.unscaledTime - m_PausedAt; m_Paused = false; m_Playing = true; return; }
            m_Playing = true; m_StartedAt = Time.unscaledTime;
        }
        public void Stop() { m_Playing = false; m_Paused = false; }
        public void Pause() { if (m_Playing && !m_Paused) { m_Paused = true; m_PausedAt = Time.unscaledTime; } }
        public void PlayOneShot(AudioClip clip, float volumeScale) { if (clip != null) oneShots++; }

        internal override void OnEngineEnable() { if (playOnAwake) Play(); }
        internal override void OnEngineDisable() { Stop(); }
    }

    public class AudioListener : Behaviour { }

    public class AudioLowPassFilter : Behaviour
    {
        public float cutoffFrequency = 5000f;
    }
}
