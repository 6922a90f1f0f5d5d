// Stand-in for UnityEngine.UI.Selectable, Button and Slider. A press calls the handler the scene would
// have wired to the button, so Button holds no listeners here.
namespace UnityEngine.UI
{
    public class Selectable : EventSystems.UIBehaviour { }

    public class Button : Selectable { }

    public class Slider : Selectable
    {
        float v;
        public float value { get { return v; } set { v = Mathf.Clamp01(value); } }
    }
}
