/*
 * Exposes one asset from an AssetRepoSO through an observable named "Object", chosen by an id that
 * may arrive as a string or an int. Deserialization rebuilds that observable for the repo's asset
 * type and sets _length to the repo size. Start subscribes to the id observer, and each change
 * scans the repo for a matching id, publishing its object or null.
 */
using Framework.Extensions;
using Framework.Mvvm;
using UnityEngine;

namespace Framework.Assets {
    public class AssetRepoBinder : ObservableBehaviour, ISerializationCallbackReceiver {
        [SerializeReference]
        private AssetRepoSO _repo;

        private const string OBSERVABLE_NAME = "Object";

        [Observes(typeof(string), typeof(int))]
        [SerializeField]
        private Observer _id;


        private Observable<int> _length;

        public AssetRepoBinder() {
            AddObservable("_length", ref _length);
        }

        public void OnBeforeSerialize() { }

        public void OnAfterDeserialize() {
            if (_repo != null) {
                Observables[OBSERVABLE_NAME] = ObservableUtils.CreateObservableOfType(_repo.GetAssetType());
                _length.Value = _repo.GetSize();
            }
            else {
                Observables[OBSERVABLE_NAME] = new Observable<Object>();
            }
        }

        private void Start() {
            _id.AddListener<string>(OnChange);
            _id.AddListener<int>(OnChange);
        }

        private void OnChange(int i) {
            // Int ids are matched as their decimal text, so 7 finds an asset whose id is "7".
            OnChange(i.ToString());
        }

        private void OnChange(string s) {
            // An empty id or a missing repo leaves the published value unchanged.
            if (string.IsNullOrEmpty(s) || _repo == null) return;
            foreach (IAssetPair currAsset in _repo.GetEnumerableAssets()) {
                if (currAsset.GetId() != s) continue;
                Observables[OBSERVABLE_NAME].SetValueObject(currAsset.GetAsObject());
                return;
            }

            Observables[OBSERVABLE_NAME].SetValueObject(null);
        }

        public void SetAssetRepo(AssetRepoSO repo) {
            _repo = repo;
        }

        private void OnDestroy() {
            _id.SafeDispose();
        }
    }
}
