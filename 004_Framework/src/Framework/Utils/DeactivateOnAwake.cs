/*
 * Hides its own GameObject as soon as it awakes, before the first frame.
 */
using UnityEngine;

namespace Framework.Utils
{
    public class DeactivateOnAwake : MonoBehaviour
    {
        private void Awake()
        {
            gameObject.SetActive(false);
        }
    }
}
