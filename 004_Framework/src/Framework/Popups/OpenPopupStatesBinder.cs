/*
 * Opens a popup through the popups stack service when this binder's properties are applied while
 * the component is enabled. The asset source comes from AssetSourceObserver if one is bound, else
 * from the serialized AssetSource. The model observer, when bound, supplies the popup's content
 * model. UpdateAssetSources refreshes the serialized asset source of every case, and Reset exposes
 * AssetSource for editing.
 */
using System;
using Framework.Assets;
using Framework.Common;
using Framework.Extensions;
using Framework.Mvvm;
using UnityEngine;

namespace Framework.Popups
{
    public class OpenPopupStatesBinder : StatesBinder<OpenPopupStatesBinder.Properties>, AssetSource.IImplement
    {
        [Serializable]
        public class Properties : StatesBinderBase.PropertiesBase
        {
            [Observes(typeof(AssetSource))]
            [SerializeField]
            public Observer AssetSourceObserver;

            [SerializeField]
            public AssetSource AssetSource;

            [Observes(typeof(object))]
            [SerializeField]
            public Observer ModelObserver;
        }

        protected override void OnProperties(Properties properties)
        {
            // A disabled component opens nothing, even when its properties are applied.
            if (enabled)
            {
                // A bound observer takes priority, so the serialized AssetSource is only a
                // fallback.
                var assetSource = properties.AssetSourceObserver.IsSet()
                                      ? properties.AssetSourceObserver.GetValue<AssetSource>()
                                      : properties.AssetSource;
                
                // Without a bound model observer the popup is added with no content model, rather
                // than with a null one.
                if (properties.ModelObserver.IsSet())
                {
                    var model = properties.ModelObserver.GetValue<object>();

                    Locator.Get<IPopupsStackService>().AddPopup(assetSource, model);
                }
                else
                {
                    Locator.Get<IPopupsStackService>().AddPopup(assetSource);
                }
            }
        }

        public void UpdateAssetSources()
        {
            for (int i = 0; i < _casesProperties.Length; ++i)
            {
                // Only the serialized AssetSource of each case is refreshed; values coming from
                // observers are left untouched.
                _casesProperties[i].AssetSource.UpdateAsset();
            }
        }

        private void Reset()
        {
            // AddUnique keeps repeated Reset calls from listing the same property twice.
            ExposedProperties.AddUnique(nameof(Properties.AssetSource));
        }
    }
}
