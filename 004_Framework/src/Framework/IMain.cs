using UnityEngine;

namespace Framework
{
    public interface IMain
    {
        MonoBehaviour Behaviour { get; }
        GameObject gameObject { get; }
        /// <summary>
        /// Lowercase names match the Component members, so a MonoBehaviour implementing this gets
        /// them without extra code.
        /// </summary>
        Transform transform { get; }
    }
}
