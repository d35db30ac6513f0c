using System;


namespace Framework.Mvvm
{
    public interface IObservable
    {
        Type GetValueType();
        object GetValueObject();
        void SetValueObject(object obj);
        void AddListener(Delegate a);
        void RemoveListener(Delegate a);
        void Invoke();
        void Dispose();
    }
}
