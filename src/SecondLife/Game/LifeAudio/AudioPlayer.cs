using UnityEngine;

namespace SecondLife.Game.LifeAudio
{
    /// <summary>
    /// 音频播放器
    /// One source of the audio manager as the settings see it: whether it loops (the music does), its volume and
    /// whether it is muted.
    /// </summary>
    public class AudioPlayer
    {
        private readonly AudioSource m_Source;

        public AudioPlayer(AudioSource source)
        {
            m_Source = source;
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
