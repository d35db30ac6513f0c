/*
 * Drives a TweenerManagerSequenced from state-binder properties and mirrors its progress into two
 * observables. When properties arrive, OnProperties stops any running tween, reads only the fields
 * listed in ExposedProperties, starts the chosen sequence and publishes IsTweening and Percentage;
 * Update then advances the manager and keeps the observables current. The EndOnDisable and
 * EndOnStateChange flags from the last applied properties decide whether disabling the object or a
 * null-properties notification ends the tween. Sequences come from the serialized list, or from
 * the TweenerSO asset when one is assigned.
 */
using Framework.Mvvm;
using System.Collections.Generic;
using UnityEngine;

namespace Framework.Tweens
{
    /// <summary>
    /// Tweener
    /// <para>asmdef: Runtime</para>
    /// </summary>
    public class Tweener : StatesBinder<Tweener.Properties>,
        IHasObservables
    {
        /// <summary>
        /// Registered under the names "_isTweening" and "_percentage" in the constructor; these are
        /// the values exposed through Observables.
        /// </summary>
        private Observable<bool>  _isTweening;
        private Observable<float> _percentage;

        //-----------------------------------

        // if true Tween  will end when tweener is disabled
        private bool _endOnDisable;

        // if true Tween will end on every state change
        private bool _endOnStateChange;
        //-----------------------------------

        [SerializeField] [HideInInspector] private TweenerSO _tweenerSO;

        [SerializeField] [HideInInspector] private List<TweenerSequence> _tweenerSequences;

        //-----------------------------------
        private TweenerManagerSequenced _tweenerManager;

        //-----------------------------------

        public TweenerManagerSequenced TweenerManager {
            get {
                // Created on first access with the list reference held at that moment; Awake
                // replaces _tweenerSequences, so an access before this Awake would leave the
                // manager on the serialized list rather than the asset's.
                if (_tweenerManager == null)
                {
                    _tweenerManager            = new TweenerManagerSequenced(transform);
                    _tweenerManager.TweenerSequences = _tweenerSequences;
                }
                return _tweenerManager;
            }
        }

        //-----------------------------------

        public Dictionary<string, IObservable> Observables { get; set; } = new Dictionary<string, IObservable>();

        //-----------------------------------

        public Tweener()
        {
            this.AddObservable(nameof(_isTweening), ref _isTweening);
            this.AddObservable(nameof(_percentage), ref _percentage);
        }

        protected virtual void Awake()
        {
            if (_tweenerSO != null)
            {
                // Builds a new list holding the asset's entries, so adding or removing entries
                // here leaves the asset's list unchanged.
                _tweenerSequences = new List<TweenerSequence>(_tweenerSO.TweenerSequences.Count);
                for (int i = 0; i < _tweenerSO.TweenerSequences.Count; i++)
                {
                   _tweenerSequences.Add(_tweenerSO.TweenerSequences[i]);
                }
            }
        }

        protected override void OnProperties(Properties properties)
        {
            TweenerManager.StopTween(false);

            // Each setting falls back to a default unless its name is in ExposedProperties:
            // sequence -1, length 1, repeat 0, both end flags false; the flags are reset so a
            // state without them does not keep the previous state's values.
            int tweenerSequenceID = -1;
            if (ExposedProperties.Contains(nameof(Properties.SequenceId)))
                tweenerSequenceID = properties.SequenceId;

            uint sequenceLength = 1;
            if (ExposedProperties.Contains(nameof(Properties.SequenceLength)))
                sequenceLength = properties.SequenceLength;

            int repeat = 0;
            if (ExposedProperties.Contains(nameof(Properties.Repeat)))
                repeat = properties.Repeat;

            _endOnStateChange = false;
            if (ExposedProperties.Contains(nameof(Properties.EndOnStateChange)))
                _endOnStateChange = properties.EndOnStateChange;

            _endOnDisable = false;
            if (ExposedProperties.Contains(nameof(Properties.EndOnDisable)))
                _endOnDisable = properties.EndOnDisable;

            // With EndOnDisable set, the sequence starts only while the component is enabled and
            // its GameObject active in the hierarchy; otherwise the flags are stored but nothing
            // plays.
            if ((_endOnDisable == false) || (enabled && gameObject.activeInHierarchy))
            {
                TweenerManager.StartTweeningSequence(tweenerSequenceID, sequenceLength, repeat);
            }

            // Published at once so observers see the new state before the next Update.
            _isTweening.Value = TweenerManager.IsTweening;
            _percentage.Value = TweenerManager.Percentage;
        }

        protected override void OnPropertiesNull()
        {
            // Ends the tween only when the last applied properties set EndOnStateChange.
            if (_endOnStateChange && TweenerManager.IsTweening)
                TweenerManager.StopTween(true);
        }

        private void OnDisable()
        {
            if (_endOnDisable)
                TweenerManager.StopTween(true);

            // Clears the observables only when the manager has stopped, by the line above or
            // earlier, while they still report tweening.
            if (TweenerManager.IsTweening == false && _isTweening.Value)
            {
                _isTweening.Value = false;
                _percentage.Value = 0.0f;
            }
        }

        protected override void OnDestroy()
        {
            // The stop is skipped when the GameObject is already gone or inactive in the
            // hierarchy; the observables are reset either way.
            if (gameObject && gameObject.activeInHierarchy)
            {
                TweenerManager.StopTween(true);
            }

            if (_isTweening.Value)
            {
                _isTweening.Value = false;
                _percentage.Value = 0.0f;
            }

            base.OnDestroy();
        }

        private void Update()
        {
            TweenerManager.Update();

            // Only the change to false is written here; IsTweening becoming true is published by
            // OnProperties.
            if (TweenerManager.IsTweening == false && _isTweening.Value)
            {
                _isTweening.Value = false;
            }

            _percentage.Value = TweenerManager.Percentage;
        }

        [System.Serializable]
        public new class Properties :
            StatesBinderBase.PropertiesBase
        {
            [SerializeField] public int      SequenceId;
            [SerializeField] public int      Repeat;

            [SerializeField] public bool     EndOnDisable;
            [SerializeField] public bool     EndOnStateChange;
            
            /// <summary>
            /// Defaults to 1, the same length used when this field is not exposed.
            /// </summary>
            [SerializeField] public uint SequenceLength = 1;

        }
    }
}
