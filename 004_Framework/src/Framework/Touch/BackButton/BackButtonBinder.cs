/*
 * Connects this GameObject to the shared back-button service. It registers in Start, unregisters
 * on destroy, and when the service raises a back press it reports whether it consumed it.
 */
using Framework.Common;
using Framework.Mvvm;
using UnityEngine;

namespace Framework.Touch.BackButton
{
    public class BackButtonBinder : MonoBehaviour, IBackButtonHandler
    {
        [SerializeField] private string _id;
        [Observes(typeof(bool))] [SerializeField] private Observer _stopPropagation;
        [SerializeField] private ActionObserver _backButtonAction;

        private void Start()
        {
            Locator.Get<BackButtonService>().Register(this);
        }

        private void OnDestroy()
        {
            Locator.Get<BackButtonService>().Unregister(this);
        }

        /// <summary>
        /// Runs the bound action only when the stop-propagation value is true, and returns that
        /// same value. True makes the service stop walking its list; false passes the press to
        /// later handlers without running the action.
        /// </summary>
        public bool OnBackButton()
        {
            var stop = _stopPropagation.GetValue<bool>();
            if (stop) _backButtonAction.Invoke();

            return stop;
        }

        public string GetId()
        {
            return _id;
        }
    }
}
