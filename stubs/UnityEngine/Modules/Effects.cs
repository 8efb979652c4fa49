// Stand-in for Unity's particle systems and lights: they keep their state (playing, emission, intensity...) and show nothing.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        bool? m_Playing;
        bool m_Paused;
        float m_Start;

        public bool enableEmission = true, loop = true, playOnAwake = true;
        public float emissionRate = 10f, duration = 5f;

        // Untouched, a system plays from the start if it plays on awake.
        public bool isPlaying
        {
            get
            {
                bool playing = m_Playing ?? playOnAwake;
                if (playing && !loop && Time.time >= m_Start + duration) m_Playing = playing = false;
                return playing && !m_Paused;
            }
        }


        public void Play(bool withChildren = true) { foreach (var ps in Family(withChildren)) { if (!ps.m_Paused) ps.m_Start = Time.time; ps.m_Playing = true; ps.m_Paused = false; } }
        public void Stop(bool withChildren = true) { foreach (var ps in Family(withChildren)) { ps.m_Playing = false; ps.m_Paused = false; } }
        public void Pause(bool withChildren = true) { foreach (var ps in Family(withChildren)) ps.m_Paused = ps.isPlaying; }
        public void Clear(bool withChildren = true) { }
        public void Emit(int count) { }

        ParticleSystem[] Family(bool withChildren) { return withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this }; }
    }

    public enum LightType { Spot = 0, Directional = 1, Point = 2, Area = 3 }

    public class Light : Behaviour
    {
        public LightType type = LightType.Point;
        public Color color = Color.white;
        public float intensity = 1f, range = 10f;
    }
}
