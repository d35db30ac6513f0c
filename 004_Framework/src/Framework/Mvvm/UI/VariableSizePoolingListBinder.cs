/*
 * Pooling list binder whose items may have different heights. Layout callbacks and child changes
 * only set a dirty flag; once per frame, in LateUpdate, the placeholder rects are synced to the
 * heights of their bound views, and the placeholders are re-sorted and refreshed only when a
 * height changed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Framework.Mvvm
{
    public class VariableSizePoolingListBinder : PoolingListBinder, ILayoutGroup
    {
        private bool _isDirty = false;

        void OnTransformChildrenChanged()
        {
            _isDirty = true;
        }

        public void SetLayoutHorizontal()
        {
            _isDirty = true;
        }

        public void SetLayoutVertical()
        {
            _isDirty = true;
        }

        void LateUpdate()
        {
            CleanDirty();
        }

        void CleanDirty()
        {
            if (_isDirty)
            {
                bool heightChanged = false;
                for (int i = 0; i < _placeholders.Count; i++)
                {
                    if (_placeholders[i].ViewModel)
                    {
                        RectTransform rectTransform = _placeholders[i].ViewModel.transform as RectTransform;
                        Rect placeholderRect = _placeholders[i].Rect;
                        // Differences of one unit or less are ignored: a stored height of 100
                        // against a view height of 100.6 stays, while 130 replaces it. Rect is a
                        // struct, so the modified copy must be written back.
                        if (Math.Abs(placeholderRect.height - rectTransform.rect.height) > 1)
                        {
                            placeholderRect.height = rectTransform.rect.height;
                            _placeholders[i].Rect = placeholderRect;
                            heightChanged = true;
                        }
                    }
                }

                if (heightChanged)
                {
                    SortPlaceholders();
                    ForceUpdate();
                }

                _isDirty = false;
            }
        }
    }
}
