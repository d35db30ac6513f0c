/*
 * Per-layer override: the loader finds child n, tints it with the six color floats and, when i is
 * set, activates only child i.
 */
namespace Game.Data
{
    public class LayerNameIndexColor
    {
        public string n;
        public string i;
        public float cr = 1f;
        public float cg = 1f;
        public float cb = 1f;
        public float ch;
        public float cs = 1f;
        public float cv = 1f;
    }
}
