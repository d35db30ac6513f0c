using Framework.Assets;

namespace Framework.Popups
{
    /// <summary>
    /// Stack of popups in which the last entry is the one on top.
    /// </summary>
    public interface IPopupsStackService
    {
        PopupsStackModel Model { get; }

        PopupModel AddPopup(AssetSource contentAssetSource, object contentModel = null, string uniqueId = null);
        void TryCloseLastPopup();
        void SetState(PopupModel model, PopupModel.States state);
    }
}
