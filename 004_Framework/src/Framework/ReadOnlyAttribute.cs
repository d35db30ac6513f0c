using UnityEngine;

namespace Framework
{
    /// <summary>
    /// Carries no data and only marks the field it is placed on.
    /// </summary>
    public class ReadOnlyAttribute : PropertyAttribute
    {
    }
}
