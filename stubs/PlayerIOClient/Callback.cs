// Stand-in for the Player.IO client SDK (PlayerIOClient.Callback<T>).
namespace PlayerIOClient
{
    public delegate void Callback<in T>(T value);
}
