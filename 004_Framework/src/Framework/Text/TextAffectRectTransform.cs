/*
 * Sizes the RectTransform to the text's preferred width and/or height every LateUpdate, in edit
 * mode as well. Each axis can be capped by _maxSize, where 0 means no cap.
 */
using UnityEngine;

namespace Framework.Text
{
	[ExecuteInEditMode]
	[RequireComponent(typeof(RectTransform))]
	[RequireComponent(typeof(TMPro.TMP_Text))]
	public class TextAffectRectTransform : MonoBehaviour
	{
		private TMPro.TMP_Text _tmp;
		private RectTransform _rectTransform;

		[SerializeField]
		[Tooltip("0 means no Max")]
		private Vector2 _maxSize;
		[SerializeField]
		private bool _affectWidth;
		[SerializeField]
		private bool _affectHeight;

		private void Start()
		{
			_tmp = gameObject.GetComponent<TMPro.TMP_Text>();
			_rectTransform = transform as RectTransform;
			// Applies the size at once instead of waiting for the first LateUpdate.
			LateUpdate();
		}
		
		private void OnEnable()
		{
			LateUpdate();
		}

		private void LateUpdate()
		{
			// OnEnable runs before Start on the first enable, when these references are still
			// null.
			if (_tmp != null && _rectTransform != null)
			{
				var v = _rectTransform.sizeDelta;
				if (_affectWidth)
				{
					v.x = Mathf.Max(0, _tmp.preferredWidth);
					// With a max width of 200 and a preferred width of 350, the width becomes 200.
					if (_maxSize.x > 0 && _maxSize.x < _tmp.preferredWidth)
						v.x = _maxSize.x;
				}

				if (_affectHeight)
				{
					v.y = Mathf.Max(0, _tmp.preferredHeight);
					if (_maxSize.y > 0 && _maxSize.y < _tmp.preferredHeight)
						v.y = _maxSize.y;
				}

				_rectTransform.sizeDelta = v;
			}
		}
	}
}
