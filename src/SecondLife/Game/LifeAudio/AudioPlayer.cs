using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine;
using Object = UnityEngine.Object;

namespace SecondLife.Game.LifeAudio
{
    /// <summary>
    /// 音频播放器
    /// One source of the audio manager as the settings see it: whether it loops (the music does), its volume and
    /// whether it is muted; a source of its own (GetAudioPlayer) also plays, waits on and stops its sound.
    /// </summary>
    public class AudioPlayer
    {
        private readonly AudioSource m_Source;

        private readonly AudioManager m_Manager;

        public AudioPlayer(AudioSource source, AudioManager manager = null)
        {
            m_Source = source;
            m_Manager = manager;
        }

        /// <summary>Plays the sound at the volume and waits until it ends or source is cancelled; onEnd runs when it ended.</summary>
        public async UniTask Play(Enum audio, Action onEnd = null, float volume = 1, CancellationTokenSource source = null)
        {
            m_Source.clip = m_Manager.GetClip(audio);
            m_Source.volume = Mathf.Clamp01(volume);
            m_Source.Play();
            var token = source?.Token ?? CancellationToken.None;
            if (await UniTask.WaitUntil(() => !m_Source.isPlaying, cancellationToken: token).SuppressCancellationThrow())
            {
                m_Source.Stop();
                return;
            }
            onEnd?.Invoke();
        }

        /// <summary>Stops the sound, from the next frame.</summary>
        public async UniTask Stop()
        {
            await UniTask.Yield();
            m_Source.Stop();
        }

        /// <summary>Stops the sound and lets the source go: the player is not used again.</summary>
        public void Stanby()
        {
            m_Source.Stop();
            Object.Destroy(m_Source);
        }

        public bool IsLooping()
        {
            return m_Source.loop;
        }

        /// <summary>Sets the volume, from 0 (silent) to 1.</summary>
        public void ChangeVolume(float volume)
        {
            m_Source.volume = Mathf.Clamp01(volume);
        }

        public void SetMute(bool mute)
        {
            m_Source.mute = mute;
        }
    }
}
