/*
 * Four model kinds: Model, Map, Container and Tool.
 */
using Framework.Common;
using Framework.Data;
using Framework.Utils;
using Game.Common.Data;
using Game.Languages;
using Game.Multiplayer;
using Game.Popups.Map;
using PlayerIOClient;
using UnityEngine;

namespace Game.Data
{
    public enum ModelType
    {
        Model,
        Map,
        Container,
        Tool
    }
}
