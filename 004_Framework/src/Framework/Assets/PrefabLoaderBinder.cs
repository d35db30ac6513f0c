/*
 * Lets an observed GameObject replace the serialized prefab; a non-null, different prefab reruns
 * Init, and the observer is disposed along with the component.
 */
using Framework.Attributes;
using Framework.Extensions;
using Framework.Mvvm;
using UnityEngine;

namespace Framework.Assets
{
	public class PrefabLoaderBinder : PrefabLoader
	{
		[Header("Can optionally be used with above classic Prefab Field")]
		[Observes(typeof(GameObject))]
		[SerializeField]
		private Observer _prefabObserver;

		protected override void Start()
		{
			base.Start();
			_prefabObserver.AddListener<GameObject>(OnChangePrefab);
		}

		private void OnChangePrefab(GameObject prefab)
		{
			if (prefab != null && _prefab != prefab)
			{
				_prefab = prefab;
				Init();
			}
		}

		private void OnDestroy()
		{
			_prefabObserver.Dispose();
		}
	}
}
