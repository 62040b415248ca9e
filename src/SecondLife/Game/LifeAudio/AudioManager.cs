using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace SecondLife.Game.LifeAudio
{
    /// <summary>
    /// 音频管理
    /// Plays the game's sounds: the background music on one looping source, and each sound of the audio enums
    /// (EnumSfxAudio, EnumExamAudio …) on a source of its own, so that one sound can be stopped alone. A sound's
    /// clip is the resource named after its enum and its value, EnumSfxAudio/Notice for EnumSfxAudio.Notice.
    /// </summary>
    public class AudioManager
    {
        /// <summary>The resource of the background music.</summary>
        private const string BGMusicClip = "BGMusic";

        private readonly GameObject m_Root;

        private readonly AudioSource m_MusicSource;

        private readonly List<AudioSource> m_SoundSources = new List<AudioSource>();

        private readonly Dictionary<string, AudioClip> m_Clips = new Dictionary<string, AudioClip>();

        public AudioManager()
        {
            m_Root = new GameObject("AudioManager");
            Object.DontDestroyOnLoad(m_Root);
            m_MusicSource = m_Root.AddComponent<AudioSource>();
            m_MusicSource.playOnAwake = false;
            m_MusicSource.loop = true;
        }

        /// <summary>Plays the sound once, beside the sounds already playing; EnumSfxAudio.Null plays nothing.</summary>
        public void Play(Enum audio)
        {
            if (audio is EnumSfxAudio sfx && sfx == EnumSfxAudio.Null)
            {
                return;
            }
            var source = m_SoundSources.Find(s => !s.isPlaying);
            if (source == null)
            {
                source = m_Root.AddComponent<AudioSource>();
                source.playOnAwake = false;
                m_SoundSources.Add(source);
            }
            source.clip = ClipOf(audio);
            source.Play();
        }

        /// <summary>Stops the sound wherever it is playing.</summary>
        public void Stop(Enum audio)
        {
            var clip = ClipOf(audio);
            foreach (var source in m_SoundSources)
            {
                if (source.clip == clip)
                {
                    source.Stop();
                }
            }
        }

        /// <summary>
        /// Plays the background music; music already playing goes on where it is, unless restart asks for it
        /// from the beginning.
        /// </summary>
        public void PlayBGMusic(bool restart = false)
        {
            if (m_MusicSource.isPlaying && !restart)
            {
                return;
            }
            m_MusicSource.clip = Load(BGMusicClip);
            m_MusicSource.Play();
        }

        public void StopBGMusic()
        {
            m_MusicSource.Stop();
        }

        /// <summary>A player with a source of its own, for a sound that is started, waited on and stopped by itself.</summary>
        public AudioPlayer GetAudioPlayer()
        {
            var source = m_Root.AddComponent<AudioSource>();
            source.playOnAwake = false;
            return new AudioPlayer(source, this);
        }

        /// <summary>The clip of the sound.</summary>
        internal AudioClip GetClip(Enum audio)
        {
            return ClipOf(audio);
        }

        /// <summary>The sources playing now, the music among them.</summary>
        public List<AudioPlayer> GetAllRuningPlayer()
        {
            var players = new List<AudioPlayer>();
            if (m_MusicSource.isPlaying)
            {
                players.Add(new AudioPlayer(m_MusicSource));
            }
            foreach (var source in m_SoundSources)
            {
                if (source.isPlaying)
                {
                    players.Add(new AudioPlayer(source));
                }
            }
            return players;
        }

        private AudioClip ClipOf(Enum audio)
        {
            return Load(audio.GetType().Name + "/" + audio);
        }

        private AudioClip Load(string path)
        {
            if (!m_Clips.TryGetValue(path, out var clip))
            {
                clip = Resources.Load<AudioClip>(path);
                m_Clips[path] = clip;
            }
            return clip;
        }
    }
}
