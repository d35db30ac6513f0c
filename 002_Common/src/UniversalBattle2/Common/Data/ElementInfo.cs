using Framework.Common.Mvvm;

namespace Game.Common.Data
{
    /// <summary>
    /// Stores element data.
    /// </summary>
    public class ElementInfo : ObservableModel, IElementInfo
    {
        /// <summary>
        /// Id of the user owning this element
        /// </summary>
        public int UserId { get; }

        /// <summary>
        /// Name of the element
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Info of the element
        /// </summary>
        public string Info { get; set; }

        public virtual bool IsEditableByPlayer(PlayerBasicData player) {
            return true;
        }
    }
}
