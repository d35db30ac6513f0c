/*
 * Inspector-editable asset holding an environment's name, API URL and assets URL, exposed
 * read-only through properties; Settings references one of these.
 */
using UnityEngine;

namespace Framework
{
    [CreateAssetMenu(fileName = "Environment", menuName = "Game/Settings/Environment")]
    public class EnvironmentSO : ScriptableObject
    {
        private const string FILE_STRING = "file://";
        
        [SerializeField] protected string _name;
        [SerializeField] protected string _apiUrl;
        [SerializeField] protected string _assetsUrl;

        public string Name => _name;
        public string ApiUrl => _apiUrl;
        public string AssetsUrl => _assetsUrl;

    }
}
