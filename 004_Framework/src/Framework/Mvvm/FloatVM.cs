/*
 * View model holding a Single; model changes trigger no extra work.
 */
using System;
using UnityEngine;

namespace Framework.Mvvm
{
	public class FloatVM : ViewModel<Single>
	{
		protected override void OnModelChange()
		{
		}
	}
}
