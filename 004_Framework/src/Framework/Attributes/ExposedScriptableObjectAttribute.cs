/*
 * Marker attribute with no data, attached to fields as a Unity property attribute.
 */
using UnityEngine;

namespace Framework.Attributes {
    public class ExposedScriptableObjectAttribute : PropertyAttribute {
    }
}
