/*
 * Publishes an observable "_isVisible" that is true while the product of the alphas of the enabled
 * CanvasGroups on this object and its parents is above zero. The group list is gathered in Awake
 * and again on Unity's canvas hierarchy change message. A canvas group change only re-evaluates
 * the list.
 */
using Framework.Mvvm;
using UnityEngine;

namespace Framework.Display
{
    public class CanvasGroupChangedObservable : ObservableBehaviour
    {
        CanvasGroup[] _canvasGroups;
        Observable<bool> _isVisible;

        public CanvasGroupChangedObservable()
        {
            this.AddObservable("_isVisible", ref _isVisible, false);
        }

        void Awake()
        {
            OnCanvasHierarchyChanged();
        }

        void OnCanvasHierarchyChanged()
        {
            _canvasGroups = GetComponentsInParent<CanvasGroup>();
            OnCanvasGroupChanged();
        }

        void OnCanvasGroupChanged()
        {
            Evaluate();
        }

        void Evaluate()
        {
            // Starting at 1 makes an empty group list count as visible, while alphas 0.5 and 0
            // give 0, so the flag is false.
            float alpha = 1;
            if (_canvasGroups != null && _canvasGroups.Length > 0)
            {
                for (int i = 0; i < _canvasGroups.Length; i++)
                {
                    if (_canvasGroups[i].enabled)
                    {
                        alpha *= _canvasGroups[i].alpha; 
                    }
                }
            }

            _isVisible.Value = alpha > 0;
        }
    }
}
