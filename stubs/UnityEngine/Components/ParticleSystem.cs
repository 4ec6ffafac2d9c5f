// Stand-in for UnityEngine's ParticleSystem: play state, time since play and the module settings the game sets; no particles.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        bool playing = true, emitting = true;
        float startedAt = Time.time, size = 1f, simSpeed = 1f;
        Vector3 shapeScale = Vector3.one;

        public bool isPlaying => playing;
        public float time => playing ? Time.time - startedAt : 0f;
        /// <summary>
        /// Same as isPlaying, and withChildren is ignored; Unity's IsAlive stays true after Stop
        /// until the emitted particles die, and also checks child systems.
        /// </summary>
        public bool IsAlive(bool withChildren = true) => playing;
        public void Play() { if (!playing) startedAt = Time.time; playing = true; }
        public void Stop() => playing = false;
        public Color startColor { get; set; } = Color.white;
        public float startSize { get => size; set => size = value; }
        public bool enableEmission { get => emitting; set => emitting = value; }

        public EmissionModule emission => new EmissionModule(this);
        public MainModule main => new MainModule(this);
        public ShapeModule shape => new ShapeModule(this);

        public struct EmissionModule
        {
            readonly ParticleSystem ps;
            internal EmissionModule(ParticleSystem ps) { this.ps = ps; }
            public bool enabled { get => ps.emitting; set => ps.emitting = value; }
        }

        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public float startSize { get => ps.size; set => ps.size = value; }
            public float simulationSpeed { get => ps.simSpeed; set => ps.simSpeed = value; }
        }

        public struct ShapeModule
        {
            readonly ParticleSystem ps;
            internal ShapeModule(ParticleSystem ps) { this.ps = ps; }
            public Vector3 scale { get => ps.shapeScale; set => ps.shapeScale = value; }
        }
    }
}
