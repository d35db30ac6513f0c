/*
 * Exposes the table map model to bound views: binds its actions to TableMapService and publishes
 * category, loading state, model list, size, lock and rotation. It also places dropped scenery at
 * the drop position, while the service's AddModel uses 0,0.
 */
using Framework.Common;
using Framework.Mvvm;
using Game.Data;
using UnityEngine;

namespace Game.Table
{
    public class TableMapVM : ViewModelService<TableMapModel, TableMapService>, IAddModelAtPosition
    {
        protected override void OnServiceInitialized()
        {
            SetAction<Category>("SetCategory", o => S.SetCategory(o));
            SetAction<ModelDataModel>("AddModel", o => S.AddModel(o));
            SetAction("ToggleLock", () => S.ToggleLock());
            SetAction("ResetMap", () => S.ResetMap());
            SetAction("Save", () => S.Save());
            SetAction<int>("SetWidth", o => S.SetWidth(o));
            SetAction<int>("SetHeight", o => S.SetHeight(o));
            SetAction("ToggleRotation", () => S.ToggleRotation());
        }

        protected override void SetObservables()
        {
            // Fires only on the change that the service's AddModel raises under the
            // MODEL_REQUESTED name.
            SetTrigger("ModelAdded", M?.GetChangedName() == TableMapService.MODEL_REQUESTED);
            Set("Category", M?.Category);
            Set("Loading", M?.Loading);
            SetList("Models", M?.Models);
            Set("Width", M?.Width);
            Set("Height", M?.Height);
            Set("Locked", M?.Locked);
            Set("Rotated", M?.Rotated);
        }

        public void AddModel(ModelDataModel model, Vector2 dropPosition)
        {
            Locator.Get<TableComponents>().TableContent.RequestToAddModels(model, Common.Data.ElementType.Scenic, dropPosition.x, dropPosition.y);
        }
    }
}
