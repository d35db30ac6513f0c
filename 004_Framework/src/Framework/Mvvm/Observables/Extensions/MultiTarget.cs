/*
 * Serializable holders for an array of Unity targets. The non-generic base gives every variant a
 * common type, and the closed subclasses fix T to GameObject, Behaviour or Component.
 */
using System;
using UnityEngine;


namespace Framework.Mvvm
{
    [Serializable]
    public class MultiTarget
    {
    }

    [Serializable]
    public class MultiTarget<T> : MultiTarget
    {
        public T[] targets;
    }

    [Serializable]
    public class MultiTargetGameObject :MultiTarget<GameObject>
    {
    }

    [Serializable]
    public class MultiTargetBehaviour : MultiTarget<Behaviour>
    { 
    }

    [Serializable]
    public class MultiTargetComponent : MultiTarget<Component>
    {
    }
}
