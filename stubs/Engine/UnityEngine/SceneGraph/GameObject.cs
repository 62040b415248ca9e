// Stand-in for UnityEngine.GameObject: a node of the scene graph with a name, an active state, a Transform and components.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal bool m_ActiveSelf = true;
        internal Transform m_Transform;
        internal readonly List<Component> m_Components = new List<Component>();
        // Placeholder node: Transform.Find creates missing children, GetComponent adds missing components.
        internal bool m_Placeholder;
        // Root of a loaded prefab asset: not in the scene, so no lifecycle runs and Find does not see it.
        internal bool m_IsAsset;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, false, false)
        {
        }

        public GameObject(string name, params Type[] components) : this(name, Array.IndexOf(components ?? Type.EmptyTypes, typeof(RectTransform)) >= 0, false)
        {
            if (components == null)
                return;
            foreach (var t in components)
            {
                if (!typeof(Transform).IsAssignableFrom(t))
                    AddComponent(t);
            }
        }

        internal GameObject(string name, bool rectTransform, bool asset)
        {
            m_Name = name ?? "";
            m_IsAsset = asset;
            var tr = rectTransform ? new RectTransform() : new Transform();
            tr.m_GameObject = this;
            m_Transform = tr;
            m_Components.Add(tr);
            if (!asset)
                SceneRuntime.AddRoot(this);
        }

        // ---- Placeholders (stand-in engine helpers, not Unity API) ----

        // A placeholder prefab asset (not in the scene) for the asset loaders.
        internal static GameObject CreatePlaceholderAsset(string name)
        {
            var go = new GameObject(name, true, true);
            go.m_Placeholder = true;
            return go;
        }

        /// <summary>True for nodes of a placeholder hierarchy (stand-in engine helper, not Unity API).</summary>
        public bool isPlaceholder => m_Placeholder;

        /// <summary>
        /// For a fresh start (stand-in engine helper, not Unity API): destroys every object of the scene at once
        /// (OnDisable/OnDestroy run), drops pending destroys and forgets the loaded stand-in assets.
        /// Call EngineLoop.Reset() as well to drop scheduled frame work.
        /// </summary>
        public static void ResetScene()
        {
            SceneRuntime.DestroyAll();
            AssetStandIns.Clear();
            AddressableAssets.Addressables.Reset();
        }

        // ---- Properties ----

        public Transform transform => m_Transform;

        public GameObject gameObject => this;

        public bool activeSelf => m_ActiveSelf;

        public bool activeInHierarchy
        {
            get
            {
                for (var t = m_Transform; !ReferenceEquals(t, null); t = t.m_Parent)
                {
                    if (!t.m_GameObject.m_ActiveSelf)
                        return false;
                }
                return true;
            }
        }

        // In the scene (not a prefab asset) and not destroyed.
        internal bool IsInScene
        {
            get
            {
                if (m_Destroyed)
                    return false;
                var t = m_Transform;
                while (!ReferenceEquals(t.m_Parent, null))
                    t = t.m_Parent;
                return !t.m_GameObject.m_IsAsset;
            }
        }

        // Active in the hierarchy of the scene: the state in which behaviours get their messages.
        internal bool IsLive => IsInScene && activeInHierarchy;

        public void SetActive(bool value)
        {
            // Once the object is marked destroyed, SetActive does nothing in this stub, unlike
            // Unity, which throws a MissingReferenceException for a call on a destroyed
            // GameObject.
            if (m_ActiveSelf == value || m_Destroyed)
                return;
            bool wasLive = IsLive;
            m_ActiveSelf = value;
            bool live = IsLive;
            if (!wasLive && live)
                SceneRuntime.Activate(this);
            else if (wasLive && !live)
                SceneRuntime.Deactivate(this);
        }

        // ---- Components ----

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            if (componentType == null || !typeof(Component).IsAssignableFrom(componentType))
                throw new ArgumentException("AddComponent: " + componentType + " is not a Component type");
            if (componentType.IsAbstract || componentType.IsInterface)
            {
                Debug.LogError("AddComponent: cannot add abstract type " + componentType.Name);
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType == typeof(RectTransform) && !(m_Transform is RectTransform))
                    m_Transform.ReplaceWithRectTransform();
                return componentType.IsInstanceOfType(m_Transform) ? m_Transform : null;
            }
            foreach (var required in SceneRuntime.RequiredComponents(componentType))
            {
                if (ReferenceEquals(FindComponent(required), null))
                    AddComponent(required);
            }
            var c = SceneRuntime.CreateComponent(componentType, this);
            m_Components.Add(c);
            if (c is MonoBehaviour mb && IsLive)
                SceneRuntime.Wake(mb);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type)
        {
            var found = FindComponent(type);
            if (ReferenceEquals(found, null) && m_Placeholder)
                found = AddPlaceholderComponent(type);
            return found;
        }

        internal Component FindComponent(Type type)
        {
            foreach (var c in m_Components)
            {
                if (type.IsInstanceOfType(c) && !c.m_Destroyed)
                    return c;
            }
            return null;
        }

        internal Component AddPlaceholderComponent(Type type)
        {
            if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type.IsInterface || type.ContainsGenericParameters)
                return null;
            if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
                return null;
            var c = AddComponent(type);
            c?.OnPlaceholderAdded();
            return c;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (var c in m_Components)
            {
                if (c is T t && !c.m_Destroyed)
                    list.Add(t);
            }
            return list.ToArray();
        }

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            results.AddRange(GetComponents<T>());
        }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);

        public Component GetComponentInChildren(Type type) => GetComponentInChildren(type, false);

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            var found = FindInChildren(this, type, includeInactive);
            // Only for placeholders, the fallback below can return a component on an inactive node
            // even when includeInactive is false, which Unity's GetComponentInChildren does not
            // do.
            if (ReferenceEquals(found, null) && m_Placeholder)
            {
                // The prefab would have had it: reuse one on an inactive node before adding one here.
                found = FindInChildren(this, type, true);
                if (ReferenceEquals(found, null))
                    found = AddPlaceholderComponent(type);
            }
            return found;
        }

        static Component FindInChildren(GameObject go, Type type, bool includeInactive)
        {
            if (!includeInactive && !go.activeInHierarchy)
                return null;
            var c = go.FindComponent(type);
            if (!ReferenceEquals(c, null))
                return c;
            foreach (var child in go.m_Transform.m_Children)
            {
                c = FindInChildren(child.m_GameObject, type, includeInactive);
                if (!ReferenceEquals(c, null))
                    return c;
            }
            return null;
        }

        // ---- Find ----

        /// <summary>Finds an active GameObject in the scene by name, or by a path such as "UIRoot/Panel/Button".</summary>
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name))
                return null;
            bool rooted = name.StartsWith("/");
            string path = name.TrimStart('/');
            int slash = path.IndexOf('/');
            foreach (var root in SceneRuntime.Roots())
            {
                if (!root.m_ActiveSelf)
                    continue;
                if (slash >= 0)
                {
                    if (root.m_Name != path.Substring(0, slash))
                        continue;
                    var t = root.m_Transform.FindExisting(path.Substring(slash + 1));
                    if (!ReferenceEquals(t, null) && t.m_GameObject.activeInHierarchy)
                        return t.m_GameObject;
                }
                else
                {
                    var found = rooted ? (root.m_Name == path ? root : null) : FindByName(root, path);
                    if (!ReferenceEquals(found, null))
                        return found;
                }
            }
            return null;
        }

        static GameObject FindByName(GameObject go, string name)
        {
            if (!go.m_ActiveSelf)
                return null;
            if (go.m_Name == name)
                return go;
            foreach (var child in go.m_Transform.m_Children)
            {
                var found = FindByName(child.m_GameObject, name);
                if (!ReferenceEquals(found, null))
                    return found;
            }
            return null;
        }
    }
}
