/*
 * Lets the user pick one of their armies to clone a model into. On setup it asks the server for
 * the eligible armies and shows a loading state until the reply arrives, then lists them. Choosing
 * an army fires a trigger for the view and passes that army's id and name to the model's
 * SaveClone.
 */
using Framework.Common;
using Framework.Data;
using Framework.Mvvm;
using Game.Data;
using Game.Popups.EditModel;
using Game.Server;

namespace Game.Popups
{
    public class CloneModelPopup : ViewModel<ISaveClone>
    {
        private Observable<bool> _loading;
        private Observable<bool> _hasWarning;
        private ObservableList<ArmyDataModel> _availableArmies;
        private ObservableAction<ArmyDataModel> _cloneInArmy;
        private ObservableTrigger _cloneTrigger;

        public CloneModelPopup()
        {
            AddObservable("_loading", ref _loading);
            AddObservable("_hasWarning", ref _hasWarning);
            AddObservable("_availableArmies", ref _availableArmies);
            AddObservable("_cloneInArmy", ref _cloneInArmy).Value = CloneInArmy;
            AddObservable("_cloneTrigger", ref _cloneTrigger);
        }
        
        protected override void LocateServiceModel()
        {
            // Loading stays true until OnArmyResponse clears it.
            _loading.Value = true;
            var data = EndPoints.GetRequestBase("event", "getArmiesForClone");
            Locator.Get<IRemoteCaller>().Call<ArmyDataModel[]>(EndPoints.Army, data, OnArmyResponse);
        }
        
        private void OnArmyResponse(ArmyDataModel[] armies)
        {
            _loading.Value = false;
            // A null reply and an empty array both count as having no army to offer.
            _hasWarning.Value = armies == null || armies.Length == 0;
            _availableArmies.Value = armies; 
        }

        private void CloneInArmy(ArmyDataModel armyDataModel)
        {
            _cloneTrigger.Invoke();
            Model.SaveClone(armyDataModel.id, armyDataModel.name);
        }
    }
}
