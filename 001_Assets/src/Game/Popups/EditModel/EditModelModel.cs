/*
 * Observable state of the model editor: the edited model, its edit permission and undo/redo
 * history, the chosen category and that category's inventory pieces.
 */
using Framework.Common.Commands;
using Framework.Common.Mvvm;
using Framework.Mvvm;
using Game.Data;
using Game.Multiplayer;
using UnityEngine;

namespace Game.Popups.EditModel
{
    public class EditModelModel : ObservableModel
    {
        public ModelDataModel EditingModel { get; set; }
        public bool IsEditable { get; set; }
        public CommandsManager UndoRedoManager { get; } = new CommandsManager();
        public Category Category { get; set; }
        public ModelPieceDataModel[] InventoryModelPieces { get; set; }       
    }
}
