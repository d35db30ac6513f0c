/*
 * Holds editor-set switches, in a ScriptableObject asset created from the Game/Settings menu, that
 * GameCustomServices reads to decide whether the remote caller and multiplayer server use mock
 * services.
 */
using Framework;
using Framework.Analytics;
using Framework.Analytics.Providers;
using Framework.Common;
using Framework.Common.Data;
using Framework.Data;
using Framework.Purchases;
using Framework.Tooltips;
using Framework.Utils;
using Game.Common.BinaryData.Generated;
using Game.Data;
using Game.Data.Mocks;
using Game.Multiplayer;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Rendering;


namespace Game.InitialLoader
{
    [CreateAssetMenu(fileName = "CustomGameSettings", menuName = "Game/Settings/CustomGameSettings")]
    public class CustomSettings : ScriptableObject
    {
        /// <summary>
        /// While RELEASE is true, both properties return false whatever the serialized toggles say.
        /// </summary>
        const bool RELEASE = true;
        [SerializeField] protected bool _useRemoteCallerMock;
        [SerializeField] protected bool _useMultiplayerServerMock;

        public bool UseRemoteCallerMock => RELEASE == false && _useRemoteCallerMock;
        public bool UseMultiplayerServerMock => RELEASE == false && _useMultiplayerServerMock;
    }
}
