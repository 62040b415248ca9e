// Stand-in for UnityEngine.Camera: renders nothing; keeps its settings and target texture. WorldToScreenPoint is the identity.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        /// <summary>
        /// The first active and enabled camera that stands as the main camera: one with isMainCamera
        /// set (the stand-in for the MainCamera tag) or on a GameObject named "Main Camera"; else null.
        /// </summary>
        public static Camera main
        {
            get
            {
                foreach (var cam in allCameras)
                {
                    if (cam.isMainCamera || cam.gameObject.name == "Main Camera")
                        return cam;
                }
                return null;
            }
        }

        public static Camera[] allCameras
        {
            get
            {
                var list = new List<Camera>();
                foreach (var cam in FindObjectsOfType<Camera>())
                {
                    if (cam != null && cam.isActiveAndEnabled)
                        list.Add(cam);
                }
                return list.ToArray();
            }
        }

        /// <summary>Stand-in for the MainCamera tag.</summary>
        public bool isMainCamera { get; set; }

        public RenderTexture targetTexture { get; set; }
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public float depth { get; set; }

        public Vector3 WorldToScreenPoint(Vector3 position) => position;
    }
}
