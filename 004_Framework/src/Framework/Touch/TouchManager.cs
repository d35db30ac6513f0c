/*
 * Tracks one pointer press on this object from Unity's pointer events through to release. It
 * publishes state, moving and hovering as observables and calls registered delegates for down, up,
 * move, hold, hover and any touch. OnPointerDown starts a press; Update then samples the pointer
 * each frame to detect holds, movement past a threshold and drags that cancel the press.
 * OnPointerUp decides whether the release was a valid click or double click, then returns the
 * state to Idle. Hover tracking and the hand cursor are shared through static fields.
 */
using Framework.Extensions;
using Framework.Mvvm;
using UnityEngine;
using UnityEngine.EventSystems;
using System;
using Framework.Display;
using System.Collections.Generic;

namespace Framework.Touch
{
    [DisallowMultipleComponent]
    public class TouchManager : ObservableBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler, IPointerEnterHandler
    {
        /// <summary>
        /// The three observables are handed to AddObservable by ref under their field names.
        /// </summary>
        protected TouchManager()
        {
            AddObservable("_state", ref _state);
            AddObservable("_isMoving", ref _isMoving);
            AddObservable("_isHovering", ref _isHovering);
        }

        /// <summary>
        /// When true, a drag that leaves the object neither cancels the press nor ends hovering.
        /// </summary>
        [SerializeField] public bool disablePointerExitHandler;
        /// <summary>
        /// When true, down and up events are also forwarded to pointer handlers on this object and
        /// its parents.
        /// </summary>
        [SerializeField] public bool propagateTouchEvent;
        /// <summary>
        /// In one frame the pointer must move more than this value plus one unit before the press
        /// counts as moving.
        /// </summary>
        [SerializeField] [Tooltip("Amount of finger/mouse movement to be considered still pressing instead of dragging")] private float _movingSensibility;
        [SerializeField] public bool disableHoveringCursor;

        /// <summary>
        /// Static, so the cursor texture loads once and the hovered list is shared by all managers;
        /// the cursor is reset only when the last one stops hovering.
        /// </summary>
        private static Texture2D _handCursor;
        private static List<TouchManager> _hoveringList;

        /// <summary>
        /// Cursor handling is skipped when disableHoveringCursor is set. The hovering flag and the
        /// hover and general delegates are updated in every case.
        /// </summary>
        protected virtual void SetIsHovering(bool hovering)
        {
            if (!disableHoveringCursor)
            {
                if (_hoveringList == null) { _hoveringList = new List<TouchManager>(); }
                
                if (hovering)
                {
                    // hovering in
                    if (_handCursor == null) { _handCursor = Resources.Load<Texture2D>("Textures/HandCursor"); }
                    
                    Cursor.SetCursor(_handCursor, new Vector2(6, 2), CursorMode.Auto);
                    
                    _hoveringList.AddUnique(this);
                }
                else
                {
                    // hovering out
                    _hoveringList.Remove(this);
                    
                    if (_hoveringList.Count == 0) { Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto); }
                }
            }

            _isHovering.Value = hovering;
            _onTouchHoverDelegate();
            _onTouchDelegate(this);
        }

        /// <summary>
        /// Finger that started the press, set in OnPointerDown. It stays 0 until a touch sets it;
        /// with no touches active, GetTouchPosition then falls back to the mouse.
        /// </summary>
        private int _fingerId;
        /// <summary>
        /// Set once per press so the hold delegate fires at most once. It is also set when travel
        /// passes 16 units, so a drag never counts as a hold.
        /// </summary>
        private bool _holdTriggered;
        public float triggerHoldEventAfterSeconds { get; set; } = 1.0f;
        /// <summary>
        /// Goes Idle to Down on press. On release it goes to Up, then Click if the release is
        /// valid, then Idle, all within one OnPointerUp call, so only change observers see Up and
        /// Click.
        /// </summary>
        public States State { get => _state.Value; private set => _state.Value = value; }

        public bool lastTouchUpValid { get; private set; }
        public Vector2 lastTouchUpWorldPosition { get; private set; }
        public Vector2 initialLocalTouchPosition { get; private set; }
        public Vector2 initialWorldTouchPosition { get; private set; }
        public Vector2 currentLocalTouchPosition { get; private set; }
        public Vector2 currentWorldTouchPosition { get; private set; }
        public Vector2 deltaMovementPosition { get; private set; }
        public Vector2 travelVector { get; private set; }
        public float lastTimeTouchUp { get; private set; }
        public bool isDoubleClick { get; private set; }
        public float timeHolding { get; private set; }
        public PointerEventData currentPointerEventData { get; private set; }

        /// <summary>
        /// Two valid releases closer than this many real-time seconds form a double click.
        /// </summary>
        private float _doubleTapDeltaTime = 0.5f;

        private Observable<States> _state;
        private Observable<bool> _isMoving;
        private Observable<bool> _isHovering;

        /// <summary>
        /// Delegates start as empty lambdas so they can be invoked without null checks.
        /// </summary>
        private Action<TouchManager> _onTouchDelegate = (a => { });
        private Action _onTouchDownDelegate = (() => { });
        private Action _onTouchUpDelegate = (() => { });
        private Action _onTouchMoveDelegate = (() => { });
        private Action _onTouchHoldDelegate = (() => { });
        private Action _onTouchHoverDelegate = (() => { });

        public enum States
        {
            Idle,
            Down,
            Up,
            Click,
        }

        public bool isMoving => _isMoving.Value;
        public bool isHovering => _isHovering.Value;
        protected bool _isPointerHovering;

        /// <summary>
        /// When the event data shows the pointer over nothing, hovering is kept only while a press
        /// is moving with disablePointerExitHandler set, which keeps a dragged object hovered. The
        /// observable is then brought in line with _isPointerHovering.
        /// </summary>
        private void CheckHovering()
        {
            if (currentPointerEventData == null || (currentPointerEventData.hovered.Count == 0 && currentPointerEventData.pointerCurrentRaycast.gameObject == null))
            {
                _isPointerHovering = isMoving && disablePointerExitHandler;
            }

            if (_isPointerHovering && !_isHovering.Value)
            {
                SetIsHovering(true);
            }
            else if (!_isPointerHovering && _isHovering.Value)
            {
                SetIsHovering(false);
            }
        }

        protected virtual void Update()
        {
            CheckHovering();

            if (State == States.Down)
            {
                timeHolding += UnityEngine.Time.deltaTime;

                // Passing 16 units of travel marks the hold as spent without firing it.
                if (travelVector.magnitude > 16f)
                {
                    _holdTriggered = true;
                }

                if (!_holdTriggered && timeHolding >= triggerHoldEventAfterSeconds)
                {
                    _holdTriggered = true;
                    _onTouchHoldDelegate();
                }

                var touchPosition = GetTouchPosition(_fingerId);

                var delta = (touchPosition - currentWorldTouchPosition);

                // Before moving starts, only a jump larger than _movingSensibility + 1 begins it;
                // after that every frame updates positions. On the starting frame delta is zeroed,
                // so the threshold jump is not reported and no move delegate fires. Example: with
                // sensibility 4, a 6-unit jump starts moving with delta 0, and a 2-unit step the
                // next frame reports delta 2.
                if (isMoving || delta.magnitude > (_movingSensibility + 1f))
                {
                    if (!isMoving)
                    {
                        _isMoving.Value = true;
                        delta = Vector2.zero;
                    }

                    deltaMovementPosition = delta;
                    currentWorldTouchPosition = touchPosition;
                    currentLocalTouchPosition = transform.InverseTransformPoint(currentWorldTouchPosition);
                    travelVector = currentWorldTouchPosition - initialWorldTouchPosition;

                    if (delta.magnitude > 0)
                    {
                        InvokeTouchMoveDelegate();
                    }

                    // Without disablePointerExitHandler, a press whose pointer has left the object
                    // and travelled more than 10 units from its start is cancelled.
                    if (!disablePointerExitHandler && !_isPointerHovering)
                    {
                        if (travelVector.magnitude > 10f)
                        {
                            InvalidateTouch();
                        }
                    }
                }
            }
        }

        protected virtual void OnDisable()
        {
            // Ends any press as an invalid release, so no up delegate fires for a disabled object.
            // It also clears hover so the shared cursor list drops this manager.
            InvalidateTouch();

            if (_isHovering.Value)
            {
                SetIsHovering(false);
                _isPointerHovering = false;
            }
        }

        protected virtual void InvokeTouchMoveDelegate()
        {
            _onTouchMoveDelegate();
            _onTouchDelegate(this);
        }

        /// <summary>
        /// Acts only during a press. It stops the input module from treating the mouse pointer (id
        /// -1) as a click, marks the current event as used, and runs OnPointerUp. That call then
        /// sees an invalid release: no up delegate, hover cleared, state back to Idle.
        /// </summary>
        public void InvalidateTouch()
        {
            if (State == States.Down)
            {
                var pointerEventData = ExtendedStandaloneInputModule.Instance.GetPointerEventData(-1);
                pointerEventData.eligibleForClick = false;
                pointerEventData.pointerPress = null;

                currentPointerEventData?.Use();
                OnPointerUp(currentPointerEventData);
            }
        }

        /// <summary>
        /// Removing before adding keeps a method subscribed at most once, however often it is set;
        /// add false only unsubscribes. Returns this for chaining, and every Set*Delegate below
        /// follows the same pattern.
        /// </summary>
        public TouchManager SetTouchDelegate(Action<TouchManager> method, bool add = true)
        {
            _onTouchDelegate -= method;
            if (add)
            {
                _onTouchDelegate += method;
            }
            return this;
        }

        public TouchManager SetTouchDownDelegate(Action method, bool add = true)
        {
            _onTouchDownDelegate -= method;
            if (add)
            {
                _onTouchDownDelegate += method;
            }
            return this;
        }

        public TouchManager SetTouchUpDelegate(Action method, bool add = true)
        {
            _onTouchUpDelegate -= method;
            if (add)
            {
                _onTouchUpDelegate += method;
            }
            return this;
        }

        public TouchManager SetTouchMoveDelegate(Action method, bool add = true)
        {
            _onTouchMoveDelegate -= method;
            if (add)
            {
                _onTouchMoveDelegate += method;
            }
            return this;
        }

        public TouchManager SetTouchHoldDelegate(Action method, bool add = true)
        {
            _onTouchHoldDelegate -= method;
            if (add)
            {
                _onTouchHoldDelegate += method;
            }
            return this;
        }

        public TouchManager SetTouchHoverDelegate(Action method, bool add = true)
        {
            _onTouchHoverDelegate -= method;
            if (add)
            {
                _onTouchHoverDelegate += method;
            }
            return this;
        }

        protected virtual void TouchDownInteractionEffect()
        {
        }

        /// <summary>
        /// The finger id comes from the last touch in its Began phase and is recorded even when the
        /// component is disabled. A press already in progress ignores further downs.
        /// </summary>
        public void OnPointerDown(PointerEventData eventData)
        {
            if (Input.touchCount > 0)
            {
                var touchInput = ExtendedStandaloneInputModule.Instance.input;
                for (int i = 0; i < touchInput.touchCount; i++)
                {
                    var t = touchInput.GetTouch(i);
                    if (t.phase == TouchPhase.Began)
                    {
                        _fingerId = t.fingerId;
                    }
                }
            }

            if (!enabled) { return; }
            if (State != States.Down)
            {
                _holdTriggered = false;
                isDoubleClick = false;
                currentPointerEventData = eventData;
                timeHolding = 0;
                var touchPosition = GetTouchPosition(_fingerId);
                State = States.Down;
                deltaMovementPosition = Vector2.zero;
                travelVector = Vector2.zero;
                // Initial and current positions start equal, so travel and delta begin at zero.
                initialWorldTouchPosition = currentWorldTouchPosition = touchPosition;
                initialLocalTouchPosition = currentLocalTouchPosition = transform.InverseTransformPoint(currentWorldTouchPosition);
                
                TouchDownInteractionEffect();

                InvokeTouchDownDelegate();

                // GetComponentsInParent includes this component, so it is skipped. After reaching
                // a handler that is not a propagating TouchManager, forwarding continues only
                // through handlers on that same GameObject. Example: [this, A on P not
                // propagating, B on P, C on grandparent] calls A and B and stops before C.
                if (propagateTouchEvent)
                {
                    var components = gameObject.GetComponentsInParent<IPointerDownHandler>();
                    for (var i = 0; i < components.Length; i++)
                    {
                        if (components[i] != this)
                        {
                            components[i].OnPointerDown(eventData);
                            var tm = components[i] as TouchManager;
                            if (tm == null || !tm.propagateTouchEvent)
                            {
                                if (components.Length > (i + 1))
                                {
                                    if ((components[i] as MonoBehaviour)?.gameObject != (components[i + 1] as MonoBehaviour)?.gameObject)
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        protected virtual void InvokeTouchDownDelegate()
        {
            _onTouchDownDelegate();
            _onTouchDelegate(this);
        }

        public void OnPointerEnter (PointerEventData eventData)
        {
            if (!enabled) return;

            currentPointerEventData = eventData;
            _isPointerHovering = true;
            CheckHovering();
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (!enabled) return;

            currentPointerEventData = eventData;
            // Hovering survives an exit that is not full, such as moving onto a child, but only
            // while no touches are active.
            _isPointerHovering = !eventData.fullyExited && Input.touchCount == 0;
            CheckHovering();
        }

        protected virtual void TouchUpInteractionEffect()
        {
        }

        protected virtual void InvokeTouchUpDelegate()
        {
            _onTouchUpDelegate();
            _onTouchDelegate(this);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            // Unity's overloaded bool checks make a call on a destroyed object return early.
            if (!this || !gameObject || !transform)
            {
                return;
            }

            if (State == States.Down)
            {
                currentPointerEventData = eventData;

                State = States.Up;
                
                _isMoving.Value = false;
                // A release is valid only with event data that is neither dragging nor already
                // used; InvalidateTouch relies on this through Use().
                lastTouchUpValid = eventData != null && !eventData.dragging && !eventData.used;
                
                TouchUpInteractionEffect();

                if (lastTouchUpValid)
                {
                    // Example: valid releases at 10.0 s and 10.3 s real time, 5 units apart, give
                    // isDoubleClick true. lastTimeTouchUp is then set to 0, so a third quick tap
                    // starts a new pair instead of chaining. Releases more than 30 units apart
                    // never pair.
                    isDoubleClick = UnityEngine.Time.realtimeSinceStartup - lastTimeTouchUp < _doubleTapDeltaTime;
                    
                    lastTimeTouchUp = UnityEngine.Time.realtimeSinceStartup;

                    if (isDoubleClick)
                    {
                        lastTimeTouchUp = 0;
                    }

                    if ((lastTouchUpWorldPosition - currentWorldTouchPosition).magnitude > 30f)
                    {
                        if (isDoubleClick)
                        {
                            lastTimeTouchUp = 0;
                            isDoubleClick = false;
                        }
                    }

                    // The up delegate runs before lastTouchUpWorldPosition is updated, so handlers
                    // still see the previous release position.
                    InvokeTouchUpDelegate();

                    lastTouchUpWorldPosition = currentWorldTouchPosition;
                    State = States.Click;
                }
                else
                {
                    SetIsHovering(false);
                }

                // Up forwarding starts from the second entry and stops after the first handler
                // that is not a propagating TouchManager.
                if (propagateTouchEvent)
                {
                    var components = gameObject.GetComponentsInParent<IPointerUpHandler>();
                    if (components != null && components.Length > 1)
                    {
                        for (var i = 1; i < components.Length; i++)
                        {
                            if (components[i] != null && components[i] != this)
                            {
                                components[i].OnPointerUp(eventData);
                                var tm = components[i] as TouchManager;
                                if (!tm || !tm.propagateTouchEvent)
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            // Reached on every call, so even a call made outside a press leaves the state Idle.
            State = States.Idle;
        }

        /// <summary>
        /// Maps a pixel position to ScreenSizeHelper units with the origin at the screen centre. It
        /// uses the mouse for fingerId -1, the only touch when there is just one, the matching
        /// finger among several, and the mouse if none match. Example: on a 1920x1080 screen with a
        /// 1280x720 helper size, pixel (1440,270) gives (320,-180).
        /// </summary>
        public static Vector2 GetTouchPosition(int fingerId = -1)
        {
            var input = ExtendedStandaloneInputModule.Instance.input;
            var touchPosition = input.mousePosition;
            if (fingerId > -1)
            {
                if (input.touchCount > 0)
                {
                    if (input.touchCount == 1)
                    {
                        touchPosition = input.GetTouch(0).position;
                    }
                    else
                    {
                        for (var i = 0; i < input.touchCount; ++i)
                        {
                            var t = input.GetTouch(i);
                            if (t.fingerId == fingerId)
                            {
                                touchPosition = t.position;
                                break;
                            }
                        }
                    }
                }
            }

            return new Vector2(touchPosition.x / Screen.width * ScreenSizeHelper.Width - ScreenSizeHelper.Width * 0.5f, touchPosition.y / Screen.height * ScreenSizeHelper.Height - ScreenSizeHelper.Height * 0.5f);
        }

        /// <summary>
        /// Uses the same scaling without the centre offset, since a delta has no origin.
        /// </summary>
        public static Vector2 GetTouchDeltaPosition(int fingerId = -1)
        {
            var position = ExtendedStandaloneInputModule.Instance.GetPointerEventData(fingerId).delta;
            return new Vector2(position.x / Screen.width * ScreenSizeHelper.Width, position.y / Screen.height * ScreenSizeHelper.Height);
        }

        /// <summary>
        /// Takes the press position from the module's event data and scales and centres it like
        /// GetTouchPosition.
        /// </summary>
        public static Vector2 GetTouchPressPosition(int fingerId = -1)
        {
            var position = ExtendedStandaloneInputModule.Instance.GetPointerEventData(fingerId).pressPosition;
            return new Vector2(position.x / Screen.width * ScreenSizeHelper.Width - ScreenSizeHelper.Width * 0.5f, position.y / Screen.height * ScreenSizeHelper.Height - ScreenSizeHelper.Height * 0.5f);
        }

        /// <summary>
        /// True on the frame the left mouse button is released with no touches, or when the first
        /// touch has just ended.
        /// </summary>
        public static bool MouseUpTrigger()
        {
            return (Input.touchCount == 0 && Input.GetMouseButtonUp(0)) || (Input.touchCount > 0 && Input.touches[0].phase == TouchPhase.Ended);
        }
    }
}
