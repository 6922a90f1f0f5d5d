// Stand-in for UnityEngine.UI.Graphic, MaskableGraphic, Image and Text (state only; nothing is drawn).
namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : EventSystems.UIBehaviour
    {
        public Color color { get; set; } = Color.white;
        public Material material { get; set; }
        public bool raycastTarget { get; set; } = true;
        public RectTransform rectTransform { get { return transform as RectTransform; } }

        // The nearest Canvas on this object or above it.
        internal Canvas canvas
        {
            get
            {
                // This walk returns the first Canvas it meets, even a disabled one; Unity's
                // Graphic.canvas skips canvases that are not active and enabled.
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Canvas c = t.GetComponent<Canvas>();
                    if (c != null) return c;
                }
                return null;
            }
        }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }

        float fill = 1f;

        public Sprite sprite { get; set; }
        public Type type { get; set; }
        public bool preserveAspect { get; set; }
        public float fillAmount { get { return fill; } set { fill = Mathf.Clamp01(value); } }

        public void SetNativeSize()
        {
            // Unity's Image.SetNativeSize also sets anchorMax to anchorMin and divides the
            // sprite's rect size by its pixels per unit; this stub copies pixelSize into sizeDelta
            // and leaves the anchors as they are.
            if (sprite != null && rectTransform != null) rectTransform.sizeDelta = sprite.pixelSize;
        }
    }

    public class Text : MaskableGraphic
    {
        public string text { get; set; } = "";
        public int fontSize { get; set; } = 14;
    }
}
