using System.Collections.Generic;
using UnityEngine;

namespace Framework.Tweens
{
    public class TweenerSO : ScriptableObject
    {
        [SerializeField] public List<TweenerSequence> TweenerSequences = new List<TweenerSequence>();
    }
}
