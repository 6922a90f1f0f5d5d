// Stand-in for UnityEngine.UI.GraphicRaycaster: hit test of a canvas's graphics against a screen point.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : BaseRaycaster
    {
        // Every active, enabled raycast target of this canvas whose screen rect holds the point,
        // topmost (drawn last) first.
        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            Canvas own = GetComponent<Canvas>();
            Graphic[] graphics = GetComponentsInChildren<Graphic>();
            for (int i = graphics.Length - 1; i >= 0; i--)
            {
                Graphic g = graphics[i];
                if (g.enabled && g.raycastTarget && g.canvas == own && g.rectTransform != null
                    && g.rectTransform.ContainsScreenPoint(eventData.position))
                    resultAppendList.Add(new RaycastResult { gameObject = g.gameObject });
            }
        }
    }
}
