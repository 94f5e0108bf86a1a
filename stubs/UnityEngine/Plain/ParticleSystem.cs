// Stand-in for UnityEngine.ParticleSystem (Unity engine): keeps what is set on it; Play and Stop
// only set isPlaying (on the children too, as Unity's withChildren does).
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        private bool _emissionEnabled = true;

        public bool isPlaying { get; private set; }

        public float emissionRate { get; set; } = 10f;

        public float startLifetime { get; set; } = 5f;

        public int maxParticles { get; set; } = 1000;

        public EmissionModule emission
        {
            get { return new EmissionModule(this); }
        }

        public void Play(bool withChildren = true)
        {
            SetPlaying(true, withChildren);
        }

        public void Stop(bool withChildren = true)
        {
            SetPlaying(false, withChildren);
        }

        private void SetPlaying(bool value, bool withChildren)
        {
            foreach (ParticleSystem system in withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this })
            {
                system.isPlaying = value;
            }
        }

        /// <summary>A view on the system's emission: its setter writes through, as in Unity.</summary>
        public struct EmissionModule
        {
            private readonly ParticleSystem _system;

            internal EmissionModule(ParticleSystem system)
            {
                _system = system;
            }

            public bool enabled
            {
                get { return _system._emissionEnabled; }
                set { _system._emissionEnabled = value; }
            }
        }
    }
}
