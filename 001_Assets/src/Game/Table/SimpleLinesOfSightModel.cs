/*
 * Plain observable data for one element's lines-of-sight overlay: base size and shape, circle and
 * corner distances, and flags for which parts are shown.
 */
using Framework.Common.Mvvm;

namespace Game.Table
{
    public class SimpleLinesOfSightModel : ObservableModel
    {
        public float Width { get; set; }
        public float Height { get; set; }
        public int DistanceCircle { get; set; }
        public int DistanceCorners { get; set; }

        public bool IsRoundBase { get; set; }
        public bool HasCircle { get; set; }
        public bool HasCorners { get; set; }
        public bool HasWheels { get; set; }
    }
}
