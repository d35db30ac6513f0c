/*
 * Publishes a random float and an int derived from it. Both are set once in Awake from the
 * inspector range.
 */
using Framework.Common.Data;
using Framework.Extensions;
using UnityEngine;

namespace Framework.Mvvm
{
    public class RandomGeneratorBinder : ObservableBehaviour
    {
        [SerializeField]
        private float _min;
        [SerializeField, UnityEngine.Header("Max is exclusive for INT")]
        private float _max;

        private Observable<float> _randomFloat;
        private Observable<int> _randomInt;
        
        public RandomGeneratorBinder()
        {
            AddObservable("_randomFloat", ref _randomFloat);
            AddObservable("_randomInt", ref _randomInt);
        }
        
        void Awake()
        {
            _randomFloat.Value = RandomUtil.Float(_min, _max);
            // Example: _min 2 and _max 5 with a float of 3.7 give 3 % 5 = 3. A negative float
            // gives a negative int, because C# modulo keeps the sign. Max(1, …) avoids a modulo by
            // zero.
            _randomInt.Value = Mathf.FloorToInt(_randomFloat.Value) % Mathf.Max(1, (int)_max); // it's not really random, but good enough.
        }
    }
}
