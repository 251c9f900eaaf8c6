// Stand-in for the engine's particle systems (UnityEngine): play state only, no particles.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public bool enableEmission = true;
        public float duration = 5;
        // Systems play from the start, as with the engine's default Play On Awake.
        public bool isPlaying { get; private set; } = true;

        public void Play()
        {
            SetPlaying(true);
        }

        public void Stop()
        {
            SetPlaying(false);
        }

        public void Pause()
        {
            SetPlaying(false);
        }

        void SetPlaying(bool value)
        {
            foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true))
            {
                p.isPlaying = value;
            }
        }
    }
}
