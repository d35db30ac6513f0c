/*
 * On Awake, adds its object to a parent RectTransformLayout's ignore list so the layout stops
 * positioning it.
 */
using UnityEngine;

namespace Framework.Display
{
	public class RectTransformLayoutIgnore : MonoBehaviour
	{
		private void Awake()
		{
			if (transform.parent != null)
			{
				RectTransformLayout layout = transform.parent.GetComponent<RectTransformLayout>();
				
				if (layout != null)
				{
					layout.AddToIgnoreList(gameObject);
				}
			}
		}
	}
}
