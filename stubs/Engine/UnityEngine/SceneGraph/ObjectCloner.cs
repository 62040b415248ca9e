// Stand-in engine internal: Object.Instantiate's deep copy of a hierarchy, with each component's references into the copied hierarchy remapped to the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    // Lists and arrays are copied (elements remapped) so that a copy and its original never share one, as Unity's
    // serialized copy would not; other reference values (dictionaries, plain objects) are shared.
    internal static class ObjectCloner
    {
        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays, bool setPose, Vector3 position, Quaternion rotation)
        {
            if (ReferenceEquals(original, null) || original.m_Destroyed)
                throw new ArgumentException("The Object you want to instantiate is null.");
            var srcRoot = original as GameObject ?? (original as Component)?.m_GameObject;
            if (ReferenceEquals(srcRoot, null))
            {
                // An asset (material, sprite, ScriptableObject ...): a shallow copy.
                var copy = original.CloneShallow();
                copy.m_Name = original.m_Name + "(Clone)";
                return copy;
            }

            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var components = new List<Component>();
            var root = CopyTree(srcRoot, map, components);
            root.m_Name = srcRoot.m_Name + "(Clone)";
            foreach (var c in components)
                RemapFields(c, map);

            // Place the copy; it is not part of the scene until here, so no message has run yet.
            var src = srcRoot.m_Transform;
            var t = root.m_Transform;
            root.m_IsAsset = false;
            if (!ReferenceEquals(parent, null) && !parent.m_Destroyed)
            {
                t.m_Parent = parent;
                parent.m_Children.Add(t);
                if (worldPositionStays)
                {
                    t.position = src.position;
                    t.rotation = src.rotation;
                }
            }
            else
            {
                SceneRuntime.AddRoot(root);
                if (!ReferenceEquals(src.m_Parent, null))
                {
                    t.position = src.position;
                    t.rotation = src.rotation;
                }
            }
            if (setPose)
            {
                t.position = position;
                t.rotation = rotation;
            }
            if (root.IsLive)
                SceneRuntime.Activate(root);
            return map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map, List<Component> components)
        {
            var srcT = src.m_Transform;
            // Made as an asset so that it is not registered as a root; the caller places the copy's root.
            var go = new GameObject(src.m_Name, srcT is RectTransform, true);
            go.m_ActiveSelf = src.m_ActiveSelf;
            go.m_Placeholder = src.m_Placeholder;
            var t = go.m_Transform;
            CopyTransform(srcT, t);
            map[src] = go;
            map[srcT] = t;
            foreach (var c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed)
                    continue;
                var cc = (Component)c.CloneShallow();
                cc.m_GameObject = go;
                if (cc is MonoBehaviour mb)
                    mb.ResetEngineState();
                go.m_Components.Add(cc);
                map[c] = cc;
                components.Add(cc);
            }
            foreach (var child in srcT.m_Children)
            {
                if (child.m_Destroyed)
                    continue;
                var childCopy = CopyTree(child.m_GameObject, map, components);
                childCopy.m_IsAsset = false;
                childCopy.m_Transform.m_Parent = t;
                t.m_Children.Add(childCopy.m_Transform);
            }
            return go;
        }

        static void CopyTransform(Transform src, Transform dst)
        {
            dst.m_LocalPosition = src.m_LocalPosition;
            dst.m_LocalRotation = src.m_LocalRotation;
            dst.m_LocalScale = src.m_LocalScale;
            if (src is RectTransform s && dst is RectTransform d)
            {
                d.m_AnchorMin = s.m_AnchorMin;
                d.m_AnchorMax = s.m_AnchorMax;
                d.m_AnchoredPosition = s.m_AnchoredPosition;
                d.m_SizeDelta = s.m_SizeDelta;
                d.m_Pivot = s.m_Pivot;
            }
        }

        // Reference-typed instance fields declared below the engine's own base classes (private fields of base classes too).
        static FieldInfo[] FieldsOf(Type type)
        {
            if (s_Fields.TryGetValue(type, out var cached))
                return cached;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var ft = f.FieldType;
                    if (ft.IsValueType || ft == typeof(string) || typeof(Delegate).IsAssignableFrom(ft))
                        continue;
                    list.Add(f);
                }
            }
            return s_Fields[type] = list.ToArray();
        }

        static void RemapFields(Component c, Dictionary<Object, Object> map)
        {
            foreach (var f in FieldsOf(c.GetType()))
            {
                var v = f.GetValue(c);
                if (v == null)
                    continue;
                var nv = Remap(v, map);
                if (!ReferenceEquals(nv, v))
                    f.SetValue(c, nv);
            }
        }

        static object Remap(object v, Dictionary<Object, Object> map)
        {
            switch (v)
            {
                case Object o:
                    return map.TryGetValue(o, out var copy) ? copy : v;
                case ICloneOnInstantiate cloneable:
                    return cloneable.CloneForInstantiate();
                case Array array when array.Rank == 1:
                {
                    var na = (Array)array.Clone();
                    if (array.GetType().GetElementType().IsValueType)
                        return na;
                    for (int i = 0; i < na.Length; i++)
                    {
                        if (na.GetValue(i) is Object e && map.TryGetValue(e, out var ec))
                            na.SetValue(ec, i);
                    }
                    return na;
                }
                case IList list when IsList(v.GetType()):
                {
                    var nl = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var e in list)
                        nl.Add(e is Object eo && map.TryGetValue(eo, out var ec) ? ec : e);
                    return nl;
                }
                default:
                    // Object references held inside such a shared value are not remapped, so they
                    // still point into the original hierarchy. Unity's serialized copy gives the
                    // clone its own instance of a [Serializable] class, with those references
                    // remapped.
                    return v;
            }
        }

        static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
    }
}
