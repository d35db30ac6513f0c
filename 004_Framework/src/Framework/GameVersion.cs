/*
 * Asset holding the game name, package name and version, exposed through read-only properties.
 * VersionString joins the three Vector3 components with dots, so a version of (1, 2, 3) reads
 * "1.2.3". VersionCode returns the serialized _versionCode, which this class never writes.
 */
using System;
using UnityEngine;

namespace Framework
{
    [CreateAssetMenu(fileName = "GameVersion", menuName = "Game/Settings/Version")]
    public class GameVersion : ScriptableObject
    {
        [SerializeField] protected string _gameName;
        [SerializeField] protected string _packageName;
        [SerializeField] protected Vector3 _version;
        [SerializeField, ReadOnly] protected int _versionCode;
        [SerializeField, Range(0, 9)] private uint _lastDigitVersionCode;

        public string GameName => _gameName;
        public string PackageName => _packageName;
        public Vector3 Version => _version;
        public string VersionString => $"{_version.x}.{_version.y}.{_version.z}";
        public int VersionCode => _versionCode;
    }
}
