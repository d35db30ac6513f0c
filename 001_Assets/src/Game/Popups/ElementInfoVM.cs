/*
 * Exposes an element's name, info text and owner id to the view, along with whether the local
 * player may edit it, and recomputes all of them each time the model changes. The fields are
 * protected so that ElementInfoVMBinder can read and edit them.
 */
using Framework.Common;
using Framework.Mvvm;
using Game.Common.Data;
using Game.Data;
using UnityEngine;

namespace Game.Popups
{
    public class ElementInfoVM : ViewModel<IElementInfo>
    {
        protected Observable<bool> _editable;
        private Observable<bool> _hasInfo;
        protected Observable<string> _info;
        protected Observable<string> _modelName;
        private Observable<int> _userId;

        public ElementInfoVM()
        {
            AddObservable("_editable", ref _editable);
            AddObservable("_hasInfo", ref _hasInfo);
            AddObservable("_info", ref _info);
            AddObservable("_modelName", ref _modelName);
            AddObservable("_userId", ref _userId);
        }
        
        protected override void OnModelChange()
        {
            _editable.Value = Model.IsEditableByPlayer(Locator.Get<IDataService>().PlayerBasicData);
            _info.Value = Model.Info;
            // Null and empty info both count as having no info.
            _hasInfo.Value = !string.IsNullOrEmpty(Model.Info);
            _modelName.Value = Model.Name;
            _userId.Value = Model.UserId;
        }
    }
}
