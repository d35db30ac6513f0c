/*
 * Top-level settings asset that Main reads. It references the version, the environment and a
 * custom settings object, plus asset-bundle source options and development flags, all exposed
 * through read-only properties. GameConsoleActive, LoggerEnabled and DevelopmentBuild return the
 * constant false and do not read their serialized fields. As a result, Main skips its console
 * branches and filters logging down to errors, whatever the Inspector shows.
 */
using System;
using System.Collections.Generic;
using Framework.Assets;
using UnityEngine;

namespace Framework
{
    [CreateAssetMenu(fileName = "GameSettings", menuName = "Game/Settings/Settings")]
    public class Settings : ScriptableObject
    {
        [SerializeField, Attributes.ExposedScriptableObject] protected ScriptableObject _customSettings;
        [SerializeField, Attributes.ExposedScriptableObject] protected GameVersion _version; 
        [SerializeField, Attributes.ExposedScriptableObject] protected EnvironmentSO _environment;
        
        [Header("Assets")]
        [SerializeField] protected AssetRepo_AssetSource_SO _assetSourcesRepository;
        [SerializeField] protected bool _allInStreamingAssets = false;
        [SerializeField] protected List<string> _assetBundlesInStreamingAssets;
        
        [Header("Development only (Always FALSE in RELEASE)")]
        [MinMaxSlider(0, 5), SerializeField] protected Vector2 _virtualAssetsSimulatedLatency;
        [SerializeField] protected bool _gameConsoleActive;
        [SerializeField] protected string _consolePassword;
        [SerializeField] protected bool _loggerEnabled;
        [SerializeField] protected bool _developmentBuild;

        public ScriptableObject CustomSettings => _customSettings;
        public GameVersion Version => _version;
        public EnvironmentSO Environment => _environment;
        public AssetRepo_AssetSource_SO AssetSourcesRepository => _assetSourcesRepository;
        public bool AllInStreamingAssets => _allInStreamingAssets;
        public List<string> AssetBundlesInStreamingAssets => _assetBundlesInStreamingAssets;
        public Vector2 VirtualAssetsSimulatedLatency => _virtualAssetsSimulatedLatency;
        public bool GameConsoleActive => false;
        public string ConsolePassword => _consolePassword;
        public bool LoggerEnabled => false;
        public bool DevelopmentBuild => false;
        
    }
}
