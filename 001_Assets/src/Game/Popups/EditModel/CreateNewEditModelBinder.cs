/*
 * Unity behaviour that opens the model editor popup for a new model. In Start it prepares an empty
 * ModelDataModel stamped with the current user's id, and it keeps that model's army_id in step
 * with the bound observer. When the exposed action fires, it either pushes the popup with that
 * model or, if the army cannot take another model, delivers a localized limit message.
 */
using Framework.Assets;
using Framework.Common;
using Framework.Mvvm;
using Framework.Popups;
using Framework.Popups.Message;
using Game.Data;
using Game.Languages;
using Game.Popups.EditArmy;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Popups.EditModel
{
    public class CreateNewEditModelBinder : ObservableBehaviour
    {                        
        [SerializeField]
        [Observes(typeof(int))]
        private Observer _armyId;

        [SerializeField]
        private AssetSource _popupAssetSource;
        private ObservableAction _openModelEditor;
        private ModelDataModel _modelDataModel;
        
        public CreateNewEditModelBinder()
        {
            // Registered in the constructor under the same string name as the field, so a bound
            // view invoking it runs OpenModelEditor.
            AddObservable("_openModelEditor", ref _openModelEditor).Value = OpenModelEditor;
        }

        void Start()
        {            
            _modelDataModel = new ModelDataModel();
            _modelDataModel.user_id = Locator.Get<IDataService>().UserData.id;
            _armyId.AddListener<int>(OnChange);
        }
        private void OnChange(int id)
        {            
            _modelDataModel.army_id = id;            
        }

        private void OpenModelEditor()
        {
            if (Locator.Get<ArmiesService>().Model.CanAddModel)
            {
                // The same _modelDataModel instance is handed over on every open, carrying the
                // latest army_id set by OnChange.
                Locator.Get<IPopupsStackService>().AddPopup(_popupAssetSource, _modelDataModel);
            }
            else
            {
                Locator.Get<MessagePromptDeliveryService>().Deliver(Words.TOO_MANY_MODELS.Localize());
            }
        }
        private void OnDestroy()
        {
            _armyId.Dispose();
        }
    }
}
