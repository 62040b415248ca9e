// Stand-in for UnityEngine.AudioSource: no sound; each played clip's name is recorded in AudioSource.PlayedClips so tests can read it.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        /// <summary>Stand-in helper: the names of all clips played by any source, in order.</summary>
        public static readonly List<string> PlayedClips = new List<string>();

        float startedAt;
        bool playing;
        bool paused;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float volume { get; set; } = 1f;
        public bool mute { get; set; }

        /// <summary>Clips have no length here (nothing is loaded), so only a looping source stays playing.</summary>
        public bool isPlaying => playing && !paused && clip != null && loop;

        public float time
        {
            get => playing && clip != null ? Time.time - startedAt : 0f;
            set => startedAt = Time.time - value;
        }

        public void Play()
        {
            if (clip == null) return;
            PlayedClips.Add(clip.name);
            playing = true;
            paused = false;
            startedAt = Time.time;
        }

        public void Play(ulong delay) => Play();

        public void Stop()
        {
            playing = false;
            paused = false;
        }

        public void Pause() => paused = true;
    }
}
