/*
 * Drives several sequenced tween lists and publishes, through the observable _isTweening, whether
 * any of them is running. Awake builds one TweenerManagerSequenced per serialized entry,
 * OnProperties restarts every sequence, and Update advances them each frame. Disabling, destroying
 * or receiving null properties can end them early. Awake must have run before any of these, since
 * they all use the TweenerManager it creates.
 */
using System;
using System.Collections.Generic;
using Framework.Mvvm;
using UnityEngine;

namespace Framework.Tweens
{
	public class TweenerGroup : StatesBinder<TweenerGroup.Properties>, IHasObservables
	{
		private Observable<bool> _isTweening = null;

		private bool _endOnDisable;
		private bool _endOnStateChange;
		
		[SerializeField][HideInInspector] private ListTweenerSequence[] _listTweenerSequences = null;
		
		public Dictionary<string, IObservable> Observables { get; set; } = new Dictionary<string, IObservable>();

		public TweenerGroup()
		{
			// Registers _isTweening by name in Observables; it is passed by ref so AddObservable
			// can set the field.
			this.AddObservable(nameof(_isTweening), ref _isTweening);
		}

		private void Awake()
		{
			for (var i = 0; i < _listTweenerSequences.Length; i++)
			{
				_listTweenerSequences[i].TweenerManager = new TweenerManagerSequenced(_listTweenerSequences[i].Transform);
				// The manager gets the serialized list object itself, so a change made through
				// either reference is seen by the other.
				_listTweenerSequences[i].TweenerManager.TweenerSequences = _listTweenerSequences[i].List;
			}
		}

		protected override void OnProperties(Properties properties)
		{			
			// Ends current runs without completion callbacks before restarting. Each flag falls
			// back to false unless its property is exposed.
			StopAllTweens(false);
			_endOnDisable = false;
			if (ExposedProperties.Contains(nameof(properties.EndOnDisable)))
			{
				_endOnDisable = properties.EndOnDisable;
			}
				
			_endOnStateChange = false;
			if (ExposedProperties.Contains(nameof(properties.EndOnStateChange)))
			{
				_endOnStateChange = properties.EndOnStateChange;
			}
			
			var anyTweening = false;
			
			foreach (var sequenceList in _listTweenerSequences)
			{
				sequenceList.TweenerManager.StartTweeningSequence();
				anyTweening = anyTweening || sequenceList.TweenerManager.IsTweening;
			}

			_isTweening.Value = anyTweening;
		}

		protected override void OnPropertiesNull()
		{
			// Ends the sequences, with completion callbacks, only when EndOnStateChange was set
			// and something is still running.
			if (_endOnStateChange && _isTweening.Value)
			{
				StopAllTweens(true);
			}
		}

		private void OnDisable()
		{
			if (_endOnDisable)
			{
				StopAllTweens(true);
			}
		}

		protected override void OnDestroy()
		{
			// Stops with completion callbacks before the base teardown runs.
			StopAllTweens(true);
			
			base.OnDestroy();
		}

		private void Update()
		{
			var anyTweening = false;
			
			foreach (var sequenceList in _listTweenerSequences)
			{
				sequenceList.TweenerManager.Update();
				anyTweening = anyTweening || sequenceList.TweenerManager.IsTweening;
			}

			// True while at least one sequence is running, so observers see false only after the
			// last one finishes.
			_isTweening.Value = anyTweening;
		}

		private void StopAllTweens(bool callOnComplete = true)
		{
			var anyTweening = false;
			
			foreach (var sequenceList in _listTweenerSequences)
			{
				sequenceList.TweenerManager.StopTween(callOnComplete);
				anyTweening = anyTweening || sequenceList.TweenerManager.IsTweening;
			}

			_isTweening.Value = anyTweening;
		}

		[Serializable]
		public class ListTweenerSequence
		{
			[SerializeField] public Transform Transform = null;
			[SerializeField] public List<TweenerSequence> List = null;

			public TweenerManagerSequenced TweenerManager = null;
		}

		[Serializable]
		public class Properties : PropertiesBase
		{
			[SerializeField] public bool EndOnDisable = false;
			[SerializeField] public bool EndOnStateChange = false;
		}
	}
}
