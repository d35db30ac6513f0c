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
			this.AddObservable(nameof(_isTweening), ref _isTweening);
		}

		private void Awake()
		{
			for (var i = 0; i < _listTweenerSequences.Length; i++)
			{
				_listTweenerSequences[i].TweenerManager = new TweenerManagerSequenced(_listTweenerSequences[i].Transform);
				_listTweenerSequences[i].TweenerManager.TweenerSequences = _listTweenerSequences[i].List;
			}
		}

		protected override void OnProperties(Properties properties)
		{			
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
			
			var wasTweeningAtStart = false;
			
			foreach (var a in _listTweenerSequences)
			{
				a.TweenerManager.StartTweeningSequence();
				wasTweeningAtStart = wasTweeningAtStart || a.TweenerManager.IsTweening;
			}

			_isTweening.Value = wasTweeningAtStart;
		}

		protected override void OnPropertiesNull()
		{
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
			StopAllTweens(true);
			
			base.OnDestroy();
		}

		private void Update()
		{
			var wasTweeningAtStart = false;
			
			foreach (var a in _listTweenerSequences)
			{
				a.TweenerManager.Update();
				wasTweeningAtStart = wasTweeningAtStart || a.TweenerManager.IsTweening;
			}

			_isTweening.Value = wasTweeningAtStart;
		}

		private void StopAllTweens(bool callOnComplete = true)
		{
			var wasTweeningAtStart = false;
			
			foreach (var a in _listTweenerSequences)
			{
				a.TweenerManager.StopTween(callOnComplete);
				wasTweeningAtStart = wasTweeningAtStart || a.TweenerManager.IsTweening;
			}

			_isTweening.Value = wasTweeningAtStart;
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
