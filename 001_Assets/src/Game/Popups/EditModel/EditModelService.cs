/*
 * Mutates EditModelModel for the editor and raises a change after each step so bound views
 * refresh. Edits go through ExecuteCommand, which records each command in the undo/redo manager
 * before running it. Switching the edited model clears that history. Inventory pieces are filtered
 * from game data by the chosen category.
 */
using Framework.Assets;
using Framework.Common;
using Framework.Data;
using Framework.Mvvm;
using Game.Common.Data;
using Game.Data;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Popups.EditModel
{
    public class EditModelService : ModelService<EditModelModel>
    {
        private IDataService _dataService => Locator.Get<IDataService>();

        public void SetEditingModel(ModelDataModel model)
        {
            Model.UndoRedoManager.Clear();            
            Model.EditingModel = model;
            // Editable only when the model belongs to the current user; a null model compares as
            // not editable.
            Model.IsEditable = model?.user_id == _dataService.UserData.id;                        
            Model.RaiseChange();
        }
        public void SetCategory(Category category)
        {
            // Refetches when no pieces are loaded yet, even if the category is unchanged, so the
            // first call always fills the list.
            if (Model.InventoryModelPieces == null || Model.Category != category)
            {
                Model.Category = category;
                FetchModelPieces();
                Model.RaiseChange();
            }
        }
        private void FetchModelPieces()
        {
            List<ModelPieceDataModel> pieces = new List<ModelPieceDataModel>();
            foreach (var piece in _dataService.GameData.model_pieces)
            {                
                // Compares the enum's name, lower-cased, with each piece's category string.
                if (piece.category == Model.Category.ToString().ToLowerInvariant())                
                    pieces.Add(piece);                
            }
            Model.InventoryModelPieces = pieces.ToArray();
        }

        public void AddPieceToModel(int id)
        {            
            ExecuteCommand(new Commands.AddPieceCommand(Model.EditingModel, id));
        }

        public void ExecuteCommand(Framework.Common.Commands.ICommand command)
        {                        
            Model.UndoRedoManager.Add(command);
            command.Execute();
            Model.RaiseChange();
            
        }
        public void Undo()
        {
            Model.UndoRedoManager.Undo();
            Model.RaiseChange();
        }
        public void Redo()
        {
            // Redo re-executes the next command through the manager's Execute.
            Model.UndoRedoManager.Execute();
            Model.RaiseChange();
        }
    }
}
