/*
 * Placement of one model piece, read by ModelPiecePositionVMLoader: x, y as local position, r as z
 * rotation, sx, sy as scale, six color floats and per-layer overrides.
 */
using System.Collections.Generic;
using Framework.Common.Mvvm;

namespace Game.Data
{
    public class ModelPiecePositionModel : ObservableModel
    {
        public int id;
        public float x;
        public float y;
        public float r;
        public float sx = 1f;
        public float sy = 1f;
        public float cr = 1f;
        public float cg = 1f;
        public float cb = 1f;
        public float ch;
        public float cs = 1f;
        public float cv = 1f;
        public List<LayerNameIndexColor> layers = new List<LayerNameIndexColor>();
    }
}
