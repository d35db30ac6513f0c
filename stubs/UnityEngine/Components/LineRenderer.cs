// Stand-in for the Unity engine (UnityEngine.LineRenderer): the line's points kept as values; nothing is drawn.
using System;

namespace UnityEngine
{
    public sealed class LineRenderer : Renderer
    {
        // Unity's default line: two points.
        [SerializeField] private Vector3[] _positions = { Vector3.zero, new Vector3(0f, 0f, 1f) };

        public int positionCount
        {
            get => _positions.Length;
            set
            {
                var positions = _positions;
                Array.Resize(ref positions, Math.Max(0, value));
                _positions = positions;
            }
        }

        public void SetPosition(int index, Vector3 position)
        {
            if (index >= 0 && index < _positions.Length) _positions[index] = position;
        }
        public Vector3 GetPosition(int index) => index >= 0 && index < _positions.Length ? _positions[index] : Vector3.zero;
    }
}
