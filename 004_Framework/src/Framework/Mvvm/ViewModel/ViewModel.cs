/*
 * Base view model that holds its model in an observable registered as _model and reacts to model
 * changes. In Start it may take the model from a serialized observer and keep following it, lets a
 * subclass fetch a model from a service, and then listens for changes. Each change updates the
 * template id, calls OnModelChange and rebuilds observables through SetObservables.
 */
using Framework.Common.Mvvm;
using Framework.Extensions;
using System;
using UnityEngine;


namespace Framework.Mvvm
{
    public abstract class ViewModel<Mo> : ViewModelBase
    {
        [SerializeField]
        protected Observer _modelObserver;

        public Mo M => _model.Value;
        protected Observable<Mo> _model = new Observable<Mo>();

        protected ViewModel()
        {
            ObservableRegistry.TryAdd(_model);
            Observables["_model"] = _model;
            // This virtual call runs before derived constructor bodies, though derived field
            // initializers have already run.
            SetObservables();
        }

        protected virtual void SetObservables()
        {
        }



        public Mo Model
        {
            get { return _model.Value; }
            set { SetValue(value); }
        }

        public override object ModelObject
        {
            get => _model.Value;
            set => SetValue(value != null ? (Mo)value : default(Mo));
        }

        public override Type GetModelType()
        {
            return typeof(Mo);
        }

        protected void SetValue(Mo value)
        {
            _model.Value = value;
        }

        public override void ForceCallOnModelChange()
        {
            OnChangeInternal(_model.Value);
        }

        protected virtual void Start()
        {
            if (_modelObserver != null && _modelObserver.IsSet())
            {
                _modelObserver.AddListener<object>(OnModelObjectObserver);
                _model.Value = _modelObserver.GetValue<Mo>();
            }

            LocateServiceModel();

            // Added last so the immediate call on registration sees the final initial model and
            // OnChangeInternal runs once with it.
            _model.AddListener(OnChangeInternal);
        }

        void OnModelObjectObserver(object obj)
        {
            ModelObject = obj;
        }

        protected virtual void LocateServiceModel()
        {

        }

        void OnChangeInternal(Mo model)
        {
            if (model != null)
            {
                if (model is ITemplatized templatized)
                {
                    TemplateId = templatized.GetTemplateId();
                }
                OnModelChange();
            }

            // Runs even for a null model, so an override of SetObservables must handle that case.
            SetObservables();
        }

        protected virtual void OnModelChange()
        {
        }


        protected virtual void OnDestroy()
        {
            _modelObserver.SafeDispose();
            ObservableRegistry.Remove(_model);
            Dispose();
        }
    }
}
