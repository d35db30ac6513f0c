/*
 * Unity PropertyAttribute that attaches an observer name, kept in observerName, to a serialized
 * field.
 */
using Framework.Extensions;
using UnityEngine;

namespace Framework.Mvvm
{
    public class ObserverDropDownAttribute : PropertyAttribute
    {
        public string observerName;
        public ObserverDropDownAttribute(string observerName)
        {
            this.observerName = observerName;
        }
    }
}
