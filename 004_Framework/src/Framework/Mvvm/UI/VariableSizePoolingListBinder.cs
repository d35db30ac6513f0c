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
                bool isDirty = false;
                for (int i = 0; i < _placeholders.Count; i++)
                {
                    if (_placeholders[i].ViewModel)
                    {
                        RectTransform rectTransform = _placeholders[i].ViewModel.transform as RectTransform;
                        Rect r = _placeholders[i].Rect;
                        if (Math.Abs(r.height - rectTransform.rect.height) > 1)
                        {
                            r.height = rectTransform.rect.height;
                            _placeholders[i].Rect = r;
                            isDirty = true;
                        }
                    }
                }

                if (isDirty)
                {
                    SortPlaceholders();
                    ForceUpdate();
                }

                _isDirty = false;
            }
        }
    }
}
