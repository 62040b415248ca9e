using System;
using System.Collections.Generic;
using UnityEngine;

namespace Wingjoy.Framework.Runtime.HotFix.UI
{
    /// <summary>
    /// 界面基类
    /// A form made by CoreHotFix.UI from its class and the prefab named by its [UIPrefabName]: InstallField,
    /// InitSubUIGroup and OnInit once; OpenSubUIGroup and OnOpen on each open; UpdateSubUIGroup each frame
    /// while open; OnClose on each close; DisposeSubUIGroup and OnDispose on release.
    /// </summary>
    public class UIFormBase
    {
        private readonly List<KeyValuePair<string, MessageReceiver>> m_Receivers = new List<KeyValuePair<string, MessageReceiver>>();

        public HandleUIForm HandleUIForm { get; internal set; }

        public GameObject GameObject { get; internal set; }

        public Transform Transform => GameObject.transform;

        public Canvas Canvas => GameObject.GetComponent<Canvas>();

        /// <summary>A locked form stays open through CloseAll unless closePanelLock is asked for.</summary>
        public bool Lock { get; set; }

        public virtual void InstallField()
        {
        }

        public virtual void InitSubUIGroup(object userData)
        {
        }

        public virtual void OpenSubUIGroup(object userData)
        {
        }

        public virtual void UpdateSubUIGroup()
        {
        }

        public virtual void DisposeSubUIGroup()
        {
        }

        public virtual void OnInit(object userData)
        {
        }

        public virtual void OnOpen(object userData)
        {
        }

        /// <summary>Opened again, once loaded (by Load or an earlier open): by default, OnOpen once more.</summary>
        public virtual void OnReopen(object userData)
        {
            OnOpen(userData);
        }

        /// <summary>The close ends when closeComplete is called; a form that overrides this calls it when it is done.</summary>
        public virtual void OnClose(object userData, Action closeComplete)
        {
            closeComplete?.Invoke();
        }

        public virtual void OnDispose()
        {
        }

        public virtual void OnSortOrderChanged(int sortOrder)
        {
        }

        public void RegisterUIMessageReceiver(string message, MessageReceiver receiver)
        {
            m_Receivers.Add(new KeyValuePair<string, MessageReceiver>(message, receiver));
            CoreHotFix.UI.RegisterUIMessageReceiver(message, receiver);
        }

        public void RemoveUIMessageReceiver(string message, MessageReceiver receiver)
        {
            m_Receivers.Remove(new KeyValuePair<string, MessageReceiver>(message, receiver));
            CoreHotFix.UI.RemoveUIMessageReceiver(message, receiver);
        }

        internal void RemoveAllUIMessageReceivers()
        {
            foreach (var receiver in m_Receivers)
            {
                CoreHotFix.UI.RemoveUIMessageReceiver(receiver.Key, receiver.Value);
            }
            m_Receivers.Clear();
        }

        protected static T Instantiate<T>(T original, Transform parent) where T : UnityEngine.Object
        {
            return UnityEngine.Object.Instantiate(original, parent);
        }

        protected static void Destroy(UnityEngine.Object obj)
        {
            UnityEngine.Object.Destroy(obj);
        }
    }
}
