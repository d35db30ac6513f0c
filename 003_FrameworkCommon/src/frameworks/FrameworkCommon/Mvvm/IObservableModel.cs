using System;

namespace Framework.Common.Mvvm
{
    /// <summary>
    /// Interface for all models, should always have an Action event called OnChange. 
    /// OnChange - fired when its model's internal status changes. This must be only fired in the RaiseChange() method. 
    /// </summary>
    public interface IObservableModel
    {
        event Action OnChange;

        void RaiseChange();
    }
}
