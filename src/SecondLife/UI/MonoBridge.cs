using System;
using System.Collections;
using SecondLife.API;
using UnityEngine;
using UnityEngine.Rendering;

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

        /// <summary>The root of the canvases drawn behind the panels (the main screen's background and its 3D stage).</summary>
        public Transform BackGroundCanvas { get; private set; }

        /// <summary>The switcher of the main screen's background, set by the main screen.</summary>
        public ChangeBg ChangeBg { get; set; }

        /// <summary>The layer over the main screen where the life's event dialogs show their pictures.</summary>
        public DialogEventPanel DialogEventPanel { get; private set; }

        /// <summary>The post-processing volume over everything (the new life's depth-of-field blur); off until used.</summary>
        public GameObject GlobalVolume { get; private set; }

        /// <summary>Given each line of the history as it is filed (its text and style); the main screen sets it.</summary>
        public Action<string, EnumDecsribeStyle> GenerateOneRecordCallBack { get; set; }

        /// <summary>Where panels of code outside the UI framework go.</summary>
        public UIConfig UIConfig { get; } = new UIConfig();

        /// <summary>The switch of the tap effect.</summary>
        public TouchEffectContrl TouchEffectContrl { get; } = new TouchEffectContrl();

        private void Awake()
        {
            Root3D = CreateRoot("Root3D");
            UIEffectRoot = CreateRoot("UIEffectRoot");
            BackGroundCanvas = CreateRoot("BackGroundCanvas");
            DialogEventPanel = CreateRoot("DialogEventPanel").gameObject.AddComponent<DialogEventPanel>();
            GlobalVolume = CreateRoot("GlobalVolume").gameObject;
            GlobalVolume.AddComponent<Volume>();
            GlobalVolume.SetActive(false);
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
