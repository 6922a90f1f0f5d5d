// Stand-in for UnityEngine.Canvas and RectTransformUtility. Every canvas is Screen Space Overlay, so a UI
// object's world position is its screen position in pixels and no camera is needed.
namespace UnityEngine
{
    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        public float referencePixelsPerUnit { get; set; } = 100f;
    }

    public static class RectTransformUtility
    {
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            return rect != null && rect.ContainsScreenPoint(screenPoint);
        }

        // The point on the rect's plane under screenPoint.
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = new Vector3(screenPoint.x, screenPoint.y, rect != null ? rect.position.z : 0f);
            return rect != null;
        }
    }
}
