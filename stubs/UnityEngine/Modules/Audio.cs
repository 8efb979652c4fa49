// Stand-in for Unity's audio: sources keep their state and play nothing; a clip plays for its length on the game clock (Time.time).
namespace UnityEngine
{
    /// <summary>
    /// Playback is worked out on each query from start time, pitch and clip length; a one-shot only
    /// pushes back an end time.
    /// </summary>
    public class AudioClip : Object
    {
        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
        }
    }

    public static class AudioListener
    {
        public static float volume = 1f;
    }

    public static class AudioSettings
    {
        /// <summary>
        /// Unity's dspTime is the audio system's own clock; here it is the game clock, so
        /// PlayScheduled waits in game time.
        /// </summary>
        public static double dspTime { get { return Time.time; } }
    }

    public class AudioSource : Behaviour
    {
        float m_Start = float.NegativeInfinity, m_PausedAt, m_OneShotEnd = float.NegativeInfinity;
        bool m_Playing, m_Paused;

        public AudioClip clip;
        public float volume = 1f, pitch = 1f;
        public bool loop, ignoreListenerVolume;

        float Duration { get { return clip != null ? clip.length / Mathf.Max(Mathf.Abs(pitch), 1e-6f) : 0f; } }

        public bool isPlaying
        {
            get
            {
                if (Time.time < m_OneShotEnd) return true;
                if (!m_Playing || m_Paused) return false;
                if (!loop && Time.time >= m_Start + Duration) m_Playing = false;
                return m_Playing;
            }
        }

        public float time
        {
            get
            {
                if (clip == null || !m_Playing && !m_Paused) return 0f;
                float t = ((m_Paused ? m_PausedAt : Time.time) - m_Start) * pitch;
                return t < 0f ? 0f : loop && clip.length > 0f ? t % clip.length : Mathf.Min(t, clip.length);
            }
            set { m_Start = (m_Paused ? m_PausedAt : Time.time) - value / Mathf.Max(Mathf.Abs(pitch), 1e-6f); }
        }

        public void Play() { if (m_Paused) UnPause(); else PlayDelayed(0f); }

        public void PlayDelayed(float delay)
        {
            m_Start = Time.time + delay;
            m_Playing = clip != null;
            m_Paused = false;
        }

        public void PlayScheduled(double time) { PlayDelayed((float)(time - AudioSettings.dspTime)); }

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            if (clip != null) m_OneShotEnd = Mathf.Max(m_OneShotEnd, Time.time + clip.length);
        }

        public void Stop() { m_Playing = m_Paused = false; m_OneShotEnd = float.NegativeInfinity; }

        public void Pause()
        {
            if (!isPlaying || m_Paused) return;
            m_Paused = true;
            m_PausedAt = Time.time;
        }

        public void UnPause()
        {
            if (!m_Paused) return;
            m_Start += Time.time - m_PausedAt;
            m_Paused = false;
        }
    }
}
