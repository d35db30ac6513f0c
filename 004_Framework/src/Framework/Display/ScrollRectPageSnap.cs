/*
 * Snaps a horizontal ScrollRect to whole pages and publishes the page state through observables.
 * The drag and scroll handlers only set flags, and LateUpdate does the work each frame. It first
 * initializes once the content has a size and at least one page. It then tracks the nearest page
 * while the content moves and, once the content is released and slow, eases the normalized
 * position toward the target page's centre. The page count comes from an observed list when one is
 * bound, and otherwise from the content's child count. GoToPage and the previous/next actions set
 * the target directly.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace Framework.Display
{
    using Extensions;
    using Mvvm;
    using UnityEngine.EventSystems;

    [RequireComponent(typeof(ScrollRect))]
    public class ScrollRectPageSnap : ObservableBehaviour, IBeginDragHandler, IEndDragHandler, IScrollHandler
    {
        #region Variables
        private ScrollRect _scrollRect;

        private int _targetPage;
        /// <summary>
        /// True between OnBeginDrag and OnEndDrag; while it is set, centring never runs.
        /// </summary>
        private bool _isPressing;

        /// <summary>
        /// Set by a drag or a scroll; while set, the target page follows the current position until
        /// the content is released and slow enough to snap.
        /// </summary>
        private bool _findPage;
        /// <summary>
        /// Set while LateUpdate eases toward _targetPage, and cleared once the position is within
        /// 0.0001 of the page centre.
        /// </summary>
        private bool _moveToCenterOfPage;
        private float _lastContentSize;

        /// <summary>
        /// Makes the next centring jump straight to the page centre instead of easing.
        /// </summary>
        private bool _moveImmediately;
        /// <summary>
        /// Minus one, zero or plus one from the last OnEndDrag; it is added to the target page when
        /// a flick has not already left the current page.
        /// </summary>
        private int _quickSwipe;

        [SerializeField]
        [Observes(typeof(System.Collections.IList), typeof(int))]
        private Observer _listObserver;

        /// <summary>
        /// Horizontal velocity magnitude below which a released drag stops searching and starts
        /// centring.
        /// </summary>
        private float _decelerationThreshold = 900f;

        /// <summary>
        /// Each frame, the remaining distance to the page centre is divided by this factor; from
        /// 0.5 toward 0.25, the position moves to about 0.479.
        /// </summary>
        private float _centeringSpeedFactor = 12;

        private bool _initialized;

        private IRectTransformLayout _rectTransformLayout;

        [SerializeField, Tooltip("Use Space Multiplier to keep amount of items consistent amongst different widths.")]
        private float _RTLSpaceMultiplier;
        #endregion

        #region Properties
        private Observable<int> _page;
        private Observable<int> _pagesCount;
        private Observable<float> _normalizedPosition;

        private ObservableAction _goPreviousPage;
        private ObservableAction _goNextPage;

        private ObservableList<float> _relativePositions;
        #endregion

        #region API
        protected ScrollRectPageSnap()
        {
            AddObservable(nameof(_page), ref _page, 0);
            AddObservable(nameof(_pagesCount), ref _pagesCount, 0);
            AddObservable(nameof(_normalizedPosition), ref _normalizedPosition, 0f);

            AddObservable(nameof(_goPreviousPage), ref _goPreviousPage);
            AddObservable(nameof(_goNextPage), ref _goNextPage);

            AddObservable(nameof(_relativePositions), ref _relativePositions, (System.Collections.IList)null);
        }

        void Start()
        {
            _scrollRect = GetComponent<ScrollRect>();
            // A very low deceleration rate makes inertia die out quickly, so the velocity
            // threshold is reached soon after release.
            _scrollRect.decelerationRate = 0.01f;

            _rectTransformLayout = this._scrollRect.content.GetComponent<IRectTransformLayout>();

            _goPreviousPage.Value = GoPreviousPage;
            _goNextPage.Value = GoNextPage;

            if (_listObserver != null)
            {
                // The page count is refreshed whenever the observed list changes.
                _listObserver.AddListener<System.Collections.IList>(Listener);
            }
        }

        void Listener(System.Collections.IList list)
        {
            if (list != null)
            {
                PagesCount();
            }
        }

        void GoPreviousPage()
        {
            GoToPage(GetCurrentPage() - 1);
        }

        void GoNextPage()
        {
            GoToPage(GetCurrentPage() + 1);
        }

        public void GoToPage(int page, bool moveImmediately = false)
        {
            if (_initialized)
            {
                // Unrestricted scrolling keeps any page number; otherwise the page is clamped, so
                // page 7 with 5 pages becomes 4.
                if (_scrollRect && _scrollRect.movementType == ScrollRect.MovementType.Unrestricted)
                {
                    _targetPage = page;
                }
                else
                {
                    _targetPage = Mathf.Clamp(page, 0, PagesCount() - 1);
                }
            }
            else
            {
                // Before initialization the page count may still be zero, so the request is stored
                // as given.
                _targetPage = page;
            }

            _moveToCenterOfPage = true;
            // Cancels any drag search so that it cannot overwrite the requested page.
            _findPage = false;
            _moveImmediately = moveImmediately;
        }

        /// <summary>
        /// Sets up the page snapping
        /// </summary>
        void Initialize()
        {
            // Waits for at least one page and a content rect with nonzero size, because the layout
            // and the position array depend on both.
            if (_initialized == false && PagesCount() > 0)
            {
                if (_scrollRect.content.rect.width > 0 && _scrollRect.content.rect.height > 0)
                {
                    _initialized = true;

                    ModifyRectTransformLayout();

                    // Re-runs the layout when the screen is resized; OnDestroy removes this
                    // delegate.
                    ScreenSizeHelper.SetResizeDelegate(ModifyRectTransformLayout);

                    _relativePositions.Value = new float[PagesCount()];
                }
            }
        }

        void ModifyRectTransformLayout()
        {
            if (_rectTransformLayout != null)
            {
                // The first child's width is taken as the width of every page.
                var childContent = this._scrollRect.content.GetChild(0) as RectTransform;

                if (childContent)
                {
                    var sizeOfContent = childContent.rect.width;

                    var widthOfScrollRect = (this._scrollRect.transform as RectTransform).rect.width;

                    //Checks RTL multiplier for spacing modifications
                    if (Mathf.Abs(this._RTLSpaceMultiplier) > 0.01f)
                    {
                        // Example: width 1000, multiplier 0.8 and page 600 give spacing 200, so
                        // pages are 800 apart.
                        this._rectTransformLayout.Spacing = widthOfScrollRect * this._RTLSpaceMultiplier - sizeOfContent;
                    }

                    // Equal padding at both ends lets the first and last pages centre; a scroll
                    // rect width of 1000 and a page of 600 give 200 on each side.
                    this._rectTransformLayout.ExtraPaddingStart = this._rectTransformLayout.ExtraPaddingEnd = (widthOfScrollRect - sizeOfContent) / 2f;
                }
            }
        }

        void LateUpdate()
        {
            if (this._initialized == false)
            {
                this.Initialize();
                return;
            }

            // While searching, the target follows whichever page is nearest the current position.
            if (_findPage)
            {
                _targetPage = GetCurrentPage();

                if (_isPressing == false && Mathf.Abs(_scrollRect.velocity.x) < _decelerationThreshold)
                {
                    _findPage = false;
                    _moveToCenterOfPage = true;

                    // A flick is applied only if the position still rounds to the published page,
                    // so a flick that already crossed a page is not counted twice.
                    if (_quickSwipe != 0 && MathExtensions.PositiveMod(GetCurrentPage(), PagesCount()) == _page.Value)
                    {
                        _targetPage += _quickSwipe;
                    }
                }
            }

            if (_isPressing == false && _moveToCenterOfPage)
            {
                // Zeroing the velocity stops ScrollRect inertia from working against the easing.
                _scrollRect.velocity = Vector2.zero;

                var center = NormalizedInterval * _targetPage;

                // The published page is wrapped into 0 to count-1, which matters for unrestricted
                // scrolling, where the rounded page can fall outside that range.
                _page.Value = MathExtensions.PositiveMod(GetCurrentPage(), PagesCount());

                // Snaps exactly when close enough or when an immediate move was requested, then
                // stops centring.
                if (_moveImmediately || Mathf.Abs(this._scrollRect.horizontalNormalizedPosition - center) < 0.0001f)
                {
                    this._scrollRect.horizontalNormalizedPosition = center;
                    _moveToCenterOfPage = false;
                }
                else
                {
                    this._scrollRect.horizontalNormalizedPosition -= (this._scrollRect.horizontalNormalizedPosition - center) / _centeringSpeedFactor;
                }
            }

            // A width change of more than one unit means the pages moved, so the positions are
            // republished and centring restarts.
            var contentChanged = Mathf.Abs(this._lastContentSize - this._scrollRect.content.rect.width) > 1f;

            if ((_moveImmediately || _findPage || _moveToCenterOfPage) || contentChanged)
            {
                this._lastContentSize = this._scrollRect.content.rect.width;
                this._normalizedPosition.Value = this._scrollRect.horizontalNormalizedPosition;

                this.SetRelativePositions();

                if (contentChanged)
                {
                    this._moveToCenterOfPage = true;
                }
                else
                {
                    // The immediate flag lasts for one published frame unless the content size is
                    // still changing.
                    this._moveImmediately = false;
                }
            }
        }

        /// <summary>
        /// Each page centre is padding plus half a page plus i page pitches plus the content's x
        /// offset, divided by the scroll rect width. With padding 200, page 600, no spacing, offset
        /// 0 and width 1000, page 0 gives 0.5 and page 1 gives 1.1.
        /// </summary>
        void SetRelativePositions()
        {
            if (this._scrollRect)
            {
                var childContent = this._scrollRect.content.GetChild(0) as RectTransform;

                if (childContent)
                {
                    var widthOfScrollContent = childContent.rect.width;

                    var sizeOfContentHalved = widthOfScrollContent * 0.5f;

                    IList<float> positions = this._relativePositions.Value;

                    // The published array is replaced when the page count differs from its length.
                    if (positions.Count != this.PagesCount())
                    {
                        positions = new float[this.PagesCount()];
                    }

                    for (int i = 0; i < this.PagesCount(); i++)
                    {
                        var pos = (this._rectTransformLayout?.ExtraPaddingStart ?? 0) + sizeOfContentHalved + (widthOfScrollContent + (this._rectTransformLayout?.Spacing ?? 0)) * i +
                        this._scrollRect.content.localPosition.x;

                        if (this._scrollRect.movementType == ScrollRect.MovementType.Unrestricted)
                        {
                            // For unrestricted scrolling, positions are wrapped into the range 0
                            // to the content width.
                            pos = pos.PositiveMod((this._scrollRect.content.transform as RectTransform).rect.width);
                        }

                        var scrollRectWidth = (this._scrollRect.transform as RectTransform).rect.width;

                        positions[i] = pos / scrollRectWidth;
                    }

                    this._relativePositions.Value = positions;
                    this._relativePositions.Invoke();
                }
            }
        }

        public int GetCurrentPage()
        {
            // Dividing by the page interval gives a fractional page index; 0.6 with an interval of
            // 0.25 is page 2.4.
            var center = this._scrollRect.horizontalNormalizedPosition / NormalizedInterval;

            if (this._scrollRect.movementType != ScrollRect.MovementType.Unrestricted)
            {
                center = Mathf.Clamp(center, 0, PagesCount() - 1);
            }

            // Biases rounding toward where the motion heads, since a positive x velocity lowers
            // the normalized position. With a positive velocity, 1.4 becomes 1.15 and rounds to 1;
            // otherwise it becomes 1.65 and rounds to 2.
            center = this._scrollRect.velocity.x > 0 ? center - 0.25f : center + 0.25f;

            return Mathf.RoundToInt(center);
        }

        /// <summary>
        /// Recomputed on every call and also pushed to the page-count observable, so it follows
        /// list or child changes without caching.
        /// </summary>
        public int PagesCount()
        {
            if (this._listObserver?.GetValue<System.Collections.IList>() != null)
            {
                this._pagesCount.Value = this._listObserver.GetValue<System.Collections.IList>().Count;
            }
            else
            {
                this._pagesCount.Value = this._scrollRect.content.childCount;
            }

            return this._pagesCount.Value;
        }

        /// <summary>
        /// Normalized distance between neighbouring page centres, 1/(count-1): 0.25 for 5 pages,
        /// and 1 for a single page.
        /// </summary>
        private float NormalizedInterval
        {
            get
            {
                float interval = 1f;

                var count = PagesCount() - 1;

                if (_scrollRect && _scrollRect.movementType == ScrollRect.MovementType.Unrestricted)
                {
                    var viewWidth = _scrollRect.viewport.rect.width;
                    var contentWidth = _scrollRect.content.rect.width;

                    if (contentWidth > viewWidth && _rectTransformLayout != null)
                    {
                        // For unrestricted scrolling, the span is rescaled by the layout's padding
                        // and spacing relative to the scrollable width.
                        interval = (contentWidth + _rectTransformLayout.ExtraPaddingStart + (_rectTransformLayout.ExtraPaddingEnd - _rectTransformLayout.Spacing) - viewWidth) / (contentWidth - viewWidth);
                    }
                }

                return count != 0 ? interval / count : interval;
            }
        }

        #endregion

        #region IBeginDragHandler Members

        public void OnBeginDrag(PointerEventData eventData)
        {
            // A drag cancels centring and starts a page search.
            _isPressing = true;
            _findPage = true;
            _moveToCenterOfPage = false;
        }

        #endregion

        #region IEndDragHandler Members

        public void OnEndDrag(PointerEventData eventData)
        {
            _isPressing = false;
            _quickSwipe = 0;

            // A release within 0.25 seconds of the press counts as a flick if the pointer
            // travelled more than 150 pixels horizontally; a leftward move gives a positive
            // distance and goes to the next page.
            if (Time.realtimeSinceStartup - eventData.clickTime < 0.25f)
            {
                var distance = eventData.pressPosition.x - eventData.position.x;

                if (distance > 150f)
                {
                    _quickSwipe = 1;
                }
                else if (distance < -150f)
                {
                    _quickSwipe = -1;
                }
            }
        }

        #endregion

        #region IScrollHandler Members

        public void OnScroll(PointerEventData eventData)
        {
            // Starts a page search without setting _isPressing, so centring can begin once the
            // velocity is below the threshold.
            _findPage = true;
        }

        #endregion

        void OnDestroy()
        {
            ScreenSizeHelper.SetResizeDelegate(this.ModifyRectTransformLayout, false);

            this._listObserver.SafeDispose();
        }
    }
}
