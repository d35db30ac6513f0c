/*
 * Holds the room to join and the password it expects.
 */
namespace Game.Popups
{
    public class MatchPasswordModel
    {
        public string RoomId;
        public string RoomName;
        public string Password;
    }
}
