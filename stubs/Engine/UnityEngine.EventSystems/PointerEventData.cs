// Stand-in for UnityEngine.EventSystems.PointerEventData: where the pointer (finger) is and what it pressed.
namespace UnityEngine.EventSystems
{
    public class PointerEventData : BaseEventData
    {
        public enum InputButton
        {
            Left = 0,
            Right = 1,
            Middle = 2
        }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public Vector2 position { get; set; }
        public InputButton button { get; set; }
        public GameObject pointerPress { get; set; }
    }
}
