// Stand-in for the Player.IO client SDK (PlayerIOClient.PlayerIOError). The stand-in server never fails a call.
using System;

namespace PlayerIOClient
{
    public class PlayerIOError : Exception
    {
    }
}
