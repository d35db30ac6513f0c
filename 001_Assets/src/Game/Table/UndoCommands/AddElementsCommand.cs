/*
 * Adds a batch of serialized elements to the table and selects them; undoing deletes them locally
 * and tells the multiplayer server which ids to remove. The first Execute only adds locally. Once
 * an Undo has deleted the elements, every later Execute also sends the whole element list to the
 * server so other clients recreate them. Deletion collects the id of each element and of every
 * model held inside a container, takes them out of the table dictionary, destroys them, and sends
 * a single DeleteModels message.
 */
using System.Collections.Generic;
using Framework.Common.Commands;
using Framework.Common.Data;
using Framework.Extensions;
using Game.Common.BinaryData;
using Game.Common.Data;
using Game.Multiplayer;
using static Framework.Common.Locator;

namespace Game.Table.UndoCommands
{
    public class AddElementsCommand : ICommand
    {
        private readonly List<ElementBinaryData> _elements = null;

        /// <summary>
        /// Set by the first deletion; from then on Execute also broadcasts the elements, because
        /// they were removed on the server as well.
        /// </summary>
        bool _wasDeletedOnce = false;
        
        private TableContent _tableContent => Get<TableComponents>().TableContent;

        public AddElementsCommand(List<ElementBinaryData> elements)
        {
            _elements = elements;
        }

        public virtual void Execute()
        {
            Get<TableComponents>().TableContent.AddElements(_elements, selectElements: true);
            if (_wasDeletedOnce)
            {
                var elementsListBinaryData = new ElementsListBinaryData();
                elementsListBinaryData.elements = _elements;
                Get<IMultiplayerServerService>().SendMessage("AddElementsListUndo", elementsListBinaryData.GetBinaryData());
            }
        }

        public virtual void Undo()
        {
            DeleteModelsOnServer(_elements);
        }

        private void DeleteModelsOnServer(IEnumerable<ElementBinaryData> elements)
        {
            var listInts = new ListIntBinaryData();
            listInts.ints = new List<int>();
            foreach (var binaryData in elements)
            {
                listInts.ints.Add(binaryData.uniqueId);
                
                // The id is queued for the server even when the element is missing or already
                // destroyed; only the local removal is skipped.
                if (_tableContent.AllElementsOnTable.TryGetValue(binaryData.uniqueId, out var elementBase) && !elementBase.gameObject.IsDestroyed())
                {
                    if (elementBase.ElementType == ElementType.Container)
                    {
                        // Reads index 0 on each pass and stops only when the container's list is
                        // empty; each child id is added to the same message as its container.
                        while ((elementBase as ModelsBaseContainer).ModelsOnTable.Count > 0)
                        {
                            var modelOnTable = (elementBase as ModelsBaseContainer).ModelsOnTable[0];
                            listInts.ints.Add(modelOnTable.UniqueId);
                                
                            if (_tableContent.AllElementsOnTable.ContainsKey(modelOnTable.UniqueId))
                            {
                                _tableContent.AllElementsOnTable.Remove(modelOnTable.UniqueId);
                            }
                            modelOnTable.Delete();
                        }
                        (elementBase as ModelsBaseContainer).ModelsOnTable.Clear();
                    }

                    if (_tableContent.AllElementsOnTable.ContainsKey(elementBase.UniqueId))
                    {
                        _tableContent.AllElementsOnTable.Remove(elementBase.UniqueId);
                    }

                    elementBase.Delete();
                }
            }

            Get<IMultiplayerServerService>().SendMessage("DeleteModels", listInts.GetBinaryData());
            // Runs after all deletions so the selection is checked against the updated table
            // contents.
            _tableContent.VerifySelectionIsValid();
            _wasDeletedOnce = true;
        }
    }
}
