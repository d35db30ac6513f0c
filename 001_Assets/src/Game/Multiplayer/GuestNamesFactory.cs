/*
 * Returns "Guest" plus 1000 to 9999, as Range's integer maximum is exclusive.
 */
namespace Game.Multiplayer
{
    public static class GuestNamesFactory
    {
        public static string GenerateGuestName()
        {
            return "Guest" + UnityEngine.Random.Range(1000, 10000);
        }
    }
}
