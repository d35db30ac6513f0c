/*
 * Observable integer setting with bounds, step, wrap flag and labels; SetValue stores CurrentValue
 * as given, without clamping to Min or Max, then calls RaiseChange.
 */
using System.Collections.Generic;
using Framework.Common.Mvvm;
using Framework.Text;

namespace Framework.Mvvm
{
    public class PaginationModel : ObservableModel
    {
        public LocalizableString Name;
        public List<LocalizableString> NamesList;
        public int Min;
        public int Max;
        public int IncrementalValue = 1;
        public bool Wrap;
        public int CurrentValue;

        public void SetValue(int value)
        {
            CurrentValue = value;
            RaiseChange();
        }
    }
}
