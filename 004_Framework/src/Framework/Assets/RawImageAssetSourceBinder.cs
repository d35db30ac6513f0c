/*
 * Shows a Texture2D on the required RawImage, taken from the asset-source base class or, in
 * Extended mode, from an observed texture. A non-null texture re-enables the RawImage. A null
 * texture clears the image but leaves the component enabled.
 */
using Framework.Attributes;
using Framework.Extensions;
using Framework.Mvvm;
using UnityEngine;
using UnityEngine.UI;

namespace Framework.Assets
{
	[RequireComponent(typeof(RawImage))]
	public class RawImageAssetSourceBinder : AssetSourceBinder<Texture2D>
	{
		[Observes(typeof(Texture2D))]
		[SerializeField]
		[ConditionalField(nameof(_assetType), false, AssetSourceBinderEnums.AssetTypes.Extended)]
		private Observer _texture;
		

		private RawImage _rawImage;

		protected override void Start()
		{
			_rawImage = GetComponent<RawImage>();
			if (_texture.IsSet())
				_texture.AddListener<Texture2D>(OnLoaded);
			base.Start();
		}

		protected override void OnLoaded(Texture2D texture)
		{
			base.OnLoaded(texture);

			_rawImage.texture = texture;

			if (texture)
			{
				if (!_rawImage.enabled)
					_rawImage.enabled = true;
			}
		}

		protected override void OnDestroy()
		{
			_texture.SafeDispose();
			base.OnDestroy();
		}

		/// <summary>
		/// Outside Extended mode the observer is dropped in the editor, so Start does not subscribe
		/// to it.
		/// </summary>
		protected override void OnValidate()
		{
			if (_assetType != AssetSourceBinderEnums.AssetTypes.Extended)
				_texture = null;

			base.OnValidate();
		}
	}
}
