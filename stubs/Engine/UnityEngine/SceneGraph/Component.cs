// Stand-in for UnityEngine.Component: something attached to a GameObject, with the GetComponent family.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_GameObject;

        public GameObject gameObject => m_GameObject;

        public Transform transform => m_GameObject?.m_Transform;

        internal override string GetName() => ReferenceEquals(m_GameObject, null) ? m_Name : m_GameObject.m_Name;

        internal override void SetName(string value)
        {
            if (ReferenceEquals(m_GameObject, null))
                m_Name = value ?? "";
            else
                m_GameObject.m_Name = value ?? "";
        }

        // Added inside a placeholder (stand-in engine helper, not Unity API): takes what the prefab's view gives it.
        internal virtual void OnPlaceholderAdded()
        {
        }

        public T GetComponent<T>() => m_GameObject.GetComponent<T>();

        public Component GetComponent(Type type) => m_GameObject.GetComponent(type);

        public T[] GetComponents<T>() => m_GameObject.GetComponents<T>();

        public void GetComponents<T>(List<T> results) => m_GameObject.GetComponents(results);

        public T GetComponentInChildren<T>() => m_GameObject.GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive) => m_GameObject.GetComponentInChildren<T>(includeInactive);
    }
}
