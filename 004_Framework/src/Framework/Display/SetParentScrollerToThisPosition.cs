/*
 * When its invoke action fires, tweens the parent ScrollRect's content horizontally over 0.3
 * seconds so that this object lands on a reference point in the viewport. A coroutine then steps
 * the tween each frame. The ScrollRect and the tween manager are found or created on the first
 * invoke and reused after that.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

namespace Framework.Display
{
    using Mvvm;
    using Extensions;
    using Tweens;

    public class SetParentScrollerToThisPosition : ObservableBehaviour
    {
        #region Properties
        private ObservableAction _invoke;
        #endregion

        #region Variables
        private ScrollRect _scrollRect;
        private TweenerManager _tweener;
        #endregion

        #region API
        public SetParentScrollerToThisPosition()
        {
            AddObservable(nameof(_invoke), ref _invoke).Value = Invoke;
        }

        void Invoke()
        {
            if (!this._scrollRect)
            {
                this._scrollRect = GetComponentInParent<ScrollRect>();
            }

            if (_tweener == null)
            {
                _tweener = new TweenerManager(this._scrollRect.content);
            }

            // The reference point is the viewport's x position plus half its width.
            var halfWidth = this._scrollRect.viewport.rect.width / 2f;
            var viewportCenter = this._scrollRect.viewport.position.x + halfWidth;

            // Shifting the content by the gap between that point and this object moves this object
            // onto the point.
            _tweener.MoveToWorldX(this._scrollRect.content.position.x + viewportCenter - this.transform.position.x).Tween(0.3f);

            StartCoroutine(UpdateTweener());
        }

        IEnumerator UpdateTweener()
        {
            while (this._tweener.IsTweening)
            {
                this._tweener.Update();

                // Content local x is kept between -(content width - viewport width) and 0, e.g.
                // -1200 to 0 for widths 2000 and 800; reaching either bound ends the tween.
                var maxDisplacement = this._scrollRect.content.rect.width - this._scrollRect.viewport.rect.width;

                if (this._scrollRect.content.localPosition.x > 0)
                {
                    this._scrollRect.content.SetX(0);
                    this._tweener.StopTween(true);
                }
                else if (this._scrollRect.content.localPosition.x < -maxDisplacement)
                {
                    this._scrollRect.content.SetX(-maxDisplacement);
                    this._tweener.StopTween(true);
                }

                yield return null;
            }
        }
        #endregion
    }
}
