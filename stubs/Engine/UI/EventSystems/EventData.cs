// Stand-in for Unity's UnityEngine.EventSystems BaseEventData, PointerEventData and RaycastResult (plain, for running the game's scripts outside the engine).
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
            this.eventSystem = eventSystem;
        }

        internal EventSystem eventSystem { get; }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        /// <summary>Screen position of the pointer.</summary>
        public Vector2 position { get; set; }

        /// <summary>Pointer movement since the last event.</summary>
        public Vector2 delta { get; set; }

        public InputButton button { get; set; } = InputButton.Left;

        public GameObject pointerEnter { get; set; }

        public GameObject pointerPress { get; set; }

        public GameObject pointerDrag { get; set; }

        public bool dragging { get; set; }

        /// <summary>The topmost object under the pointer.</summary>
        public RaycastResult pointerCurrentRaycast { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }

        public float distance;

        public int index;

        public bool isValid => gameObject != null;

        public override string ToString() => gameObject != null ? "RaycastResult " + gameObject.name : "RaycastResult (none)";
    }
}
