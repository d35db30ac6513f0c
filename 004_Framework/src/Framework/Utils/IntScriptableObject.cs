/*
 * Asset wrapping a single editable int, creatable from the Game/Simple menu.
 */
using UnityEngine;

namespace Framework.Utils
{
    [CreateAssetMenu(fileName = "Int", menuName = "Game/Simple/Int")]
    public class IntScriptableObject : ScriptableObject
    {
        [SerializeField]
        public int Int;
    }
}
