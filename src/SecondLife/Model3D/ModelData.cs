using System.Collections.Generic;
using SecondLife.API;
using UnityEngine;
using Object = UnityEngine.Object;

namespace SecondLife.Model3D
{
    /// <summary>
    /// 角色模型数据
    /// The 3D model of a person in the model scene: its root and the cameras that film it into the panels (one of
    /// each kind, made when first asked for and recycled when a panel lets it go).
    /// </summary>
    public class ModelData
    {
        private readonly Dictionary<EnumPlayerModelCamera, Camera> m_Cameras = new Dictionary<EnumPlayerModelCamera, Camera>();

        public ModelData(string modelKey, Transform parent = null)
        {
            ModelKey = modelKey;
            Root = new GameObject("PlayerModel_" + modelKey).transform;
            if (parent != null)
            {
                Root.SetParent(parent, false);
            }
        }

        public string ModelKey { get; }

        public Transform Root { get; }

        /// <summary>The camera of this kind filming the model, made on first use with its own render texture.</summary>
        public Camera GetCamera(EnumPlayerModelCamera camera)
        {
            if (!m_Cameras.TryGetValue(camera, out var cam))
            {
                var go = new GameObject("Camera_" + camera);
                go.transform.SetParent(Root);
                cam = go.AddComponent<Camera>();
                cam.targetTexture = new RenderTexture(512, 512, 16) { name = ModelKey + "_" + camera };
                m_Cameras[camera] = cam;
            }
            return cam;
        }

        /// <summary>Lets the camera of this kind go; None lets all of them go.</summary>
        public void RecycleCamera(EnumPlayerModelCamera camera = EnumPlayerModelCamera.None)
        {
            foreach (var key in new List<EnumPlayerModelCamera>(m_Cameras.Keys))
            {
                if (camera == EnumPlayerModelCamera.None || key == camera)
                {
                    m_Cameras[key].targetTexture.Release();
                    Object.Destroy(m_Cameras[key].gameObject);
                    m_Cameras.Remove(key);
                }
            }
        }

        /// <summary>Removes the model from the scene with its cameras.</summary>
        internal void Destroy()
        {
            RecycleCamera();
            Object.Destroy(Root.gameObject);
        }
    }
}
