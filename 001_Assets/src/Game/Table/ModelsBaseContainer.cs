/*
 * A base that holds ModelOnTable children in a grid of Columns by Rows with FormationSpace gaps,
 * all stored on the container's element data. SetSize writes the grid and size, and can move the
 * centre so the top-left corner stays put. OnModelChange scales the plain base and places the
 * tongue. GetModelColumnRowInBase and GetModelColumnRowPositionInBase convert between table
 * positions and cells in the container's rotated frame, using the main model's size as the cell
 * size. AddLastModel and RemoveLastModel act on the model picked by GetLastMainModel: adding goes
 * through a server message, removing through a delete command.
 */
using System.Collections.Generic;
using Common.Data;
using Framework.Common;
using Framework.Common.Data;
using Framework.Extensions;
using Game.Common.BinaryData;
using Game.Common.Data;
using Game.Common.Multiplayer;
using Game.Multiplayer;
using UnityEngine;

namespace Game.Table
{
    public class ModelsBaseContainer : ElementOnTable
    {
        public const float FORMATION_SPACE = 12.5f;

        [SerializeField] private GameObject _plainBase;
        [SerializeField] private GameObject _tongueBase;

        private bool _isSelected = false;

        private ElementBinaryData _mainModelElementBinaryData;
        private GameMultiplayerServerLogic _gameMultiplayerServerLogic;

        public int Columns => Model.containerColumns;
        public int Rows => Model.containerRows;
        public float FormationSpace => Model.containerFormationSpace;

        public void Initialize(ElementBinaryData element)
        {
            this.gameObject.SetActive(true);

            this.Model = element;
            // With keepTopLeft false, this only copies the element's own values back and raises a
            // change.
            SetSize(element.containerColumns, element.containerRows, element.containerFormationSpace, element.width, element.length, false);
        }

        protected override void OnModelChange()
        {
            // Rescales only when the scale differs from width and length. The tongue moves to the
            // bottom edge; for example, length 40 puts it at local y -20.
            if (_plainBase.transform.localScale.x != Model.width ||
                _plainBase.transform.localScale.y != Model.length)
            {
                _plainBase.transform.localScale = new Vector3(Model.width, Model.length, 1);
                _tongueBase.transform.SetY(-_plainBase.transform.GetScaleY() / 2f);
            }
            base.OnModelChange();
        }

        public void SetSize(int columns, int rows, float formationSpace, float containerWidth, float containerLength, bool keepTopLeft)
        {
            Model.containerColumns = columns;
            Model.containerRows = rows;
            Model.containerFormationSpace = formationSpace;

            // Shifts the centre by half the size change, rotated into table space. With rotation
            // 0, shrinking width from 100 to 60 moves x left by 20, so the left edge stays at the
            // old centre minus 50. y rises by the same rule, so the top edge stays too.
            if (keepTopLeft)
            {
                var angle = -Model.rotation * Mathf.Deg2Rad;
                var x = (Model.width - containerWidth) / 2;
                var y = (Model.length - containerLength) / 2;

                var newX = Mathf.Cos(angle) * x - Mathf.Sin(angle) * y;
                var newY = Mathf.Cos(angle) * y + Mathf.Sin(angle) * x;

                Model.x -= newX;
                Model.y += newY;
            }

            Model.width = containerWidth;
            Model.length = containerLength;
            Model.RaiseChange();
        }

        public void Selected(bool selected)
        {
            _isSelected = selected;
            // A selected base shows its tongue at double scale.
            _tongueBase.transform.SetScale(selected ? 2 : 1);
        }

        public void AddLastModel()
        {
            ModelOnTable lastMainModel = GetLastMainModel();
            if (lastMainModel)
            {
                var rotation = Model.rotation;
                Vector2Int modelColumnRow = GetModelColumnRowInBase(lastMainModel.Model.x, lastMainModel.Model.y, lastMainModel.Model);
                // Steps to the next cell in reading order. For example, with 3 columns the cell
                // after (2,0) is (0,1).
                if (modelColumnRow.x < Columns - 1)
                {
                    modelColumnRow.x++;
                }
                else
                {
                    modelColumnRow.x = 0;
                    modelColumnRow.y++;
                }

                Position position = GetModelColumnRowPositionInBase(modelColumnRow.x, modelColumnRow.y, lastMainModel.Model);

                if (lastMainModel != null)
                {
                    // Sends the container id, the last model's data as the template, the new
                    // cell's table position and the container's rotation.
                    Locator.Get<IMultiplayerServerService>().SendMessage("AddNewModelToBase", UniqueId, lastMainModel.Model.GetBinaryData()
                        ,
                        position.x, position.y, rotation);
                }
            }
        }

        public void RemoveLastModel()
        {
            ModelOnTable lastMainModel = GetLastMainModel();
            if (lastMainModel != null)
            {
                var elements = new List<ElementBinaryData>() { lastMainModel.Model };
                // The delete runs as a command on the table's undo/redo stack.
                Locator.Get<TableComponents>().TableCommandsUndoRedo.ExecuteCommand(new UndoCommands.DeleteElementsCommand(elements));
            }
        }

        public ModelOnTable GetLastMainModel()
        {
            ModelOnTable lastMainModel = null;
            Vector2 lastMainModelPosition = Vector2.zero;
            foreach (var element in ModelsOnTable)
            {
                if (element.ElementType == ElementType.Model)
                {
                    // Rotates each offset from the container centre by the negative rotation, into
                    // the container's own frame.
                    Vector2 position = Quaternion.Euler(0, 0, -Model.rotation) * new Vector2(element.Model.x - Model.x,
                                           element.Model.y - Model.y);

                    if (lastMainModel == null)
                    {
                        lastMainModel = element;
                        lastMainModelPosition = position;
                    }
                    else
                    {
                        // A candidate replaces the current pick if it sits a row lower, meaning
                        // its y is below the current y by more than 0.65 of the current model's
                        // length. It also wins if it is in the same row band and further right.
                        // Lower rows are favoured first, then larger x. The result is null when
                        // there is no Model child.
                        if (position.y < lastMainModelPosition.y - lastMainModel.Model.length * 0.65f)
                        {
                            lastMainModel = element;
                            lastMainModelPosition = position;
                        }
                        else if (position.y < lastMainModelPosition.y + lastMainModel.Model.length * 0.65f &&
                                 position.x > lastMainModelPosition.x)
                        {
                            lastMainModel = element;
                            lastMainModelPosition = position;
                        }
                    }
                }
            }

            return lastMainModel;
        }

        private Vector2 GetMainModelSize()
        {
            if (_mainModelElementBinaryData == null)
            {
                // Keeps the first model found and reads its width and length on each call. With no
                // model, the cell size is 50×50.
                _mainModelElementBinaryData = GetLastMainModel()?.Model;
            }

            if (_mainModelElementBinaryData != null)
            {
                return new Vector2(_mainModelElementBinaryData.width, _mainModelElementBinaryData.length);
            }

            return new Vector2(50, 50);
        }

        public override void Delete()
        {
            if (ModelsOnTable != null)
            {
                foreach (ModelOnTable modelOnTable in ModelsOnTable)
                {
                    // Destroys each child's GameObject and empties the list before the container
                    // itself is deleted.
                    Destroy(modelOnTable.gameObject);
                }

                ModelsOnTable.Clear();
            }

            base.Delete();
        }

        public List<ModelOnTable> ModelsOnTable { get; } = new List<ModelOnTable>();

        public void AddModel(ModelOnTable modelOnTable)
        {
            this.ModelsOnTable.Add(modelOnTable);
        }

        public void RemoveModel(ModelOnTable modelOnTable)
        {
            this.ModelsOnTable.Remove(modelOnTable);
        }

        public Vector2Int GetModelColumnRowInBase(float x, float y, ElementBinaryData element)
        {
            var mainModelSize = GetMainModelSize();
            // Offsets a differently sized element by half the size difference, right and down, so
            // its top-left corner lines up with a main-model cell.
            var diff = new Vector2((element.width - mainModelSize.x) * 0.5f, -((element.length - mainModelSize.y) * 0.5f));
            x -= Model.x + diff.x;
            y -= Model.y + diff.y;

            var angle = -Model.rotation * Mathf.Deg2Rad;
            var offsetX = x;
            var offsetY = y;
            x = Mathf.Cos(angle) * offsetX - Mathf.Sin(angle) * offsetY;
            y = Mathf.Cos(angle) * offsetY + Mathf.Sin(angle) * offsetX;

            // Cells are centred on the container. For example, width 50, space 10 and 3 columns
            // give (70 + x) / 60, so x of -60, 0 and 60 round to columns 0, 1 and 2.
            int column = Mathf.RoundToInt((FormationSpace + (mainModelSize.x + FormationSpace) * Columns * 0.5f - mainModelSize.x / 2f -
                                           FormationSpace / 2f + x) / (mainModelSize.x + FormationSpace));
            // Row 0 is the top. For example, length 50, space 10 and 2 rows give (90 - y) / 60 -
            // 1, so y 30 is row 0 and y -30 is row 1.
            int row = Mathf.RoundToInt((FormationSpace + (mainModelSize.y + FormationSpace) * Rows * 0.5f + mainModelSize.y / 2f -
                                        FormationSpace / 2f - y) / (mainModelSize.y + FormationSpace)) - 1;

            return new Vector2Int(column, row);
        }

        public Position GetModelColumnRowPositionInBase(int column, int row, ElementBinaryData element)
        {
            var mainModelSize = GetMainModelSize();

            if (_gameMultiplayerServerLogic == null)
            {
                // Created on first use and reused on later calls.
                _gameMultiplayerServerLogic = new GameMultiplayerServerLogic(Locator.Get<BinaryDataConverterParser>());
            }

            Position position = _gameMultiplayerServerLogic.GetModelColumnRowPositionInBase(column, row, mainModelSize.x, mainModelSize.y,
                Model.rotation, Columns, Rows, FormationSpace);
            position.x += Model.x;
            position.y += Model.y;

            // Adds the same size offset that GetModelColumnRowInBase subtracts.
            global::Common.Data.Size diff = new global::Common.Data.Size((element.width - mainModelSize.x) * 0.5f, -((element.length - mainModelSize.y) * 0.5f));

            return new Position(position.x + diff.width, position.y + diff.height);
        }
    }
}
