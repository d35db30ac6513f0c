/*
 * Holds the current name and the callback that receives a newly chosen one.
 */
namespace Game.Popups
{
    public class NamePopupModel
    {
        public string Name;
        public System.Action<string> SetName;
    }
}
