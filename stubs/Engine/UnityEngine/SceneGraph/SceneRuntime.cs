// Stand-in engine internal: the live scene (root registry), the MonoBehaviour messages and player-loop phase, and deferred Destroy.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    internal static class SceneRuntime
    {
        // The message methods of one behaviour type, found by name (public, protected or private, most derived first).
        internal sealed class Messages
        {
            /// <summary>
            /// Only these seven messages are looked up, so other messages Unity sends, such as
            /// FixedUpdate, OnValidate or OnApplicationQuit, are never called in this stub.
            /// </summary>
            public MethodInfo Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy;
            public bool Loops => Start != null || Update != null || LateUpdate != null;
        }

        static readonly List<GameObject> s_Roots = new List<GameObject>();
        static readonly List<MonoBehaviour> s_Looping = new List<MonoBehaviour>();
        static readonly List<Object> s_DestroyQueue = new List<Object>();
        static readonly Dictionary<Type, Messages> s_Messages = new Dictionary<Type, Messages>();
        static readonly Dictionary<Type, Type[]> s_Required = new Dictionary<Type, Type[]>();
        static bool s_FlushScheduled;

        static SceneRuntime()
        {
            EngineLoop.AddBehaviourPhase(RunBehaviourPhase);
        }

        // ---- Roots ----

        internal static void AddRoot(GameObject go)
        {
            if (go.m_IsAsset || go.m_Destroyed || IndexOfRef(s_Roots, go) >= 0)
                return;
            s_Roots.Add(go);
        }

        internal static void RemoveRoot(GameObject go) => RemoveRef(s_Roots, go);

        // List lookups by reference: Object.Equals follows Unity's fake null, so two destroyed objects would compare equal.
        internal static int IndexOfRef<T>(List<T> list, T item) where T : class
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (ReferenceEquals(list[i], item))
                    return i;
            }
            return -1;
        }

        internal static void RemoveRef<T>(List<T> list, T item) where T : class
        {
            int i = IndexOfRef(list, item);
            if (i >= 0)
                list.RemoveAt(i);
        }

        internal static GameObject[] Roots() => s_Roots.ToArray();

        // Active scene objects (GameObject or components) of the given type, depth first from the roots.
        internal static IEnumerable<Object> FindObjects(Type type)
        {
            foreach (var root in Roots())
            {
                foreach (var o in FindIn(root, type))
                    yield return o;
            }
        }

        static IEnumerable<Object> FindIn(GameObject go, Type type)
        {
            if (!go.m_ActiveSelf || go.m_Destroyed)
                yield break;
            if (type.IsInstanceOfType(go))
                yield return go;
            foreach (var c in go.m_Components.ToArray())
            {
                if (type.IsInstanceOfType(c) && !c.m_Destroyed)
                    yield return c;
            }
            foreach (var child in go.m_Transform.m_Children.ToArray())
            {
                foreach (var o in FindIn(child.m_GameObject, type))
                    yield return o;
            }
        }

        // ---- Components ----

        // Creates the component with gameObject already set (so even its constructor sees it), then runs its parameterless constructor.
        internal static Component CreateComponent(Type type, GameObject go)
        {
            var ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (ctor == null)
                throw new MissingMethodException("AddComponent: " + type.FullName + " has no parameterless constructor");
            var c = (Component)RuntimeHelpers.GetUninitializedObject(type);
            c.m_GameObject = go;
            try
            {
                ctor.Invoke(c, null);
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
            return c;
        }

        // Component types named by [RequireComponent] on the type (read by reflection, whatever the attribute's field names).
        internal static Type[] RequiredComponents(Type type)
        {
            if (s_Required.TryGetValue(type, out var cached))
                return cached;
            var list = new List<Type>();
            foreach (var attr in type.GetCustomAttributes(true))
            {
                var at = attr.GetType();
                if (at.Name != "RequireComponent")
                    continue;
                foreach (var f in at.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (f.FieldType == typeof(Type) && f.GetValue(attr) is Type t && !list.Contains(t) && t != type)
                        list.Add(t);
                }
                foreach (var p in at.GetProperties(BindingFlags.Instance | BindingFlags.Public))
                {
                    if (p.PropertyType == typeof(Type) && p.GetIndexParameters().Length == 0 && p.GetValue(attr) is Type t && !list.Contains(t) && t != type)
                        list.Add(t);
                }
            }
            // RectTransform stays: requiring it turns a plain Transform into a RectTransform, as in Unity.
            list.RemoveAll(t => !typeof(Component).IsAssignableFrom(t) || t.IsAbstract || t == typeof(Transform));
            return s_Required[type] = list.ToArray();
        }

        // ---- Messages ----

        internal static MethodInfo FindMessage(Type type, string name, Type stopAt)
        {
            for (var t = type; t != null && t != stopAt && t != typeof(object); t = t.BaseType)
            {
                var m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m != null)
                    return m;
            }
            return null;
        }

        static Messages MessagesOf(Type type)
        {
            if (!s_Messages.TryGetValue(type, out var m))
            {
                var stop = typeof(MonoBehaviour);
                m = new Messages
                {
                    Awake = FindMessage(type, "Awake", stop),
                    OnEnable = FindMessage(type, "OnEnable", stop),
                    Start = FindMessage(type, "Start", stop),
                    Update = FindMessage(type, "Update", stop),
                    LateUpdate = FindMessage(type, "LateUpdate", stop),
                    OnDisable = FindMessage(type, "OnDisable", stop),
                    OnDestroy = FindMessage(type, "OnDestroy", stop),
                };
                s_Messages[type] = m;
            }
            return m;
        }

        // Calls a message; an exception is logged and does not stop the caller, as in Unity.
        internal static void Send(object target, MethodInfo method)
        {
            if (method == null)
                return;
            try
            {
                method.Invoke(target, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
        }

        // Awake (once), then OnEnable if the behaviour is enabled.
        internal static void Wake(MonoBehaviour mb)
        {
            if (mb.m_Awakened || mb.m_Destroyed)
                return;
            mb.m_Awakened = true;
            var m = MessagesOf(mb.GetType());
            if (m.Loops && !mb.m_InLoop)
            {
                mb.m_InLoop = true;
                s_Looping.Add(mb);
            }
            Send(mb, m.Awake);
            if (mb.m_Enabled && !mb.m_EnableCalled && !mb.m_Destroyed && mb.m_GameObject.IsLive)
                SendEnable(mb);
        }

        internal static void SendEnable(MonoBehaviour mb)
        {
            mb.m_EnableCalled = true;
            Send(mb, MessagesOf(mb.GetType()).OnEnable);
        }

        internal static void SendDisable(MonoBehaviour mb)
        {
            mb.m_EnableCalled = false;
            Send(mb, MessagesOf(mb.GetType()).OnDisable);
        }

        // go has just become active in the scene: Awake/OnEnable down its active part, parents first.
        internal static void Activate(GameObject go)
        {
            if (!go.IsLive)
                return;
            foreach (var c in go.m_Components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.m_Destroyed)
                    continue;
                if (!go.IsLive)
                    return;
                if (!mb.m_Awakened)
                    Wake(mb);
                else if (mb.m_Enabled && !mb.m_EnableCalled)
                    SendEnable(mb);
            }
            foreach (var child in go.m_Transform.m_Children.ToArray())
            {
                if (child.m_GameObject.m_ActiveSelf)
                    Activate(child.m_GameObject);
            }
        }

        // go has just left the active scene: OnDisable down the part that was active, and its coroutines stop.
        internal static void Deactivate(GameObject go)
        {
            foreach (var c in go.m_Components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.m_Destroyed)
                {
                    mb.StopAllCoroutines();
                    if (mb.m_EnableCalled)
                        SendDisable(mb);
                }
            }
            foreach (var child in go.m_Transform.m_Children.ToArray())
            {
                if (child.m_GameObject.m_ActiveSelf)
                    Deactivate(child.m_GameObject);
            }
        }

        // ---- The player-loop phase: pending destroys, then Start, Update, LateUpdate ----

        static void RunBehaviourPhase()
        {
            FlushDestroys();
            // Behaviours run in the order they were woken. Unity's script execution order,
            // including [DefaultExecutionOrder], is not applied here.
            var all = s_Looping.ToArray();
            foreach (var mb in all)
            {
                if (!mb.m_Started && !mb.m_Destroyed && mb.m_Enabled && mb.m_GameObject.IsLive)
                {
                    mb.m_Started = true;
                    var m = MessagesOf(mb.GetType());
                    // A behaviour without Update/LateUpdate has nothing more to do in the loop.
                    if (m.Update == null && m.LateUpdate == null)
                        mb.m_InLoop = false;
                    // If Start is declared to return IEnumerator, invoking it only creates the
                    // iterator, so its body never runs. Unity would run such a Start as a
                    // coroutine.
                    Send(mb, m.Start);
                }
            }
            foreach (var mb in all)
            {
                var update = MessagesOf(mb.GetType()).Update;
                if (update != null && mb.m_Started && !mb.m_Destroyed && mb.m_Enabled && mb.m_GameObject.IsLive)
                    Send(mb, update);
            }
            foreach (var mb in all)
            {
                var lateUpdate = MessagesOf(mb.GetType()).LateUpdate;
                if (lateUpdate != null && mb.m_Started && !mb.m_Destroyed && mb.m_Enabled && mb.m_GameObject.IsLive)
                    Send(mb, lateUpdate);
            }
            s_Looping.RemoveAll(mb => mb.m_Destroyed || !mb.m_InLoop);
        }

        // ---- Destroy ----

        internal static void QueueDestroy(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.m_Destroyed || IndexOfRef(s_DestroyQueue, obj) >= 0)
                return;
            s_DestroyQueue.Add(obj);
            if (!s_FlushScheduled)
            {
                s_FlushScheduled = true;
                EngineLoop.Schedule(() =>
                {
                    s_FlushScheduled = false;
                    FlushDestroys();
                    return true;
                });
            }
        }

        internal static void FlushDestroys()
        {
            while (s_DestroyQueue.Count > 0)
            {
                var batch = s_DestroyQueue.ToArray();
                s_DestroyQueue.Clear();
                foreach (var o in batch)
                    DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.m_Destroyed)
                return;
            switch (obj)
            {
                case GameObject go:
                    DestroyGameObject(go);
                    break;
                case Transform t:
                    Debug.LogError("Can't destroy Transform component of '" + t.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
                    break;
                case Component c:
                    DestroyComponent(c);
                    break;
                default:
                    obj.m_Destroyed = true;
                    break;
            }
        }

        static void DestroyGameObject(GameObject go)
        {
            if (go.IsLive)
                Deactivate(go);
            SendDestroy(go);
            if (go.m_Destroyed)
                return;
            var t = go.m_Transform;
            if (ReferenceEquals(t.m_Parent, null))
                RemoveRoot(go);
            else
                RemoveRef(t.m_Parent.m_Children, t);
            t.m_Parent = null;
            MarkDestroyed(go);
        }

        static void SendDestroy(GameObject go)
        {
            foreach (var c in go.m_Components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.m_Destroyed)
                {
                    mb.StopAllCoroutines();
                    if (mb.m_Awakened)
                        Send(mb, MessagesOf(mb.GetType()).OnDestroy);
                }
            }
            foreach (var child in go.m_Transform.m_Children.ToArray())
            {
                if (!child.m_Destroyed)
                    SendDestroy(child.m_GameObject);
            }
        }

        static void MarkDestroyed(GameObject go)
        {
            go.m_Destroyed = true;
            foreach (var c in go.m_Components)
                c.m_Destroyed = true;
            foreach (var child in go.m_Transform.m_Children)
                MarkDestroyed(child.m_GameObject);
        }

        /// <summary>
        /// No [RequireComponent] check is made here, so a component that another component on the
        /// same object requires is still removed. Unity logs an error and keeps it.
        /// </summary>
        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                if (mb.m_EnableCalled)
                    SendDisable(mb);
                mb.StopAllCoroutines();
                if (mb.m_Awakened)
                    Send(mb, MessagesOf(mb.GetType()).OnDestroy);
            }
            if (!ReferenceEquals(c.m_GameObject, null))
                RemoveRef(c.m_GameObject.m_Components, c);
            c.m_Destroyed = true;
        }

        // Destroys every root at once and forgets pending work, for a fresh start.
        internal static void DestroyAll()
        {
            s_DestroyQueue.Clear();
            foreach (var root in Roots())
                DestroyNow(root);
            s_Roots.Clear();
            s_Looping.Clear();
        }
    }
}
