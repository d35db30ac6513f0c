/*
 * Component that feeds one AssetSource into the loading logic of AssetSourceBinderBase. The source
 * comes either from an observed value or from an inline serialized field, chosen by _assetType. An
 * observed source triggers a reload on every change, while the inline source loads once at Start.
 */
using Framework.Attributes;
using Framework.Extensions;
using Framework.Mvvm;
using UnityEngine;

namespace Framework.Assets
{
    public abstract class AssetSourceBinder<T> : AssetSourceBinderBase<T>, AssetSource.IImplement where T: Object
    {
        [SerializeField] 
        protected AssetSourceBinderEnums.AssetTypes _assetType;
        
        [SerializeField, ConditionalField("_assetType", false, AssetSourceBinderEnums.AssetTypes.SourceObserver), Observes(typeof(AssetSource))] 
        protected Observer _assetSourceObserver;
        
        [SerializeField, ConditionalField("_assetType", false, AssetSourceBinderEnums.AssetTypes.Source)] 
        private AssetSource _assetSource;

        protected virtual void Start()
        {
            // The observer wins whenever it is set; the inline source is used only when it is not.
            if (_assetSourceObserver != null && _assetSourceObserver.IsSet())
            {
                _assetSourceObserver.AddListener<AssetSource>(Load);
            }
            else if (_assetSource != null)
            {
                Load(_assetSource);    
            }
        }

        public void UpdateAssetSources()
        {
            _assetSource.UpdateAsset();
        }

        protected override void OnDestroy()
        {
            _assetSourceObserver.SafeDispose();
            base.OnDestroy();
        }

        /// <summary>
        /// Editor validation clears whichever field the chosen _assetType does not use, so a stale
        /// value cannot take over at Start.
        /// </summary>
        protected virtual void OnValidate()
        {
            if (_assetType != AssetSourceBinderEnums.AssetTypes.Source)
            {
                _assetSource = null;
            }

            if (_assetType != AssetSourceBinderEnums.AssetTypes.SourceObserver)
            {
                _assetSourceObserver = null;
            }
        }
    }
}
