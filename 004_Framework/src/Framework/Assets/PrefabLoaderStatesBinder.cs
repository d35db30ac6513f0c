/*
 * Instantiates a game object under this transform or the main root each time a binder state
 * applies, reading only properties listed in ExposedProperties. A direct prefab is preferred, then
 * an observed GameObject, then an AssetSource loaded asynchronously through IAssetService, and
 * only the first usable one is created. The async load's coroutine is kept so OnDestroy can stop
 * it. When that load completes, the chosen DeleteGameObjectOnLoad object is destroyed.
 */
using Framework.Common;
using Framework.Display;
using Framework.Extensions;
using Framework.Mvvm;
using System;
using System.Linq;
using UnityEngine;
using static Framework.Assets.AssetSource;

namespace Framework.Assets
{
	public class PrefabLoaderStatesBinder : StatesBinder<PrefabLoaderStatesBinder.Properties>, IImplement
	{
		[Serializable]
		public class Properties : PropertiesBase
		{
			[SerializeField]
			public GameObject GameObject;
			[SerializeField]
			[Observes(typeof(GameObject))]
			public Observer GameObjectObserver;
			[SerializeField]
			public AssetSource AssetSource;
			[SerializeField]
			public bool LoadOnMainRoot;
			[SerializeField]
			public bool DeleteChildren;
			[SerializeField]
			public GameObject DeleteGameObjectOnLoad;
		}

		private Coroutine _coroutine;
		private GameObject _deleteGameObjectOnLoad;

		protected override void OnProperties(Properties properties)
		{
			Transform parent = transform;

			// Properties not listed in ExposedProperties are ignored even when set.
			if (ExposedProperties.Contains(nameof(Properties.LoadOnMainRoot)))
			{
				if (properties.LoadOnMainRoot)
					parent = Locator.Get<IMain>().transform;
			}

			if (ExposedProperties.Contains(nameof(Properties.DeleteChildren)))
			{
				// Children are cleared only when loading into this transform; with LoadOnMainRoot,
				// the main root's children are left alone.
				if (properties.DeleteChildren && transform.childCount > 0 && parent == transform)
					transform.Clear();
			}

			// This is reset on every state so that a target from an earlier state is not destroyed
			// by a later load.
			_deleteGameObjectOnLoad = null;
			if (ExposedProperties.Contains(nameof(Properties.DeleteGameObjectOnLoad)))
				_deleteGameObjectOnLoad = properties.DeleteGameObjectOnLoad;

			if (ExposedProperties.Contains(nameof(Properties.GameObject))
				&& properties.GameObject != null)
			{
				Instantiate(properties.GameObject, parent, false).SetActive(true);
			}
			else if (ExposedProperties.Contains(nameof(Properties.GameObjectObserver))
				&& properties.GameObjectObserver.IsSet())
			{
				Instantiate(properties.GameObjectObserver.GetValue<GameObject>(), parent, false).SetActive(true);
			}
			else if (ExposedProperties.Contains(nameof(Properties.AssetSource))
				&& properties.AssetSource != null)
			{
				// Only this path is asynchronous. The two instantiation paths above finish at once
				// and never destroy _deleteGameObjectOnLoad.
				_coroutine = Locator.Get<IAssetService>().CreateAssetAsync<GameObject>(properties.AssetSource, OnAssetSourceLoaded, parent);
			}

			ColorMultiplier colorMultiplier = GetComponent<ColorMultiplier>();
			if (colorMultiplier != null)
				colorMultiplier.color = colorMultiplier.color;
		}

		/// <summary>
		/// Unity calls Reset when the component is added or reset in the editor, so new instances
		/// expose GameObject by default.
		/// </summary>
		private void Reset()
		{
			ExposedProperties.AddUnique(nameof(Properties.GameObject));
		}

		protected virtual void OnAssetSourceLoaded(GameObject obj)
		{
			_coroutine = null;

			if (_deleteGameObjectOnLoad)
				Destroy(_deleteGameObjectOnLoad);
		}

		/// <summary>
		/// Refreshes the asset source of every configured case, not only the active one.
		/// </summary>
		public void UpdateAssetSources()
		{
			for (int i = 0; i < _casesProperties.Length; i++)
			{
				var assetSource = _casesProperties[i].AssetSource;
				assetSource.UpdateAsset();
			}
		}

		protected override void OnDestroy()
		{
			// Stopping the pending load means OnAssetSourceLoaded cannot run after this object is
			// destroyed.
			if (_coroutine != null)
			{
				Locator.Get<IAssetService>().StopCoroutine(_coroutine);
				_coroutine = null;
			}

			base.OnDestroy();
		}
	}
}
