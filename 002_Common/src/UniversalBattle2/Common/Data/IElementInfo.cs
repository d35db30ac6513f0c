using Framework.Common.Mvvm;

namespace Game.Common.Data
{
    public interface IElementInfo : IObservableModel
    {
        int UserId { get; }

        /// <summary>
        /// Name of the element
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Info of the element
        /// </summary>
        string Info { get; set; }

        bool IsEditableByPlayer(PlayerBasicData player);
    }
}
