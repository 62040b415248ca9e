// Stand-in for UnityEngine.Rendering.VolumeProfile: the list of post-processing effects a Volume applies.
using System;
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    public class VolumeProfile : ScriptableObject
    {
        public List<VolumeComponent> components = new List<VolumeComponent>();

        /// <summary>
        /// Ignores overrides; Unity's Add sets every parameter override of the new component to it.
        /// </summary>
        public T Add<T>(bool overrides = false) where T : VolumeComponent
        {
            if (Has<T>())
                throw new InvalidOperationException("Component already exists in the volume");
            var component = ScriptableObject.CreateInstance<T>();
            component.name = typeof(T).Name;
            components.Add(component);
            return component;
        }

        public bool Has<T>() where T : VolumeComponent => components.Exists(c => c is T);

        public void Remove<T>() where T : VolumeComponent
        {
            components.RemoveAll(c => c is T);
        }
    }
}
