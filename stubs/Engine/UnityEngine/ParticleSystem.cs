// Stand-in for UnityEngine.ParticleSystem: emits nothing; tracks whether it is playing (not its children) and its main module settings.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public struct MinMaxGradient
        {
            public MinMaxGradient(Color color)
            {
                this.color = color;
            }

            public Color color { get; set; }

            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }

        /// <summary>The main module; like Unity's, a handle whose setters write through to its particle system.</summary>
        public struct MainModule
        {
            readonly ParticleSystem system;

            internal MainModule(ParticleSystem system)
            {
                this.system = system;
            }

            public MinMaxGradient startColor
            {
                get => system.startColor;
                set => system.startColor = value;
            }

            public float duration
            {
                get => system.duration;
                set => system.duration = value;
            }

            public bool loop
            {
                get => system.loop;
                set => system.loop = value;
            }

            public bool playOnAwake
            {
                get => system.playOnAwake;
                set => system.playOnAwake = value;
            }
        }

        MinMaxGradient startColor = new MinMaxGradient(Color.white);
        float duration = 5f;
        bool loop = true;
        bool playOnAwake = true;

        public MainModule main => new MainModule(this);
        public bool isPlaying { get; private set; }
        public float time { get; set; }

        public void Play() => Play(true);

        public void Play(bool withChildren)
        {
            isPlaying = true;
        }

        public void Stop() => Stop(true);

        public void Stop(bool withChildren)
        {
            isPlaying = false;
        }

        public void Pause() => Pause(true);

        public void Pause(bool withChildren)
        {
            isPlaying = false;
        }

        public void Clear() => Clear(true);

        public void Clear(bool withChildren)
        {
        }

        /// <summary>Moves the system's time to t (from 0 when restart) and leaves it not playing (paused), as Unity does.</summary>
        public void Simulate(float t, bool withChildren = true, bool restart = true, bool fixedTimeStep = true)
        {
            time = restart ? t : time + t;
            isPlaying = false;
        }
    }
}
