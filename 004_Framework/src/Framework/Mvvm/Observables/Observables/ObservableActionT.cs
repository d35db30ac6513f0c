/*
 * Holds an Action<T> and runs it with ParamValue as the argument, so a caller can set the argument
 * first and invoke later.
 */
using System;


namespace Framework.Mvvm
{
    public class ObservableAction<T> : IObservableAction
    {
        public Action<T> Value;

        public object ParamValue { get; set; }

        public Type GetValueType()
        {
            // Enum parameters are advertised as Action<Enum>, and SetValueObject accepts that form
            // by wrapping it in an Action<T> that boxes the argument.
            return typeof(T).IsEnum ? typeof(Action<System.Enum>) : typeof(Action<T>);
        }

        public Type GetParamValueType()
        {
            return typeof(T);
        }

        public object GetValueObject()
        {
            return Value;
        }

        public void SetValueObject(object obj)
        {
            Value = obj is Action<System.Enum> action ? v => action((System.Enum)(object)v) : (Action<T>)obj;
        }

        public void Set(Action<T> action)
        {
            Value = action;
        }


        public void Invoke()
        {
            // A missing argument becomes default(T) and is stored: for int that is 0, for a
            // reference type it stays null; the cast below succeeds in both cases.
            if (ParamValue == null)
            {
                ParamValue = default(T);
            }

            if (Value != null)
            {
                Value((T)ParamValue);
            }
        }

        public void AddListener(Delegate listener)
        {
        }

        public void RemoveListener(Delegate listener)
        {
        }

        public void Dispose()
        {
            ParamValue = null;
            Value = null;
        }
    }
}
