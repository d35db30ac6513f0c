/*
 * Sets the model base width as a command that can be undone, raising a change each time.
 */
using Framework.Common.Commands;
using Framework.Extensions;
using Game.Data;

namespace Game.Popups.EditModel.Commands
{
	public class SetBaseWidthCommand : ICommand
	{
		private ModelDataModel _modelDataModel;
		private int _value;
		private int _undoValue;

		public SetBaseWidthCommand(ModelDataModel modelDataModel, int value)
		{
			_modelDataModel = modelDataModel;
			_value = value;
		}

		public void Execute()
		{
			// The old width is captured on every Execute, so a redo after Undo records the value
			// present at that moment. Each channel is handled the same way in turn.
			_undoValue = _modelDataModel.parsedCode.modelbase.width;
			Set(_value);
		}

		public void Undo()
		{
			Set(_undoValue);
		}

		private void Set(int value)
		{
			_modelDataModel.parsedCode.modelbase.width = value;
			_modelDataModel.RaiseChange();
		}
	}
}
