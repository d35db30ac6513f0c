// Stand-in for the Player.IO client SDK (PlayerIOClient.PlayerIO): authentication accepts any arguments.
using System.Collections.Generic;

namespace PlayerIOClient
{
    public static class PlayerIO
    {
        public static bool UseSecureApiRequests { get; set; }

        /// <summary>
        /// Succeeds before returning; the real client calls back asynchronously and can fail.
        /// </summary>
        public static void Authenticate(string gameId, string connectionId, Dictionary<string, string> authenticationArguments,
            string[] playerInsightSegments, Callback<Client> successCallback, Callback<PlayerIOError> errorCallback)
        {
            RoomServer.Enqueue(() => successCallback(new Client()));
            RoomServer.Flush();
        }
    }
}
