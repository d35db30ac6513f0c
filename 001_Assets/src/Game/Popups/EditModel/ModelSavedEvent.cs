/*
 * Holds one ModelDataModel, given at construction, in a read-only Model property.
 */
using Game.Data;

namespace Game.Popups.EditModel
{
	public class ModelSavedEvent
	{
		public ModelDataModel Model { get; }

		public ModelSavedEvent(ModelDataModel model)
		{
			Model = model;
		}
	}
}
