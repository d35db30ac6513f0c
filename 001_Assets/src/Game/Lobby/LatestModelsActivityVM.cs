/*
 * Binds the latest models list and HasModels to the view and exposes Load, which starts the
 * service request.
 */
using Framework.Common.Mvvm;
using Framework.Mvvm;
using Game.Data;


namespace Game.Lobby
{
	public class LatestModelsActivityVM : ViewModelService<LatestModelsActivityModel, LatestModelsActivityService>
	{
		protected override void OnServiceInitialized()
		{
			SetAction("Load", () => S.Load());
		}

		protected override void SetObservables()
		{
			SetList("Models", M?.Models);
			Set("HasModels", M?.HasModels);
		}
	}
}
