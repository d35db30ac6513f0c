/*
 * Builds an AssetSource from two format templates and publishes it through the _assetSource
 * observable. Each template's {0} is filled from its own observer, which may hold a string or an
 * int. The source is rebuilt at Start and whenever either observer changes. If an observer is set
 * but yields an empty string, generation stops and the previous source stays published. An unset
 * observer leaves its template unformatted.
 */
using Framework.Extensions;
using Framework.Mvvm;
using UnityEngine;

namespace Framework.Assets
{
    public class AssetSourceGenerator : ObservableBehaviour
    {
        [Header("Use the Observers to optionally set params on the strings")]
        [SerializeField] 
        private string _assetName = "{0}";
        [Space]
        [SerializeField] 
        private string _assetBundleName = "{0}";
        
        [SerializeField, Observes(typeof(string), typeof(int))] 
        private Observer _assetNameParam;
        [SerializeField, Observes(typeof(string), typeof(int))] 
        private Observer _assetBundleNameParam;

        private Observable<AssetSource> _assetSource;
        public AssetSourceGenerator()
        {
            this.AddObservable("_assetSource", ref _assetSource, null);
        }
        
        private void Start()
        {
            _assetNameParam.AddListener<string>(OnChange);
            _assetNameParam.AddListener<int>(OnChange);
            _assetBundleNameParam.AddListener<string>(OnChange);
            _assetBundleNameParam.AddListener<int>(OnChange);
            GenerateAssetSource();
        }

        private void OnChange(int obj) => GenerateAssetSource();
        private void OnChange(string obj) => GenerateAssetSource();

        private void GenerateAssetSource()
        {
            string assetName = _assetName;
            if (_assetNameParam.IsSet())
            {
                string paramAssetName = _assetNameParam.GetValueType() == typeof(string) ? _assetNameParam.GetValue<string>() : _assetNameParam.GetValue<int>().ToString();
                if (string.IsNullOrEmpty(paramAssetName))
                {
                    return;
                }
                
                // With _assetName set to icon_{0} and an int param of 7, the result is icon_7.
                assetName = string.Format(assetName, paramAssetName);
            }

            string assetBundleName = _assetBundleName;
            if (_assetBundleNameParam.IsSet())
            {
                string paramAssetBundleName = _assetBundleNameParam.GetValueType() == typeof(string) ? _assetBundleNameParam.GetValue<string>() : _assetBundleNameParam.GetValue<int>().ToString();
                if (string.IsNullOrEmpty(paramAssetBundleName))
                {
                    return;
                }
                
                assetBundleName = string.Format(assetBundleName, paramAssetBundleName);
            }

            // A new instance is published only when a name changed, so listeners such as binders
            // do not reload the same asset on repeated updates.
            if (_assetSource.Value == null || _assetSource.Value.AssetName != assetName || _assetSource.Value.AssetBundleName != assetBundleName)
            {
                _assetSource.Value = new AssetSource(assetName, assetBundleName);
            }
        }

        private void OnDestroy()
        {
            _assetNameParam.SafeDispose();
            _assetBundleNameParam.SafeDispose();
        }
    }
}
