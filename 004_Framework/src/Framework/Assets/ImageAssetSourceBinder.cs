/*
 * Shows a Sprite on the required Image. The sprite comes either from the asset-source base class
 * or, in Extended mode, from an observed Sprite property, and both routes end in OnLoaded.
 * OnLoaded assigns the sprite, re-enables the image for a non-null sprite and can apply native
 * size and sprite pivot. A null sprite can hide the image. OnValidate drops the observer outside
 * Extended mode.
 */
using Framework.Attributes;
using Framework.Extensions;
using Framework.Mvvm;
using UnityEngine;
using UnityEngine.UI;

namespace Framework.Assets
{
    [RequireComponent(typeof(Image))]
    public class ImageAssetSourceBinder : AssetSourceBinder<Sprite>
    {
        [Observes(typeof(Sprite))]
        [SerializeField]
        [ConditionalField(nameof(_assetType), false, AssetSourceBinderEnums.AssetTypes.Extended)]
        private Observer _sprite;

        [SerializeField]
        private bool _setNativeSize;

        [SerializeField]
        private bool _useSpritePivot;

        [SerializeField]
        private bool _hideOnNull;


        private Image _image;

        protected override void Start()
        {
            // The Image is cached before the listener is added and before base.Start runs, so it
            // is available whenever OnLoaded is reached.
            _image = GetComponent<Image>();
            if (_sprite.IsSet())
                _sprite.AddListener<Sprite>(OnLoaded);
            base.Start();
        }

        protected override void OnLoaded(Sprite sprite)
        {
            base.OnLoaded(sprite);

            // The sprite is assigned even when null, so a missing sprite clears the one shown
            // before.
            _image.sprite = sprite;

            if (sprite)
            {
				if (!_image.enabled)
					_image.enabled = true;

				if (_setNativeSize)
                    _image.SetNativeSize();

                if (_useSpritePivot)
                    _image.UseSpritePivot();
            }
			else if (_hideOnNull)
				_image.enabled = false;
		}

		protected override void OnDestroy()
        {
            _sprite.SafeDispose();
            base.OnDestroy();
        }

        protected override void OnValidate()
        {
            if (_assetType != AssetSourceBinderEnums.AssetTypes.Extended)
                _sprite = null;

            base.OnValidate();
        }
    }
}
