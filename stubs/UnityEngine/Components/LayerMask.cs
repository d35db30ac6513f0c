// Stand-in for the Unity engine (UnityEngine.LayerMask): layer names. The project's layer settings are not here: Unity's built-in
// layers keep their numbers and any other name gets the next free user layer (from 8) on first use.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        private static readonly Dictionary<string, int> _layers = new Dictionary<string, int>
        {
            { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 }
        };
        private static int _nextUserLayer = 8;

        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            lock (_layers)
            {
                if (_layers.TryGetValue(layerName, out var layer)) return layer;
                if (_nextUserLayer > 31) return -1;
                return _layers[layerName] = _nextUserLayer++;
            }
        }
    }
}
