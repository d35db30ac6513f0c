/*
 * Builds an Observable<T> for a type known only at run time by closing the generic type through
 * reflection.
 */
using System;


namespace Framework.Mvvm
{
    public static class ObservableUtils
    {
        public static IObservable CreateObservableOfType(Type type)
        {
            var t = typeof(Observable<>);
            Type[] typeArgs = { type };
            Type constructed = t.MakeGenericType(typeArgs);
            return Activator.CreateInstance(constructed) as IObservable;
        }
    }
}
