/*
 * Requests the latest models from the model endpoint, stores them in the model and raises a change
 * for LatestModelsActivityVM.
 */
using System.Collections.Generic;
using Framework.Common;
using Framework.Common.Mvvm;
using Framework.Mvvm;
using Game.Data;
using Game.Server;


namespace Game.Lobby
{
	public class LatestModelsActivityService : ModelService<LatestModelsActivityModel>
	{
		public void Load()
		{
			Dictionary<string, object> parameters = EndPoints.GetRequestBase("event", "getLatestModels");

			Locator.Get<Framework.Data.IRemoteCaller>().Call<ModelDataModel[]>(EndPoints.Model, parameters, OnLoadLatestModels);
		}

		void OnLoadLatestModels(ModelDataModel[] models)
		{
			// A null response leaves the earlier models in place and raises no change.
			if (models != null)
			{
				Model.Models = models;
				Model.RaiseChange();
			}
		}
	}
}
