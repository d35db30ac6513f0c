/*
 * Holds the list of types given on a field, as with ActionObserver's _action.
 */
using System;

namespace Framework.Mvvm
{
    public class ObservesAttribute : System.Attribute
    {
        public Type[] validTypes;
        public ObservesAttribute(params Type[] types)
        {
            validTypes = types;
        }
    }
}
