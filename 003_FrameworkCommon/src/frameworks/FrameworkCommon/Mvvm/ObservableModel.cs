using System;

namespace Framework.Common.Mvvm
{
    /// <summary>
    /// Base class for observable models.
    ///
    /// OnChange(): Is the event observers should subscribe so they're notified when something changes within this model.
    /// RaiseChange(): Utility method to fire OnChange event. Implementers of this interface are not supposed to fire
    /// OnChange events directly. Instead, implementers must call this method.
    /// </summary>
    public abstract class ObservableModel : IObservableModel
    {
        private string _changedName;

        /// <summary>
        /// This Invokes the OnChange event but setting its name.
        /// If you do not want to specify a name for this event, use RaiseChange() method
        /// </summary>
        /// <param name="name">Specify the name of the property changed</param>
        public void RaiseChange(string name)
        {
            _changedName = name;
            OnChange?.Invoke();
            _changedName = null;
        }

        public event Action OnChange = () => { };

        /// <summary>
        /// Since all models calls RaiseChange(), this Invokes the OnChange event.
        /// </summary>
        public void RaiseChange()
        {
            OnChange?.Invoke();
        }

        public string GetChangedName()
        {
            return _changedName;
        }

        /// <summary>
        /// This can be used to check if an ObservableModel is null/not given
        ///
        /// Example:
        /// if (oObject)
        /// {
        ///
        /// }
        /// </summary>
        /// <param name="om"></param>
        /// <returns></returns>
        public static implicit operator bool(ObservableModel om)
        {
            return om != null;
        }
    }
}
