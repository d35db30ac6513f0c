using System;


namespace Framework.Mvvm
{
    /// <summary>
    /// Untyped access to an observable, for callers that do not know its value type.
    /// </summary>
    public interface IObservable
    {
        Type GetValueType();
        object GetValueObject();
        void SetValueObject(object obj);
        void AddListener(Delegate listener);
        void RemoveListener(Delegate listener);
        void Invoke();
        void Dispose();
    }
}
