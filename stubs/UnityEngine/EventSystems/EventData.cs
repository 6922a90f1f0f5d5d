// Stand-in for UnityEngine.EventSystems.AbstractEventData, BaseEventData and PointerEventData.
namespace UnityEngine.EventSystems
{
    public abstract class AbstractEventData { }

    public class BaseEventData : AbstractEventData
    {
        public BaseEventData(EventSystem eventSystem) { this.eventSystem = eventSystem; }
        internal EventSystem eventSystem;
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }

        // Null for Screen Space Overlay canvases, the only kind here.
        public Camera pressEventCamera { get; internal set; }
    }
}
