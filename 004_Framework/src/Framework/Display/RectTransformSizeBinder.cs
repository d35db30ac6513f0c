/*
 * Sets the rect's width and height from two observers that may carry int or float values,
 * converting ints to float. Listeners are attached in Start only for observers that are set, and
 * both observers are disposed on destroy.
 */
using Framework.Extensions;
using Framework.Mvvm;
using UnityEngine;

namespace Framework.Display
{
	[RequireComponent(typeof(RectTransform))]
	public class RectTransformSizeBinder : MonoBehaviour
	{
		[SerializeField][Observes(typeof(int), typeof(float))]protected Observer _width;
		[SerializeField][Observes(typeof(int), typeof(float))]protected Observer _height;

		private RectTransform _rectTransform;
		
		private void Start()
		{
			_rectTransform = GetComponent<RectTransform>();

			if (_width.IsSet())
			{
				// Both typed listeners are registered because the observer may be bound to either
				// type.
				_width.AddListener<float>(OnWidthChange);
				_width.AddListener<int>(OnWidthChange);
			}

			if (_height.IsSet())
			{
				_height.AddListener<float>(OnHeightChange);
				_height.AddListener<int>(OnHeightChange);
			}
		}

		private void OnWidthChange(int i)
		{
			OnWidthChange((float) i);
		}

		private void OnWidthChange(float f)
		{
			_rectTransform.SetSizeWidth(f);
		}

		private void OnHeightChange(int i)
		{
			OnHeightChange((float) i);
		}

		private void OnHeightChange(float f)
		{
			_rectTransform.SetSizeHeight(f);
        }

		private void OnDestroy()
		{
			_width.SafeDispose();
			_height.SafeDispose();
        }
	}
}
