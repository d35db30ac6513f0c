/*
 * Holds the latest models shown in the lobby; HasModels is false for a null or empty array.
 */
using System;
using Framework.Common.Mvvm;
using Game.Data;


namespace Game.Lobby
{
	[Serializable]
	public class LatestModelsActivityModel : ObservableModel
	{
		public ModelDataModel[] Models;

		public bool HasModels => Models != null && Models.Length > 0;
	}
}
