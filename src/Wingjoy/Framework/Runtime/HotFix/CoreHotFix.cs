using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Wingjoy.Framework.Runtime.HotFix.UI;
using Wingjoy.Framework.Runtime.UI;

namespace Wingjoy.Framework.Runtime.HotFix
{
    /// <summary>
    /// 热更核心
    /// The hot-fix modules; UI manages the forms, all of them children of the GameObject UIRoot.
    /// </summary>
    public class CoreHotFix
    {
        /// <summary>
        /// 界面管理
        /// Loads, opens, closes and releases forms by the OpenMode rules, and passes UI messages on.
        /// </summary>
        public static class UI
        {
            /// <summary>Loaded forms, bottom first: the last open one is on top.</summary>
            private static readonly List<HandleUIForm> s_Forms = new List<HandleUIForm>();

            /// <summary>The TopSwitch forms, bottom first; only the top one is open, the others wait beneath it.</summary>
            private static readonly List<HandleUIForm> s_SwitchStack = new List<HandleUIForm>();

            private static readonly List<KeyValuePair<string, MessageReceiver>> s_Receivers = new List<KeyValuePair<string, MessageReceiver>>();

            private static GameObject s_Root;

            /// <summary>UIRoot, made when it is first needed; a new scene gets a new one.</summary>
            private static Transform Root
            {
                get
                {
                    if (s_Root == null)
                    {
                        s_Root = new GameObject("UIRoot", typeof(RectTransform), typeof(Canvas));
                    }
                    return s_Root.transform;
                }
            }

            public static T Open<T>(OpenMode mode = OpenMode.TopSwitch, object arg = null, Action<T> callback = null) where T : UIFormBase, new()
            {
                bool loaded = Find(typeof(T)) != null;
                var handle = GetOrLoad<T>(arg, UIFromStatus.Open);
                switch (mode)
                {
                    case OpenMode.CloseOther:
                        s_SwitchStack.Clear();
                        foreach (var other in s_Forms.Where(h => h != handle && h.Status == UIFromStatus.Open).Reverse().ToList())
                        {
                            Close(other.Form, null, null, false, true);
                        }
                        break;
                    case OpenMode.TopSwitch:
                        var below = s_SwitchStack.LastOrDefault();
                        s_SwitchStack.Remove(handle);
                        s_SwitchStack.Add(handle);
                        if (below != null && below != handle && below.Status == UIFromStatus.Open)
                        {
                            below.Status = UIFromStatus.Close;
                            below.Form.OnClose(null, () => below.Form.GameObject.SetActive(false));
                        }
                        break;
                }
                handle.UserData = arg;
                if (handle.Status == UIFromStatus.Open)
                {
                    BringToTop(handle);
                    handle.Form.OpenSubUIGroup(arg);
                    handle.Form.OnReopen(arg);
                }
                else
                {
                    Show(handle);
                    handle.Form.OpenSubUIGroup(arg);
                    if (loaded)
                    {
                        handle.Form.OnReopen(arg);
                    }
                    else
                    {
                        handle.Form.OnOpen(arg);
                    }
                }
                var form = (T)handle.Form;
                callback?.Invoke(form);
                return form;
            }

            /// <summary>Makes the form (once) without opening it.</summary>
            public static T Load<T>(object userData = null, Action<T> callback = null) where T : UIFormBase, new()
            {
                var form = (T)GetOrLoad<T>(userData).Form;
                callback?.Invoke(form);
                return form;
            }

            public static T Get<T>() where T : UIFormBase
            {
                return (T)Find(typeof(T))?.Form;
            }

            public static bool Has<T>() where T : UIFormBase
            {
                return Find(typeof(T))?.Status == UIFromStatus.Open;
            }

            public static int GetOpeningFormCount()
            {
                return s_Forms.Count(h => h.Status == UIFromStatus.Open);
            }

            /// <summary>Closes the form unless it is locked and closePanelLock is not asked for; a TopSwitch form beneath it opens again.</summary>
            public static void Close(UIFormBase form, object userData = null, Action closeComplete = null, bool release = false, bool closePanelLock = false)
            {
                var handle = form?.HandleUIForm;
                if (handle == null || !s_Forms.Contains(handle) || (form.Lock && !closePanelLock))
                {
                    return;
                }
                if (handle.Status != UIFromStatus.Open)
                {
                    s_SwitchStack.Remove(handle);
                    if (release)
                    {
                        Dispose(handle);
                    }
                    closeComplete?.Invoke();
                    return;
                }
                handle.Status = UIFromStatus.Close;
                form.OnClose(userData, () =>
                {
                    form.GameObject.SetActive(false);
                    bool wasOnTop = s_SwitchStack.LastOrDefault() == handle;
                    s_SwitchStack.Remove(handle);
                    if (release)
                    {
                        Dispose(handle);
                    }
                    if (wasOnTop)
                    {
                        Reveal();
                    }
                    closeComplete?.Invoke();
                });
            }

            public static void Close<T>(object userData = null, Action closeComplete = null) where T : UIFormBase
            {
                var handle = Find(typeof(T));
                if (handle == null)
                {
                    closeComplete?.Invoke();
                    return;
                }
                Close(handle.Form, userData, closeComplete);
            }

            /// <summary>Closes every form, but the locked ones unless closePanelLock; a locked TopSwitch form left waiting opens again.</summary>
            public static void CloseAll(bool closePanelLock = false)
            {
                s_SwitchStack.RemoveAll(h => h.Status != UIFromStatus.Open && (!h.Form.Lock || closePanelLock));
                foreach (var handle in s_Forms.Where(h => h.Status == UIFromStatus.Open).Reverse().ToList())
                {
                    Close(handle.Form, null, null, false, closePanelLock);
                }
            }

            public static void Release(UIFormBase form)
            {
                Close(form, null, null, true, true);
            }

            public static void Release<T>(object userData = null) where T : UIFormBase
            {
                var handle = Find(typeof(T));
                if (handle != null)
                {
                    Close(handle.Form, userData, null, true, true);
                }
            }

            /// <summary>Releases every form, but the locked ones unless closePanelLock.</summary>
            public static void ReleaseAll(bool closePanelLock = false)
            {
                foreach (var handle in s_Forms.Where(h => !h.Form.Lock || closePanelLock).ToList())
                {
                    Release(handle.Form);
                }
            }

            public static void RegisterUIMessageReceiver(string message, MessageReceiver receiver)
            {
                s_Receivers.Add(new KeyValuePair<string, MessageReceiver>(message, receiver));
            }

            public static void RemoveUIMessageReceiver(string message, MessageReceiver receiver)
            {
                s_Receivers.Remove(new KeyValuePair<string, MessageReceiver>(message, receiver));
            }

            /// <summary>Calls every receiver of the message, in the order they were registered.</summary>
            public static void SendUIMessage(string message, object userData = null)
            {
                foreach (var receiver in s_Receivers.Where(r => r.Key == message).ToList())
                {
                    receiver.Value(userData);
                }
            }

            /// <summary>Sets the margins of UIRoot inside the screen, in the order top, bottom, left, right.</summary>
            public static void SetRectMargin(float top, float bottom, float left, float right)
            {
                var rect = (RectTransform)Root;
                rect.anchorMin = Vector2.zero;
                rect.anchorMax = Vector2.one;
                rect.offsetMin = new Vector2(left, bottom);
                rect.offsetMax = new Vector2(-right, -top);
            }

            /// <summary>Forgets the forms and receivers of an earlier start; the next form makes a new UIRoot.</summary>
            internal static void Reset()
            {
                s_Forms.Clear();
                s_SwitchStack.Clear();
                s_Receivers.Clear();
                s_Root = null;
            }

            /// <summary>Each frame: the open forms update their sub-groups.</summary>
            internal static void Update()
            {
                foreach (var handle in s_Forms.Where(h => h.Status == UIFromStatus.Open).ToList())
                {
                    handle.Form.UpdateSubUIGroup();
                }
            }

            private static HandleUIForm Find(Type type)
            {
                return s_Forms.FirstOrDefault(h => h.Form.GetType() == type);
            }

            /// <summary>
            /// Makes the form once; it has the status given while its OnInit runs: a form made to be opened is Open then,
            /// as in Unity, where the load is asynchronous and what OnInit does after an await comes once the form is open.
            /// </summary>
            private static HandleUIForm GetOrLoad<T>(object userData, UIFromStatus loading = UIFromStatus.Loading) where T : UIFormBase, new()
            {
                var handle = Find(typeof(T));
                if (handle != null)
                {
                    return handle;
                }
                var prefabName = typeof(T).GetCustomAttribute<UIPrefabName>()?.Name ?? typeof(T).Name;
                var form = new T();
                handle = new HandleUIForm { Form = form, Status = loading };
                form.HandleUIForm = handle;
                form.GameObject = Addressables.InstantiateAsync(prefabName, Root).WaitForCompletion();
                form.GameObject.name = prefabName;
                form.GameObject.SetActive(false);
                s_Forms.Add(handle);
                form.InstallField();
                form.InitSubUIGroup(userData);
                form.OnInit(userData);
                handle.Status = UIFromStatus.Close;
                return handle;
            }

            private static void Show(HandleUIForm handle)
            {
                handle.Status = UIFromStatus.Open;
                handle.Form.GameObject.SetActive(true);
                BringToTop(handle);
            }

            /// <summary>The form goes to the top: last child of UIRoot, highest sorting order.</summary>
            private static void BringToTop(HandleUIForm handle)
            {
                s_Forms.Remove(handle);
                s_Forms.Add(handle);
                handle.Form.GameObject.transform.SetAsLastSibling();
                for (int i = 0; i < s_Forms.Count; i++)
                {
                    var canvas = s_Forms[i].Form.Canvas;
                    if (canvas.sortingOrder != i * 10)
                    {
                        canvas.sortingOrder = i * 10;
                        s_Forms[i].Form.OnSortOrderChanged(canvas.sortingOrder);
                    }
                }
            }

            /// <summary>The TopSwitch form now on top of the stack opens again with its stored user data.</summary>
            private static void Reveal()
            {
                var handle = s_SwitchStack.LastOrDefault();
                if (handle == null || handle.Status == UIFromStatus.Open)
                {
                    return;
                }
                Show(handle);
                handle.Form.OpenSubUIGroup(handle.UserData);
                handle.Form.OnReopen(handle.UserData);
            }

            private static void Dispose(HandleUIForm handle)
            {
                s_Forms.Remove(handle);
                s_SwitchStack.Remove(handle);
                handle.Form.DisposeSubUIGroup();
                handle.Form.OnDispose();
                handle.Form.RemoveAllUIMessageReceivers();
                Addressables.ReleaseInstance(handle.Form.GameObject);
            }
        }
    }
}
