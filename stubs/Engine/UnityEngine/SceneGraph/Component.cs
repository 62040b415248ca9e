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

        public T GetComponent<T>() => m_GameObject.GetComponent<T>();

        public Component GetComponent(Type type) => m_GameObject.GetComponent(type);

        public bool TryGetComponent<T>(out T component) => m_GameObject.TryGetComponent(out component);

        public T[] GetComponents<T>() => m_GameObject.GetComponents<T>();

        public void GetComponents<T>(List<T> results) => m_GameObject.GetComponents(results);

        public T GetComponentInChildren<T>() => m_GameObject.GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive) => m_GameObject.GetComponentInChildren<T>(includeInactive);

        public T[] GetComponentsInChildren<T>() => m_GameObject.GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive) => m_GameObject.GetComponentsInChildren<T>(includeInactive);

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) => m_GameObject.GetComponentsInChildren(includeInactive, results);

        public void GetComponentsInChildren<T>(List<T> results) => m_GameObject.GetComponentsInChildren(false, results);

        public T GetComponentInParent<T>() => m_GameObject.GetComponentInParent<T>(false);

        public T GetComponentInParent<T>(bool includeInactive) => m_GameObject.GetComponentInParent<T>(includeInactive);

        public T[] GetComponentsInParent<T>() => m_GameObject.GetComponentsInParent<T>(false);

        public T[] GetComponentsInParent<T>(bool includeInactive) => m_GameObject.GetComponentsInParent<T>(includeInactive);
    }
}
