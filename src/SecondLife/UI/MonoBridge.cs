using System;
using System.Collections;
using UnityEngine;

namespace SecondLife.UI
{
    /// <summary>
    /// The scene's roots for what the hot-fix code puts outside UIRoot (3D models, UI effects), and the object that
    /// runs coroutines for code that is not a MonoBehaviour.
    /// </summary>
    public class MonoBridge : MonoBehaviour
    {
        /// <summary>The root of the 3D models and their cameras.</summary>
        public Transform Root3D { get; private set; }

        /// <summary>The root of the UI effects drawn over the panels (the new-life description, transitions).</summary>
        public Transform UIEffectRoot { get; private set; }

        /// <summary>Where panels of code outside the UI framework go.</summary>
        public UIConfig UIConfig { get; } = new UIConfig();

        /// <summary>The switch of the tap effect.</summary>
        public TouchEffectContrl TouchEffectContrl { get; } = new TouchEffectContrl();

        private void Awake()
        {
            Root3D = CreateRoot("Root3D");
            UIEffectRoot = CreateRoot("UIEffectRoot");
        }

        private Transform CreateRoot(string rootName)
        {
            var root = new GameObject(rootName).transform;
            root.SetParent(transform, false);
            return root;
        }

        /// <summary>Hears, when the player comes back to the app, the whole seconds spent outside it.</summary>
        private event Action<int> m_ApplicationSwitch;

        private float m_PausedAt;

        public void ListenApplicationSwitch(Action<int> listener)
        {
            m_ApplicationSwitch += listener;
        }

        public void ReleaseApplicationSwitch(Action<int> listener)
        {
            m_ApplicationSwitch -= listener;
        }

        /// <summary>The host pauses the app when the player leaves it and resumes it on the way back.</summary>
        private void OnApplicationPause(bool paused)
        {
            if (paused)
            {
                m_PausedAt = Time.unscaledTime;
                return;
            }
            m_ApplicationSwitch?.Invoke((int)(Time.unscaledTime - m_PausedAt));
        }

        /// <summary>Starts the coroutine on this object; stop it with StopCoroutine.</summary>
        public Coroutine DoCoroutine(IEnumerator routine)
        {
            return StartCoroutine(routine);
        }
    }
}
