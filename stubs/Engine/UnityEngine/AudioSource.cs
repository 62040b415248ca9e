// Stand-in for UnityEngine.AudioSource: no sound; each played clip's name is recorded in AudioSource.PlayedClips so tests can read it.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        /// <summary>Stand-in helper: the names of all clips played by any source (Play and PlayOneShot), in order.</summary>
        public static readonly List<string> PlayedClips = new List<string>();

        float startedAt;
        bool playing;
        bool paused;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;

        /// <summary>Playing until the clip's length has passed in game time (for ever when looping).</summary>
        public bool isPlaying => playing && !paused && clip != null && (loop || Time.time - startedAt < clip.length);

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

        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip != null) PlayedClips.Add(clip.name);
        }

        public void Stop()
        {
            playing = false;
            paused = false;
        }

        public void Pause() => paused = true;
    }
}
