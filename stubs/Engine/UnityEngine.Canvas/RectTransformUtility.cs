// Stand-in for UnityEngine.RectTransformUtility: screen/rect conversions as plain arithmetic (screen space is world space, as on an overlay canvas).
namespace UnityEngine
{
    public static class RectTransformUtility
    {
        // The local point is the screen point relative to the rect's pivot (its position); rotation and scale are ignored.
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = new Vector2(0f, 0f);
            if (rect == null)
                return false;
            var origin = rect.position;
            localPoint = new Vector2(screenPoint.x - origin.x, screenPoint.y - origin.y);
            return true;
        }

        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) => new Vector2(worldPoint.x, worldPoint.y);
    }
}
