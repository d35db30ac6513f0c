/*
 * Shows a deprecation notice with a download button. The message and the close-lock flag are
 * pushed to the view, and the button opens the download link for the current platform, read from
 * the game configuration.
 */
using Framework.Common;
using Framework.Mvvm;
using Game.Data;
using UnityEngine;

namespace Game.Popups
{
    public class DeprecationPopup : ViewModel<DeprecationModel>
    {
        public DeprecationPopup()
        {
            SetAction("GoToDownloadLink", GoToDownloadLink);
        }

        protected override void SetObservables()
        {
            // With no model, both keys are set to null.
            Set("Message", M?.Message);
            Set("DisableClose", M?.DisableClose);
        }

        private void GoToDownloadLink()
        {
            IDataService dataService = Locator.Get<IDataService>();
            string url;
            // Each editor uses the same link as the matching desktop player. Any platform not
            // listed here falls back to a fixed site address.
            switch (Application.platform) 
            { 
                case RuntimePlatform.Android:
                    url = dataService.GameData.game_configs.android_download_link; break;
                case RuntimePlatform.IPhonePlayer: 
                    url = dataService.GameData.game_configs.ios_download_link; break; 
                case RuntimePlatform.WindowsPlayer: case RuntimePlatform.WindowsEditor: 
                    url = dataService.GameData.game_configs.windows_download_link; break; 
                case RuntimePlatform.OSXPlayer: case RuntimePlatform.OSXEditor: 
                    url = dataService.GameData.game_configs.mac_download_link; break; 
                default:
                    url = "https://www.battle-table.example"; break;
            }
            Application.OpenURL(url);
        }
    }
}
