using System.Collections.Generic;
using UnityEngine;

namespace Framework.Tweens
{
	public class TweenerManagerSequenced : TweenerManager
	{
		private int _firstSequence;
		private int _currentSequence;
		private int _endSequence;
		private int _repeat;

		public List<TweenerSequence> TweenerSequences { get; set; }

		public TweenerManagerSequenced(Transform transform) : base(transform)
		{
		}

		// sequenceId -1 plays every sequence; repeat -1 repeats forever
		public void StartTweeningSequence(int sequenceId = -1, uint sequenceLength = 1, int repeat = 0)
		{
			if (TweenerSequences == null || sequenceId >= TweenerSequences.Count)
			{
				return;
			}

			_firstSequence = Mathf.Max(sequenceId, 0);
			_endSequence = sequenceId < 0 ? TweenerSequences.Count : Mathf.Min(TweenerSequences.Count, sequenceId + (int) sequenceLength);
			_repeat = repeat;
			StartSequence(_firstSequence);
		}

		private void StartSequence(int index)
		{
			_currentSequence = index;
			StopTween(false);
			if (index < _endSequence)
			{
				TweenerSequence sequence = TweenerSequences[index];
				SetEquation(sequence.Equation).SetTweenTypes(sequence.TweenTypeValues).Tween(sequence.Duration, sequence.Delay);
			}
		}

		protected override void EndUpdate()
		{
			if (_currentSequence + 1 < _endSequence)
			{
				StartSequence(_currentSequence + 1);
			}
			else if (_repeat != 0)
			{
				if (_repeat > 0)
				{
					_repeat--;
				}

				StartSequence(_firstSequence);
			}
		}
	}
}
