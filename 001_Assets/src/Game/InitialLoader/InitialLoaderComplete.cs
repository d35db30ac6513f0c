/*
 * Loads the first scene prefab, login or lobby, under the IMain transform once
 * CustomInitialLoaderService reports done. It polls the loader every frame and turns an asset load
 * error into a loader error.
 */
using Framework;
using Framework.Assets;
using Framework.Common;
using Framework.Utils;
using UnityEngine;


namespace Game.InitialLoader
{
	public class InitialLoaderComplete : AssetSourceBinderBase<GameObject>
	{
		[SerializeField] AssetSource _loginAssetSource;
		[SerializeField] AssetSource _lobbyAssetSource;
		
		bool _loadStarted;

		protected override Transform GetParentTransform()
		{
			return Locator.Get<IMain>().transform;
		}

		void Update()
		{
			CustomInitialLoaderService service = Locator.Get<IInitialLoaderService>() as CustomInitialLoaderService;

			if (service.Model.IsDone && !_loadStarted)
			{
				_loadStarted = true;
				if (service._prefabToLoad == CustomInitialLoaderService.PrefabToLoad.Login)
				{
					Load(_loginAssetSource);
				}
				else
				{
					Load(_lobbyAssetSource);
				}
			}

			// Clearing _loadStarted lets a later frame start the load again while IsDone stays
			// true.
			if (_didError)
			{
				_loadStarted = false;
				service.SetIsError();
			}
		}
	}
}
