using System;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Framework.Multiplayer
{
    public class WSClientService
    {
        private ClientWebSocket _socket;

        public WSClientModel Model { get; } = new WSClientModel();

        /// <summary>
        /// Runs until the socket closes or fails, reading messages for the whole connection;
        /// awaiting it waits for the disconnect.
        /// </summary>
        public async Task Connect(string url)
        {
            _socket = new ClientWebSocket();
            SetStatus(WSClientModel.ConnectionStatuses.Connecting);
            try
            {
                await _socket.ConnectAsync(new Uri(url), CancellationToken.None);
                SetStatus(WSClientModel.ConnectionStatuses.Connected);
                // A message larger than 4096 bytes arrives in several frames and is gathered in
                // the stream until EndOfMessage.
                var buffer = new byte[4096];
                var message = new MemoryStream();
                while (true)
                {
                    var result = await _socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
                    if (result.MessageType == WebSocketMessageType.Close)
                        break;
                    message.Write(buffer, 0, result.Count);
                    if (result.EndOfMessage)
                    {
                        Model.Messages.Add(Encoding.UTF8.GetString(message.ToArray()));
                        // Resets the stream so the next message starts empty.
                        message.SetLength(0);
                        Model.RaiseChange();
                    }
                }
            }
            catch (Exception e) when (e is WebSocketException || e is ObjectDisposedException)
            {
            }
            SetStatus(WSClientModel.ConnectionStatuses.None);
        }

        public Task Send(string message)
        {
            // Each call sends one complete UTF-8 text message.
            return _socket.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(message)), WebSocketMessageType.Text, true, CancellationToken.None);
        }

        public void Disconnect()
        {
            _socket?.Dispose();
        }

        private void SetStatus(WSClientModel.ConnectionStatuses status)
        {
            Model.ConnectionStatus = status;
            Model.RaiseChange();
        }
    }
}
