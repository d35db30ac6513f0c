/*
 * Coroutine yield instruction that starts async asset creation when it is constructed. It keeps
 * waiting until the creation callback fires, then exposes the created asset.
 */
using UnityEngine;
using Framework.Common;
using Framework.Extensions;
using System;

namespace Framework.Assets
{
	public class WaitUntilAssetLoaded<T> : CustomYieldInstruction where T : UnityEngine.Object
	{
		public T Asset { get; private set; }
		private bool finished;
		public override bool keepWaiting { get { return !finished; } }

		public WaitUntilAssetLoaded(AssetSource assetSource, Transform parent = null)
		{
			Locator.Get<IAssetService>().CreateAssetAsync<T>(assetSource, (obj) =>
			{
				finished = true;
				Asset = obj;
			},
			parent);
		}
	}
}
