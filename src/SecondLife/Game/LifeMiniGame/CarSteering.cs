using System;
using UnityEngine;

namespace SecondLife.Game.LifeMiniGame
{
    /// <summary>
    /// 考试车辆
    /// The car of the road test on its exam ground: with the engine running it goes at its pedal's power and turns
    /// with the wheel. On the ground it reaches the first area (CurProcessFinish), stops in the parking bay (the
    /// countdown starts, and stops when it moves), is checked in the bay once the test wall is up, and passes on
    /// coming back to where it started; leaving the ground ends the test.
    /// </summary>
    public class CarSteering : MonoBehaviour
    {
        /// <summary>How far from its start, in areas, the car may go before it has left the ground.</summary>
        private const float GroundAreas = 10;

        public Transform FrontLight { get; private set; }

        public Transform TurnLeftLight { get; private set; }

        public Transform TurnRightLight { get; private set; }

        public bool IsEngineStart { get; set; }

        /// <summary>Set when the car reaches the area of the present step; the exam clears it for each step.</summary>
        public bool CurProcessFinish { get; set; }

        /// <summary>Set once the car is in the parking bay's part of the ground.</summary>
        public bool CloseParkAreaAnim { get; private set; }

        private DriveTestGame m_Config;

        private float m_Power;

        private float m_Steering;

        private float m_Heading;

        private Vector3 m_Start;

        private bool m_Parked;

        private bool m_Over;

        private Transform m_FirstArea;

        private Transform m_ParkArea;

        private Transform m_Bay;

        private Transform m_TestWall;

        private Action<string> m_GameOver;

        private Action m_GamePass;

        private Action m_StartCountdown;

        private Action m_StopCountdown;

        private Action<bool, string> m_CheckPos;

        /// <summary>The power of the pedal held: 1 for full gas, below 0 backwards, 0 for none.</summary>
        public void SetGasPower(float power)
        {
            m_Power = power;
        }

        /// <summary>The wheel's turn, from -1 (full left) to 1 (full right).</summary>
        public void SetSteeringAmount(float amount)
        {
            m_Steering = amount;
        }

        public void SetConfig(DriveTestGame config)
        {
            m_Config = config;
            m_Start = transform.localPosition;
            var ground = transform.parent;
            m_FirstArea = ground.Find("ProcedureCheckRoot/FirstFinishArea");
            m_ParkArea = ground.Find("ProcedureCheckRoot/SecondAllin");
            m_Bay = m_ParkArea.Find("BottomAllin");
            m_TestWall = ground.Find("Walls/ExamTest");
        }

        public void SetGameOverCallback(Action<string> callback)
        {
            m_GameOver = callback;
        }

        public void SetGamePassCallback(Action callback)
        {
            m_GamePass = callback;
        }

        public void SetStartCoutdownCallback(Action callback)
        {
            m_StartCountdown = callback;
        }

        public void SetStopCoutdownCallback(Action callback)
        {
            m_StopCountdown = callback;
        }

        public void SetCheckPosOKCallback(Action<bool, string> callback)
        {
            m_CheckPos = callback;
        }

        private void Awake()
        {
            FrontLight = transform.Find("FrontLight");
            TurnLeftLight = transform.Find("TurnLeftLight");
            TurnRightLight = transform.Find("TurnRightLight");
        }

        private void Update()
        {
            if (m_Config == null || m_Over)
            {
                return;
            }
            float speed = IsEngineStart ? m_Power * m_Config.MaxSpeed : 0;
            m_Heading += m_Steering * m_Config.MaxSteeringAngle * (speed / Math.Max(m_Config.MaxSpeed, 1)) * Time.deltaTime;
            float radians = m_Heading * Mathf.Deg2Rad;
            transform.localPosition += new Vector3(Mathf.Sin(radians), Mathf.Cos(radians), 0) * speed * Time.deltaTime;
            transform.localEulerAngles = new Vector3(0, 0, -m_Heading);
            var position = transform.localPosition;
            if ((position - m_Start).magnitude > m_Config.AreaRadius * GroundAreas)
            {
                m_Over = true;
                m_GameOver?.Invoke("车辆驶出考场");
                return;
            }
            if (m_FirstArea.gameObject.activeSelf && In(m_FirstArea))
            {
                CurProcessFinish = true;
                CloseParkAreaAnim = true;
            }
            if (m_ParkArea.gameObject.activeSelf)
            {
                bool parked = In(m_ParkArea) && speed == 0;
                if (parked != m_Parked)
                {
                    m_Parked = parked;
                    (parked ? m_StartCountdown : m_StopCountdown)?.Invoke();
                }
            }
            if (m_TestWall.gameObject.activeSelf && m_CheckPos != null)
            {
                var check = m_CheckPos;
                m_CheckPos = null;
                bool inBay = (position - (m_Bay.position - transform.parent.position)).magnitude <= m_Config.AreaRadius / 2;
                check(inBay, inBay ? string.Empty : "车辆未停在车位内");
            }
            if (m_GamePass != null && (position - m_Start).magnitude <= m_Config.AreaRadius)
            {
                var pass = m_GamePass;
                m_GamePass = null;
                pass();
            }
        }

        private bool In(Transform area)
        {
            return (transform.localPosition - (area.position - transform.parent.position)).magnitude <= m_Config.AreaRadius;
        }
    }
}
