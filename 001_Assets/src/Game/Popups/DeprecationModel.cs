/*
 * Carries the notice text and the close-lock flag that DeprecationPopup binds to its view.
 */
namespace Game.Popups
{
    public class DeprecationModel
    {
        public DeprecationModel(string message, bool disableClose)
        {
            Message = message;
            DisableClose = disableClose;
        }
        public string Message { get; set; }
        public bool DisableClose { get; set; }
    }
}
