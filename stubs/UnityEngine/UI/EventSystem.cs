// Stand-in for the Unity engine (UnityEngine.EventSystems): UIBehaviour, EventSystem (current, selection; raycasts hit nothing)
// and the event data the handlers receive.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnRectTransformDimensionsChange() { }
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> _eventSystems = new List<EventSystem>();
        private GameObject _currentSelected;
        private BaseEventData _dummyData;

        // The first enabled EventSystem, as in Unity.
        public static EventSystem current => _eventSystems.Count > 0 ? _eventSystems[0] : null;

        public GameObject currentSelectedGameObject => _currentSelected;
        public bool alreadySelecting { get; private set; }

        protected override void OnEnable()
        {
            base.OnEnable();
            _eventSystems.Add(this);
        }

        protected override void OnDisable()
        {
            _eventSystems.Remove(this);
            base.OnDisable();
        }

        public void SetSelectedGameObject(GameObject selected) => SetSelectedGameObject(selected, _dummyData ??= new BaseEventData(this));

        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (alreadySelecting)
            {
                Debug.LogError("Attempting to select " + selected + " while already selecting an object.");
                return;
            }
            alreadySelecting = true;
            if (selected != _currentSelected)
            {
                ExecuteEvents.Execute(_currentSelected, pointer, ExecuteEvents.deselectHandler);
                _currentSelected = selected;
                ExecuteEvents.Execute(_currentSelected, pointer, ExecuteEvents.selectHandler);
            }
            alreadySelecting = false;
        }

        // No raycaster can hit anything without a renderer: the list is left empty.
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults) => raycastResults.Clear();

        // The input module on this object processes its input each frame.
        protected virtual void Update()
        {
            if (current != this) return;
            // Only the first input module on the object is asked here; Unity looks through all
            // modules on it for one that should activate.
            var module = GetComponent<BaseInputModule>();
            if (module != null && module.isActiveAndEnabled) module.Process();
        }
    }

    public class BaseEventData
    {
        /// <summary>
        /// The event system passed in is not kept here; Unity's event data holds it to reach the
        /// current input module and selection.
        /// </summary>
        public BaseEventData(EventSystem eventSystem) { }

        public bool used { get; private set; }
        public void Use() => used = true;
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public GameObject pointerEnter { get; set; }
        public GameObject pointerPress { get; set; }
        public GameObject pointerDrag { get; set; }
        public RaycastResult pointerCurrentRaycast { get; set; }
        public List<GameObject> hovered = new List<GameObject>();
        public bool eligibleForClick { get; set; }
        public bool fullyExited { get; set; }
        public int pointerId { get; set; } = -1;
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public float clickTime { get; set; }
        public int clickCount { get; set; }
        public bool dragging { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }

    public enum MoveDirection { Left, Up, Right, Down, None }
}
