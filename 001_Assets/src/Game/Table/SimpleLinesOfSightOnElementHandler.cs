/*
 * Links the observed table element to the view's lines-of-sight controls. When the element
 * changes, OnChange allows editing only for container or model elements and adopts that element's
 * SimpleLinesOfSight model and binary data; any other element, or null, clears both and hides the
 * submenu. OnModelChange copies the model's flags and distances into observables for the view. The
 * toggle and distance actions, bound once in the constructor, write back into the model and raise
 * change notifications so renderers such as the binder redraw.
 */
using Framework.Mvvm;
using Game.Common.BinaryData;
using Game.Common.Data;
using UnityEngine;

namespace Game.Table
{
    public class SimpleLinesOfSightOnElementHandler : ViewModel<SimpleLinesOfSightModel>
    {
        [SerializeField, Observes(typeof(ElementOnTable))]
        private Observer _element;

        private Observable<bool> _submenuVisible;

        private Observable<bool> _canEditLinesOfSight;
        private Observable<bool> _hasCircle;
        private Observable<bool> _hasCorners;
        private Observable<bool> _hasWheels;

        private Observable<int> _distanceCircle;
        private Observable<int> _distanceCorners;

        private ObservableAction _toggleSubmenu;

        private ObservableAction _toggleCircle;
        private ObservableAction _toggleCorners;
        private ObservableAction _toggleWheels;

        private ObservableAction<int> _setDistanceCircle;
        private ObservableAction<int> _setDistanceCorners;

        private ElementBinaryData _elementBinaryData;

        public SimpleLinesOfSightOnElementHandler()
        {
            // The observable fields are never created elsewhere, so this reflection pass must fill
            // them before any of their Value properties are assigned below.
            AddObservablesWithReflections();
            _toggleCircle.Value = ToggleCircle;
            _toggleCorners.Value = ToggleCorners;
            _toggleWheels.Value = ToggleWheels;
            _setDistanceCircle.Value = SetDistanceCircle;
            _setDistanceCorners.Value = SetDistanceCorners;
            _toggleSubmenu.Value = ToggleSubmenu;
        }

        protected override void LocateServiceModel()
        {
            _element.AddListener<ElementOnTable>(OnChange);
        }

        private void OnChange(ElementOnTable element)
        {
            if (element != null && (element.ElementType == ElementType.Container || element.ElementType == ElementType.Model))
            {
                // Only these two element types carry lines-of-sight settings that the controls may
                // edit.
                _canEditLinesOfSight.Value = true;

                _elementBinaryData = element.Model;
                Model = element.SimpleLinesOfSight;
            }
            else
            {
                _canEditLinesOfSight.Value = false;
                // The submenu is forced closed so it cannot stay open for an element that cannot
                // be edited.
                _submenuVisible.Value = false;

                Model = null;
                _elementBinaryData = null;
            }
        }

        protected override void OnModelChange()
        {
            _hasCircle.Value = Model.HasCircle;
            _hasCorners.Value = Model.HasCorners;
            _hasWheels.Value = Model.HasWheels;
            _distanceCircle.Value = Model.DistanceCircle;
            _distanceCorners.Value = Model.DistanceCorners;
        }

        private void ToggleSubmenu()
        {
            _submenuVisible.Value = !_submenuVisible.Value;
        }

        private void ToggleCircle()
        {
            // Flag toggles go through Raise so the element's binary data is also notified, while
            // the distance setters below notify only the model.
            Model.HasCircle = !Model.HasCircle;
            Raise();
        }

        private void ToggleCorners()
        {
            Model.HasCorners = !Model.HasCorners;
            Raise();
        }

        private void ToggleWheels()
        {
            Model.HasWheels = !Model.HasWheels;
            Raise();
        }

        private void SetDistanceCircle(int distance)
        {
            Model.DistanceCircle = distance;
            Model.RaiseChange();
        }

        private void SetDistanceCorners(int distance)
        {
            Model.DistanceCorners = distance;
            Model.RaiseChange();
        }

        private void Raise()
        {
            // With no bound element's binary data, neither notification is sent.
            if (_elementBinaryData != null)
            {
                Model.RaiseChange();
                _elementBinaryData.RaiseChange();
            }
        }

        protected override void OnDestroy()
        {
            // The element observer is released before base teardown so no further element changes
            // reach OnChange.
            _element.Dispose();
            base.OnDestroy();
        }
    }
}
