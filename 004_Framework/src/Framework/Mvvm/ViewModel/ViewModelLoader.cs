/*
 * Loads a prefab and, once it is loaded, gives the value of the observed model to the prefab's
 * ViewModelBase.
 */
using Framework.Assets;
using Framework.Common.Mvvm;
using Framework.Extensions;
using UnityEngine;


namespace Framework.Mvvm
{
    public class ViewModelLoader : PrefabLoader
    {
        [SerializeField]
        [Observes(typeof(object))]
        [UnityEngine.Serialization.FormerlySerializedAs("_modelObject")]
        Observer _modelObserver;


        protected override void Init()
        {
            base.Init();

            // Nothing is assigned when no prefab is loaded.
            if (_loadedPrefab)
            {
                _loadedPrefab.GetComponent<ViewModelBase>().ModelObject = _modelObserver.GetValue<object>();
            }
        }
    }
}
