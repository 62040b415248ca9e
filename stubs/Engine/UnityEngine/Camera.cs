// Stand-in for UnityEngine.Camera: renders nothing; keeps its settings and target texture. Screen/world conversions are the identity.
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

        public static int allCamerasCount => allCameras.Length;

        /// <summary>Stand-in for the MainCamera tag.</summary>
        public bool isMainCamera { get; set; }

        public RenderTexture targetTexture { get; set; }
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public Color backgroundColor { get; set; } = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);
        public int pixelWidth => targetTexture != null ? targetTexture.width : Screen.width;
        public int pixelHeight => targetTexture != null ? targetTexture.height : Screen.height;

        /// <summary>Stand-in helper: how many times Render was called.</summary>
        public int RenderCount { get; private set; }

        public void Render() => RenderCount++;

        public Vector3 WorldToScreenPoint(Vector3 position) => position;
        public Vector3 ScreenToWorldPoint(Vector3 position) => position;
        public Vector3 WorldToViewportPoint(Vector3 position) => new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z);
        public Vector3 ViewportToWorldPoint(Vector3 position) => new Vector3(position.x * pixelWidth, position.y * pixelHeight, position.z);
    }
}
