/*
 * Marker component: Automator does not record pointer input on objects under it.
 */
using UnityEngine;

namespace Framework.Automation
{
    public class IgnoreAutomator : MonoBehaviour
    {
    }
}
