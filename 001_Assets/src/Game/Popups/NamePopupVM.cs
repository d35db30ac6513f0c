/*
 * Shows the model's name. On SetName, a non-empty new name is stored in the model and then passed
 * to the model's callback; null or empty input is ignored.
 */
using Framework.Extensions;
using Framework.Mvvm;

namespace Game.Popups
{
    public class NamePopupVM : ViewModel<NamePopupModel>
    {
        public NamePopupVM()
        {
            SetAction<string>("SetName", SetName);
        }

        protected override void SetObservables()
        {
            Set("Name", M?.Name);
        }

        private void SetName(string s)
        {
            if (!string.IsNullOrEmpty(s))
            {
                Model.Name = s;
                Model.SetName.SafeCall(s);
            }
        }
    }
}
