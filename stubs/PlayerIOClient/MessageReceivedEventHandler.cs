// Stand-in for the Player.IO client SDK (PlayerIOClient.MessageReceivedEventHandler).
namespace PlayerIOClient
{
    public delegate void MessageReceivedEventHandler(object sender, Message e);
}
