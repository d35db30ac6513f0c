/*
 * Shows a blurred snapshot of the scene in a RawImage that covers the screen past the safe area,
 * and swaps that image's material depending on whether the binder has properties. Awake registers
 * OnResize with ScreenSizeHelper, applies it once, and then renders every enabled camera into a
 * small texture that is blurred in place. OnDestroy unregisters the delegate and frees both render
 * textures.
 */
using Framework.Display;
using Framework.Extensions;
using Framework.Mvvm;
using UnityEngine;
using UnityEngine.UI;

namespace Framework.Popups
{
    public class PopupBlackoutStatesBinder : StatesBinder<StatesBinderBase.PropertiesBase>
    {
        /// <summary>
        /// Shader property IDs are looked up once per type and reused on every blur pass.
        /// </summary>
        private static readonly int _blurAmountX = Shader.PropertyToID("_BlurAmountX");
        private static readonly int _blurAmountY = Shader.PropertyToID("_BlurAmountY");
        
        [SerializeField]
        private Material _fadeMaterial;
        [SerializeField]
        private Material _stillMaterial;
        [SerializeField]
        private Material _blitMaterial;
        [SerializeField]
        private RawImage _rawImage;
        
        private RenderTexture _renderTexture;
        private RenderTexture _tempBuffer;
        
        private RectTransform _rectTransform;

        private void Awake()
        {
            _rectTransform = transform as RectTransform;
            
            // Registering and then calling OnResize directly sets the margins for the current
            // screen without waiting for the first resize event.
            ScreenSizeHelper.SetResizeDelegate(OnResize);
            OnResize();
            
            // CreateTexture writes to _rawImage without a null check, so the RawImage must be
            // assigned even though the property handlers allow it to be missing.
            CreateTexture();
        }

        private void OnResize()
        {
            // Each edge is offset by the negated safe-area margin for that side.
            _rectTransform.SetRectTop(-ScreenSizeHelper.SafeArea.TopMargin);
            _rectTransform.SetRectBottom(-ScreenSizeHelper.SafeArea.BottomMargin);
            _rectTransform.SetRectLeft(-ScreenSizeHelper.SafeArea.LeftMargin);
            _rectTransform.SetRectRight(-ScreenSizeHelper.SafeArea.RightMargin);
        }

        /// <summary>
        /// Non-null properties show the still material, and a null value in OnPropertiesNull
        /// switches to the fade material.
        /// </summary>
        protected override void OnProperties(StatesBinderBase.PropertiesBase properties)
        {
            if (_rawImage != null)
            {
                _rawImage.material = _stillMaterial;
            }
        }

        protected override void OnPropertiesNull()
        {
            if (_rawImage != null)
            {
                _rawImage.material = _fadeMaterial;
            }
        }

        private void CreateTexture()
        {
            if (_renderTexture == null)
            {
                // Height is fixed at 128 and width follows the aspect ratio, rounded up: an aspect
                // ratio of 1.7778 gives 227.56, so the texture is 228x128.
                float size = 128;
                _renderTexture = new RenderTexture((int) Mathf.Ceil(ScreenSizeHelper.AspectRatio * size), (int)size, 0);
                _tempBuffer = new RenderTexture(_renderTexture.width, _renderTexture.height, 0);
                _rawImage.texture = _renderTexture;
            }
            
            // Each enabled camera draws into the texture once, and its target is then set back to
            // null so that it renders to the screen again.
            var cameras = Camera.allCameras;
            for (int i = 0; i < cameras.Length; ++i)
            {
                if (cameras[i].enabled)
                {
                    cameras[i].targetTexture = _renderTexture;
                    cameras[i].Render();
                    cameras[i].targetTexture = null;
                }
            }

            // Each pass blurs into _tempBuffer and back, so after two passes (four blits) the
            // result ends up in _renderTexture. The vertical amount is 0.9 of the horizontal,
            // 0.0108.
            for (int i = 0; i < 2; ++i)
            {
                float blur = 0.012f;
                _blitMaterial.SetFloat(_blurAmountX, blur);
                _blitMaterial.SetFloat(_blurAmountY, blur * 0.9f);
                Graphics.Blit(_renderTexture, _tempBuffer, _blitMaterial, -1);
                Graphics.Blit(_tempBuffer, _renderTexture, _blitMaterial, -1);
            }
        }

        protected override void OnDestroy()
        {
            ScreenSizeHelper.SetResizeDelegate(OnResize, false);

            // _tempBuffer is created together with _renderTexture, so a single check covers both.
            if (_renderTexture != null)
            {
                _renderTexture.DiscardContents();
                Destroy(_renderTexture);
                Destroy(_tempBuffer);
            }
            
            base.OnDestroy();
        }
    }
}
