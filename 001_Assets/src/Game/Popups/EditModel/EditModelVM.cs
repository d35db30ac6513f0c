/*
 * Exposes the editor service to views. Named actions forward to EditModelService, and
 * SetObservables publishes the model's fields plus undo/redo availability read from the command
 * manager.
 */
using Framework.Assets;
using Framework.Common;
using Framework.Data;
using Framework.Mvvm;

namespace Game.Popups.EditModel
{
    public class EditModelVM : ViewModelService<EditModelModel,EditModelService>
    {        
        protected override void OnServiceInitialized()
        {
            SetAction("SetCategory", (Category category) => S.SetCategory(category));
            SetAction("SetEditingModel", (Game.Data.ModelDataModel model) => S.SetEditingModel(model));
            SetAction("AddPieceToModel", (int pieceId) => S.AddPieceToModel(pieceId));
            SetAction("Undo", () => S.Undo());
            SetAction("Redo", () => S.Redo());
        }
        protected override void SetObservables()
        {
            // Null-conditional reads publish null values while M is not set.
            Set("EditingModel", M?.EditingModel);
            Set("IsEditable", M?.IsEditable);
            Set("Category", M?.Category);
            SetList("InventoryModelPieces", M?.InventoryModelPieces);
            // CanUndo and CanRedo are recomputed on every refresh, and CanRedo maps to the
            // manager's CanExecute.
            Set("CanUndo", M?.UndoRedoManager.CanUndo());
            Set("CanRedo", M?.UndoRedoManager.CanExecute());
        }        
    }
}
