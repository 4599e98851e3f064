// Stand-in for UnityEngine.ParticleSystem (Shuriken), ParticleSystemSimulationSpace and ParticleEmitter (Unity 4): no simulation, play state and set particles are kept.
namespace UnityEngine
{
    public enum ParticleSystemSimulationSpace { World = 1 }

    public class ParticleEmitter : Component { }

    public class ParticleSystem : Component
    {
        public struct Particle
        {
            public Vector3 position, velocity;
            public float lifetime;
        }

        public bool loop = true, playOnAwake = true;
        public float duration = 5, startLifetime = 5;
        public int maxParticles = 1000;
        public ParticleSystemSimulationSpace simulationSpace;
        bool? m_playing;
        Particle[] m_particles = new Particle[0];

        public bool isPlaying => m_playing ?? playOnAwake;
        public int particleCount => m_particles.Length;

        public void Play(bool withChildren) => setPlaying(true, withChildren);
        public void Stop() => Stop(true);
        public void Stop(bool withChildren) => setPlaying(false, withChildren);

        void setPlaying(bool value, bool withChildren)
        {
            m_playing = value;
            if (withChildren) foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>()) p.m_playing = value;
        }

        public int GetParticles(Particle[] particles)
        {
            int n = System.Math.Min(particles.Length, m_particles.Length);
            System.Array.Copy(m_particles, particles, n);
            return n;
        }

        /// <summary>
        /// Set particles never move, age or die here, so particleCount keeps this size until the
        /// next call; Unity simulates them and removes them over time.
        /// </summary>
        public void SetParticles(Particle[] particles, int size)
        {
            m_particles = new Particle[System.Math.Min(size, maxParticles)];
            System.Array.Copy(particles, m_particles, m_particles.Length);
        }
    }
}
