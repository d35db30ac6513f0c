using UnityEngine;
using Framework.Common;
using Framework.Extensions;

namespace Framework.Assets
{
    public class PrefabAssetSourceBinder : AssetSourceBinder<GameObject>
    {
        [SerializeField]
        private bool _loadOnMainRoot;

        [SerializeField]
        private bool _fitInParent;

        private Rect _parentBounds;

        /// <summary>
        /// The parent transform of the loaded prefab. The component's transform will be used if <see cref="_loadOnMainRoot"/> is false.
        /// The transform bounds will be stored if <see cref="_fitInParent"/> is enabled.
        /// </summary>
        protected override Transform GetParentTransform()
        {
            Transform parent = _loadOnMainRoot ? Locator.Get<IMain>().transform : base.GetParentTransform();
            if (_fitInParent)
                _parentBounds = parent.GetBounds();
            return parent;
        }

        protected override void OnLoaded(GameObject obj)
        {
            base.OnLoaded(obj);

            if (_fitInParent && _obj != null)
            {
                _obj.transform.localScale = Vector3.one;
                _obj.transform.FitWithinSizes(_parentBounds.width, _parentBounds.height);
            }
        }
    }
}
