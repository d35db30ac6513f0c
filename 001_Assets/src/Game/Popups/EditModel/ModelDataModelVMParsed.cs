/*
 * Exposes a parsed model's code, base and piece list to bindings as named observables, copies base
 * width, length, shape and color into their own observables, and provides action observables. Base
 * edits go through EditModelService as command objects, while name and model type are written
 * directly on M and followed by RaiseChange.
 */
using Framework.Common;
using Framework.Mvvm;
using Game.Data;
using Game.Popups.EditModel.Commands;

namespace Game.Popups.EditModel
{
	public class ModelDataModelVMParsed : ModelDataModelVM
	{
		private Observable<int> _modelBaseWidth;
		private ObservableAction<int> _setBaseWidth;
		private Observable<int> _modelBaseLength;
		private ObservableAction<int> _setBaseLength;
		private Observable<int> _modelBaseShape;
		private ObservableAction<int> _setBaseShape;
		private Observable<uint> _modelBaseColor;
		private ObservableAction<uint> _setBaseColor;
		private ObservableAction _setNameFromObservable;
		private ObservableAction<ModelType> _setModelType;

		public ModelDataModelVMParsed()
		{
			// AddObservable registers each observable by name and assigns the field through ref;
			// each action observable gets its handler method as Value.
			AddObservable("_modelBaseWidth", ref _modelBaseWidth);
			AddObservable("_modelBaseLength", ref _modelBaseLength);
			AddObservable("_modelBaseShape", ref _modelBaseShape);
			AddObservable("_modelBaseColor", ref _modelBaseColor);

			AddObservable("_setBaseWidth", ref _setBaseWidth).Value = SetBaseWidth;
			AddObservable("_setBaseLength", ref _setBaseLength).Value = SetBaseLength;
			AddObservable("_setBaseShape", ref _setBaseShape).Value = SetBaseShape;
			AddObservable("_setBaseColor", ref _setBaseColor).Value = SetBaseColor;

			AddObservable("_setNameFromObservable", ref _setNameFromObservable).Value = SetNameFromObservable;
			AddObservable("_setModelType", ref _setModelType).Value = SetModelType;
		}

		protected override void SetObservables()
		{
			Set("parsedCode", M?.parsedCode);
			Set("modelbase", M?.parsedCode.modelbase);
			// The third argument is true only when the last change was raised with the name
			// modelPiecePositions, as ShiftPiecesCommand does.
			SetList("modelPiecePositions", M?.parsedCode.modelPiecePositions, M?.GetChangedName() == "modelPiecePositions");

			// Base fields are copied only when a model is present; with M null, only the Set and
			// SetList calls above run, and they pass null values.
			if (M != null)
			{
				_modelBaseWidth.Value = M.parsedCode.modelbase.width;
				_modelBaseLength.Value = M.parsedCode.modelbase.length;
				_modelBaseColor.Value = M.parsedCode.modelbase.color;
				_modelBaseShape.Value = M.parsedCode.modelbase.shape;
			}

			base.SetObservables();
		}

		private void SetModelType(ModelType modelType)
		{
			M.modelType = modelType;
			M.RaiseChange();
		}

		private void SetNameFromObservable()
		{
			// Reads the string observable named name, so the bound value must be set before this
			// action runs.
			M.name = Get<string>("name");
			M.RaiseChange();
		}

		private void SetBaseWidth(int width)
		{
			Locator.Get<EditModelService>().ExecuteCommand(new SetBaseWidthCommand(M, width));
		}

		private void SetBaseLength(int length)
		{
			Locator.Get<EditModelService>().ExecuteCommand(new SetBaseLengthCommand(M, length));
		}

		private void SetBaseShape(int shape)
		{
			Locator.Get<EditModelService>().ExecuteCommand(new SetBaseShapeCommand(M, shape));
		}

		private void SetBaseColor(uint color)
		{
			Locator.Get<EditModelService>().ExecuteCommand(new SetBaseColorCommand(M, color));
		}
	}
}
