/*
 * Lazily builds a PaginationModel from the inspector's name, min, max, step and wrap settings the
 * first time the observed integer reports a value, then pushes that value and every later one into
 * it through SetValue. The constructor registers the model as the observable "_paginationModel".
 * Start attaches the listener, and OnDestroy disposes the observer.
 */
using Framework.Mvvm;
using Framework.Text;
using UnityEngine;

namespace Game.Buttons
{
    public class PaginationModelGenerator : ObservableBehaviour
    {
        private Observable<PaginationModel> _paginationModel;
        [SerializeField, Observes(typeof(int))]
        private Observer _currentValue = null;
        [SerializeField]
        int _incrementalValue = 1;
        [SerializeField]
        private LocalizableString _name = null;
        [SerializeField]
        private int _min;
        [SerializeField]
        private int _max;
        [SerializeField]
        private bool _wrap = false;

        public PaginationModelGenerator()
        {
            AddObservable("_paginationModel", ref _paginationModel);
        }

        private void Start()
        {
            _currentValue.AddListener<int>(OnCurrentValue);
        }

        private void OnCurrentValue(int currentValue)
        {
            // The inspector fields are read only here, on the first value, so editing them
            // afterwards does not change the existing model.
            if (_paginationModel.Value == null)
            {
                _paginationModel.Value = new PaginationModel()
                {
                    Name = _name,
                    Min = _min,
                    Max = _max,
                    IncrementalValue = _incrementalValue,
                    Wrap = _wrap
                };
            }
            _paginationModel.Value.SetValue(currentValue);
        }

        private void OnDestroy()
        {
            _currentValue.Dispose();
        }
    }
}
