using UnityEngine.EventSystems;

namespace Framework.Touch
{
    public class ExtendedStandaloneInputModule : StandaloneInputModule
    {
        /// <summary>
        /// Set to the module whose Awake ran last. TouchManager reads pointer data through it.
        /// </summary>
        public static ExtendedStandaloneInputModule Instance { get; private set; }

        public bool PointerDown { get; set; }

        protected override void Awake()
        {
            base.Awake();
            Instance = this;
        }

        public PointerEventData GetPointerEventData(int pointerId = kMouseLeftId)
        {
            // Passing true creates the entry when the id has none yet.
            GetPointerData(pointerId, out var eventData, true);
            return eventData;
        }
    }
}
