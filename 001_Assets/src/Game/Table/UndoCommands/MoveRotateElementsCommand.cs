/*
 * Records an undoable move and/or rotation of a group of table elements. It is built with the
 * starting positions and a pivot. While a drag runs, one of the AddToOriginal methods is called
 * repeatedly; each recomputes a second, summed list from the start positions plus the current
 * offset and applies it to the live element models. Execute reapplies the summed list and Undo the
 * start list, and both push the list to the multiplayer server and may log the move to chat.
 * Execute needs a summed list, so an AddToOriginal call or SetPositionsListSummed must come first.
 */
using System;
using Framework.Common;
using Framework.Common.Commands;
using Framework.Common.Data;
using Framework.Extensions;
using Game.Chat;
using Game.Common.BinaryData;
using Game.Common.Data;
using Game.Data;
using Game.Multiplayer;
using UnityEngine;

namespace Game.Table.UndoCommands
{
    public class MoveRotateElementsCommand : ICommand
    {
        /// <summary>
        /// Positions before the move. Undo reapplies these, and every AddToOriginal call offsets
        /// from them.
        /// </summary>
        private ElementsPositionsListBinaryData _elementsPositionsList;
        /// <summary>
        /// Positions after the move, index-aligned with _elementsPositionsList. It is filled lazily
        /// by the AddToOriginal methods or set directly by SetPositionsListSummed.
        /// </summary>
        private ElementsPositionsListBinaryData _elementsPositionsListSummed;
        /// <summary>
        /// Travel of the first element in pixels; it is converted to inches before being sent with
        /// every server update and chat log.
        /// </summary>
        private float _movementDistance;
        private float _movementRotation;
        /// <summary>
        /// Pivot for rotations; it defaults to the origin when not given.
        /// </summary>
        private Vector2 _center;

        /// <summary>
        /// Looked up on every use rather than stored.
        /// </summary>
        private TableContent _tableContent => Locator.Get<TableComponents>().TableContent;
        
        public MoveRotateElementsCommand(ElementsPositionsListBinaryData elementsPositionsList, Vector2 center = default(Vector2))
        {
            _elementsPositionsList = elementsPositionsList;
            _center = center;
        }

        public void Execute()
        {
            SetElements(_elementsPositionsListSummed);
            
            UpdateElementsPositionsOnServer(_elementsPositionsListSummed, _movementDistance, _movementRotation);
        }

        public void Undo()
        {
            SetElements(_elementsPositionsList);
            
            UpdateElementsPositionsOnServer(_elementsPositionsList, _movementDistance, _movementRotation);
        }
        
        /// <summary>
        /// Replaces the summed list that Execute applies.
        /// </summary>
        public void SetPositionsListSummed(ElementsPositionsListBinaryData elementsPositionsList)
        {
            _elementsPositionsListSummed = elementsPositionsList;
        }
        
        private void UpdateElementsPositionsOnServer(ElementsPositionsListBinaryData positions, float movementDistance, float movementRotation)
        {
            // Converts pixels to inches rounded to one decimal. For example, if the distance
            // divided by INCH_TO_PIXEL is 2.46, the value sent is 2.5.
            float movementDistanceInInches = (float) Math.Round(movementDistance / LocalConstants.INCH_TO_PIXEL, 1);
            
            // Only the first element's type decides whether a chat line is logged. Nothing is sent
            // when the list is empty or that element is no longer on the table.
            if (positions.elements.Count > 0 && _tableContent.AllElementsOnTable.TryGetValue(positions.elements[0].uniqueId, out ElementOnTable element))
            {
                IDataService dataService = Locator.Get<IDataService>();
                switch (element.ElementType)
                {
                    case ElementType.Container:
                    case ElementType.Model:
                        Locator.Get<ChatService>().LogMovingElement(dataService.UserData.id, movementDistanceInInches, movementRotation, element.Model.name);
                        break;
                }
                // Sent for every element type, after the optional log, with the local user's id
                // and the positions as binary data.
                Locator.Get<IMultiplayerServerService>().SendMessage("MoveElements", dataService.UserData.id, positions.GetBinaryData(), movementDistanceInInches, movementRotation);
            }
        }

        /// <summary>
        /// Elements removed from the table since the move are skipped.
        /// </summary>
        private void SetElements(ElementsPositionsListBinaryData positions)
        {
            for (int i = 0; i < positions.elements.Count; i++)
            {
                ElementPositionBinaryData element = positions.elements[i];
                if (_tableContent.AllElementsOnTable.TryGetValue(element.uniqueId, out ElementOnTable elementOnTable))
                {
                    SetElementPositionRotation(elementOnTable.Model, element);
                }
            }
        }

        public void AddToOriginalPosition(float x, float y, bool snap)
        {
            if (_elementsPositionsList != null)
            {
                // Built on first use from the original list's binary data and kept for later
                // calls.
                if (_elementsPositionsListSummed == null)
                {
                    _elementsPositionsListSummed = _elementsPositionsList.GetBinaryData().GetObject<ElementsPositionsListBinaryData>();
                }
                
                for (int i = 0; i < _elementsPositionsList.elements.Count; i++)
                {
                    ElementPositionBinaryData element = _elementsPositionsList.elements[i];
                    ElementPositionBinaryData summedElement = _elementsPositionsListSummed.elements[i];
                    if (_tableContent.AllElementsOnTable.TryGetValue(element.uniqueId, out ElementOnTable elementOnTable))
                    {
                        // Offsets always start from the original, not from the last result:
                        // calling with (5, 0) and then (7, 0) leaves x at original + 7.
                        summedElement.x = element.x + x;
                        summedElement.y = element.y + y;
                        // Snapping applies only when moving a single model that belongs to a base.
                        // It replaces x, y and rotation with a base cell's position and the base's
                        // rotation.
                        if (snap && _elementsPositionsList.elements.Count == 1 
                            && elementOnTable.ElementType == ElementType.Model && (elementOnTable as ModelOnTable).ModelsBaseContainerLink != null)
                        {
                            SnapPositionToBase(elementOnTable.Model, (elementOnTable as ModelOnTable).ModelsBaseContainerLink, summedElement);
                        }
                        SetElementPositionRotation(elementOnTable.Model, summedElement);
                        // Distance and rotation come from the first element; for example, moving
                        // it from (0, 0) to (3, 4) gives 5. They are not updated if that element
                        // is not on the table.
                        if (i == 0)
                        {
                            _movementDistance = (new Vector2(summedElement.x, summedElement.y) - new Vector2(element.x, element.y)).magnitude;
                            _movementRotation = summedElement.rotation - element.rotation;
                        }
                    }
                }
            }
        }
        
        public void AddToOriginalRotation(float rotation)
        {
            Quaternion rotationQuaternion = Quaternion.Euler(0f, 0f, rotation);
            
            if (_elementsPositionsList != null)
            {
                if (_elementsPositionsListSummed == null)
                {
                    _elementsPositionsListSummed = _elementsPositionsList.GetBinaryData().GetObject<ElementsPositionsListBinaryData>();
                }
                
                for (int i = 0; i < _elementsPositionsList.elements.Count; i++)
                {
                    ElementPositionBinaryData element = _elementsPositionsList.elements[i];
                    ElementPositionBinaryData newElement = _elementsPositionsListSummed.elements[i];
                    if (_tableContent.AllElementsOnTable.TryGetValue(element.uniqueId, out ElementOnTable elementOnTable))
                    {
                        // Rotates the original point about _center: shift to the pivot, rotate
                        // around the z axis, then shift back. For example, with center (0, 0) a 90
                        // degree turn takes (1, 0) to (0, 1).
                        Vector2 position = new Vector2(element.x, element.y);
                        position.x -= _center.x;
                        position.y -= _center.y;
                        position = rotationQuaternion * position;
                        position.x += _center.x;
                        position.y += _center.y;

                        newElement.x = position.x;
                        newElement.y = position.y;
                        
                        // Meter and timer elements are carried around the pivot without their
                        // rotation field being changed.
                        if (elementOnTable.ModelId != LocalConstants.SPECIAL_METER_ID && elementOnTable.ModelId != LocalConstants.TIMER_ON_TABLE_ID)
                        {
                            // Adding 360 before the modulo keeps the angle between 0 and 360 for
                            // any turn under a full circle in either direction. For example, 350 +
                            // 20 gives 10, and 10 - 30 gives 340.
                            newElement.rotation = (element.rotation + rotation + 360) % 360;
                        }

                        SetElementPositionRotation(elementOnTable.Model, newElement);
                        if (i == 0)
                        {
                            float movDist = (new Vector2(newElement.x, newElement.y) - new Vector2(element.x, element.y)).magnitude;
                            // When the element has moved, the straight-line distance is replaced
                            // by MathExtensions.ArcDistanceFromOrigin for the angle and the model
                            // width. An element sitting on the pivot keeps its near-zero distance.
                            if (movDist > 0.001f)
                            {
                                movDist = MathExtensions.ArcDistanceFromOrigin(rotation, elementOnTable.Model.width);
                            }
                            _movementDistance = movDist;
                            _movementRotation = newElement.rotation - element.rotation;
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Rotates about _center first, then translates, then snaps, so a snap overrides both the
        /// rotated position and the rotation.
        /// </summary>
        public void AddToOriginalPositionAndRotation(float x, float y, float rotation, bool snap)
        {
            Quaternion rotationQuaternion = Quaternion.Euler(0f, 0f, rotation);
            if (_elementsPositionsList != null)
            {
                if (_elementsPositionsListSummed == null)
                {
                    _elementsPositionsListSummed = _elementsPositionsList.GetBinaryData().GetObject<ElementsPositionsListBinaryData>();
                }
                
                for (int i = 0; i < _elementsPositionsList.elements.Count; i++)
                {
                    ElementPositionBinaryData element = _elementsPositionsList.elements[i];
                    ElementPositionBinaryData newElement = _elementsPositionsListSummed.elements[i];
                    if (_tableContent.AllElementsOnTable.TryGetValue(element.uniqueId, out ElementOnTable elementOnTable))
                    {
                        Vector2 position = new Vector2(element.x, element.y);
                        position.x -= _center.x;
                        position.y -= _center.y;
                        position = rotationQuaternion * position;
                        position.x += _center.x;
                        position.y += _center.y;
                        
                        newElement.x = position.x;
                        newElement.y = position.y;
                        if (elementOnTable.ModelId != LocalConstants.SPECIAL_METER_ID && elementOnTable.ModelId != LocalConstants.TIMER_ON_TABLE_ID)
                        {
                            newElement.rotation = (element.rotation + rotation + 360f) % 360f;
                        }
                        
                        // Translation is added after rotation, so the offset itself is not turned
                        // by the rotation.
                        newElement.x += x;
                        newElement.y += y;

                        if (snap && _elementsPositionsList.elements.Count == 1 
                            && elementOnTable.ElementType == ElementType.Model && (elementOnTable as ModelOnTable).ModelsBaseContainerLink != null)
                        {
                            SnapPositionToBase(elementOnTable.Model, (elementOnTable as ModelOnTable).ModelsBaseContainerLink, newElement);
                        }
                        
                        SetElementPositionRotation(elementOnTable.Model, newElement);
                        if (i == 0)
                        {
                            // Here the distance is the straight line from the original point to
                            // the final one, with no arc replacement.
                            _movementDistance = (new Vector2(newElement.x, newElement.y) - new Vector2(element.x, element.y)).magnitude;
                            _movementRotation = newElement.rotation - element.rotation;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes the result into the live model and raises its change so listeners see the new
        /// pose.
        /// </summary>
        private void SetElementPositionRotation(ElementBinaryData element, ElementPositionBinaryData positionRotation)
        {
            element.x = positionRotation.x;
            element.y = positionRotation.y;
            element.rotation = positionRotation.rotation;
            element.RaiseChange();
        }

        /// <summary>
        /// Maps the proposed point to a column and row of the base, then takes that cell's position
        /// and the base model's rotation.
        /// </summary>
        private void SnapPositionToBase(ElementBinaryData element, ModelsBaseContainer baseContainer, ElementPositionBinaryData posRot)
        {
            Vector2Int colRow = baseContainer.GetModelColumnRowInBase(posRot.x, posRot.y, element);
            global::Common.Data.Position positionInBase = baseContainer.GetModelColumnRowPositionInBase(colRow.x, colRow.y, element);
            posRot.x = positionInBase.x;
            posRot.y = positionInBase.y;
            posRot.rotation = baseContainer.Model.rotation;
        }
        
    }
}
