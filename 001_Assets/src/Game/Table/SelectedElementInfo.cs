/*
 * Publishes the selected element's name, rotation, raw and parsed info, editability and owner name
 * for the UI. It also publishes a quick-info flag stored in PlayerPrefsProxy. OnChange runs for
 * every element the observer reports, except the special meter and timer ids. The parsed info
 * comes from InfoStats, with its placeholder replaced by the stats for the element's current
 * wounds.
 */
using Framework.Common;
using Framework.Data;
using Framework.Mvvm;
using Game.Chat;
using Game.Common.BinaryData;
using Game.Common.Data;
using Game.Data;
using UnityEngine;

namespace Game.Table
{
    public class SelectedElementInfo : ObservableBehaviour
    {
        private const string DisplayQuickInfo = "DisplayQuickInfo";

        [Observes(typeof(ElementBinaryData))]
        [SerializeField]
        private Observer _element;

        private Observable<bool> _isModelSelected;
        private Observable<string> _selectedModelName;
        private Observable<string> _selectedModelInfo;
        private Observable<string> _selectedModelInfoParsed;
        private Observable<string> _username;
        private Observable<int> _selectedModelRotation;
        private Observable<bool> _selectedModelHasInfo;
        private Observable<bool> _isInfoEditable;
        private Observable<bool> _displayQuickInfo;
        private Observable<bool> _displayUsername;
        private ObservableAction _toggleQuickInfo;

        public SelectedElementInfo()
        {
            AddObservablesWithReflections();
        }

        private void Start()
        {
            _element.AddListener<ElementBinaryData>(OnChange);
            // Quick info is shown by default when no preference is stored.
            _displayQuickInfo.Value = PlayerPrefsProxy.GetBool(DisplayQuickInfo, true);
            _toggleQuickInfo.Value = ToggleQuickInfo;
        }

        private void ToggleQuickInfo()
        {
            _displayQuickInfo.Value = !_displayQuickInfo.Value;
            PlayerPrefsProxy.SetBool(DisplayQuickInfo, _displayQuickInfo.Value);
        }

        private void OnChange(ElementBinaryData element)
        {
            if (element != null && element.modelId != LocalConstants.SPECIAL_METER_ID && element.modelId != LocalConstants.TIMER_ON_TABLE_ID)
            {
                _selectedModelInfo.Value = element.Info;

                var infoStats = InfoStats.GetInfoBlock(element);
                // GetInfoBlock has just parsed this text, so this call returns the cached result.
                var parsed = infoStats.ParseBlock(element.Info);
                // Label drops the block; otherwise the wound text replaces it, after a newline
                // unless the info starts with the block. For example, "Sword\n[S]w=0\nci|Ok[/S]"
                // is cleaned to "Sword[s][/s]" and shown as "Sword", a newline and the wound-0
                // entry. A null result stays null.
                _selectedModelInfoParsed.Value = parsed?.Replace("[s][/s]", infoStats.Show == InfoStats.ShowType.Label
                    ? ""
                    : ((parsed.StartsWith("[s]") ? "" : "\n") + infoStats.GetTextByWounds(element.wounds)));
                _selectedModelName.Value = element.Name;
                _selectedModelRotation.Value = (int)element.rotation;
                _isInfoEditable.Value = element.IsEditableByPlayer(Locator.Get<IDataService>().PlayerBasicData);

                _isModelSelected.Value = true;
                _selectedModelHasInfo.Value = !string.IsNullOrEmpty(element.Info);

                bool usernameFound = false;
                // Only containers and models look up an owner among the chat players by userId.
                // Other types and unmatched ids hide the name, and _username keeps its old value.
                switch (element.ElementType)
                {
                    case ElementType.Container:
                    case ElementType.Model:
                        if (Locator.Get<ChatService>().Model?.Players?.Count > 0)
                        {
                            foreach (PlayerBasicData player in Locator.Get<ChatService>().Model.Players)
                            {
                                if (player.id == element.userId)
                                {
                                    _username.Value = player.username;
                                    usernameFound = true;
                                    break;
                                }
                            }
                        }
                        break;
                }

                _displayUsername.Value = usernameFound;
            }
            else
            {
                // Only the selection flag is cleared; the other values keep the last element's
                // data.
                _isModelSelected.Value = false;
            }
        }

        protected void OnDestroy()
        {
            _element.Dispose();
        }
    }
}
