// Stand-in for the Player.IO client SDK (PlayerIOClient.DisconnectEventHandler).
namespace PlayerIOClient
{
    public delegate void DisconnectEventHandler(object sender, string message);
}
