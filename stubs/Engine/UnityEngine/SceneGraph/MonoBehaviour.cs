// Stand-in for UnityEngine.MonoBehaviour: a scripted component whose messages (Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy) the player loop sends, with coroutines.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awakened;
        internal bool m_Started;
        internal bool m_EnableCalled;
        internal bool m_InLoop;
        internal List<Coroutine> m_Coroutines;

        internal override void OnEnabledChanged()
        {
            if (m_Enabled)
            {
                if (m_Awakened && !m_EnableCalled && m_GameObject != null && m_GameObject.IsLive)
                    SceneRuntime.SendEnable(this);
            }
            else if (m_EnableCalled)
            {
                SceneRuntime.SendDisable(this);
            }
        }

        // Engine state that a copy made by Instantiate must not share with its original.
        internal void ResetEngineState()
        {
            m_Awakened = false;
            m_Started = false;
            m_EnableCalled = false;
            m_InLoop = false;
            m_Coroutines = null;
        }

        /// <summary>Runs routine at once up to its first yield, then resumes it on later frames as its yields say.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                Debug.LogError("StartCoroutine: routine is null");
                return null;
            }
            if (m_GameObject == null || !m_GameObject.IsLive)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine);
            (m_Coroutines ??= new List<Coroutine>()).Add(co);
            co.Begin();
            return co;
        }

        public void StopCoroutine(Coroutine routine)
        {
            routine?.Stop();
        }

        public void StopCoroutine(IEnumerator routine)
        {
            if (m_Coroutines == null || routine == null)
                return;
            foreach (var co in m_Coroutines.ToArray())
            {
                if (co.m_Root == routine)
                    co.Stop();
            }
        }

        public void StopAllCoroutines()
        {
            if (m_Coroutines == null)
                return;
            foreach (var co in m_Coroutines.ToArray())
                co.Stop();
            m_Coroutines.Clear();
        }

        internal void RemoveCoroutine(Coroutine co) => m_Coroutines?.Remove(co);
    }
}
