// Stand-in for the Unity engine (UnityEngine.EventSystems): BaseInput (reads UnityEngine.Input) and the input modules,
// which keep the pointer data; nothing is hit, so no handler is called from here.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class BaseInput : UIBehaviour
    {
        public virtual Vector2 mousePosition => Input.mousePosition;
        public virtual int touchCount => Input.touchCount;
        public virtual Touch GetTouch(int index) => Input.GetTouch(index);
    }

    [RequireComponent(typeof(EventSystem))]
    public abstract class BaseInputModule : UIBehaviour
    {
        protected BaseInput m_InputOverride;
        private BaseInput m_DefaultInput;

        protected EventSystem eventSystem => GetComponent<EventSystem>();

        public BaseInput inputOverride { get => m_InputOverride; set => m_InputOverride = value; }

        // The override if set, else a plain BaseInput on this object (added if there is none), as in Unity.
        public BaseInput input
        {
            get
            {
                if (m_InputOverride != null) return m_InputOverride;
                if (m_DefaultInput == null)
                {
                    foreach (var baseInput in GetComponents<BaseInput>())
                        if (baseInput != null && baseInput.GetType() == typeof(BaseInput)) { m_DefaultInput = baseInput; break; }
                    if (m_DefaultInput == null) m_DefaultInput = gameObject.AddComponent<BaseInput>();
                }
                return m_DefaultInput;
            }
        }

        public abstract void Process();
    }

    public abstract class PointerInputModule : BaseInputModule
    {
        public const int kMouseLeftId = -1;

        protected Dictionary<int, PointerEventData> m_PointerData = new Dictionary<int, PointerEventData>();

        protected bool GetPointerData(int id, out PointerEventData data, bool create)
        {
            if (!m_PointerData.TryGetValue(id, out data) && create)
            {
                data = new PointerEventData(eventSystem) { pointerId = id };
                m_PointerData.Add(id, data);
                return true;
            }
            return false;
        }

        protected PointerEventData GetLastPointerEventData(int id)
        {
            GetPointerData(id, out var data, false);
            return data;
        }
    }

    public class StandaloneInputModule : PointerInputModule
    {
        // The mouse pointer follows input.mousePosition; raycasts hit nothing, so there is nothing to press or drag.
        public override void Process()
        {
            GetPointerData(kMouseLeftId, out var data, true);
            var position = input.mousePosition;
            data.delta = position - data.position;
            data.position = position;
        }
    }
}
