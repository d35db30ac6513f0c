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
            SetCategory(Category.Meters);
        }

        private void SetCategory(Category category)
        {
            if (_category.Value == category)
                return;

            if (_modelsCache.ContainsKey(category))
            {
                _category.Value = category;
                _models.Value = _modelsCache[category];
            }
            else
            {
                LoadCategoryModel(category);
            }
        }

        private void LoadCategoryModel(Category category)
        {
            var dic = EndPoints.GetRequestBase("event", "getModels");
            dic.Add("id", (int) category);

            _loading.Value = true;
            Locator.Get<Framework.Data.IRemoteCaller>()
                .Call<ArmyDataModel>(EndPoints.Army, dic,
                    (ArmyDataModel armyData) =>
                    {
                        if (armyData != null)
                        {
                            var list = armyData.models.ToList();

                            if (category == Category.Meters)
                            {
                                list.Insert(0, new ModelDataModel
                                {
                                    id = 27,
                                    name = "Special Meter",
                                });
                            }
                            else
                            {
                                list.Insert(0, new ModelDataModel
                                {
                                    id = 28,
                                    name = "Note",
                                    info = "..."
                                });
                                
                                list.Insert(0, new ModelDataModel
                                {
                                    id = 29,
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
            AddModel(model, Vector2.zero);
            _closeWindow.Invoke();
        }

        public void AddModel(ModelDataModel model, Vector2 dropPosition)
        {
            _tc.TableContent.RequestToAddModels(model, ElementType.Tool, dropPosition.x, dropPosition.y);
        }
    }
}
