/*
 * Observable data for a single popup: content asset and content model, lifecycle state, title,
 * default-close switch, size, unique id and hidden flag.
 */
using Framework.Assets;
using Framework.Common.Mvvm;
using Framework.Text;

namespace Framework.Popups
{
    public class PopupModel : ObservableModel
    {
        /// <summary>
        /// PopupContentVM starts its state observable at NotSet, and its close action requests
        /// Close through the stack service.
        /// </summary>
        public enum States
        {
            NotSet,
            Start,
            Ready,
            Close,
            Disposed
        }

        public AssetSource ContentAssetSource { get; set; }
        public object      ContentModel       { get; set; }
        public States      State              { get; set; }
        public LocalizableString Title        { get; set; }
        public bool        DisableDefaultClose { get; set; }
        public float       Width               { get; set; }
        public float       Height              { get; set; }
        public string UniqueId { get; set; }

        public bool Hidden { get; set; }
    }
}
