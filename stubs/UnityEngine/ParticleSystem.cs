// Stand-in for UnityEngine.ParticleSystem (legacy properties): keeps its settings and play state, emits nothing.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        bool m_Playing;
        bool m_Paused;
        float m_Time;
        [System.NonSerialized] bool m_AutoPlayed;

        public bool playOnAwake = true;
        public bool loop = true;
        public float duration = 5f;
        public float startLifetime = 5f;
        public float startSpeed = 5f;
        public float startSize = 1f;
        public float startDelay;
        public float startRotation;
        public Color startColor = Color.white;
        public float gravityModifier;
        public float emissionRate = 10f;
        public bool enableEmission = true;
        public float playbackSpeed = 1f;
        public int maxParticles = 1000;

        public bool isPlaying { get { return m_Playing && !m_Paused; } }
        public bool isPaused { get { return m_Paused; } }
        public bool isStopped { get { return !m_Playing; } }
        /// <summary>
        /// This is always 0, and GetParticles gives 0 too, because this stub never spawns
        /// particles. Unity reports the number of live particles.
        /// </summary>
        public int particleCount { get { return 0; } }
        public float time { get { return m_Time; } set { m_Time = value; } }

        public void Play() { Play(true); }
        public void Play(bool withChildren)
        {
            m_Playing = true; m_Paused = false; m_AutoPlayed = true;
            if (withChildren) foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>()) if (p != this) p.Play(false);
        }

        public void Stop() { Stop(true); }
        public void Stop(bool withChildren)
        {
            // A stop before the first frame wins over playOnAwake, as in Unity.
            m_Playing = false; m_Paused = false; m_Time = 0f; m_AutoPlayed = true;
            if (withChildren) foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>()) if (p != this) p.Stop(false);
        }

        public void Pause() { Pause(true); }
        public void Pause(bool withChildren)
        {
            if (m_Playing) m_Paused = true;
            if (withChildren) foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>()) if (p != this) p.Pause(false);
        }

        public void Clear() { }
        public void Clear(bool withChildren) { }
        public void Emit(int count) { }
        public bool IsAlive() { return m_Playing; }
        public bool IsAlive(bool withChildren) { return m_Playing; }
        /// <summary>
        /// This stub only adds t to time. Unity's Simulate(t) restarts the system by default before
        /// fast-forwarding by t, and leaves it paused.
        /// </summary>
        public void Simulate(float t) { m_Time += t; }

        public int GetParticles(Particle[] particles) { return 0; }
        public void SetParticles(Particle[] particles, int size) { }

        internal override void EngineUpdate(float dt)
        {
            if (!m_AutoPlayed) { m_AutoPlayed = true; if (playOnAwake) m_Playing = true; }
            if (!m_Playing || m_Paused) return;
            m_Time += dt * playbackSpeed;
            if (m_Time >= duration)
            {
                if (loop) m_Time %= duration > 0f ? duration : 1f;
                else { m_Time = duration; m_Playing = false; }
            }
        }

        public struct Particle
        {
            public Vector3 position { get; set; }
            public Vector3 velocity { get; set; }
            public float lifetime { get; set; }
            public float startLifetime { get; set; }
            public float size { get; set; }
            public float rotation { get; set; }
            public Color32 color { get; set; }
        }
    }
}
