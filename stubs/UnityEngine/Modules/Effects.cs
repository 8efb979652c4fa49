// Stand-in for Unity's particle systems and lights: they keep the values set (emission, intensity) and show nothing.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public bool enableEmission = true;

        /// <summary>
        /// Unlike Unity's, these spawn and stop no particles.
        /// </summary>
        public void Play(bool withChildren = true) { }
        public void Stop(bool withChildren = true) { }
        public void Emit(int count) { }
    }

    public class Light : Behaviour
    {
        public float intensity = 1f;
    }
}
