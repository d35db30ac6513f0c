/*
 * Keeps one Tooltip, loaded asynchronously from an asset on first open and reused after that. The
 * latest message, position and closed flag are stored so that a load finishing later applies them.
 */
using Framework.Assets;
using Framework.Common;
using Framework.Extensions;
using UnityEngine;

namespace Framework.Tooltips
{
	public class TooltipService : ITooltipService
	{
		private IAssetService _assetService;
		private Tooltip _tooltip;
		private string _message;
		private Vector2 _position;
		private bool _closed;

		public TooltipService()
		{
			_assetService = Locator.Get<IAssetService>();
		}

		private AssetSource _tooltipAssetSource = new AssetSource("Tooltip.prefab", "shared/misc");

		public bool IsOpened()
		{
			return _tooltip != null && _tooltip.gameObject.activeSelf;
		}

		public void CloseTooltip()
		{
			_closed = true;
			if (_tooltip != null && _tooltip.gameObject.activeSelf)
			{
				_tooltip.gameObject.SetActive(false);
			}
		}

		public void OpenTooltip(string message, Vector2 position, Transform parent)
		{
			_message = message;
			_position = position;
			_closed = false;
			if (_tooltip == null)
			{
				Debug.Log("Generating first tooltip");
				// While a load is pending _tooltip is still null, so another open starts another
				// load.
				_assetService.CreateAssetAsync<Tooltip>(_tooltipAssetSource, OnToolTipLoaded, parent);
			}
			else
			{
				_tooltip.transform.SetParent(parent, false);
				SetCurrentTooltip();
			}
		}

		private void OnToolTipLoaded(Tooltip toolTip)
		{
			if (toolTip != null)
			{
				// A later load replaces an earlier instance and destroys it.
				if (_tooltip != null)
					_tooltip.SafeDestroy();
				_tooltip = toolTip;
				SetCurrentTooltip();
				// Hides again if CloseTooltip was called while the asset was loading.
				_tooltip.gameObject.SetActive(!_closed);
			}
		}

		public void SetPosition(Vector2 position)
		{
			_position = position;
			if (_tooltip != null)
			{
				_tooltip.SetPosition(_position);
			}
		}

		private void SetCurrentTooltip()
		{
			// Activates before SetText, which only starts its sizing coroutine when the object is
			// active in the hierarchy.
			_tooltip.gameObject.SetActive(true);
			_tooltip.SetText(_message);
			_tooltip.SetPosition(_position);
		}
	}
}
