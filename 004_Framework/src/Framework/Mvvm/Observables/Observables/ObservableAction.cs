/*
 * Exposes a parameterless Action through the observable interface so it can be stored and looked
 * up by name like a value; Invoke runs the stored action if one is set.
 */
using System;


namespace Framework.Mvvm
{
    public class ObservableAction : IObservableAction
    {
        public Action Value;

        public object ParamValue { get; set; }

        public Type GetValueType()
        {
            return typeof(Action);
        }


        public Type GetParamValueType()
        {
            return typeof(object);
        }

        public object GetValueObject()
        {
            return Value;
        }

        public void SetValueObject(object obj)
        {
            // A non-Action object throws InvalidCastException; null clears the action.
            Value = (Action)obj;
        }

        public void Set(Action action)
        {
            Value = action;
        }

        public void Invoke()
        {
            if (Value != null)
            {
                Value();
            }
        }

        /// <summary>
        /// Listener registration is empty here: callers reach the action through Value or
        /// GetValueObject and run it with Invoke.
        /// </summary>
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
