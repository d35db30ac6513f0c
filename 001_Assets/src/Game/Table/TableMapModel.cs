/*
 * Plain state shared by the map service and view models: scenery category and its models, loading
 * flag, ground id, size in inches, and the lock, rotation and grid flags.
 */
using Framework.Common.Mvvm;
using Game.Data;

namespace Game.Table
{
    public class TableMapModel : ObservableModel
    {
        public Category Category { get; set; }
        public ModelDataModel[] Models { get; set; }
        public bool Loading { get; set; }
        public int GroundId { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public bool Locked { get; set;  }
        public bool Rotated { get; set; }
        public bool HasGrid { get; set; }
    }
}
