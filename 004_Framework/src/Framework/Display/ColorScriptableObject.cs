/*
 * An asset holding one Color, created from the Game/Simple/Color menu.
 */
using Framework.Display;
using UnityEngine;

namespace Framework.Display
{
    [CreateAssetMenu(menuName = "Game/Simple/Color", fileName = "Color")]
    public class ColorScriptableObject : ScriptableObject
    {
        [SerializeField] public Color Color;
        
    }
}
