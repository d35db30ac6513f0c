/*
 * Binds observed values from other view-model observers to Unity-side state: an element picked
 * from a list, a material float, derived numbers, an enable flag, and template copies placed into
 * placeholder containers. Each binder registers listeners on its serialized Observer fields in
 * Awake or Start and pushes results into Observables that it creates in its constructor by name.
 * Most binders dispose those observers in OnDestroy. PlaceholdersListBinder holds back a list that
 * arrives while it is inactive and replays it from OnEnable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Framework.Extensions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Framework.Mvvm
{
    /// <summary>
    /// Exposes the index, the model at that index, and actions that move the index through the
    /// observed list.
    /// </summary>
    public class ListToElementBinder : ObservableBehaviour
    {
        [SerializeField, Observes(typeof(IList))]
        private Observer _listObserver;
        [SerializeField]
        private bool _wrap;
        private Observable<int> _index;
        private ObservableAction<int> _setIndex;
        private ObservableAction _nextIndex;
        private ObservableAction _previousIndex;
        private Observable<object> _model;

        public ListToElementBinder()
        {
            // The index, the three move actions and the selected model are published under these
            // names, so other bindings can read the index and model and invoke the actions.
            AddObservable("_index", out _index, 0);
            AddObservable("_setIndex", out _setIndex).Value = SetIndex;
            AddObservable("_nextIndex", out _nextIndex).Value = NextIndex;
            AddObservable("_previousIndex", out _previousIndex).Value = PreviousIndex;
            AddObservable("_model", out _model, null);
        }

        private void Start()
        {
            if (_listObserver != null) {
                _listObserver.AddListener<IList>(Listener);
            }
        }

        /// <summary>
        /// Re-applies the current index whenever the list changes, which pulls it back into range
        /// and refreshes the model for the new contents.
        /// </summary>
        private void Listener(IList list)
        {
            SetIndex(_index);
        }

        /// <summary>
        /// Does nothing while there is no list. An empty list gives index 0 and a null model.
        /// </summary>
        private void SetIndex(int i)
        {
            var list = _listObserver?.GetValue<IList>();
            if (list != null) {
                int count = list.Count;
                // Without wrapping the index is clamped, so with 3 items a request for 5 gives 2
                // and a request for -1 gives 0. With wrapping, PositiveMod maps it into
                // 0..count-1.
                _index.Value = count == 0 ? 0 : _wrap ? MathExtensions.PositiveMod(i, count) : Mathf.Clamp(i, 0, count - 1);
                _model.Value = count == 0 ? null : list[_index];
            }
        }
        
        private void NextIndex()
        {
            SetIndex(_index + 1);
        }

        private void PreviousIndex()
        {
            SetIndex(_index - 1);
        }

        private void OnDestroy()
        {
            if (_listObserver != null) {
                _listObserver.Dispose();
            }
        }
    }

    /// <summary>
    /// Drives one float property of this object's material from an observed percent.
    /// </summary>
    public class MaterialPropertyPercentBinder : MonoBehaviour
    {
        [SerializeField, Observes(typeof(float))]
        private Observer _percent;
        [SerializeField]
        private bool _invert;
        [SerializeField]
        private bool _generateNewMaterial = true;
        [SerializeField]
        private UnityEngine.AnimationCurve _curve;
        [SerializeField]
        private string _propertyName;
        [SerializeField]
        private float _propertyStartValue;
        [SerializeField]
        private float _propertyEndValue;
        private Material _material;

        /// <summary>
        /// Components are tried in order: a non-text Graphic, then TMP_Text (which is itself a
        /// Graphic, so it is excluded first), then SpriteRenderer, then any Renderer. The first one
        /// found supplies the material.
        /// </summary>
        private void Start()
        {
            var graphic = GetComponent<Graphic>();
            if (graphic != null && !(graphic is TMP_Text)) {
                _material = graphic.material;
                // Copying the material and assigning it back keeps later SetFloat calls on this
                // object's own copy rather than the material it started with.
                if (_generateNewMaterial) {
                    _material = graphic.material = new Material(_material);
                }
            }  else {
                var tmp = GetComponent<TMP_Text>();
                if (tmp != null) {
                    _material = tmp.fontMaterial;
                    if (_generateNewMaterial) {
                        _material = tmp.fontMaterial = new Material(_material);
                    }
                } else {
                    var spriteRenderer = GetComponent<SpriteRenderer>();
                    if (spriteRenderer != null) {
                        _material = spriteRenderer.material;
                        if (_generateNewMaterial) {
                            _material = spriteRenderer.material = new Material(_material);
                        }
                    } else {
                        var renderer = GetComponent<Renderer>();
                        if (renderer != null) {
                            _material = renderer.material;
                            if (_generateNewMaterial) {
                                _material = renderer.material = new Material(_material);
                            }
                        }
                    }
                } 
            }
            
            // With no supported component the listener is never registered, so percent changes are
            // ignored.
            if (_material == null) {
                return;
            }

            _percent.AddListener<float>(OnPercentChange);
        }

        private void OnPercentChange(float value)
        {
            if (_invert) {
                value = 1f - value;
            }
            // A curve with no keys is skipped, so the percent is used as is.
            if (_curve.length > 0) {
                value = _curve.Evaluate(value);
            }
            _material.SetFloat(_propertyName, UnclampedLerp(_propertyStartValue, _propertyEndValue, value));
        }

        /// <summary>
        /// The result is not clamped: with a=0, b=10 and t=1.5 it returns 15, so a curve that
        /// overshoots pushes the property beyond its end value.
        /// </summary>
        public float UnclampedLerp(float a, float b, float t)
        {
            return t * b + (1f - t) * a;
        }
    }

    /// <summary>
    /// Publishes the observed number modulo the observed module.
    /// </summary>
    public class ModuleNumberBinder : ObservableBehaviour
    {
        [SerializeField, Observes(typeof(int))]
        protected Observer _number;
        [SerializeField, Observes(typeof(int))]
        protected Observer _module;

        private Observable<int> _int;

        protected ModuleNumberBinder()
        {
            AddObservable("_int", out _int, 0);
        }

        private void Awake()
        {
            _number.AddListener<int>(OnNumberChange);
            // A module change recomputes the result from the current number.
            _module.AddListener<int>(m => OnNumberChange(_number.GetValue<int>()));
        }

        private void OnNumberChange(int i)
        {
            var module = _module.GetValue<int>();
            // A module of 0 leaves the last result unchanged. The C# remainder keeps the sign of
            // the number, so 7 % 3 gives 1 and -7 % 3 gives -1.
            if (module != 0) {
                _int.Value = i % module;
            }
        }

        private void OnDestroy()
        {
            _number.SafeDispose();
            _module.SafeDispose();
        }
    }

    /// <summary>
    /// Publishes (number * multiply) + add both as a float and as an int.
    /// </summary>
    public class MultiplyAddObservable : ObservableBehaviour
    {
        [SerializeField, Observes(typeof(int), typeof(float))]
        private Observer _number;

        [SerializeField, UnityEngine.Header("(Number * Multiply) + Add")]
        private float _multiply = 1;

        [SerializeField]
        private float _add;

        private Observable<float> _numberFloat;
        private Observable<int> _numberInt;

        protected MultiplyAddObservable()
        {
            AddObservable("_numberFloat", out _numberFloat, 0f);
            AddObservable("_numberInt", out _numberInt, 0);
        }

        private void Awake()
        {
            if (_number != null) {
                // Listeners for both float and int are added, so the observer may carry either
                // type. The int path converts to float and shares the same calculation.
                _number.AddListener<float>(Listener);
                _number.AddListener<int>(Listener);
            }
        }

        private void Listener(int value)
        {
            Listener((float) value);
        }

        private void Listener(float value)
        {
            _numberFloat.Value = value*_multiply + _add;
            // The cast truncates toward zero: number 3, multiply 2 and add 0.5 give 6.5 and 6,
            // while -2.7 becomes -2.
            _numberInt.Value = (int) _numberFloat.Value;
        }

        private void OnDestroy()
        {
            _number.SafeDispose();
        }
    }

    public class NumberToIntBinder : ObservableBehaviour
    {
        [SerializeField, Observes(typeof(uint))]
        protected Observer _number;

        private Observable<int> _int;

        protected NumberToIntBinder()
        {
            AddObservable("_int", out _int, 0);
        }

        private void Awake()
        {
            // The listener is only added if the observer is already set at Awake. If it is set
            // later, _int stays 0.
            if (_number != null && _number.IsSet()) {
                _number.AddListener<uint>(OnChange);
            }
        }

        private void OnChange(uint n)
        {
            // In an unchecked context, values above int.MaxValue wrap to negative, so 4294967295
            // becomes -1.
            _int.Value = (int) n;
        }

        private void OnDestroy()
        {
            _number.SafeDispose();
        }
    }

    /// <summary>
    /// Publishes the element of an observed list at an observed index, cast to T. Subclasses choose
    /// T.
    /// </summary>
    public abstract class ObservableListModelExtractorBinder<T> : ObservableBehaviour
    {
        [SerializeField, Observes(typeof(IList))]
        private Observer _listObserver;
        [SerializeField, Observes(typeof(int))]
        private Observer _indexObserver;

        protected Observable<T> _model;

        protected ObservableListModelExtractorBinder()
        {
            AddObservable("_model", out _model, default(T));
        }

        private void Start()
        {
            _indexObserver.AddListener<int>(OnIndex);
            _listObserver.AddListener<IList>(OnList);
        }

        private void OnIndex(int index)
        {
            Evaluate();
        }

        private void OnList(IList list)
        {
            Evaluate();
        }

        /// <summary>
        /// Requires both observers to be set and the index to be within 0..Count-1. Otherwise the
        /// previous model is kept. Each element read must be a T, or the cast throws
        /// InvalidCastException.
        /// </summary>
        private void Evaluate()
        {
            if (_indexObserver.IsSet() && _listObserver.IsSet()) {
                int index = _indexObserver.GetValue<int>();
                var list = _listObserver.GetValue<IList>();
                if (index > -1 && list != null && list.Count > index) {
                    _model.Value = (T) list[index];
                }
            }
        }

        private void OnDestroy()
        {
            _indexObserver.SafeDispose();
            _listObserver.SafeDispose();
        }
    }

    /// <summary>
    /// Publishes whether the object is enabled and whether it has finished its first frame. It can
    /// also invoke an action on enable.
    /// </summary>
    public class OnEnableObservableBehaviour : ObservableBehaviour
    {
        [SerializeField]
        private bool _callActionOnce;
        [SerializeField]
        private ActionObserver _action;

        private Observable<bool> _isEnabled;
        private Observable<bool> _isStarted;

        private bool _actionWasInvoked;

        protected OnEnableObservableBehaviour()
        {
            AddObservable("_isEnabled", out _isEnabled, false);
            AddObservable("_isStarted", out _isStarted, false);
        }

        private IEnumerator Start()
        {
            // _isStarted becomes true only at the end of the first frame, after other objects have
            // had their Start.
            yield return new UnityEngine.WaitForEndOfFrame();
            _isStarted.Value = true;
        }

        private void OnDisable()
        {
            _isEnabled.Value = false;
        }

        private void OnEnable()
        {
            _isEnabled.Value = true;
            // The invoked flag is set even when no action is assigned. With _callActionOnce, that
            // first enable still counts as the single call.
            if (!_callActionOnce || !_actionWasInvoked) { //include first time also
                if (_action.IsSet()) {
                    StartCoroutine(TryCallAction());
                }
                _actionWasInvoked = true;
            }
        }

        private IEnumerator TryCallAction()
        {
            // Polls once per frame until the action observer has a target, then invokes it once.
            while (!_action.HasAction()) {
                yield return null;
            }
            _action.Invoke();
        }
    }

    /// <summary>
    /// Instantiates one copy of the template per list element into placeholder containers, taken
    /// from _parents or, when that array is empty, this transform's children.
    /// </summary>
    public class PlaceholdersListBinder : MonoBehaviour
    {
        [SerializeField, Observes(typeof(IList))]
        private Observer _listObserver;
        [SerializeField]
        private ViewModelBase _template;
        [SerializeField]
        private bool _randomizeParents;
        [SerializeField]
        private bool _destroyContentOfParents;
        [SerializeField]
        private bool _disableActivation;
        [SerializeField, UnityEngine.Header("If this list isn't specified, the Transform list is used")]
        private UnityEngine.GameObject[] _parents;
        [SerializeField]
        private bool _yieldForEmptyContainer;

        private IList _pendingList;

        private void Start()
        {
            if (_listObserver != null) {
                _listObserver.AddListener<IList>(Listener);
            }
        }

        private void Listener(IList list)
        {
            // A list that arrives while inactive is stored and handled by OnEnable. Only the most
            // recent pending list is kept.
            if (gameObject.activeInHierarchy) {
                _pendingList = null;
                if (list == null) {
                    return;
                }

                HideAllPlaceholders();

                var indexesList = GenerateIndexesList(list);
                var enumerator = ParseList(list, indexesList);
                if (_yieldForEmptyContainer) {
                    StartCoroutine(enumerator);
                    return;
                }
            
                // Without _yieldForEmptyContainer, ParseList never yields, so this single MoveNext
                // runs the whole loop synchronously.
                enumerator.MoveNext();
            } else {
                _pendingList = list;
            }
        }

        private void OnEnable()
        {
            if (_pendingList != null) {
                Listener(_pendingList);
            }
        }

        /// <summary>
        /// Element i goes into the container at indexesList[i]. With randomized parents, elements
        /// keep their order but land in shuffled containers.
        /// </summary>
        private IEnumerator ParseList(IList list, List<int> indexesList)
        {         
            for (int i = 0; i < indexesList.Count; i++) {
                int index = indexesList[i];
                var parent = GetParentAtIndex(index);
                // When there is no container at that index, the waiting mode polls each frame for
                // any childless container. Otherwise placement stops and the remaining elements
                // are dropped.
                if (!parent) {
                    if (_yieldForEmptyContainer) {
                        while (!parent) {
                            parent = GetEmptyParent();
                            yield return null;
                        }
                    } else {
                        break;
                    }
                }
            
                InstantiatePrefab(parent, list[i], i);
            }
        }

        /// <summary>
        /// Returns the first container with no children, or null when every container is occupied.
        /// </summary>
        private Transform GetEmptyParent()
        {
            if (_parents.Length == 0) {
                for (int i = 0; i < transform.childCount; i++) {
                    var tr = transform.GetChild(i);
                    if (tr.childCount == 0) {
                        return tr;
                    }
                }
            } else {
                for (int i = 0; i < _parents.Length; i++) {
                    var tr = _parents[i].transform;
                    if (tr.childCount == 0) {
                        return tr;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Returns null when the index is past the last container, which sends ParseList into its
        /// waiting or stopping path.
        /// </summary>
        private Transform GetParentAtIndex(int index)
        {
            Transform parent = null;
            if (_parents?.Length == 0 && index < transform.childCount) {
                parent = transform.GetChild(index);
            } else if (index < _parents.Length) {
                parent = _parents[index].transform;
            }

            return parent;
        }

        /// <summary>
        /// Deactivates every container before a new list is placed. InstantiatePrefab re-activates
        /// only the containers it fills, so unused ones stay hidden.
        /// </summary>
        private void HideAllPlaceholders()
        {
            if (!_disableActivation) {
                if (_parents != null && _parents.Length > 0) {
                    for (int i = 0; i < _parents.Length; i++) {
                        _parents[i].gameObject.SetActive(false);
                    }
                } else {
                    for (int i = 0; i < transform.childCount; i++) {
                        var tr = transform.GetChild(i);
                    
                        tr.gameObject.SetActive(false);
                    }
                }
            }
        }

        /// <summary>
        /// Builds 0..Count-1, shuffled when _randomizeParents is set.
        /// </summary>
        private List<int> GenerateIndexesList(IList list)
        {
            var result = new List<int>(list.Count);
            for (int i = 0; i < list.Count; i++) {
                result.Add(i);
            }

            if (_randomizeParents) {
                result.Shuffle();
            }

            return result;
        }

        private void InstantiatePrefab(Transform parent, object model, int index)
        {
            if (_destroyContentOfParents) {
                // Without clearing, copies from earlier lists stay in the container next to the
                // new one.
                parent.Clear();
            }

            var newInstance = Instantiate(_template, parent, false);
            // A template named "Card" placed at index 2 gives "Card (2)".
            newInstance.name = string.Format("{0} ({1})", _template.name, index);
            newInstance.gameObject.SetSafeActive(true);
            // The model and list index are assigned after activation, so the instance is already
            // active when it receives them.
            newInstance.ModelObject = model;
            newInstance.ListIndex = index;
            if (!_disableActivation) {
                parent.gameObject.SetActive(true);
            }
        }

        private void OnDestroy()
        {
            _listObserver.SafeDispose();
        }
    }
}
