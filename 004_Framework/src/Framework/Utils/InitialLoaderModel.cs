/*
 * Observable state of the initial load: whether it finished, whether it failed, and the current
 * step number.
 */
using Framework.Common.Mvvm;

namespace Framework.Utils
{
    public class InitialLoaderModel : ObservableModel
    {
        public bool IsDone { get; set; }
        public bool IsError { get; set; }
        public int StepId { get; set; }
    }
}
