/*
 * Extends ElementInfoVM with an editable text field. It locks the field when the player may not
 * edit, tracks the text length, looks up the owner's name among the chat service's players and
 * toggles rich-text rendering. Save writes a changed name and info back into the model and, for
 * table elements, tells the multiplayer server.
 */
using Framework.Common.Mvvm;
using Framework.Common;
using Framework.Mvvm;
using Framework.Popups.Message;
using Game.Chat;
using Game.Common.BinaryData;
using Game.Common.Data;
using Game.Languages;
using Game.Multiplayer;
using Game.Server;
using TMPro;
using UnityEngine;

namespace Game.Popups
{
    public class ElementInfoVMBinder : ElementInfoVM
    {
        [SerializeField] private TMP_InputField _text;
        private ObservableAction _save;
        private Observable<string> _username;
        private Observable<int> _textLength;
        private ObservableAction _textChanged;
        private ObservableAction _toggleTextTags;
        private Observable<bool> _hasTags;

        public ElementInfoVMBinder()
        {
            AddObservable("_save", ref _save).Value = Save;
            AddObservable("_username", ref _username);
            AddObservable("_textLength", ref _textLength);
            AddObservable("_textChanged", ref _textChanged).Value = TextChanged;
            AddObservable("_toggleTextTags", ref _toggleTextTags).Value = ToggleTextTags;
            AddObservable("_hasTags", ref _hasTags, true);
        }

        protected override void OnModelChange()
        {
            // The base call must run first, because it sets _editable, which the read-only flag
            // below depends on.
            base.OnModelChange();
            
            _text.readOnly = !_editable.Value;

            // Here the length comes from the model; TextChanged reads it from the live input field
            // instead.
            _textLength.Value = Model == null || string.IsNullOrEmpty(Model.Info) ? 0 : Model.Info.Length;
            
            // On a match the method returns early, so the null assignment below runs only when no
            // player has the owner's id.
            if (Locator.Get<ChatService>().Model?.Players?.Count > 0)
            {
                foreach (PlayerBasicData player in Locator.Get<ChatService>().Model.Players)
                {
                    if (player.id == Model.UserId)
                    {
                        _username.Value = player.username;
                        return;
                    }
                }
            }
            _username.Value = null;
        }

        private void Save()
        {
            // Nothing happens when neither value differs from the model. A change that is only
            // surrounding whitespace still passes this check and saves the trimmed text.
            if (_info.Value != Model.Info || _modelName.Value != Model.Name)
            {
                _info.Value = _info.Value.Trim();
                Model.Info = _info.Value;
                Model.Name = _modelName.Value.Trim();
                (Model as IObservableModel)?.RaiseChange();
                UpdateMultiplayerServer();
            }
        }

        private void UpdateMultiplayerServer()
        {
            ElementBinaryData element = Model as ElementBinaryData;
            IMultiplayerServerService multiplayerServerService = Locator.Get<IMultiplayerServerService>();
            // The message is sent only for ElementBinaryData models the local player may edit, and
            // only while connected, so it carries the values just trimmed into the model.
            if (element != null && _editable.Value && multiplayerServerService.HasConnection())
            {
                multiplayerServerService.SendMessage("ChangeModelInfo", element.uniqueId, element.name, element.info);
            }
        }

        private void TextChanged()
        {
            _textLength.Value = _text.text.Length;
        }

        private void ToggleTextTags()
        {
            _hasTags.Value = !_hasTags.Value;
            _text.richText = _hasTags.Value;
        }
    }
}
