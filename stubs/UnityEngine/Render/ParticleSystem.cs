// Stand-in for UnityEngine: ParticleSystem (play state, emission and start values held; no particles are simulated)
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public struct MinMaxCurve
        {
            public float constant;
            public MinMaxCurve(float constant) { this.constant = constant; }
            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem system;
            internal EmissionModule(ParticleSystem system) { this.system = system; }
            public bool enabled { get { return system.emissionEnabled; } set { system.emissionEnabled = value; } }
            public MinMaxCurve rate { get { return system.emissionRate; } set { system.emissionRate = value; } }
        }

        bool emissionEnabled = true;
        MinMaxCurve emissionRate = 10f;
        bool playing = true;
        float playStart = Time.time, stopTime = float.MaxValue;

        public bool loop = true;
        public float duration = 5f;
        public float startSize = 1f;
        public float startLifetime = 5f;

        public EmissionModule emission { get { return new EmissionModule(this); } }

        public bool isPlaying { get { return playing && (loop || Time.time - playStart < duration); } }

        public bool IsAlive()
        {
            // With no particles simulated, IsAlive here comes from the clock: true while playing
            // and for startLifetime seconds after a stop or a non-looping run's end, whereas Unity
            // checks for live particles.
            float end = loop ? stopTime : Mathf.Min(stopTime, playStart + duration);
            return isPlaying || Time.time < end + startLifetime;
        }

        public void Play()
        {
            foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>())
            {
                if (ps.isPlaying) continue;
                ps.playing = true;
                ps.playStart = Time.time;
                ps.stopTime = float.MaxValue;
            }
        }

        public void Stop()
        {
            foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>())
            {
                if (ps.playing) ps.stopTime = Mathf.Min(Time.time, ps.loop ? Time.time : ps.playStart + ps.duration);
                ps.playing = false;
            }
        }
    }
}
