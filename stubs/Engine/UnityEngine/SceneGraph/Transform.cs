// Stand-in for UnityEngine.Transform: the node of the hierarchy (parent, ordered children, Find) and its position, rotation and scale as plain values.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();
        internal Vector3 m_LocalPosition;
        internal Quaternion m_LocalRotation = new Quaternion(0f, 0f, 0f, 1f);
        internal Vector3 m_LocalScale = new Vector3(1f, 1f, 1f);

        // ---- Hierarchy ----

        public Transform parent
        {
            get => m_Parent;
            set => SetParent(value, true);
        }

        public Transform root
        {
            get
            {
                var t = this;
                while (!ReferenceEquals(t.m_Parent, null))
                    t = t.m_Parent;
                return t;
            }
        }

        public int childCount => m_Children.Count;

        /// <summary>The child at index; inside a placeholder, missing children up to index are created (named Child0, Child1 …).</summary>
        public Transform GetChild(int index)
        {
            while (m_GameObject.m_Placeholder && index >= m_Children.Count)
                CreatePlaceholderChild("Child" + m_Children.Count);
            // An index out of range throws ArgumentOutOfRangeException here, whereas Unity throws
            // a UnityException with this message.
            if (index < 0 || index >= m_Children.Count)
                throw new ArgumentOutOfRangeException(nameof(index), "Transform child out of bounds");
            return m_Children[index];
        }

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, m_Parent) || m_Destroyed)
                return;
            if (!ReferenceEquals(p, null) && (ReferenceEquals(p, this) || p.IsChildOf(this)))
            {
                Debug.LogError("SetParent: cannot make " + name + " a child of itself or of its own child");
                return;
            }
            var go = m_GameObject;
            bool wasLive = go.IsLive;
            Vector3 pos = default, scale = default;
            Quaternion rot = default;
            if (worldPositionStays)
            {
                pos = position;
                rot = rotation;
                scale = lossyScale;
            }
            if (ReferenceEquals(m_Parent, null))
                SceneRuntime.RemoveRoot(go);
            else
                SceneRuntime.RemoveRef(m_Parent.m_Children, this);
            m_Parent = p;
            if (ReferenceEquals(p, null))
                SceneRuntime.AddRoot(go);
            else
                p.m_Children.Add(this);
            if (worldPositionStays)
            {
                rotation = rot;
                Vector3 ps = ReferenceEquals(p, null) ? new Vector3(1f, 1f, 1f) : p.lossyScale;
                var ls = m_LocalScale;
                m_LocalScale = new Vector3(ps.x == 0f ? ls.x : scale.x / ps.x, ps.y == 0f ? ls.y : scale.y / ps.y, ps.z == 0f ? ls.z : scale.z / ps.z);
                position = pos;
            }
            // Only activation changes follow a reparent in this stub. Unity also sends
            // OnTransformParentChanged and OnTransformChildrenChanged, which are never sent here.
            bool live = go.IsLive;
            if (!wasLive && live)
                SceneRuntime.Activate(go);
            else if (wasLive && !live)
                SceneRuntime.Deactivate(go);
        }

        public bool IsChildOf(Transform p)
        {
            for (var t = this; !ReferenceEquals(t, null); t = t.m_Parent)
            {
                if (ReferenceEquals(t, p))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// A root object gives 0 here, whereas Unity gives its position among the scene's root
        /// objects.
        /// </summary>
        public int GetSiblingIndex() => ReferenceEquals(m_Parent, null) ? 0 : SceneRuntime.IndexOfRef(m_Parent.m_Children, this);

        public void SetSiblingIndex(int index)
        {
            // On a root object this does nothing, whereas Unity reorders it among the scene's root
            // objects.
            if (ReferenceEquals(m_Parent, null))
                return;
            var list = m_Parent.m_Children;
            SceneRuntime.RemoveRef(list, this);
            list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
        }

        public void SetAsFirstSibling() => SetSiblingIndex(0);

        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        /// <summary>
        /// Finds a descendant by a path of child names ("a/b/c"), inactive ones included. Inside a placeholder,
        /// missing nodes are created (with a RectTransform) as the prefab would have had them: a pop-up window
        /// (a node named "…Window" or "…Screen" but not its "Close…" button, or one of the pop-ups named otherwise) and a
        /// selection mark ("Choosed", "ChooseMark") hidden until its panel shows it.
        /// </summary>
        public Transform Find(string n)
        {
            if (n == null)
                throw new ArgumentNullException(nameof(n));
            var t = this;
            foreach (var part in n.Split('/'))
            {
                if (part.Length == 0)
                    continue;
                var next = t.FindChild(part);
                if (ReferenceEquals(next, null))
                {
                    if (!t.m_GameObject.m_Placeholder)
                        return null;
                    next = t.CreatePlaceholderChild(part);
                }
                t = next;
            }
            return t;
        }

        // Find without creating anything.
        internal Transform FindExisting(string path)
        {
            var t = this;
            foreach (var part in path.Split('/'))
            {
                if (part.Length == 0)
                    continue;
                t = t.FindChild(part);
                if (ReferenceEquals(t, null))
                    return null;
            }
            return t;
        }

        Transform FindChild(string childName)
        {
            foreach (var child in m_Children)
            {
                if (child.m_GameObject.m_Name == childName)
                    return child;
            }
            return null;
        }

        /// <summary>The pop-ups of the prefabs whose names say nothing of it, the selection marks and the red points.</summary>
        private static readonly string[] s_PopUps = { "PetInfoRoot", "CheckHealth", "ChooseProject", "PackRoot", "ChooseClothRoot", "DressRoot", "Choosed", "ChooseMark", "Select", "Sign",
            "CarRaceContractRoot", "JoinMatchRoot", "CarPerformanceRoot", "MatchInfoRoot", "ChooseMembershipCard", "ConfirmCardInfo", "RealestatePay",
            "Selected", "ChoosePeople", "Root1", "Game", "SelectSchool", "SelectMajor", "SelectPayway", "TravelPlanRoot", "TravelPlanInviteRoot", "MidRest", "PublishRank",
            "FarmLandRoot", "RentFarmLandRoot", "FarmWarehouseRoot", "RedPoint", "AssetRed", "Red" };

        internal Transform CreatePlaceholderChild(string childName)
        {
            var go = new GameObject(childName, true, true);
            go.m_Placeholder = true;
            go.m_ActiveSelf = (childName.StartsWith("Close", StringComparison.Ordinal) || !childName.EndsWith("Window", StringComparison.Ordinal) && !childName.EndsWith("Screen", StringComparison.Ordinal))
                && Array.IndexOf(s_PopUps, childName) < 0;
            var t = go.m_Transform;
            t.m_Parent = this;
            m_Children.Add(t);
            go.m_IsAsset = false;
            if (go.IsLive)
                SceneRuntime.Activate(go);
            return t;
        }

        /// <summary>Enumerates a snapshot of the children, so the loop may reparent or destroy them.</summary>
        public IEnumerator GetEnumerator() => m_Children.ToArray().GetEnumerator();

        // AddComponent<RectTransform>() on a GameObject with a plain Transform swaps the Transform, as in Unity.
        internal void ReplaceWithRectTransform()
        {
            var go = m_GameObject;
            var rt = new RectTransform();
            rt.m_GameObject = go;
            rt.m_Parent = m_Parent;
            rt.m_LocalPosition = m_LocalPosition;
            rt.m_LocalRotation = m_LocalRotation;
            rt.m_LocalScale = m_LocalScale;
            rt.m_AnchoredPosition = new Vector2(m_LocalPosition.x, m_LocalPosition.y);
            rt.m_Children.AddRange(m_Children);
            foreach (var child in m_Children)
                child.m_Parent = rt;
            m_Children.Clear();
            if (!ReferenceEquals(m_Parent, null))
                m_Parent.m_Children[SceneRuntime.IndexOfRef(m_Parent.m_Children, this)] = rt;
            go.m_Components[SceneRuntime.IndexOfRef(go.m_Components, this)] = rt;
            go.m_Transform = rt;
            m_Parent = null;
            m_Destroyed = true;
        }

        // ---- Position, rotation, scale ----

        public Vector3 localPosition
        {
            get => GetLocalPosition();
            set => SetLocalPosition(value);
        }

        // RectTransform derives the local position from its anchors and anchoredPosition.
        internal virtual Vector3 GetLocalPosition() => m_LocalPosition;

        internal virtual void SetLocalPosition(Vector3 value) => m_LocalPosition = value;

        public Quaternion localRotation
        {
            get => m_LocalRotation;
            set => m_LocalRotation = value;
        }

        public Vector3 localScale
        {
            get => m_LocalScale;
            set => m_LocalScale = value;
        }

        public Vector3 localEulerAngles
        {
            get => m_LocalRotation.eulerAngles;
            set => m_LocalRotation = Quaternion.Euler(value);
        }

        public Vector3 position
        {
            get => ReferenceEquals(m_Parent, null) ? localPosition : m_Parent.TransformPoint(localPosition);
            set => localPosition = ReferenceEquals(m_Parent, null) ? value : m_Parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => ReferenceEquals(m_Parent, null) ? m_LocalRotation : m_Parent.rotation * m_LocalRotation;
            set => m_LocalRotation = ReferenceEquals(m_Parent, null) ? value : Quaternion.Inverse(m_Parent.rotation) * value;
        }

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value);
        }

        public Vector3 lossyScale
        {
            get
            {
                if (ReferenceEquals(m_Parent, null))
                    return m_LocalScale;
                var ps = m_Parent.lossyScale;
                // This is the per-axis product of local scales up the parent chain, with rotation
                // ignored. Unity derives lossyScale from the world matrix, so the two differ under
                // rotated parents with non-uniform scale.
                return new Vector3(ps.x * m_LocalScale.x, ps.y * m_LocalScale.y, ps.z * m_LocalScale.z);
            }
        }

        public Vector3 right => rotation * new Vector3(1f, 0f, 0f);

        public Vector3 up => rotation * new Vector3(0f, 1f, 0f);

        /// <summary>Local point to world: scale, then rotate, then move, through every parent.</summary>
        public Vector3 TransformPoint(Vector3 p)
        {
            var s = m_LocalScale;
            var local = m_LocalRotation * new Vector3(p.x * s.x, p.y * s.y, p.z * s.z) + localPosition;
            return ReferenceEquals(m_Parent, null) ? local : m_Parent.TransformPoint(local);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var local = ReferenceEquals(m_Parent, null) ? p : m_Parent.InverseTransformPoint(p);
            var v = Quaternion.Inverse(m_LocalRotation) * (local - localPosition);
            var s = m_LocalScale;
            return new Vector3(SafeDiv(v.x, s.x), SafeDiv(v.y, s.y), SafeDiv(v.z, s.z));
        }

        static float SafeDiv(float a, float b) => b == 0f ? 0f : a / b;
    }
}
