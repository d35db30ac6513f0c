using System;
using System.Collections.Generic;
using UnityEngine;

namespace Framework.Tweens
{
	[Serializable]
	public class TweenerSequence
	{
		[SerializeField] public float Duration;
		[SerializeField] public float Delay;
		[SerializeField] public TweenEquation.EquationEnum Equation = TweenEquation.EquationEnum.CubicEaseOut;
		[SerializeField] public List<TweenTypeValue> TweenTypeValues = new List<TweenTypeValue>();
	}
}
