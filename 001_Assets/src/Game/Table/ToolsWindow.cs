/*
 * Lists tool models by category and adds the chosen one to the table. Each category is fetched
 * from the army endpoint once and kept in a static cache shared by all windows, with built-in
 * entries inserted at the front. Picking a category that is already cached only swaps the list.
 * Choosing an entry adds it at the origin and closes the window, while callers with a drop
 * position use the public overload.
 */
using System.Collections.Generic;
using System.Linq;
using Framework.Common;
using Framework.Mvvm;
using Game.Common.Data;
using Game.Data;
using Game.Server;
using UnityEngine;

namespace Game.Table
{
    public class ToolsWindow : ObservableBehaviour, IAddModelAtPosition
    {
        /// <summary>
        /// The numeric values are sent as the id of the getModels request.
        /// </summary>
        private enum Category
        {
            Meters = 18,
            Symbols = 19
        }

        private Observable<Category> _category;
        private ObservableAction<Category> _setCategory;

        private ObservableList<ModelDataModel> _models;
        private ObservableAction<ModelDataModel> _addModel;

        private Observable<bool> _loading;

        private ObservableTrigger _closeWindow;
        
        private TableComponents _tc => Locator.Get<TableComponents>();

        /// <summary>
        /// Static, so a category loaded by one window is reused by every later window.
        /// </summary>
        private static Dictionary<Category, ModelDataModel[]> _modelsCache =
            new Dictionary<Category, ModelDataModel[]>();

        public ToolsWindow()
        {
            AddObservable("_category", ref _category);
            AddObservable("_setCategory", ref _setCategory).Value = SetCategory;

            AddObservable("_models", ref _models);
            AddObservable("_addModel", ref _addModel).Value = AddModel;

            AddObservable("_loading", ref _loading);

            AddObservable("_closeWindow", ref _closeWindow);
        }

        private void Start()
        {
            // Opens on Meters, which is loaded from the server unless it is already cached.
            SetCategory(Category.Meters);
        }

        private void SetCategory(Category category)
        {
            // Reselecting the current category does nothing.
            if (_category.Value == category)
                return;

            if (_modelsCache.ContainsKey(category))
            {
                _category.Value = category;
                _models.Value = _modelsCache[category];
            }
            else
            {
                // For an uncached category, _category changes only once the response arrives, so
                // the previous list stays shown while loading.
                LoadCategoryModel(category);
            }
        }

        private void LoadCategoryModel(Category category)
        {
            var request = EndPoints.GetRequestBase("event", "getModels");
            request.Add("id", (int) category);

            _loading.Value = true;
            Locator.Get<Framework.Data.IRemoteCaller>()
                .Call<ArmyDataModel>(EndPoints.Army, request,
                    (ArmyDataModel armyData) =>
                    {
                        // A null response leaves both the category and the list unchanged;
                        // _loading is cleared either way.
                        if (armyData != null)
                        {
                            var list = armyData.models.ToList();

                            if (category == Category.Meters)
                            {
                                list.Insert(0, new ModelDataModel
                                {
                                    id = LocalConstants.SPECIAL_METER_ID,
                                    name = "Special Meter",
                                });
                            }
                            else
                            {
                                list.Insert(0, new ModelDataModel
                                {
                                    id = LocalConstants.TEXT_ON_TABLE_ID,
                                    name = "Note",
                                    info = "..."
                                });
                                
                                // Both inserts go to index 0, so Symbols lists Timer, then Note,
                                // then the server models; Meters gets only the special meter in
                                // front.
                                list.Insert(0, new ModelDataModel
                                {
                                    id = LocalConstants.TIMER_ON_TABLE_ID,
                                    name = "Timer"
                                });
                            }
                            
                            _modelsCache[category] = list.ToArray();
                            _category.Value = category;
                            _models.Value = _modelsCache[category];
                        }

                        _loading.Value = false;
                    }, null);
        }

        private void AddModel(ModelDataModel model)
        {
            // The model is placed at the origin, then the window closes.
            AddModel(model, Vector2.zero);
            _closeWindow.Invoke();
        }

        /// <summary>
        /// Adds the model as a Tool element at the given position; this is the IAddModelAtPosition
        /// entry point.
        /// </summary>
        public void AddModel(ModelDataModel model, Vector2 dropPosition)
        {
            _tc.TableContent.RequestToAddModels(model, ElementType.Tool, dropPosition.x, dropPosition.y);
        }
    }
}
