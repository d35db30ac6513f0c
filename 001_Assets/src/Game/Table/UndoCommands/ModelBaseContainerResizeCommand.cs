/*
 * Undoable resize of a model base container that changes its columns, rows and formation spacing
 * and reports the result to the multiplayer server. The constructor snapshots the current size and
 * the positions of the container and its contents. Execute computes a new layout. Undo restores
 * the old size and puts every saved position back. Both paths end in one ResizeBase message
 * carrying the container's size, grid, spacing and the element positions.
 */
using System;
using System.Collections.Generic;
using Common.Data;
using Framework.Common.Commands;
using Framework.Common.Data;
using Game.Common.BinaryData;
using Game.Common.Data;
using UnityEngine;
using static Framework.Common.Locator;
using IMultiplayerServerService = Game.Multiplayer.IMultiplayerServerService;

namespace Game.Table.UndoCommands
{
    public class ModelBaseContainerResizeCommand : ICommand
    {
        private readonly int _uniqueId;
        private readonly int _newColumns;
        private readonly int _newRows;
        private readonly bool _hasFormationSpace;
        private readonly bool _onlyBase;
        private readonly int _oldColumns;
        private readonly int _oldRows;
        private readonly bool _oldHasFormationSpace;

        /// <summary>
        /// Positions captured at construction. Passing null to Set means a new layout must be
        /// computed, and any other value means positions are restored.
        /// </summary>
        private ElementsPositionsListBinaryData _previousPositions = null;

        private Dictionary<int, ElementOnTable> _allElementsOnTable => Get<TableComponents>().TableContent.AllElementsOnTable;

        public ModelBaseContainerResizeCommand(int uniqueId, int newColumns, int newRows, bool hasFormationSpace, bool onlyBase)
        {
            _uniqueId = uniqueId;
            _newColumns = newColumns;
            _newRows = newRows;
            _hasFormationSpace = hasFormationSpace;
            _onlyBase = onlyBase;

            // If the id is not a live container at this point, the old fields stay 0/false and
            // _previousPositions stays null, so Undo takes the same recompute path as Execute.
            if (_allElementsOnTable.TryGetValue(_uniqueId, out var elementBase))
            {
                // The second test uses the container's bool conversion, so a destroyed object is
                // skipped like a missing one.
                if (elementBase is ModelsBaseContainer container && container)
                {
                    _oldColumns = container.Columns;
                    _oldRows = container.Rows;
                    _oldHasFormationSpace = container.FormationSpace > 0f;
                    _previousPositions = GetCurrentPositionsList(container);
                }
            }
        }

        public void Execute() => Set(_newColumns, _newRows, _hasFormationSpace, null, _onlyBase);
        public void Undo() => Set(_oldColumns, _oldRows, _oldHasFormationSpace, _previousPositions, _onlyBase);

        private void Set(int columns, int rows, bool hasFormationSpace, ElementsPositionsListBinaryData previousPositions, bool onlyBase)
        {
            if (_allElementsOnTable.TryGetValue(_uniqueId, out var elementBase))
            {
                if (elementBase is ModelsBaseContainer container && container)
                {
                    ElementsPositionsListBinaryData positions;
                    // Execute path. With onlyBase, only the base is resized, keeping its top-left
                    // corner, and models are not rearranged; otherwise ResizeBase also moves the
                    // models and markers. The resulting positions are then read back for the
                    // message.
                    if (previousPositions == null)
                    {
                        if (onlyBase)
                        {
                            SetContainerSize(container, columns, rows, hasFormationSpace, true);
                        }
                        else
                        {
                            ResizeBase(container, columns, rows, hasFormationSpace);
                        }

                        positions = GetCurrentPositionsList(container);
                    }
                    else
                    {
                        // Undo path: the size is set first and the saved positions are applied
                        // afterwards, so the resize cannot move the restored models again.
                        SetContainerSize(container, columns, rows, hasFormationSpace, onlyBase);
                        positions = previousPositions;
                        SetPositions(positions);
                    }

                    Get<IMultiplayerServerService>().SendMessage("ResizeBase", container.UniqueId, 
                        container.Model.width, container.Model.length, 
                        container.Columns, container.Rows, container.FormationSpace,
                        positions.GetBinaryData()
                    );
                }
            }
        }

        /// <summary>
        /// Lays contents out again after a resize. Tool elements, treated as markers, are moved in
        /// proportion to the base edges, and grid models are renumbered into the new column count.
        /// </summary>
        private void ResizeBase(ModelsBaseContainer mbc, int columns, int rows, bool hasFormationSpace)
        {
            // The column count and base size must be read before SetContainerSize changes them.
            var oldColumns = mbc.Columns;

            var baseSize = new Vector2(mbc.Model.width, mbc.Model.length);

            var modelsInTable = new List<(ModelOnTable element, Vector2Int cr)>();
            var markersInTable = new Dictionary<ModelOnTable, Vector2>();
            foreach (var model in mbc.ModelsOnTable)
            {
                if (model.ElementType == ElementType.Tool)
                {
                    markersInTable[model] = new Vector2(model.Model.x, model.Model.y);
                    continue;
                }

                modelsInTable.Add((model, mbc.GetModelColumnRowInBase(model.Model.x, model.Model.y, model.Model)));
            }

            SetContainerSize(mbc, columns, rows, hasFormationSpace, false);

            foreach (var markerInTable in markersInTable)
            {
                // Rotates the marker's offset by the negative base rotation, so x and y are
                // measured along the base's own width and length.
                var target = Quaternion.Euler(0f, 0f, -mbc.Model.rotation) * 
                             new Vector2(
                                 markerInTable.Value.x - mbc.Model.x,
                                 markerInTable.Value.y - mbc.Model.y);


                var posToSet = new Position();
                var distX = Math.Abs(target.x);
                var halfX = baseSize.x / 2f;
                var halfXNew = mbc.Model.width / 2f;
                // Outside the old half-width, the marker keeps its distance from the edge: old
                // width 100, new 150, offset 60 gives 60 - 50 + 75 = 85. Inside it scales: offset
                // 20 gives 20 / 50 * 75 = 30.
                if (distX > halfX)
                {
                    posToSet.x = distX - halfX + halfXNew;
                    if (target.x < 1f)
                    {
                        posToSet.x *= -1;
                    }
                }
                else
                {
                    posToSet.x = target.x / halfX * halfXNew;
                }
                
                var distY = Math.Abs(target.y);
                var halfY = baseSize.y / 2f;
                var halfYNew = mbc.Model.length / 2f;
                if (distY > halfY)
                {
                    posToSet.y = distY - halfY + halfYNew;
                    if (target.y < 1f)
                    {
                        posToSet.y *= -1;
                    }
                }
                else
                {
                    posToSet.y = target.y / halfY * halfYNew;
                }

                // The mapped offset is rotated back by the base rotation and added to the base
                // centre.
                var pos = Quaternion.Euler(0f, 0f, mbc.Model.rotation) *
                          new Vector2(posToSet.x, posToSet.y);
                markerInTable.Key.Model.x = pos.x + mbc.Model.x;
                markerInTable.Key.Model.y = pos.y + mbc.Model.y;
                markerInTable.Key.Model.rotation = mbc.Model.rotation;
                markerInTable.Key.Model.RaiseChange();
            }
            
            // Sorts by row and then by column, so grid slots are visited in reading order.
            modelsInTable.Sort((a, b) =>
            {
                var crA = a.cr;
                var crB = b.cr;
                if (crA.y > crB.y) return 1;
                if (crA.y < crB.y) return -1;
                if (crA.x < crB.x) return -1;
                if (crA.x > crB.x) return 1;

                return 0;
            });

            var nextColumn = 0;
            var nextRow = 0;

            // Models inside the old columns are given consecutive slots in reading order across
            // oldColumns, which closes gaps. Models at negative columns, or at oldColumns and
            // beyond, keep their cell.
            for (var i = 0; i < modelsInTable.Count; i++)
            {
                var entry = modelsInTable[i];
                if (entry.cr.x < 0) continue;
                if (entry.cr.x >= oldColumns) continue;
                
                entry.cr.x = nextColumn;
                entry.cr.y = nextRow;
                modelsInTable[i] = entry;

                nextColumn++;
                if (nextColumn == oldColumns)
                {
                    nextColumn = 0;
                    nextRow++;
                }
            }
            
            foreach (var (element, cr) in modelsInTable)
            {
                // The slot index is spread over the new column count, which is read after the
                // resize. With 4 old columns, cell (3,0) has index 3; with 2 new columns it
                // becomes row 1, column 1.
                var index = cr.y * oldColumns + cr.x;

                var newCr = Vector2Int.zero;
                newCr.y = index / mbc.Columns;
                if (cr.x >= 0 && cr.x < oldColumns)
                {
                    newCr.x = index % mbc.Columns;
                }
                else
                {
                    // Out-of-grid models keep their row. Those to the right keep their distance
                    // past the last column: with 4 old and 2 new columns, column 5 becomes 3.
                    newCr = new Vector2Int(cr.x, cr.y);
                    if (cr.x >= oldColumns)
                    {
                        newCr.x = cr.x - oldColumns + mbc.Columns;
                    }
                }
                
                var pos = mbc.GetModelColumnRowPositionInBase(newCr.x, newCr.y, element.Model);
                element.Model.x = pos.x;
                element.Model.y = pos.y;
                element.Model.rotation = mbc.Model.rotation;
                element.Model.RaiseChange();
            }
        }

        /// <summary>
        /// The new size is computed from the last main model's width and length through the server
        /// logic's GetContainerSize, with formation spacing either the class constant or 0.
        /// </summary>
        private void SetContainerSize(ModelsBaseContainer mbc, int columns, int rows, bool hasFormationSpace, bool keepTopLeft)
        {
            var mainModel = mbc.GetLastMainModel();
            var formationSpace = hasFormationSpace ? ModelsBaseContainer.FORMATION_SPACE : 0f;
            var newSize = new Game.Common.Multiplayer.GameMultiplayerServerLogic(Get<BinaryDataConverterParser>()).GetContainerSize(mainModel.Model.width, mainModel.Model.length, columns, rows, formationSpace);
            mbc.SetSize(columns, rows, formationSpace, newSize.width, newSize.height, keepTopLeft);
        }

        /// <summary>
        /// The container's own position is listed first, followed by every non-null content
        /// element, tools included.
        /// </summary>
        private ElementsPositionsListBinaryData GetCurrentPositionsList(ModelsBaseContainer mbc)
        {
            var binaryData = new ElementsPositionsListBinaryData();
            binaryData.elements = new List<ElementPositionBinaryData>();
            binaryData.elements.Add(new ElementPositionBinaryData
            {
                uniqueId = mbc.UniqueId,
                x = mbc.Model.x,
                y = mbc.Model.y,
                rotation = mbc.Model.rotation
            });
            for (var i = 0; i < mbc.ModelsOnTable.Count; i++)
            {
                if (mbc.ModelsOnTable[i] != null)
                {
                    binaryData.elements.Add(new ElementPositionBinaryData
                    {
                        uniqueId = mbc.ModelsOnTable[i].UniqueId,
                        x = mbc.ModelsOnTable[i].Model.x,
                        y = mbc.ModelsOnTable[i].Model.y,
                        rotation = mbc.ModelsOnTable[i].Model.rotation
                    });
                }
            }

            return binaryData;
        }

        private void SetPositions(ElementsPositionsListBinaryData positions)
        {
            foreach (var position in positions.elements)
            {
                // Ids that are no longer on the table are skipped.
                if (!_allElementsOnTable.TryGetValue(position.uniqueId, out var element)) continue;
                element.Model.x = position.x;
                element.Model.y = position.y;
                element.Model.rotation = position.rotation;
                element.Model.RaiseChange();
            }
        }
    }
}
