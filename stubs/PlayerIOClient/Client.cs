// Stand-in for the Player.IO client SDK (PlayerIOClient.Client).
namespace PlayerIOClient
{
    public class Client
    {
        public Multiplayer Multiplayer { get; } = new Multiplayer();

        public void Logout()
        {
        }
    }
}
