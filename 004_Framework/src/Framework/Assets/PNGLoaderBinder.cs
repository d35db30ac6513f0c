/*
 * Loads a PNG from a URL template whose placeholders are filled from observed string, int or uint
 * values, and exposes the texture, a loaded flag and an error flag as observables. Start
 * subscribes to each set observer, and any value change rebuilds the parameter array. Once every
 * slot holds a non-empty string, Load resets the three observables, formats the URL and requests
 * the texture from the asset service. OnLoaded publishes either the result or the error.
 * ResetLoader detaches the previous loader's callback so a superseded request cannot overwrite
 * newer state.
 */
using System;
using UnityEngine;
using Framework.Mvvm;
using Framework.Common;
using Framework.Attributes;

namespace Framework.Assets
{
	public class PNGLoaderBinder : ObservableBehaviour
	{
		[SerializeField]
		private string _url;
		[SerializeField]
		private bool _nonReadable = true;
		[SerializeField]
		private bool _mipmaps;

		[Observes(typeof(string), typeof(int), typeof(uint))]
		[SerializeField]
		private Observer[] _paramsObservers;
		private string[] _params;

		private string _urlFormatted;

		private Texture2DLoader _texture2DLoader;

		private Observable<Texture2D> _texture;
		private Observable<bool> _isLoaded;
		private Observable<bool> _isError;

		public PNGLoaderBinder()
		{
			AddObservable(nameof(_texture), ref _texture, null);
			AddObservable(nameof(_isLoaded), ref _isLoaded, false);
			AddObservable(nameof(_isError), ref _isError, false);
		}

		private void Start()
		{
			if (_paramsObservers != null)
			{
				for (int i = 0; i < _paramsObservers.Length; i++)
				{
					if (_paramsObservers[i] != null && _paramsObservers[i].IsSet())
					{
						_paramsObservers[i].AddListener<string>(BindParams);
						_paramsObservers[i].AddListener<int>(BindParams);
						_paramsObservers[i].AddListener<uint>(BindParams);
					}
				}
			}
			// With no observers the URL needs no parameters, so loading starts at once; otherwise
			// loading is left to the listeners.
			if (_paramsObservers == null || _paramsObservers.Length == 0)
				GenerateParams();
		}

		private void BindParams(uint newParams) => GenerateParams();
		private void BindParams(int newParams) => GenerateParams();
		private void BindParams(string newParams) => GenerateParams();

		private void GenerateParams()
		{
			var allParamsSet = true;
			if (_paramsObservers != null)
			{
				// Rebuilt on each call; an unset observer, a null value, or a type other than the
				// three leaves its slot null, which blocks loading.
				_params = new string[_paramsObservers.Length];
				for (int i = 0; i < _paramsObservers.Length; i++)
				{
					if (_paramsObservers[i] != null
						&& _paramsObservers[i].IsSet()
						&& _paramsObservers[i].ListenerIsSet()
						&& _paramsObservers[i].Observable.GetValueObject() != null)
					{
						if (_paramsObservers[i].GetValueType() == typeof(string))
						{
							_params[i] = _paramsObservers[i].GetValue<string>();
						}
						else if (_paramsObservers[i].GetValueType() == typeof(int))
						{
							_params[i] = _paramsObservers[i].GetValue<int>().ToString();
						}
						else if (_paramsObservers[i].GetValueType() == typeof(uint))
						{
							_params[i] = _paramsObservers[i].GetValue<uint>().ToString();
						}
					}
					else
						allParamsSet = false;
				}

				foreach (var param in _params)
				{
					if (string.IsNullOrEmpty(param))
						allParamsSet = false;
				}
			}

			if (allParamsSet)
				Load();
		}

		private void Load()
		{
			_texture.Value = null;
			_isLoaded.Value = false;
			_isError.Value = false;

			// Example: _url "img/{0}_{1}.png" with params ["7","a"] gives "img/7_a.png".
			_urlFormatted = String.Format(_url, _params);

			ResetLoader();

			_texture2DLoader = Locator.Get<IAssetService>().LoadTexture2D(_urlFormatted, OnLoaded, _nonReadable, _mipmaps);
		}

		private void OnLoaded(IAssetLoader loader)
		{
			if (loader != null && loader.Loaded)
			{
				// The cast yields null if the asset is not a Texture2D, yet the loaded flag is
				// still set to true.
				_texture.Value = loader.GetAsset() as Texture2D;
				_isLoaded.Value = true;
			}
			else
			{
				Debug.LogWarning("Couldn't load PNG " + _urlFormatted);
				_isError.Value = true;
			}
		}

		private void ResetLoader()
		{
			if (_texture2DLoader != null)
			{
				_texture2DLoader.RemoveEventListener(OnLoaded);
				_texture2DLoader = null;
			}
		}

		private void OnDestroy()
		{
			ResetLoader();

			if (_paramsObservers != null)
			{
				for (int i = 0; i < _paramsObservers.Length; i++)
					_paramsObservers[i].Dispose();
			}
		}
	}
}
