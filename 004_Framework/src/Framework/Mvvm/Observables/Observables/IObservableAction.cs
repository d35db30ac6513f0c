/*
 * Observable action holding an untyped parameter, plus a query for its Type.
 */
using System;


namespace Framework.Mvvm
{
    public interface IObservableAction : IObservable
    {
        object ParamValue { get; set; }
        Type GetParamValueType();
    }
}
