/*
 * Plays and evaluates the required PlayableDirector each time new properties arrive, and keeps the
 * completion action when it is exposed. LateUpdate invokes that action once, on the first frame
 * the director is no longer playing, and then clears it. Null properties change nothing.
 */
using System;
using Framework.Extensions;
using UnityEngine;
using UnityEngine.Playables;

namespace Framework.Mvvm
{
    [RequireComponent(typeof(PlayableDirector))]
    public class PlayableDirectorStatesBinder : StatesBinder<PlayableDirectorStatesBinder.Properties>
    {
        private PlayableDirector _playableDirector;
        private ActionObserver _onCompleteAction;

        protected override void OnProperties(Properties properties)
        {
            if (!_playableDirector) {
                _playableDirector = GetComponent<PlayableDirector>();
            }
            if (_playableDirector) {
                _playableDirector.Play();
                // Evaluate applies the timeline at its current time right away, instead of waiting
                // for the next update.
                _playableDirector.Evaluate();
            }

            // Cleared first so an action from earlier properties cannot fire when the new
            // properties do not expose one.
            _onCompleteAction = null;
            if (ExposedProperties.Contains("OnCompleteAction")) {
                _onCompleteAction = properties.OnCompleteAction;
            }
        }

        private void LateUpdate()
        {
            if (_onCompleteAction != null && _playableDirector && _playableDirector.state != PlayState.Playing) {
                _onCompleteAction.Invoke();
                // Cleared after invoking so completion fires once per properties update.
                _onCompleteAction = null;
            }
        }

        protected override void OnPropertiesNull()
        {
        }

        [Serializable]
        public class Properties : PropertiesBase
        {
            [SerializeField]
            public ActionObserver OnCompleteAction;
        }
    }
}
