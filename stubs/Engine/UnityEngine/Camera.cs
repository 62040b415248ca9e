// Stand-in for UnityEngine.Camera: renders nothing; keeps its settings and target texture. WorldToScreenPoint is the identity.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        /// <summary>
        /// The first active and enabled camera that stands as the main camera (the stand-in for the
        /// MainCamera tag): one on a GameObject named "Main Camera"; else null.
        /// </summary>
        public static Camera main
        {
            get
            {
                foreach (var cam in FindObjectsOfType<Camera>())
                {
                    if (cam != null && cam.isActiveAndEnabled && cam.gameObject.name == "Main Camera")
                        return cam;
                }
                return null;
            }
        }

        public RenderTexture targetTexture { get; set; }
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public float depth { get; set; }

        public Vector3 WorldToScreenPoint(Vector3 position) => position;
    }
}
