/*
 * Exposes an "_open" action that opens the configured chat user popup for the given player through
 * the popup stack, doing nothing when that player's id is the signed-in user's own.
 */
using Framework.Assets;
using Framework.Common;
using Framework.Mvvm;
using Framework.Popups;
using Game.Common.Data;
using Game.Data;
using UnityEngine;

namespace Game.Chat
{
    public class ChatPlayerPopupOpener : ObservableBehaviour
    {
        [SerializeField]
        private AssetSource _chatUserPopup = null;

        public ChatPlayerPopupOpener()
        {
            SetAction<PlayerBasicData>("_open", Open);
        }

        private void Open(PlayerBasicData playerBasicData)
        {
            if (playerBasicData.id != Locator.Get<IDataService>().UserData.id)
            {
                Locator.Get<IPopupsStackService>().AddPopup(_chatUserPopup, playerBasicData);    
            }
        }
    }
}
