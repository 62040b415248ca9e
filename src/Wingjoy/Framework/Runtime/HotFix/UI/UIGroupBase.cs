using System.Collections.Generic;
using UnityEngine;

namespace Wingjoy.Framework.Runtime.HotFix.UI
{
    /// <summary>
    /// 界面打开方式
    /// </summary>
    public enum OpenMode
    {
        /// <summary>
        /// 覆盖式打开界面
        /// The form opens on top; the forms already open stay open beneath it.
        /// </summary>
        Cover,
        /// <summary>
        /// 新打开界面，并关闭所有已打开界面
        /// Every other form that is open, or waiting under a TopSwitch form, is closed, locked or not.
        /// </summary>
        CloseOther,
        /// <summary>
        /// 切换到顶层打开界面
        /// The TopSwitch form that is on top is closed and waits beneath the new one (Cover forms stay
        /// open); when the new form closes, the one beneath opens again through OnReopen with its
        /// stored UserData.
        /// </summary>
        TopSwitch,
    }
    /// <summary>
    /// Load state of a UI form; None is the default before any load begins.
    /// </summary>
    public enum UIFromStatus
    {
        None,
        Loading,
        Open,
        Close,
    }

    /// <summary>
    /// 消息的委托
    /// </summary>
    /// <param name="userData">第1个参数</param>
    public delegate void MessageReceiver(object userData);

    /// <summary>
    /// A part of a form bound to one of its child GameObjects. Its form creates it, binds it, and passes
    /// on the form's calls: OnInit once, OnFormOpen on each open of the form, OnUpdate each frame, Release
    /// when the form is released. The group is open while its GameObject is active.
    /// </summary>
    public class UIGroupBase
    {
        private readonly List<KeyValuePair<string, MessageReceiver>> m_Receivers = new List<KeyValuePair<string, MessageReceiver>>();

        public GameObject GameObject { get; private set; }

        public Transform Transform => GameObject.transform;

        public Transform transform => GameObject.transform;

        public void BindGameObject(GameObject gameObject)
        {
            GameObject = gameObject;
        }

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

        /// <summary>Binds the fields and initialises the sub-groups before the group's own OnInit work.</summary>
        public virtual void OnInit(object userData)
        {
            InstallField();
            InitSubUIGroup(userData);
        }

        public virtual void OnOpen(object userData)
        {
        }

        public virtual void OnClose(object userData)
        {
        }

        /// <summary>The form opened: a group that is open opens again with it.</summary>
        public void OnFormOpen(object userData)
        {
            if (GameObject.activeSelf)
            {
                OpenSubUIGroup(userData);
                OnOpen(userData);
            }
        }

        public void OnUpdate()
        {
            if (GameObject.activeInHierarchy)
            {
                UpdateSubUIGroup();
            }
        }

        public void Open(object userData = null)
        {
            GameObject.SetActive(true);
            OpenSubUIGroup(userData);
            OnOpen(userData);
        }

        public void Close()
        {
            OnClose(null);
            GameObject.SetActive(false);
        }

        /// <summary>Closes the group with userData for OnClose; closeComplete runs once it is closed.</summary>
        public void Close(object userData, System.Action closeComplete)
        {
            OnClose(userData);
            GameObject.SetActive(false);
            closeComplete?.Invoke();
        }

        /// <summary>Disposes the sub-groups and drops the group's message receivers.</summary>
        public void Release()
        {
            DisposeSubUIGroup();
            foreach (var receiver in m_Receivers)
            {
                CoreHotFix.UI.RemoveUIMessageReceiver(receiver.Key, receiver.Value);
            }
            m_Receivers.Clear();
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

        public void SendUIMessage(string message, object userData = null)
        {
            CoreHotFix.UI.SendUIMessage(message, userData);
        }

        protected static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return Object.Instantiate(original, parent);
        }
    }
}
