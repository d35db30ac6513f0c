/*
 * Tooltip view. Setting text hides it with CanvasGroup alpha and waits two frames for the text
 * layout. It then sizes its rect to the rendered text plus margins, publishes which screen
 * quadrant it sits in, and shows itself again.
 */
using System.Collections;
using Framework.Attributes;
using Framework.Display;
using Framework.Extensions;
using Framework.Mvvm;
using TMPro;
using UnityEngine;

namespace Framework.Tooltips
{
	public class Tooltip : ObservableBehaviour
	{
		public enum Quadrant
		{
			NotSet,
			TopRight,
			BottomRight,
			TopLeft,
			BottomLeft
		}

		[SerializeField] private Vector2 _margins;
		[SerializeField] private TMP_Text _text;
		private Observable<Quadrant> _quadrant;

		protected Tooltip()
		{
			AddObservable("_quadrant", ref _quadrant, Quadrant.NotSet);
		}

		public void SetText(string s)
		{
			_text.text = s;
			gameObject.GetOrAddComponent<CanvasGroup>().alpha = 0;
			// A coroutine cannot start on an inactive object, so in that case the tooltip stays at
			// alpha 0.
			if (gameObject.activeInHierarchy)
				StartCoroutine(SetSize());
		}

		public void SetPosition(Vector2 pos)
		{
			transform.position = pos;
		}

		private IEnumerator SetSize()
		{
			// Fixes the text box at 240 by 240 before measuring, so wrapping uses a known width.
			_text.rectTransform.sizeDelta = new Vector2(240f, 240f);
			yield return null;
			yield return null;
			var sizeDelta = new Vector2(_text.renderedWidth + _margins.x, _text.renderedHeight + _margins.y);
			(transform as RectTransform).sizeDelta = sizeDelta;
			// Treats position as centred on the screen, with x > 0 as the right half. For a height
			// of 1080 and a tooltip 100 high, y above 440 counts as top.
			if (transform.position.y > ScreenSizeHelper.Height * 0.5f - sizeDelta.y)
			{
				if (transform.position.x > 0)
				{
					_quadrant.Value = Quadrant.TopRight;
				}
				else
				{
					_quadrant.Value = Quadrant.TopLeft;
				}
			}
			else
			{
				if (transform.position.x > 0)
				{
					_quadrant.Value = Quadrant.BottomRight;
				}
				else
				{
					_quadrant.Value = Quadrant.BottomLeft;
				}
			}

			gameObject.GetOrAddComponent<CanvasGroup>().alpha = 1;
		}
	}
}
