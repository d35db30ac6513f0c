namespace Framework.Touch.BackButton
{
    public interface IBackButtonHandler
    {
        /// <summary>
        /// Returns true to stop the back button reaching later handlers.
        /// </summary>
        bool OnBackButton();
        string GetId();
    }
}
