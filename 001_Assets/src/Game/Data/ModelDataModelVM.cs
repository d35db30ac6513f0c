/*
 * Exposes the model's name as the "name" observable, null when M is null.
 */
using Framework.Mvvm;

namespace Game.Data
{
	public class ModelDataModelVM : ViewModel<ModelDataModel>
	{
		protected override void SetObservables()
		{
			Set("name", M?.name);
		}
	}
}
