/*
 * Hands the service its priority id order in Start, and raises the back event on the frame the
 * Escape key is released.
 */
using Framework.Common;
using UnityEngine;

namespace Framework.Touch.BackButton
{
    public class BackButtonInputModule : MonoBehaviour
    {
        [SerializeField] private string[] _priorityIds;

        private void Start ()
        {
            Locator.Get<BackButtonService>().PriorityIds = _priorityIds;
        }

        private void Update()
        {
            if (Input.GetKeyUp(KeyCode.Escape))
            {
                Locator.Get<BackButtonService>().Raise();
            }
        }
    }
}
