/*
 * Sets the model base color as a command that can be undone, raising a change each time.
 */
using Framework.Common.Commands;
using Framework.Extensions;
using Game.Data;

namespace Game.Popups.EditModel.Commands
{
	public class SetBaseColorCommand : ICommand
	{
		private ModelDataModel _modelDataModel;
		private uint _value;
		private uint _undoValue;

		public SetBaseColorCommand(ModelDataModel modelDataModel, uint value)
		{
			_modelDataModel = modelDataModel;
			_value = value;
		}

		public void Execute()
		{
			// The old color is captured on every Execute, so a redo after Undo records the value
			// present at that moment.
			_undoValue = _modelDataModel.parsedCode.modelbase.color;
			Set(_value);
		}

		public void Undo()
		{
			Set(_undoValue);
		}

		private void Set(uint value)
		{
			_modelDataModel.parsedCode.modelbase.color = value;
			_modelDataModel.RaiseChange();
		}
	}
}
