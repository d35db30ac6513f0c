/*
 * Adds editor overrides to popup content. Each override can be set by hand, follow an observer, or
 * be left off. They cover the default popup skeleton, the default-close switch and the title. On
 * the first model change the overrides are written into the PopupModel or wired to observers, and
 * then the base copy runs. Observers are disposed when the component is destroyed.
 */
using Framework.Attributes;
using Framework.Extensions;
using Framework.Mvvm;
using Framework.Text;
using UnityEngine;

namespace Framework.Popups
{
    public class PopupContentVMBinder : PopupContentVM
    {
        /// <summary>
        /// None leaves the model's value as is, Manual writes the serialized value once, and
        /// Observer follows the bound observer.
        /// </summary>
        private enum Overridable
        {
            None,
            Manual,
            Observer
        }

        [SerializeField]
        private PopupVM _overrideDefaultSkeleton;
        
        [SerializeField]
        private Overridable _overrideDisableDefaultClose;

        [SerializeField]
        [ConditionalField(nameof(_overrideDisableDefaultClose), false, Overridable.Manual)]
        private bool _disableDefaultClose;

        [SerializeField]
        [ConditionalField(nameof(_overrideDisableDefaultClose), false, Overridable.Observer)]
        [Observes(typeof(bool))]
        private Observer _disableDefaultCloseObserver;

        [SerializeField]
        private Overridable _overrideTitle;

        [SerializeField]
        [ConditionalField(nameof(_overrideTitle), false, Overridable.Manual)]
        private LocalizableString _title;

        [SerializeField]
        [Observes(typeof(string))]
        [ConditionalField(nameof(_overrideTitle), false, Overridable.Observer)]
        private Observer _titleObserver;

        /// <summary>
        /// Keeps the overrides from being applied or subscribed again on later model changes, which
        /// would otherwise add duplicate listeners.
        /// </summary>
        private bool _serializedFieldsInitialized;

        protected override void OnModelChange()
        {
            if (!_serializedFieldsInitialized)
            {
                _serializedFieldsInitialized = true;

                if (_overrideDisableDefaultClose != Overridable.None)
                {
                    if (_overrideDisableDefaultClose == Overridable.Manual)
                    {
                        // A manual value is applied only once, so a later model assigned to this
                        // component does not receive it.
                        OnDefaultCloseChange(_disableDefaultClose);
                    }
                    else if (_overrideDisableDefaultClose == Overridable.Observer)
                    {
                        // From here on, each value the observer sends sets DisableDefaultClose and
                        // raises a change on the current Model.
                        _disableDefaultCloseObserver.AddListener<bool>(OnDefaultCloseChange);
                    }
                }

                if (_overrideTitle != Overridable.None)
                {
                    if (_overrideTitle == Overridable.Manual)
                    {
                        Model.Title = _title;
                        // Raising the change lets views bound to the model pick up the new title
                        // immediately.
                        Model.RaiseChange();
                    }
                    else if (_overrideTitle == Overridable.Observer)
                    {
                        _titleObserver.AddListener<string>(OnTitleChange);
                    }
                }
            }

            // The base copy runs after the overrides, so the content observables are filled from
            // the model that already has them.
            base.OnModelChange();
        }

        private void OnDefaultCloseChange(bool b)
        {
            Model.DisableDefaultClose = b;
            Model.RaiseChange();
        }

        private void OnTitleChange(string s)
        {
            // Replaces the serialized title with one built from the observed text, so _title
            // always holds the last title applied.
            _title = new LocalizableString(string.Empty, s);
            Model.Title = _title;
            Model.RaiseChange();
        }

        internal PopupVM GetOverrideDefaultSkeleton()
        {
            // Lets other popup code use a different skeleton for this content when one is assigned
            // in the editor.
            return _overrideDefaultSkeleton;
        }

        protected override void OnDestroy()
        {
            // Both observers are disposed whichever override mode was chosen.
            _titleObserver.SafeDispose();
            _disableDefaultCloseObserver.SafeDispose();
            base.OnDestroy();
        }
    }
}
