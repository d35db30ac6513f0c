// Stand-in for the Unity engine (UnityEngine.UI): ScrollRect keeps its settings, velocity and normalized position
// (no layout maths) and fires onValueChanged in LateUpdate when the position changed, as Unity does.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        public enum MovementType { Unrestricted, Elastic, Clamped }

        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] private RectTransform m_Content;
        [SerializeField] private RectTransform m_Viewport;
        [SerializeField] private bool m_Horizontal = true;
        [SerializeField] private bool m_Vertical = true;
        [SerializeField] private MovementType m_MovementType = MovementType.Elastic;
        [SerializeField] private float m_DecelerationRate = 0.135f;
        [SerializeField] private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
        private Vector2 _normalizedPosition;
        private Vector2 _prevNormalizedPosition;

        public RectTransform content { get => m_Content; set => m_Content = value; }
        public RectTransform viewport { get => m_Viewport; set => m_Viewport = value; }
        public bool horizontal { get => m_Horizontal; set => m_Horizontal = value; }
        public bool vertical { get => m_Vertical; set => m_Vertical = value; }
        public MovementType movementType { get => m_MovementType; set => m_MovementType = value; }
        public float decelerationRate { get => m_DecelerationRate; set => m_DecelerationRate = value; }
        public ScrollRectEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        public Vector2 velocity { get; set; }

        /// <summary>
        /// Only stored here, and velocity is never applied. In Unity the getter is computed from
        /// the content and viewport bounds and the setter moves the content, so a value read back
        /// there can differ from the one set.
        /// </summary>
        public Vector2 normalizedPosition { get => _normalizedPosition; set => _normalizedPosition = value; }
        public float horizontalNormalizedPosition { get => _normalizedPosition.x; set => _normalizedPosition.x = value; }
        public float verticalNormalizedPosition { get => _normalizedPosition.y; set => _normalizedPosition.y = value; }

        protected virtual void LateUpdate()
        {
            if (_normalizedPosition == _prevNormalizedPosition) return;
            _prevNormalizedPosition = _normalizedPosition;
            m_OnValueChanged.Invoke(_normalizedPosition);
        }
    }
}
