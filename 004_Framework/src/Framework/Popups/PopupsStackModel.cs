/*
 * Observable model for the popup stack list plus the IsAnyPopupReady flag.
 */
using System.Collections.Generic;
using Framework.Common.Mvvm;

namespace Framework.Popups
{
    public class PopupsStackModel : ObservableModel
    {
        public List<PopupModel> Popups;
        public bool IsAnyPopupReady;
    }
}
