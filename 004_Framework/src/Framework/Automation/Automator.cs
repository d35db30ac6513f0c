/*
 * Records UI pointer, drag and keyboard input as a list of AutomationStep entries and replays
 * them. Playback moves a FakeBaseInput pointer and sends EventSystem events to objects found by
 * their hierarchy path. While Record is set, Update turns mouse state into steps through
 * RegisterAutomationStep, which times each step against the previous one and stores the touch
 * offset from the object's position. StartPlayback runs PlaybackCoroutine, which walks the steps
 * in order, waits, locates targets, retries unreachable ones and interpolates drags; StopPlayback
 * restores real input and the time scale. Steps move in and out as JSON through SavePlayback and
 * LoadPlayback, or as an intent string handled by LoadAutomatorCoroutine.
 */
using Framework.Assets;
using Framework.Common;

namespace Framework.Automation
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Text;
    using UnityEngine;
    using Framework.Console;
    using Framework.Data;
    using Framework.Display;
    using Framework.Extensions;
    using Framework.Mvvm;
    using Framework.Touch;
    using Framework.Utils;
    using UnityEngine.EventSystems;
    
    public class Automator : ObservableBehaviour
    {
        public bool Record { get { return _record;} set { _record = value; } }
        [SerializeField]
        private bool _record = false;
        public float Speed { get { return _speed; } set { _speed = value; } }
        [SerializeField]
        private float _speed = 1;
        /// <summary>
        /// Bounds Press retries: a target gets _failAfterSeconds * 10 raycast attempts, one every
        /// 0.1 s, before the pointer is sent to its pivot regardless.
        /// </summary>
        [Tooltip("Stop Automation and throw and error after X amount of seconds"), SerializeField]
        private int _failAfterSeconds = 5;
        [SerializeField]
        private UnityEngine.UI.Image _touchIndicator;
        /// <summary>
        /// Index of the next step playback will handle, shown in the inspector; PlaybackCoroutine
        /// and StopPlayback both reset it to 0.
        /// </summary>
        [SerializeField, ReadOnly]
        private int _step;
        /// <summary>
        /// Index of the step being handled, -1 before any playback; a Keyboard step briefly points
        /// it at the previous index while it waits.
        /// </summary>
        private int _stepProcessing = -1;
        [SerializeField]
        private List<AutomationStep> _automationSteps = new List<AutomationStep>();
        public List<AutomationStep> AutomationSteps { get { return _automationSteps; } }
        /// <summary>
        /// JSON text of the steps, written by SavePlayback and LoadPlayback and emptied by
        /// ClearPlayback.
        /// </summary>
        [TextArea(50, 100)]
        [SerializeField]
        private string _data;
        /// <summary>
        /// Set by StartPlayback and cleared by StopPlayback, which playback also calls when it
        /// ends; IsPlaying reads it.
        /// </summary>
        private Coroutine _playbackCoroutine;
        private FakeBaseInput _fakeBaseInput;

        /// <summary>
        /// Automation asset names filled by LoadListTests; in the editor or outside play mode the
        /// list stays empty.
        /// </summary>
        public static List<string> TestNames { get; private set; }

        /// <summary>
        /// Assigned in Awake, so the last Automator to wake is the one returned.
        /// </summary>
        public static Automator Instance { get; private set; }
        
        protected Automator()
        {
            // Registers the observable action state with Unknown as its starting value, so
            // observers have a value before any playback.
            AddObservable("_currentActionState", ref _currentActionState, AutomationStep.ActionState.Unknown);
        }

        private void Awake()
        {
            Instance = this;
            // Installing the fake input as the module's override lets playback steer the pointer
            // position the UI reads; while fakeMousePosition is null the real mouse is reported.
            _fakeBaseInput = gameObject.AddComponent<FakeBaseInput>();
            ExtendedStandaloneInputModule.Instance.inputOverride = _fakeBaseInput;
        }

        public bool IsPlaying { get { return _playbackCoroutine != null; } }

        public int Step { get { return _step; } }

        public int StepProcessing { get { return _stepProcessing; } }

        private void Update()
        {
            if (!_record)
                return;

            // Pointer id -1 is the left mouse button in Unity's standalone input module; its data
            // tells which object the press or drag hit.
            var pointer = ExtendedStandaloneInputModule.Instance.GetPointerEventData(-1);
            // Input on anything under an IgnoreAutomator component is not recorded.
            if (pointer.pointerPress && pointer.pointerPress.GetComponentInParent<IgnoreAutomator>() ||
                pointer.pointerDrag && pointer.pointerDrag.GetComponentInParent<IgnoreAutomator>())
                return;

            var mouseDown = Input.GetMouseButtonDown(0);
            var mouseUp = Input.GetMouseButtonUp(0);

            // A press is kept only if the object has a pointer down or up handler; otherwise it is
            // dropped here, though _lastPressedObject still holds it for keyboard capture.
            if (mouseDown)
            {
                _dragGameObject = null;

                _pressedObject = _lastPressedObject = pointer.pointerPress;
                _lastRecordedMousePosition = TouchManager.GetTouchPosition();

                if (_pressedObject)
                {
                    _pressedObjectInitialPosition = _pressedObject.transform.position;
                    if (_pressedObject.GetComponent<IPointerDownHandler>() == null && _pressedObject.GetComponent<IPointerUpHandler>() == null)
                    {
                        _pressedObject = null;
                        return;
                    }

                    RegisterAutomationStep(_pressedObject, _pressedObjectInitialPosition, AutomationStep.ActionState.Press);
                }
            }
            else if (mouseUp)
            {
                // Mouse up closes whatever is active: an EndDrag for a drag, then a Release if a
                // press is still pending.
                if (_dragGameObject)
                {
                    RegisterAutomationStep(null, _dragObjectInitialPosition, AutomationStep.ActionState.EndDrag);
                    _dragGameObject = null;
                }
                
                if (_pressedObject)
                {
                    RegisterAutomationStep(null, _pressedObjectInitialPosition, AutomationStep.ActionState.Release);
                    _pressedObject = null;
                }
            }
            else if (Input.anyKeyDown && _lastPressedObject && _lastPressedObject.GetComponent<TMPro.TMP_InputField>())
            {
                RegisterAutomationStep(_lastPressedObject, _pressedObjectInitialPosition, AutomationStep.ActionState.Keyboard);
            }
            else
            {
                // Pointer still on the pressed object: a Position step is recorded each time it
                // moves more than 75 units from the last recorded point, so a still hold adds no
                // steps.
                if (_pressedObject && _pressedObject == pointer.pointerPress)
                {
                    if (_pressedObject)
                    {
                        var pos = TouchManager.GetTouchPosition();
                        if (Vector2.Distance(pos, _lastRecordedMousePosition) > 75)
                        {
                            RegisterAutomationStep(null, _pressedObjectInitialPosition, AutomationStep.ActionState.Position);
                            _lastRecordedMousePosition = pos;
                        }
                    }
                }
                else
                {
                    // Pointer left the pressed object without a drag starting: Invalidate ends the
                    // press, which playback answers with a pointer-exit instead of a pointer-up.
                    if (_pressedObject && !pointer.pointerDrag)
                    {
                        RegisterAutomationStep(null, _pressedObjectInitialPosition, AutomationStep.ActionState.Invalidate);
                        _pressedObject = null;
                    }
                    else if (!_dragGameObject && pointer.pointerDrag)
                    {
                        _pressedObject = null;
                        _dragGameObject = pointer.pointerDrag;
                        _dragObjectInitialPosition = _dragGameObject.transform.position;

                        var extra = 0f;
                        if (_automationSteps.Count == 0)
                        {
                            RegisterAutomationStep(_dragGameObject, _dragObjectInitialPosition, AutomationStep.ActionState.Press);
                        }
                        RegisterAutomationStep(_dragGameObject, _dragObjectInitialPosition, AutomationStep.ActionState.StartDrag);
                        _automationSteps[_automationSteps.Count - 1].wait += extra;
                    }
                }
            }
        }

        private GameObject _pressedObject;
        private GameObject _lastPressedObject;
        private GameObject _dragGameObject;
        /// <summary>
        /// Time.time of the previous step; 0 means none yet, so the next step gets no wait.
        /// </summary>
        private float _lastRecordedTime;
        /// <summary>
        /// World positions captured at press or drag start; recorded offsets are relative to them,
        /// so playback can aim at the object wherever it sits.
        /// </summary>
        private Vector2 _pressedObjectInitialPosition;
        private Vector2 _dragObjectInitialPosition;
        private Vector2 _lastRecordedMousePosition;

        /// <summary>
        /// Builds one step and appends it, doing nothing unless recording. Example: a press 1.234 s
        /// after the previous step gets wait 1.23, and a touch at (105.5, 40) on an object at (100,
        /// 40) stores posX 5.5 and posY 0.
        /// </summary>
        private void RegisterAutomationStep(GameObject go, Vector2 pos, AutomationStep.ActionState actionState, string text = null)
        {
            if (!_record)
                return;

            if (_automationSteps.Count == 0)
            {
                // Starting a fresh recording resets RandomUtil to seed 0, position 0; playback
                // resets it to RandomSeed.
                RandomUtil.Random.SetSeedAndPosition(0, 0);
            }
            AutomationStep step = new AutomationStep();
            if (_lastRecordedTime > 0)
                step.wait = (float)Math.Round((Time.time - _lastRecordedTime), 2);
            _lastRecordedTime = Time.time;
            // A null object gives an empty name.
            step.name = GetGameObjectFullPath(go);
            step.action = actionState;
            step.posX = (float) Math.Round((TouchManager.GetTouchPosition().x - pos.x), 2);
            step.posY = (float) Math.Round((TouchManager.GetTouchPosition().y - pos.y), 2);

            if (actionState == AutomationStep.ActionState.Press)
            {
                if (go)
                {
                    // GameObject.Find returns a single match for a path, so when siblings share
                    // this name the sibling index is stored for playback. Example: children A, B,
                    // A, with the second A pressed, stores i = 2.
                    if (go.transform.parent.childCount > 1)
                    {
                        var numCopies = 0;
                        for (var i = 0; i < go.transform.parent.childCount; i++)
                        {
                            if (go.transform.parent.GetChild(i).name == go.name)
                            {
                                numCopies++;
                                if (numCopies > 1)
                                {
                                    step.i = go.transform.GetSiblingIndex();
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            if (actionState == AutomationStep.ActionState.Keyboard)
            {
                if (go)
                {
                    var input = go.GetComponent<TMPro.TMP_InputField>();
                    if (input)
                    {
                        // Return is stored as the marker "@ret|", which playback turns into a
                        // submit; any other key stores the field's full text.
                        if (Input.GetKeyDown(KeyCode.Return))
                        {
                            step.text = "@ret|";
                        }
                        else
                        {

                            step.text = input.text;
                        }
                    }
                }
            }
            else if (!string.IsNullOrEmpty(text))
            {
                step.text = text;
            }

            _automationSteps.Add(step);
            // Passing the object as context lets the Unity console highlight it.
            Debug.Log(step, go);
        }

        /// <summary>
        /// Replays _automationSteps from the start. Press and StartDrag first wait their recorded
        /// gap. Console steps run a console command. Other steps resolve their object, act on it,
        /// then absorb the following Position, Release, EndDrag or Invalidate steps as one
        /// interpolated drag. A missing object is retried once a second, and playback stops after
        /// five misses.
        /// </summary>
        private IEnumerator PlaybackCoroutine(bool quitOnFinish)
        {
            // Reseeding before any step makes RandomUtil produce the same sequence on each run
            // with the same RandomSeed.
            RandomUtil.Random.SetSeedAndPosition(RandomSeed, 0);
            var allWaitTimes = 0f;
            var time = Time.unscaledTime;
            // Scaling time by _speed also shortens every WaitForSeconds, which counts scaled time;
            // StopPlayback sets it back to 1.
            Time.timeScale = _speed;
            _step = 0;
            var retryForGameObject = 0;
            while(_step < _automationSteps.Count)
            {
                // Only steps that begin an interaction wait here; other kinds spend their wait
                // inside the drag interpolation or the keyboard branch.
                if (_automationSteps[_step].action == AutomationStep.ActionState.Press || 
                    _automationSteps[_step].action == AutomationStep.ActionState.StartDrag)
                {
                    allWaitTimes += _automationSteps[_step].wait;
                    yield return new WaitForSeconds(_automationSteps[_step].wait);
                }

                _stepProcessing = _step;
                if (_automationSteps.Count > _step)
                {
                    Debug.Log($"[{Time.unscaledTime - time}] Automation: Processing Step {_step}, {_automationSteps[_step]}");
                    if (_automationSteps[_step].action == AutomationStep.ActionState.Console)
                    {
                        GameConsole.AutomationCommand(_automationSteps[_step].text);
                        _step++;
                    }
                    else
                    {
                        // Lookup uses the recorded full path; a stored sibling index above -1
                        // switches to that child of the same parent when its name matches.
                        _currentGameObject = GameObject.Find(_automationSteps[_step].name);
                        if (_currentGameObject && _automationSteps[_step].i > -1)
                        {
                            var dup = _currentGameObject.transform.parent.GetChild(_automationSteps[_step].i).gameObject;
                            if (dup.name == _currentGameObject.name)
                                _currentGameObject = dup;
                        }

                        if (_currentGameObject)
                        {
                            retryForGameObject = 0;

                            var pointerData = new PointerEventData(EventSystem.current);
                            // Aims at the object's current position plus the recorded offset,
                            // converted to screen space for the fake pointer.
                            pointerData.position = ScreenSizeHelper.UICamera.WorldToScreenPoint(new Vector2(_currentGameObject.transform.position.x + _automationSteps[_step].posX, _currentGameObject.transform.position.y + _automationSteps[_step].posY));

                            _fakeBaseInput.fakeMousePosition = pointerData.position;
                            _touchIndicator.transform.position = TouchManager.GetTouchPosition();

                            _currentActionState.Value = _automationSteps[_step].action;
                            if (_automationSteps[_step].action == AutomationStep.ActionState.Press)
                            {
                                var found = false;
                                var nSearch = 0;
                                // Raycasts until the topmost hit is the target or one of its
                                // children. With _failAfterSeconds 5 there are up to 50 tries, 0.1
                                // s apart. Tries 1 to 24 use the offset point, try 25 aims at the
                                // pivot without the offset, and tries 26 to 50 circle the offset
                                // point at 15 to 29 units, one full turn over those 25 tries. Try
                                // 51 sends the pointer to the pivot anyway.
                                while (!found)
                                {
                                    var raycast = new List<RaycastResult>();
                                    EventSystem.current.RaycastAll(pointerData, raycast);
                                    if (raycast.Count > 0)
                                    {
                                        var node = raycast[0].gameObject.transform;
                                        while (node)
                                        {
                                            if (node.gameObject == _currentGameObject)
                                            {
                                                found = true;
                                                break;
                                            }

                                            node = node.parent;
                                        }
                                    }

                                    if (!found)
                                    {
                                        Debug.LogWarning($"Automation: UNTOUCHABLE {_automationSteps[_step].name}, instead Touching: {(raycast.Count > 0 ? GetGameObjectFullPath(raycast[0].gameObject) : null)}", (raycast.Count > 0 ? raycast[0].gameObject : null));
                                        if (++nSearch <= _failAfterSeconds * 10)
                                        {
                                            if (_currentGameObject)
                                            {

                                                var pos = new Vector2(_currentGameObject.transform.position.x + _automationSteps[_step].posX, _currentGameObject.transform.position.y + _automationSteps[_step].posY);
                                                var middle = _failAfterSeconds * 10 / 2f;
                                                if (nSearch == middle)
                                                {
                                                    pos.x -= _automationSteps[_step].posX;
                                                    pos.y -= _automationSteps[_step].posY;
                                                }
                                                else if (nSearch > middle)
                                                {
                                                    var rads = ((nSearch - middle) / middle) * Mathf.PI * 2;
                                                    pos.x += Mathf.Sin(rads) * (15 + UnityEngine.Random.Range(0, 15));
                                                    pos.y += Mathf.Cos(rads) * (15 + UnityEngine.Random.Range(0, 15));
                                                }

                                                _fakeBaseInput.fakeMousePosition =
                                                    pointerData.position = ScreenSizeHelper.UICamera.WorldToScreenPoint(pos);
                                            }

                                            _touchIndicator.transform.position = TouchManager.GetTouchPosition();
                                            yield return _waitForOneTenthOfSecond;
                                        }
                                        else if (_currentGameObject && _currentGameObject.transform)
                                        {
                                            Debug.LogWarning($"Automation: Bypassing position for {_automationSteps[_step].name}!");
                                            _fakeBaseInput.fakeMousePosition = pointerData.position = ScreenSizeHelper.UICamera.WorldToScreenPoint(new Vector2(_currentGameObject.transform.position.x, _currentGameObject.transform.position.y));
                                            found = true;
                                        }
                                    }

                                    if (found)
                                    {
                                        // Once found, the pointer is marked held on the input
                                        // module and pointer-down goes straight to the target, not
                                        // to whatever the raycast hit.
                                        pointerData.position = ScreenSizeHelper.UICamera.ScreenToWorldPoint(_fakeBaseInput.fakeMousePosition.Value);
                                        ExtendedStandaloneInputModule.Instance.PointerDown = true;
                                        ExecuteEvents.Execute<IPointerDownHandler>(_currentGameObject, pointerData, ExecuteEvents.pointerDownHandler);
                                    }
                                }
                            }
                            else if (_automationSteps[_step].action == AutomationStep.ActionState.StartDrag)
                            {
                                // StartDrag begins from where the touch indicator currently sits.
                                pointerData.position = ScreenSizeHelper.UICamera.WorldToScreenPoint(_touchIndicator.transform.position);
                                ExtendedStandaloneInputModule.Instance.PointerDown = true;
                                ExecuteEvents.Execute<IBeginDragHandler>(_currentGameObject, pointerData, ExecuteEvents.beginDragHandler);
                            }
                            else if (_automationSteps[_step].action == AutomationStep.ActionState.Keyboard)
                            {
                                var input = _currentGameObject.GetComponent<TMPro.TMP_InputField>();
                                if (input)
                                {
                                    // While the keyboard step waits, _stepProcessing shows the
                                    // previous step; afterwards "@ret|" submits the field and any
                                    // other text replaces its contents.
                                    _stepProcessing = _step - 1;
                                    yield return new WaitForSeconds(_automationSteps[_step].wait);
                                    _stepProcessing = _step;
                                    if (_automationSteps[_step].text == "@ret|")
                                    {
                                        input.OnSubmit(null);
                                    }
                                    else
                                    {

                                        input.text = _automationSteps[_step].text;
                                    }
                                }
                            }

                            _step++;
                            // A target destroyed during the waits above compares equal to null,
                            // and then the following step is skipped too.
                            if (_currentGameObject == null)
                            {
                                _step++;
                            }
                            else if (_automationSteps.Count > _step && (_automationSteps[_step].action == AutomationStep.ActionState.Position || 
                                _automationSteps[_step].action == AutomationStep.ActionState.Release ||
                                _automationSteps[_step].action == AutomationStep.ActionState.EndDrag ||
                                _automationSteps[_step].action == AutomationStep.ActionState.Invalidate))
                            {
                                // Every segment end is measured from where the object stood at
                                // this moment, which matches how offsets were recorded from the
                                // press position.
                                var currentGameObjectInitialPosition = _currentGameObject.transform.position;
                                while (true)
                                {
                                    allWaitTimes += _automationSteps[_step].wait;

                                    // Example at _speed 1: a wait of 0.5 gives stepDuration 0.5
                                    // and about 30 segments of about 0.0167 s each, and each
                                    // segment moves the pointer a further 1/30 of the way from
                                    // begin to end. A zero wait still runs one segment.
                                    var stepDuration = _automationSteps[_step].wait / _speed;
                                    var segments = Mathf.Max(1, stepDuration/ FRAME_DURATION );
                                    var begin = _fakeBaseInput.fakeMousePosition.GetValueOrDefault();
                                    var end = (Vector2)ScreenSizeHelper.UICamera.WorldToScreenPoint(new Vector2(currentGameObjectInitialPosition.x + _automationSteps[_step].posX, currentGameObjectInitialPosition.y + _automationSteps[_step].posY));
                                    var segmentWait = stepDuration / segments;
                                    var skipFrames = 0;
                                    for (var segment = 0f; segment < segments; segment++)
                                    {
                                        var beginTime = Time.unscaledTime;
                                        Vector2 cur;
                                        cur.x = begin.x + (end.x - begin.x) * (segment / segments);
                                        cur.y = begin.y + (end.y - begin.y) * (segment / segments);
                                        _fakeBaseInput.fakeMousePosition = cur;
                                        var pos = TouchManager.GetTouchPosition();
                                        // The drag delta is the indicator's movement since the
                                        // previous segment, scaled by Screen.width over
                                        // ScreenSizeHelper.Width.
                                        var delta = pos - _touchIndicator.transform.position.ToVector2();
                                        _touchIndicator.transform.position = pos;
                                        pointerData.dragging = true;
                                        pointerData.delta = delta * ((float)Screen.width / ScreenSizeHelper.Width);
                                        pointerData.position = ScreenSizeHelper.UICamera.WorldToScreenPoint(pos);
                                        ExecuteEvents.Execute<IDragHandler>(_currentGameObject, pointerData, ExecuteEvents.dragHandler);
                                        // After each real wait, the elapsed unscaled time decides
                                        // how many segments run without yielding so a slow frame
                                        // catches up. Example: a wait that took 0.053 s gives
                                        // skipFrames 3, decremented to 2, so the next two segments
                                        // run in the same frame.
                                        if (skipFrames <= 0)
                                        {
                                            yield return new WaitForSeconds(segmentWait);
                                            skipFrames = Mathf.RoundToInt((Time.unscaledTime - beginTime) / 0.017666668f);
                                        }

                                        skipFrames--;
                                    }

                                    // Position steps chain into the same drag; the first step of
                                    // any other kind ends it and is handled below.
                                    if (_automationSteps[_step].action != AutomationStep.ActionState.Position)
                                        break;
                                    _step++;
                                }

                                // Releases the held pointer and always ends the drag; a Release
                                // then sends pointer-up, an Invalidate sends pointer-exit, and an
                                // EndDrag needs nothing more.
                                ExtendedStandaloneInputModule.Instance.PointerDown = false;
                                pointerData.dragging = false;
                                ExecuteEvents.Execute<IEndDragHandler>(_currentGameObject, pointerData, ExecuteEvents.endDragHandler);
                                if (_automationSteps[_step].action == AutomationStep.ActionState.Release)
                                {
                                    pointerData.position = ScreenSizeHelper.UICamera.ScreenToWorldPoint(_fakeBaseInput.fakeMousePosition.Value);
                                    ExecuteEvents.Execute<IPointerUpHandler>(_currentGameObject, pointerData, ExecuteEvents.pointerUpHandler);
                                }
                                else if (_automationSteps[_step].action == AutomationStep.ActionState.Invalidate)
                                {
                                    pointerData.position = ScreenSizeHelper.UICamera.ScreenToWorldPoint(_fakeBaseInput.fakeMousePosition.Value);
                                    ExecuteEvents.Execute<IPointerExitHandler>(_currentGameObject, pointerData, ExecuteEvents.pointerExitHandler);
                                }

                                Debug.Log($"[{Time.unscaledTime - time}] Automation: Processing Step {_step}, {_automationSteps[_step]}");
                                _currentActionState.Value = _automationSteps[_step].action;
                                _step++;
                            }
                        }
                        else
                        {
                            // Retries the lookup once a second; five misses in a row log an error
                            // and leave the loop, which ends playback.
                            ++retryForGameObject;
                            yield return new WaitForSeconds(1);

                            if (retryForGameObject >= 5)
                            {
                                Debug.LogError($"Automation: CANNOT FIND {_automationSteps[_step].name}");
                                break;
                            }
                        }
                    }
                }
            }

            Debug.Log("Automator Playback ended after: " + (Time.unscaledTime - time) + ". All Wait times total: " + allWaitTimes);

            // With quitOnFinish the application quits 2 seconds after the last step; in every case
            // StopPlayback restores input and time scale.
            if(quitOnFinish)
            {
                yield return new WaitForSeconds(2f);
                Application.Quit();
            }

            StopPlayback();
        }

        /// <summary>
        /// Playback request read from the launch intent: step data or an asset name, whether to
        /// quit at the end, and the playback speed.
        /// </summary>
        public struct AutomatorIntent
        {
            public string Body;
            public bool QuitOnEnd;
            public float Speed;
        }
        
        /// <summary>
        /// The "automatorquit" extra counts only when it is exactly "1"; a missing or empty
        /// "automatorspeed" means speed 1.
        /// </summary>
        public static AutomatorIntent GetAutomatorIntent()
        {
            return new AutomatorIntent
            {
                Body = MobileIntent.GetStringExtra("automator"),
                QuitOnEnd = MobileIntent.GetStringExtra("automatorquit") == "1",
                Speed = string.IsNullOrEmpty(MobileIntent.GetStringExtra("automatorspeed")) ? 1f : MobileIntent.GetStringExtra("automatorspeed").ToFloat()
            };
        }

        public void LoadAutomator(string body, bool quitOnEnd, float speed)
        {
            // Runs as a coroutine; LoadAutomatorCoroutine decides how body is read.
            StartCoroutine(LoadAutomatorCoroutine(body, quitOnEnd, speed));
        }

        /// <summary>
        /// A body under 50 characters is an asset name: an AssetSource for "&lt;body&gt;.json" with
        /// "automation" loads its bundle and then the TextAsset. A longer body is Base64 of UTF-8
        /// JSON. An empty body or empty data starts nothing; otherwise playback begins one second
        /// later at the given speed.
        /// </summary>
        private IEnumerator LoadAutomatorCoroutine(string body, bool quitOnEnd, float speed)
        {
            if (!string.IsNullOrEmpty(body))
            {
                var data = "";
                if (body.Length < 50)
                {
                    var assetSource = new AssetSource(body + ".json", "automation");
                    var ab = Locator.Get<IAssetService>().LoadAssetBundle(assetSource.AssetBundleName, null);
                    // A null loader skips the wait and goes straight to CreateAsset.
                    while (ab != null && !ab.Loaded)
                    {
                        yield return null;
                    }

                    var asset = Locator.Get<IAssetService>().CreateAsset<TextAsset>(assetSource);
                    if (asset)
                    {
                        data = asset.text;
                    }
                }
                else
                {
                    var bytes = Convert.FromBase64String(body);
                    data = UTF8Encoding.UTF8.GetString(bytes);
                }

                if (!string.IsNullOrEmpty(data))
                {
                    yield return new WaitForSeconds(1f);
                    Speed = speed;
                    LoadPlayback(data);
                    StartPlayback(quitOnEnd);
                }
            }
        }

        public static void LoadListTests()
        {
            TestNames = new List<string>();
            // Only player builds load the bundle; in the editor the callback runs with null and
            // adds no names.
            if (Application.isPlaying && !Application.isEditor)
            {
                Locator.Get<IAssetService>().LoadAssetBundle("automation", OnAutomationsBundleLoaded);
            }
            else
            {
                OnAutomationsBundleLoaded(null);
            }
        }

        private static void OnAutomationsBundleLoaded(IAssetLoader loader)
        {
            if (loader != null)
            {
                var bundleLoader = loader as AssetBundleLoader;
                var assets = bundleLoader.Asset.GetAllAssetNames();
                foreach (var assetPath in assets)
                {
                    // Drops ".json" and the folder part, so "assets/automation/login.json" becomes
                    // "login".
                    var name = assetPath.Replace(".json", "").Substring(assetPath.LastIndexOf('/') + 1);
                    TestNames.Add(name);
                }
            }
        }

        /// <summary>
        /// Builds "root/.../parent/name" by prepending parent names up to the transform root; null
        /// gives an empty string. Example: Button under Panel under Canvas gives
        /// "Canvas/Panel/Button".
        /// </summary>
        private string GetGameObjectFullPath (GameObject go)
        {
            if (go)
            {
                var fullPath = go.name;
                var curObject = go.transform;
                while (curObject)
                {
                    curObject = curObject.parent;
                    fullPath = curObject.name + "/" + fullPath;
                    if (curObject == go.transform.root)
                        break;
                }
                return fullPath;
            }

            return "";
        }

        [UnityEngine.ContextMenu("Start Playback")]
        public void StartPlayback(bool quitOnFinish)
        {
            // Any running playback is stopped and reset first, so a new run always starts at step
            // 0.
            StopPlayback();
            _playbackCoroutine = StartCoroutine(PlaybackCoroutine(quitOnFinish));
        }

        [UnityEngine.ContextMenu("Stop Playback")]
        public void StopPlayback()
        {
            if (_playbackCoroutine != null)
            {
                StopCoroutine(_playbackCoroutine);
                _playbackCoroutine = null;
            }

            // Clearing the fake position hands the pointer back to real input; the action state
            // returns to Unknown and time scale to 1.
            _fakeBaseInput.fakeMousePosition = null;
            _currentActionState.Value = AutomationStep.ActionState.Unknown;
            _step = 0;
            Time.timeScale = 1f;
        }

        [UnityEngine.ContextMenu("Clear Playback")]
        public void ClearPlayback()
        {
            StopPlayback();
            _automationSteps.Clear();
            // With no previous time, the next recorded step starts with no wait.
            _lastRecordedTime = 0f;
            _data = "";
        }

        [UnityEngine.ContextMenu("Save Playback")]
        public void SavePlayback()
        {
            
            // Stores the steps as JSON in the serialized _data field, where the inspector text
            // area shows it.
            _data = JSONParser.ToJsonString(_automationSteps,false, true);
        }
        [UnityEngine.ContextMenu("Load Playback")]
        private void LoadPlayback()
        {
        }
        public void LoadPlayback(string data)
        {
            // The text is kept in _data either way; when parsing returns null the current steps
            // stay in place.
            _data = data;
            var steps = JSONParser.FromJsonString<List<AutomationStep>>(_data);
            if(steps != null)
                _automationSteps = steps;
        }

        private GameObject _currentGameObject;
        private Observable<AutomationStep.ActionState> _currentActionState;

        /// <summary>
        /// Target length of one interpolation segment during drag playback.
        /// </summary>
        private const float FRAME_DURATION = 0.016666668f;

        /// <summary>
        /// Seed RandomUtil is reset to at the start of each playback.
        /// </summary>
        public uint RandomSeed;
        /// <summary>
        /// Cached and reused for every Press retry.
        /// </summary>
        private WaitForSeconds _waitForOneTenthOfSecond = new WaitForSeconds(.1f);

        /// <summary>
        /// Records a console command as a Console step only while this object is active and
        /// recording is on; playback passes the text to GameConsole.AutomationCommand.
        /// </summary>
        public void AddConsoleCommand(string s)
        {
            if(gameObject.activeSelf)
                RegisterAutomationStep(null, Vector2.zero, AutomationStep.ActionState.Console, s);
        }
    }

    /// <summary>
    /// Input source that reports fakeMousePosition when it is set and the real mouse position
    /// otherwise; Awake installs it as the input module override.
    /// </summary>
    public class FakeBaseInput : BaseInput
    {
        public Vector2? fakeMousePosition;
        public override Vector2 mousePosition => fakeMousePosition ?? base.mousePosition;
    }
}
