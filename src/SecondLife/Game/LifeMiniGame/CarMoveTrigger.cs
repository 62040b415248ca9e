using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using SecondLife.Game.LifeAudio;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityExtension;

namespace SecondLife.Game.LifeMiniGame
{
    /// <summary>
    /// 踏板
    /// A pedal of the road test, the gas or the brake (which backs the car when held): held down with the engine
    /// running, it gives the car its power (1 for the gas, BackCarPoswer backwards for the brake), lets go of the other
    /// pedal, tilts the speed needle (smallZhen) and sounds the engine or the reversing beep.
    /// </summary>
    public class CarMoveTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public bool IsTouchDown { get; private set; }

        private bool m_IsGas;

        private Action<float> m_SetPower;

        private CarMoveTrigger m_Other;

        private Transform m_Needle;

        private float m_Power;

        private AudioPlayer m_EnginePlayer;

        private AudioPlayer m_BackUpPlayer;

        private bool m_EngineOn;

        private bool m_SfxEnabled;

        private Action m_FirstTouch;

        private CancellationTokenSource m_SfxSource;

        public void Init(bool isGas, Action<float> setPower, CarMoveTrigger other, Transform needle, float power, AudioPlayer enginePlayer, AudioPlayer backUpPlayer)
        {
            m_IsGas = isGas;
            m_SetPower = setPower;
            m_Other = other;
            m_Needle = needle;
            m_Power = isGas ? power : -power;
            m_EnginePlayer = enginePlayer;
            m_BackUpPlayer = backUpPlayer;
        }

        /// <summary>The action runs the first time the pedal is pressed.</summary>
        public void SetFirstTouchCallback(Action action)
        {
            m_FirstTouch = action;
        }

        /// <summary>From now on, pressing the pedal sounds.</summary>
        public void SetGasSfxEnabel()
        {
            m_SfxEnabled = true;
        }

        public void OnEngineStateChange(bool on)
        {
            m_EngineOn = on;
            if (!on)
            {
                Release();
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            m_FirstTouch?.Invoke();
            m_FirstTouch = null;
            if (!m_EngineOn)
            {
                return;
            }
            m_Other.Release();
            IsTouchDown = true;
            m_SetPower(m_Power);
            m_Needle.localEulerAngles = new Vector3(0, 0, -90 * m_Power);
            if (m_SfxEnabled)
            {
                m_SfxSource.SafeCancel();
                m_SfxSource = new CancellationTokenSource();
                (m_IsGas ? m_EnginePlayer : m_BackUpPlayer).Play(m_IsGas ? EnumCarDriveAudio.Driver_Exam_EngineLoop : EnumCarDriveAudio.Driver_Exam_BackUp,
                    null, 1, m_SfxSource).Forget();
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            Release();
        }

        /// <summary>Stops the pedal's sounds for good, as the game ends.</summary>
        public void CancelAllSourceWhenDestroy()
        {
            m_SfxSource.SafeCancel();
            IsTouchDown = false;
        }

        private void Release()
        {
            if (!IsTouchDown)
            {
                return;
            }
            IsTouchDown = false;
            m_SfxSource.SafeCancel();
            m_SetPower(0);
            m_Needle.localEulerAngles = Vector3.zero;
        }
    }
}
