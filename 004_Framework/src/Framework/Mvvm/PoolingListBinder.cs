/*
 * Shows a list inside a ScrollRect while only keeping view models for the items that are on
 * screen. OnListChange builds one Placeholder per front extra item, list item and end extra item,
 * in that order. SortPlaceholders then gives each placeholder a rect and sizes the content along
 * the scroll axis. ForceUpdate runs on every scroll move: it sends view models that have left the
 * viewport back to a per-template pool and queues the placeholders that have come into view.
 * AssignAllPendingPlaceholders then fills the queued placeholders from the pool, or instantiates
 * new view models when the pool is empty.
 */
using System.Collections;
using System.Collections.Generic;
using Framework.Common.Mvvm;
using Framework.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace Framework.Mvvm
{
    public class PoolingListBinder : ObservableBehaviour, Display.IRectTransformLayout
    {
        [System.Serializable]
        class Template
        {
            [UnityEngine.SerializeField]
            public ViewModelBase Prefab;
            [UnityEngine.SerializeField]
            public int TemplateId;
        }
        
        /// <summary>
        /// Cells per row in vertical mode, or per column in horizontal mode. It is the modulus in
        /// SortPlaceholders, so it must be at least 1.
        /// </summary>
        [UnityEngine.SerializeField]
        // Any number above 1 makes it a grid
        [UnityEngine.Tooltip("Any number above 1 makes it a grid")]
        private int _gridConstraint = 1;
        [UnityEngine.SerializeField]
        private ScrollRect _scrollRect;
        /// <summary>
        /// Takes either an IList or an int. An int count N is turned into the index list 0..N-1, so
        /// each item's model object is its boxed index.
        /// </summary>
        [UnityEngine.SerializeField]
        [Observes(typeof(System.Collections.IList), typeof(int))]
        protected Observer _listObserver;
        /// <summary>
        /// Maps a TemplateId to a prefab. Items that implement ITemplatized choose their template
        /// by id, and all other items use id 0.
        /// </summary>
        [UnityEngine.SerializeField, UnityEngine.HideInInspector]
        private Template[] _templates;
        /// <summary>
        /// Existing objects placed before the list items. They are never pooled. Their placeholders
        /// get ListIndex -1 and use their array position as TemplateId.
        /// </summary>
        [UnityEngine.SerializeField, UnityEngine.HideInInspector]
        private GameObject[] _additionalItemsFront;
        /// <summary>
        /// Existing objects placed after the list items. Their placeholders get ListIndex -2 and
        /// use their array position as TemplateId.
        /// </summary>
        [UnityEngine.SerializeField, UnityEngine.HideInInspector]
        private GameObject[] _additionalItemsEnd;
        
        [UnityEngine.SerializeField]
        private float _spacing;
        /// <summary>
        /// Each layout setter redoes the layout and the visibility pass at once, so a change shows
        /// without waiting for a scroll.
        /// </summary>
        public float Spacing { get { return _spacing; } set { _spacing = value; SortPlaceholders(); ForceUpdate();} }
        [UnityEngine.SerializeField]
        private float _extraPaddingStart;
        public float ExtraPaddingStart { get { return _extraPaddingStart; } set { _extraPaddingStart = value; SortPlaceholders(); ForceUpdate();} }
        [UnityEngine.SerializeField]
        private float _extraPaddingEnd;
        public float ExtraPaddingEnd { get { return _extraPaddingEnd; } set { _extraPaddingEnd = value; SortPlaceholders(); ForceUpdate();} }
        [UnityEngine.SerializeField, UnityEngine.Tooltip("Inverts the order of the Array")]
        private bool _invert;
        /// <summary>
        /// Set by OnListChange and cleared by the first AssignAllPendingPlaceholders pass that
        /// binds at least one item, so _newListStarted fires once per new list.
        /// </summary>
        private bool _invokeNewListStarted;
        /// <summary>
        /// Running total of instantiated view models, used only to number their names.
        /// </summary>
        private int _countAllInstantiated;

        
        protected ObservableTrigger _listChanged;
        protected ObservableTrigger _newListStarted;
        
        /// <summary>
        /// Inactive view models, keyed by TemplateId. Initialize creates one list per template, and
        /// an id without a list is never bound.
        /// </summary>
        private Dictionary<int, List<ViewModelBase>> _pool = new Dictionary<int, List<ViewModelBase>>();
        /// <summary>
        /// Active view models that are currently bound to placeholders. OnListChange returns all of
        /// them to the pool.
        /// </summary>
        private List<ViewModelBase> _visibleItems = new List<ViewModelBase>();
        
        /// <summary>
        /// Reused from one list to the next. OnListChange trims or extends it but never rebuilds
        /// it, so subclasses' placeholder types persist.
        /// </summary>
        protected List<Placeholder> _placeholders = new List<Placeholder>();
        private RectTransform _rectTransform;
        private Dictionary<int, ViewModelBase> _templatesDictionary = new Dictionary<int, ViewModelBase>();
        /// <summary>
        /// Transform position at the last ForceUpdate. SortPlaceholders sets it to NaN, so the next
        /// scroll callback always counts as a move.
        /// </summary>
        private float _lastPositionX;
        private float _lastPositionY;
        /// <summary>
        /// Indices of placeholders that are in view but have no view model yet. They are filled
        /// after the visibility scan.
        /// </summary>
        private List<int> _pendingPlaceholderAssignmentList = new List<int>();

        protected PoolingListBinder()
        {
            AddObservable("_listChanged", ref _listChanged);
            AddObservable("_newListStarted", ref _newListStarted);
        }

        /// <summary>
        /// Override hook that lets subclasses store extra per-slot data in their own Placeholder
        /// subclass.
        /// </summary>
        protected virtual Placeholder CreatePlaceholder()
        {
            return new Placeholder();
        }

        private void OnEnable()
        {
            // _rectTransform is set only when Initialize runs, so a later OnEnable after setup
            // does not add the listeners a second time.
            if (_rectTransform != null || !gameObject.activeInHierarchy)
                return;
            StartCoroutine(Initialize());
        }

        private IEnumerator Initialize()
        {
            // Setup needs at least one template with a prefab, plus a ScrollRect. Without them it
            // only logs a warning, and SortPlaceholders stays a no-op because _rectTransform stays
            // null.
            if (_templates.Length > 0 && _templates[0].Prefab != null && _scrollRect != null)
            {
                // The rest of the setup waits until the end of the enabling frame. Until then
                // _rectTransform is null and the layout calls return early.
                yield return new WaitForEndOfFrame();
                
                _rectTransform = transform as RectTransform;

                for (int i = 0; i < _templates.Length; i++)
                {
                    _templatesDictionary[_templates[i].TemplateId] = _templates[i].Prefab;
                    // Hides the template object so that only its pooled clones are shown.
                    if (_templates[i].Prefab.transform.root != null)
                        _templates[i].Prefab.gameObject.SetActive(false);
                    _pool[_templates[i].TemplateId] = new List<ViewModelBase>();
                }


                // Scrolling is what drives ForceUpdate through OnValueChange.
                _scrollRect.onValueChanged.AddListener(OnValueChange);
                
                if (_listObserver != null)
                {
                    _listObserver.AddListener<IList>(OnListChange);
                    _listObserver.AddListener<int>(OnListChange);
                }
            }
            else
            {
                Debug.LogWarning("Pooling List Binder not set: " + this);
            }
        }

        /// <summary>
        /// Lets the list be pushed again by hand from the inspector. It reads whichever payload
        /// type the observable holds.
        /// </summary>
        [ContextMenu("Invoke OnListChange")]
        void InvokeOnListChange()
        {
            if (_listObserver.Observable is Observable<IList>)
                OnListChange(_listObserver.GetValue<IList>());
            else if (_listObserver.GetValueType() == typeof(int))
                OnListChange(_listObserver.GetValue<int>());
        }

        /// <summary>
        /// Turns a plain count into an index list. For example, 3 becomes [0,1,2].
        /// </summary>
        void OnListChange(int count)
        {
            int[] indices = new int[count];
            for (int i = 0; i < count; i++)
            {
                indices[i] = i;
            }
            OnListChange(indices);
        }

        void OnListChange(IList list)
        {
            var count = list == null ? 0 : list.Count;

            _listChanged.Invoke();
            
            // Every bound view model goes back to its template pool first, so the placeholders can
            // be bound again from scratch.
            while (_visibleItems.Count > 0)
            {
                _pool[_visibleItems[0].TemplateId].Add(_visibleItems[0]);
                _visibleItems[0].gameObject.SetActive(false);
                _visibleItems.RemoveAt(0);
            }

            // Drops surplus placeholders from the front. The ones left are reused in order and
            // keep their old ModelObject and Rect.
            while (_placeholders.Count > count + _additionalItemsFront.Length + _additionalItemsEnd.Length)
            {
                _placeholders.RemoveAt(0);
            }
            
            int placeholderIndex = 0;
            for (int i = 0; i < _additionalItemsFront.Length; i++)
            {
                Placeholder newPlaceholder;
                if (_placeholders.Count <= placeholderIndex)
                {
                    newPlaceholder = CreatePlaceholder();
                    _placeholders.Add(newPlaceholder);
                }
                else
                {
                    newPlaceholder = _placeholders[placeholderIndex];
                }
                // Extra items take their size from their own RectTransform, not from a template.
                newPlaceholder.ListIndex = -1;
                newPlaceholder.TemplateId = i;
                newPlaceholder.ViewModel = null;
                newPlaceholder.Transform = _additionalItemsFront[i].transform;
                newPlaceholder.ModelObject = null;
                newPlaceholder.Rect = ((RectTransform)_additionalItemsFront[i].transform).rect;
                placeholderIndex++;
            }
            
            for (int i = 0; i < count; i++)
            {
                Placeholder newPlaceholder;
                if (_placeholders.Count <= placeholderIndex)
                {
                    newPlaceholder = CreatePlaceholder();
                    _placeholders.Add(newPlaceholder);
                }
                else
                {
                    newPlaceholder = _placeholders[placeholderIndex];
                }
                newPlaceholder.ListIndex = i;
                // The view model and transform are cleared because all view models were pooled
                // above. ForceUpdate binds them again.
                newPlaceholder.ViewModel = null;
                newPlaceholder.Transform = null;
                // The template and rect are refreshed only when the model reference changes. Boxed
                // indices from OnListChange(int) are new objects each time, so they always
                // refresh. An unknown TemplateId keeps the old Rect size.
                if (newPlaceholder.ModelObject != list[i])
                {
                    newPlaceholder.ModelObject = list[i];
                    newPlaceholder.TemplateId = (list[i] as ITemplatized)?.GetTemplateId() ?? 0;
                    if(_templatesDictionary.ContainsKey(newPlaceholder.TemplateId))
                        newPlaceholder.SetTemplate(_templatesDictionary[newPlaceholder.TemplateId]);
                }
                placeholderIndex++;
            }
            
            for (int i = 0; i < _additionalItemsEnd.Length; i++)
            {
                Placeholder newPlaceholder;
                if (_placeholders.Count <= placeholderIndex)
                {
                    newPlaceholder = CreatePlaceholder();
                    _placeholders.Add(newPlaceholder);
                }
                else
                {
                    newPlaceholder = _placeholders[placeholderIndex];
                }
                // ListIndex -2 marks an end extra item. Like a front item, it is positioned but
                // never bound to a pooled view model.
                newPlaceholder.ListIndex = -2;
                newPlaceholder.TemplateId = i;
                newPlaceholder.ViewModel = null;
                newPlaceholder.Transform = _additionalItemsEnd[i].transform;
                newPlaceholder.ModelObject = null;
                newPlaceholder.Rect = ((RectTransform)_additionalItemsEnd[i].transform).rect;
                placeholderIndex++;
            }
            
            SortPlaceholders();

            // Lets AssignAllPendingPlaceholders fire _newListStarted after it binds the first view
            // models.
            _invokeNewListStarted = true;

            ForceUpdate();
        }

        [ContextMenu("SortPlaceholders")]
        protected virtual void SortPlaceholders()
        {
            if (!_rectTransform) return;
            
            _lastPositionX = float.NaN;
            _lastPositionY = float.NaN;

            var sizeDelta = _rectTransform.sizeDelta;
            // When the movement type is not Clamped, the start padding is part of the content
            // size. When it is Clamped, it is added to each rect's position instead.
            if (_scrollRect.vertical)
            {
                sizeDelta.y = _scrollRect.movementType == ScrollRect.MovementType.Clamped
                    ? 0f
                    : _extraPaddingStart;
            }
            else if (_scrollRect.horizontal)
            {
                sizeDelta.x = _scrollRect.movementType == ScrollRect.MovementType.Clamped
                    ? 0f
                    : _extraPaddingStart;
            }
            
            
            var newElement = false;
            int gridCellCount = 0;
            
            float sizeAccumulated = 0;
            float lastSize = 0;
            
            for (var i = 0; i < _placeholders.Count; i++)
            {
                // Invert lays out the last placeholder first, so the list shows in reverse order.
                var index = _invert ? _placeholders.Count - 1 - i : i;
                if (index >= 0 && index < _placeholders.Count)
                {
                    var rect = _placeholders[index].Rect;
                    if (_scrollRect.vertical)
                    {
                        // Spacing goes in only before a new row starts (gridCellCount is 0), and
                        // never before the first row.
                        if (!newElement)
                        {
                            newElement = true;
                        }
                        else if (gridCellCount % _gridConstraint == 0)
                        {
                            sizeDelta.y += _spacing;
                        }

                        rect.x = sizeAccumulated;
                        // In a single column each rect is centred horizontally on x = 0.
                        if (_gridConstraint == 1)
                        {
                            rect.x -= (rect.width * 0.5f);
                        }

                        // rect.y is the bottom edge of the row. Example with no grid, spacing 10
                        // and start padding 5: heights 100 then 50 give y -105 then -165, and the
                        // size ends at 165 before the end padding.
                        rect.y = -sizeDelta.y - rect.height;
                        if (_scrollRect.movementType == ScrollRect.MovementType.Clamped)
                        {
                            rect.y += _extraPaddingStart;
                        }

                        gridCellCount++;

                        // The row height is taken from the cell that completes the row. Cells
                        // before it only advance x by their width plus spacing.
                        if (gridCellCount % _gridConstraint == 0)
                        {
                            sizeDelta.y += rect.height;
                            sizeAccumulated = 0;
                            gridCellCount = 0;
                        }
                        else
                        {
                            sizeAccumulated += _spacing + rect.width;
                        }

                        // Used to close a final row that is not full.
                        lastSize = rect.height;
                    }
                    else if (_scrollRect.horizontal)
                    {
                        if (!newElement)
                        {
                            newElement = true;
                        }
                        else if (gridCellCount % _gridConstraint == 0)
                        {
                            sizeDelta.x += _spacing;
                        }

                        // Cells in a column stack downward. y is moved down by the cell's height
                        // first, so rect.y is its bottom edge.
                        sizeAccumulated -= rect.height;
                        rect.y = sizeAccumulated;
                        rect.x = sizeDelta.x;
                        if (_scrollRect.movementType == ScrollRect.MovementType.Clamped)
                        {
                            rect.x += _extraPaddingStart;
                        }

                        gridCellCount++;

                        if (gridCellCount % _gridConstraint == 0)
                        {
                            sizeDelta.x += rect.width;
                            sizeAccumulated = 0;
                            gridCellCount = 0;
                        }
                        else
                        {
                            sizeAccumulated -= _spacing;
                        }

                        lastSize = rect.width;
                    }

                    _placeholders[index].Rect = rect;
                }
            }

            if (_scrollRect.vertical)
            {
                // A final row or column that is not full has not yet added its size, so the last
                // cell's size is added here.
                if (gridCellCount != 0)
                {
                    sizeDelta.y += lastSize;
                }

                // A Clamped layout ends with one spacing, and any other movement type ends with
                // the end padding.
                sizeDelta.y += _scrollRect.movementType == ScrollRect.MovementType.Clamped
                    ? _spacing
                    : _extraPaddingEnd;
            }
            else if (_scrollRect.horizontal)
            {
                if (gridCellCount != 0)
                {
                    sizeDelta.x += lastSize;
                }

                sizeDelta.x += _scrollRect.movementType == ScrollRect.MovementType.Clamped
                    ? _spacing
                    : _extraPaddingEnd;
            }

            _rectTransform.sizeDelta = sizeDelta;
        }

        private void OnValueChange(Vector2 scrollPosition)
        {
            if (_placeholders == null)
                return;
            
            // Refreshes only when the content has moved since the last pass, and only if the
            // viewport has a positive width.
            if ((_lastPositionX != transform.position.x) || (_lastPositionY != transform.position.y))
            {
                if (_scrollRect.viewport != null)
                {
                    if (_scrollRect.viewport.rect.width > 0)
                    {
                        ForceUpdate();
                    }
                }
            }

        }

        [ContextMenu("Force Update")]
        protected void ForceUpdate()
        {
            _lastPositionX = transform.position.x;
            _lastPositionY = transform.position.y;

            bool checkedWholeList = false;
            for (var i = 0; i < _placeholders.Count; i++)
            {
                // With the Clamped movement type, centres wrap along the scroll axis through
                // LoopElement, so items repeat across the content length.
                if (_scrollRect.movementType == ScrollRect.MovementType.Clamped)
                {
                    var center = _placeholders[i].Rect.center;
                    if (_scrollRect.horizontal)
                    {
                        center.x = LoopElement(_placeholders[i].Rect.center.x, _placeholders[i].Rect.width);
                    }
                    else
                    {
                        center.y = LoopElement(_placeholders[i].Rect.center.y, _placeholders[i].Rect.height);
                    }
                    _placeholders[i].Rect.center = center;
                }
                
                var placeholderSizeWorld = _placeholders[i].Rect.size * transform.lossyScale;
                var placeholderPositionWorld = _placeholders[i].Rect.center * transform.lossyScale;
                
                CalculateCenterDifference(_placeholders[i], _scrollRect.content, _scrollRect.viewport);
                placeholderPositionWorld += _placeholders[i].CenterDifference;

                bool inView = false;
                // Horizontal: the offset from the viewport's position must lie within [-itemWidth,
                // viewportWidth + itemWidth].
                if (_scrollRect.horizontal)
                {
                    var lowerValue = transform.position.x + placeholderPositionWorld.x - _scrollRect.viewport.position.x;
                    var upperValue = _scrollRect.viewport.rect.width  * transform.lossyScale.x + placeholderSizeWorld.x;
                    inView = lowerValue >= -placeholderSizeWorld.x && lowerValue <= upperValue;
                }
                // Vertical, where positions run downward: the offset must lie within
                // [-viewportHeight - itemHeight, itemHeight].
                if (!inView && _scrollRect.vertical)
                {
                    var lowerValue = transform.position.y + placeholderPositionWorld.y - _scrollRect.viewport.position.y;
                    var upperValue = -_scrollRect.viewport.rect.height * transform.lossyScale.y - placeholderSizeWorld.y;
                    inView = lowerValue <= placeholderSizeWorld.y && lowerValue >= upperValue;
                }

                // True for extra items, which have a Transform but never a view model. It keeps
                // them positioned even when they are off screen.
                bool needsUpdate = _placeholders[i].Transform != null && _placeholders[i].ViewModel == null;

                if (inView || needsUpdate)
                {
                    // Becomes true once any placeholder is visible, and only when there are no
                    // extra items. It enables the early exit below.
                    checkedWholeList = _additionalItemsFront.Length == 0 && _additionalItemsEnd.Length == 0;
                    
                    // A list item without a view model is queued for binding. Extra items and
                    // already bound view models are just moved.
                    if (!_placeholders[i].ViewModel && _placeholders[i].ListIndex >= 0)
                    {
                        _pendingPlaceholderAssignmentList.Add(i);
                    }
                    else
                    {
                        if(_placeholders[i].Transform)
                        {
                            _placeholders[i].Transform.localPosition = _placeholders[i].Rect.center + _placeholders[i].CenterDifference;
                        }
                    }
                }
                else
                {
                    if (_placeholders[i].ViewModel)
                    {
                        _visibleItems.Remove(_placeholders[i].ViewModel);
                        // AddUnique keeps a view model from sitting in its pool twice.
                        _pool[_placeholders[i].TemplateId].AddUnique(_placeholders[i].ViewModel);
                        _placeholders[i].ViewModel.gameObject.SetActive(false);
                        _placeholders[i].ViewModel = null;
                        _placeholders[i].Transform = null;
                    }
                    else if (checkedWholeList && _scrollRect.movementType != ScrollRect.MovementType.Clamped && !(this is StickyPoolingListBinder))
                        break;
                }
            }
            
            // Binding runs after the scan, so view models released in this pass can be reused at
            // once.
            AssignAllPendingPlaceholders();
        }

        private void AssignAllPendingPlaceholders()
        {
            if (_pendingPlaceholderAssignmentList.Count > 0)
            {
                while (_pendingPlaceholderAssignmentList.Count > 0)
                {
                    var placeholder = _placeholders[_pendingPlaceholderAssignmentList[0]];
                    // A placeholder whose template has no pool is dropped from the queue and stays
                    // empty.
                    if (!_pool.ContainsKey(placeholder.TemplateId))
                    {
                        _pendingPlaceholderAssignmentList.RemoveAt(0);
                        continue;
                    }
                    var instantiate = false;
                    ViewModelBase vm;
                    // The pool is used first. A new instance is made only when no view model of
                    // that template is free.
                    if (_pool[placeholder.TemplateId].Count == 0)
                    {
                        instantiate = true;
                        vm = CreateVM(placeholder);
                        _countAllInstantiated++;
                    }
                    else
                    {
                        vm = _pool[placeholder.TemplateId][0];
                        _pool[placeholder.TemplateId].RemoveAt(0);
                    }
                    
                    vm.gameObject.SetActive(true);
                    _visibleItems.Add(vm);
                
                    placeholder.ViewModel = vm;
                    placeholder.Transform = vm.transform;
                    vm.ListIndex = placeholder.ListIndex;
                    vm.ModelObject = placeholder.ModelObject;
                    // Only new instances with a model get an explicit ForceCallOnModelChange.
                    // Reused view models get only the ModelObject assignment.
                    if (instantiate && vm != null && vm.ModelObject != null)
                    {
                        vm.ForceCallOnModelChange();
                    }
                        
                    // set vm size
                    var vmRectTransform = (RectTransform)vm.transform;
                    if (_scrollRect.vertical)
                    {
                        // In vertical lists, a view model stretched across its parent's width
                        // writes its real width back into the placeholder rect.
                        if (vmRectTransform.anchorMin.x == 0 && vmRectTransform.anchorMax.x == 1)
                        {
                            placeholder.Rect.width = vmRectTransform.rect.width;
                        }
                    }

                    vm.transform.localPosition = placeholder.Rect.center + placeholder.CenterDifference;
                    
                    // Removes the head of the queue only after the placeholder is bound.
                    if (_pendingPlaceholderAssignmentList.Count > 0)
                        _pendingPlaceholderAssignmentList.RemoveAt(0);
                }

                // Fires only after a pass that bound at least one item, because the whole block
                // needs a non-empty queue.
                if (_invokeNewListStarted)
                {
                    _invokeNewListStarted = false;
                    _newListStarted.Invoke();
                }
            }
        }

        protected virtual ViewModelBase CreateVM(Placeholder placeholder)
        {
            // The view model is instantiated as a child of this transform, keeping local
            // coordinates. The counter is read before it is incremented, so the first instance
            // gets number 0.
            var vm = Instantiate(_templatesDictionary[placeholder.TemplateId], transform, false);
            vm.name = string.Format("{0} ({1})", _templatesDictionary[placeholder.TemplateId], _countAllInstantiated);
            return vm;
        }

        /// <summary>
        /// One layout slot. Rect is in this transform's local space, and CenterDifference is an
        /// extra offset added whenever the slot's transform is positioned.
        /// </summary>
        protected class Placeholder
        {
            internal ViewModelBase ViewModel;
            internal Transform Transform;
            internal object ModelObject;
            internal Rect Rect;
            internal int TemplateId;

            internal int ListIndex;
            internal Vector2 CenterDifference;

            internal virtual void SetTemplate(ViewModelBase vm)
            {
                // Only the template's size matters here, because SortPlaceholders overwrites the
                // position.
                Rect = ((RectTransform)vm.transform).rect;
            }
        }

        private float LoopElement(float value, float size)
        {
            float result;
            if(_scrollRect.horizontal)
            {
                result = transform.localPosition.x + value + size;
                result = ((result % _rectTransform.rect.width) + _rectTransform.rect.width) % _rectTransform.rect.width;
                result -= (transform.localPosition.x + size);
            }
            else
            {
                result = transform.localPosition.y + value - size;
                result = ((result % _rectTransform.rect.height) - _rectTransform.rect.height) % _rectTransform.rect.height;
                result -= transform.localPosition.y - size;
            }
            return result;
        }

        protected virtual void CalculateCenterDifference(Placeholder placeholder, RectTransform content, RectTransform viewport)
        {
            // Base binders add no offset. StickyPoolingListBinder overrides this to pin items.
            placeholder.CenterDifference = Vector2.zero;
        }

        private void OnDestroy()
        {
            if (_listObserver != null)
                _listObserver.Dispose();
            
            if(_scrollRect != null)
                _scrollRect.onValueChanged.RemoveAllListeners();
        }

        private void Reset()
        {
            // When the component is reset in the editor, it picks the nearest ScrollRect among its
            // parents.
            _scrollRect = GetComponentInParent<ScrollRect>();
        }

        void OnDrawGizmos()
        {
            // Draws each placeholder rect in world space, scaled by lossyScale, as a yellow wire
            // box.
            if (gameObject.activeInHierarchy && _placeholders != null)
            {
                for (var i = 0; i < _placeholders.Count; i++)
                {
                    Gizmos.color = Color.yellow;
                    Gizmos.DrawWireCube(new Vector3(transform.position.x + (_placeholders[i].Rect.center.x * transform.lossyScale.x),
                            transform.position.y + (_placeholders[i].Rect.center.y * transform.lossyScale.y)),
                        new Vector3(_placeholders[i].Rect.width * transform.lossyScale.x,
                            _placeholders[i].Rect.height * transform.lossyScale.y));
                }
            }
        }


    }
}
