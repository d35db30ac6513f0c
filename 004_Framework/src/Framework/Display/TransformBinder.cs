/*
 * Drives the transform's x and y position and its z rotation from three observers, each of them
 * optional. Every observer that is set gets both a float and an int listener, matching the two
 * types its attribute accepts. The int handlers convert the value and forward it to the float
 * ones, and OnDestroy disposes all three observers.
 */
using UnityEngine;

namespace Framework.Display
{
    using Mvvm;
    using Extensions;

    public class TransformBinder : MonoBehaviour
    {
        #region Variables
        [Observes(typeof(int), typeof(float))]
        [SerializeField]
        protected Observer _x;

        [Observes(typeof(int), typeof(float))]
        [SerializeField]
        protected Observer _y;

        [Observes(typeof(int), typeof(float))]
        [SerializeField]
        protected Observer _rotationZ;
        #endregion

        #region API
        void Start()
        {
            // Observers that are not set are skipped, leaving that axis untouched.
            if (_x.IsSet())
            {
                _x.AddListener<float>(OnXChange);
                _x.AddListener<int>(OnXChange);
            }

            if (_y.IsSet())
            {
                _y.AddListener<float>(OnYChange);
                _y.AddListener<int>(OnYChange);
            }

            if (_rotationZ.IsSet())
            {
                _rotationZ.AddListener<float>(OnRotationZChange);
                _rotationZ.AddListener<int>(OnRotationZChange);
            }
        }

        void OnXChange(int i)
        {
            OnXChange((float)i);
        }

        void OnXChange(float f)
        {
            transform.SetX(f);
        }

        void OnYChange(int i)
        {
            OnYChange((float)i);
        }

        void OnYChange(float f)
        {
            transform.SetY(f);
        }

        void OnRotationZChange(int i)
        {
            OnRotationZChange((float)i);
        }

        void OnRotationZChange(float f)
        {
            transform.SetRotationZ(f);
        }

        void OnDestroy()
        {
            _x.SafeDispose();

            _y.SafeDispose();

            _rotationZ.SafeDispose();
        }
        #endregion
    }
}
