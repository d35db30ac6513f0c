/*
 * Serializable client state: the connection status and the raw text messages received, which
 * GatewayWSClientVM reads by index.
 */
using System;
using System.Collections.Generic;
using Framework.Common.Mvvm;

namespace Framework.Multiplayer
{
    [Serializable]
    public class WSClientModel : ObservableModel
    {
        public ConnectionStatuses ConnectionStatus;
        public List<string> Messages = new List<string>();
        
        public enum ConnectionStatuses
        {
            None,
            Connecting,
            Connected
        }
    }
}
