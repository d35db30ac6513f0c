/*
 * On Start, instantiates the assigned prefab under this transform and activates the copy even if
 * the prefab asset is inactive. Existing children can be cleared first.
 */
using Framework.Common;
using Framework.Display;
using Framework.Extensions;
using UnityEngine;

namespace Framework.Assets
{
	public class PrefabLoader : MonoBehaviour
	{
		[SerializeField]
		protected GameObject _prefab;
		[SerializeField]
		private bool _deleteChildren;

		protected GameObject _loadedPrefab;

		protected virtual void Start()
		{
			Init();
		}

		protected virtual void Init()
		{
			if (_prefab == null)
				return;

			if (_deleteChildren && transform.childCount > 0)
				transform.Clear();

			// Passing false keeps the prefab's local position, rotation and scale relative to the
			// new parent.
			_loadedPrefab = Instantiate(_prefab, transform, false);
			_loadedPrefab.SetActive(true);

			ColorMultiplier colorMultiplier = GetComponent<ColorMultiplier>();
			if (colorMultiplier != null)
				colorMultiplier.color = colorMultiplier.color;
		}
	}
}
