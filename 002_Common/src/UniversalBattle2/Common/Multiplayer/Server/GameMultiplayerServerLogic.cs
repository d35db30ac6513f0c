using System;
using System.Collections.Generic;
using Common.Data;
using Framework.Common.Data;
using Game.Common.BinaryData;
using Game.Common.Data;

namespace Game.Common.Multiplayer
{
    /// <summary>
    /// Implements all the game server's game logic.
    /// **IMPORTANT (!)** Because Server logic is fully shared between the standalone game server and the per-room game servers
    /// this class MUST NOT contain any state or keep state of anything. Every function that receives a roomData as a parameter
    /// manipulates exclusively *that* RoomData object and only that one. And similarly for all parameters! 
    /// </summary>
    public class GameMultiplayerServerLogic
    {
        public const float DEGREES_TO_RADIANS = 0.0174533f;
        BinaryDataConverterParser _bdc;

        /// <summary>
        /// Instantiates the GameMultiplayerServerLogic object.
        /// </summary>
        /// <param name="bdc">Binary data converter.</param>
        public GameMultiplayerServerLogic(BinaryDataConverterParser bdc) {
            _bdc = bdc;
        }

        public object[] GetDiceRoll(DiceRollsList diceRolls, Random random, int userId, int faces, int amount) {
            // Calculate results
            List<int> results = new List<int>();
            for (int i = 0; i < amount; i++) {
                results.Add(random.Next(0, faces) + 1);
            }
            results.Sort();

            DiceRollData diceRoll = new DiceRollData() { userId = userId, faces = faces, results = results };
            diceRolls.diceRolls.Add(diceRoll);

            return new object[] { userId, faces, amount, string.Join(",", results) };
        }

        public object[] GetDirectionalDiceRoll(Random random, int userId) {
            int degrees = random.Next(0, 360);
            bool hit = random.Next(0, 6) < 2;
            return new object[] { userId, degrees, hit };
        }

        public Position GetModelColumnRowPositionInBase(int column, int row, float width, float length, float rotation, int columns, int rows, float formationSpace) {
            float rad = rotation * GameMultiplayerServerLogic.DEGREES_TO_RADIANS;

            Position pos = new Position(
                (width + formationSpace) * column - (width + formationSpace) * columns * 0.5f + (width / 2f) + formationSpace / 2f,
                (length + formationSpace) * (rows - row) - (length + formationSpace) * rows * 0.5f - (length / 2f) + formationSpace / 2f - formationSpace
            );

            float x = pos.x;
            float y = pos.y;
            pos.x = (float)(Math.Cos(rad) * x - Math.Sin(rad) * y);
            pos.y = (float)(Math.Cos(rad) * y + Math.Sin(rad) * x);

            return pos;
        }

        public Size GetContainerSize(float modelWidth, float modelLength, int columns, int rows, float formationSpace) {
            return new Size((modelWidth + formationSpace) * columns - formationSpace, (modelLength + formationSpace) * rows - formationSpace);
        }

        public ElementsListBinaryData AddModel(RoomData roomData, Dictionary<int, ElementBinaryData> allElementsOnTable, byte[] elementBytes, int columns, int rows, float formationSpace, float rotation, byte[] symbolsBytes) {

            ElementsListBinaryData elementsList = new ElementsListBinaryData();
            elementsList.elements = new List<ElementBinaryData>();

            ElementBinaryData baseElement = _bdc.GetObject<ElementBinaryData>(elementBytes);
            float baseRotationRad = rotation * GameMultiplayerServerLogic.DEGREES_TO_RADIANS;

            int containerUniqueId = 0;

            // If there is more than one model, we create a container
            if (baseElement.ElementType == ElementType.Model && (columns > 1 || rows > 1)) {
                containerUniqueId = ++roomData.autoincrementModelId;

                ElementBinaryData containerElement = _bdc.GetObject<ElementBinaryData>(elementBytes);
                containerElement.uniqueId = containerUniqueId;
                containerElement.ElementType = ElementType.Container;
                containerElement.rotation = rotation;

                Size containerSize = GetContainerSize(containerElement.width, containerElement.length, columns, rows, formationSpace);
                containerElement.width = containerSize.width;
                containerElement.length = containerSize.height;

                containerElement.containerColumns = columns;
                containerElement.containerRows = rows;
                containerElement.containerFormationSpace = formationSpace;

                elementsList.elements.Add(containerElement);

                allElementsOnTable.Add(containerElement.uniqueId, containerElement);
            }

            // We add the bases
            for (int i = 0; i < columns * rows; i++) {
                ElementBinaryData newBase = _bdc.GetObject<ElementBinaryData>(elementBytes);
                newBase.uniqueId = ++roomData.autoincrementModelId;
                newBase.containerUniqueId = containerUniqueId;
                newBase.rotation = rotation;

                Position posInContainer = GetModelColumnRowPositionInBase(i % columns, i / columns, newBase.width, newBase.length, newBase.rotation, columns, rows, formationSpace);
                newBase.x = newBase.x + posInContainer.x;
                newBase.y = newBase.y + posInContainer.y;

                elementsList.elements.Add(newBase);
                allElementsOnTable.Add(newBase.uniqueId, newBase);
            }

            // We add the symbols
            ElementsListBinaryData symbolsList = _bdc.GetObject<ElementsListBinaryData>(symbolsBytes);
            for (int i = 0; i < symbolsList.elements.Count; i++) {
                ElementBinaryData symbol = symbolsList.elements[i];
                symbol.uniqueId = ++roomData.autoincrementModelId;
                symbol.containerUniqueId = containerUniqueId;

                float spacingX = baseElement.width + formationSpace;
                symbol.rotation = rotation;
                symbol.x = spacingX * i - (symbolsList.elements.Count - 1) * spacingX * 0.5f;
                symbol.y = baseElement.length * rows * 0.5f + 25f;

                float sx = symbol.x, sy = symbol.y;
                symbol.x = (float)(Math.Cos(baseRotationRad) * sx - Math.Sin(baseRotationRad) * sy) + baseElement.x;
                symbol.y = (float)(Math.Cos(baseRotationRad) * sy + Math.Sin(baseRotationRad) * sx) + baseElement.y;
                elementsList.elements.Add(symbol);
                allElementsOnTable.Add(symbol.uniqueId, symbol);
            }

            roomData.elements.AddRange(elementsList.elements);

            return elementsList;
        }

        public ElementsListBinaryData AddNewModelToBase(RoomData roomData, Dictionary<int, ElementBinaryData> allElementsOnTable, int baseUniqueId, byte[] elementBytes, float posX, float posY, float rotation) {

            ElementBinaryData newModel = _bdc.GetObject<ElementBinaryData>(elementBytes);
            newModel.uniqueId = ++roomData.autoincrementModelId;
            newModel.containerUniqueId = baseUniqueId;
            newModel.x = posX;
            newModel.y = posY;
            newModel.rotation = rotation;

            allElementsOnTable.Add(newModel.uniqueId, newModel);

            roomData.elements.Add(newModel);

            ElementsListBinaryData elementsList = new ElementsListBinaryData();
            elementsList.elements = new List<ElementBinaryData>();
            elementsList.elements.Add(newModel);
            return elementsList;
        }

        public void AddElementsList(RoomData roomData, Dictionary<int, ElementBinaryData> allElementsOnTable, ElementsListBinaryData elementsList) {

            Dictionary<int, int> containersIdsBinding = new Dictionary<int, int>();

            // First we find all the container ids and we give them new ids
            foreach (ElementBinaryData element in elementsList.elements) {
                if (element.ElementType == ElementType.Container)
                    containersIdsBinding[element.uniqueId] = ++roomData.autoincrementModelId;
            }

            // Then we edit all the elements changing container and model ids
            foreach (ElementBinaryData element in elementsList.elements) {
                if (element.ElementType == ElementType.Container)
                    element.uniqueId = containersIdsBinding[element.uniqueId];
                else {
                    element.uniqueId = ++roomData.autoincrementModelId;
                    if (element.containerUniqueId != 0 && containersIdsBinding.TryGetValue(element.containerUniqueId, out int newContainerId)) {
                        element.containerUniqueId = newContainerId;
                    }
                }
                roomData.elements.Add(element);
                allElementsOnTable[element.uniqueId] = element;
            }
        }

    }
}
