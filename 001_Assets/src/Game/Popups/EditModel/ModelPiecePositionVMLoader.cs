/*
 * Displays one placed model piece under this transform. Every model change reapplies position, z
 * rotation and scale; when M is a different object the old piece is destroyed and the prefab named
 * in game data loads asynchronously. OnPieceLoaded tints the piece and its listed layers through
 * ColorMultiplier and switches layer children, so color edits reach the screen only on a new load.
 */
using Framework.Assets;
using Framework.Common;
using Framework.Display;
using Framework.Extensions;
using Framework.Mvvm;
using Game.Data;
using UnityEngine;

namespace Game.Popups.EditModel
{
    public class ModelPiecePositionVMLoader : ViewModel<ModelPiecePositionModel>
    {
        private ModelPiecePositionModel _loadedModel;
        private GameObject _piece;
        private Coroutine _loading;

        protected override void OnModelChange()
        {
            // Reference comparison: a changed field on the same object only refreshes the
            // transform below, never the prefab.
            if (M != _loadedModel)
            {
                _loadedModel = M;
                if (_piece)
                {
                    Destroy(_piece);
                }
                string filename = Locator.Get<IDataService>().GameData.GetModelPieceById(M.id).filename;
                // Stops the previous CreateAssetAsync coroutine before starting another, so only
                // the latest request is in flight.
                Locator.Get<IAssetService>().StopCoroutine(_loading);
                _loading = Locator.Get<IAssetService>().CreateAssetAsync<GameObject>(new AssetSource(filename + ".prefab", "modelpieces/" + filename), OnPieceLoaded, transform);
            }

            transform.localPosition = new Vector3(M.x, M.y);
            transform.localEulerAngles = new Vector3(0f, 0f, M.r);
            transform.localScale = new Vector3(M.sx, M.sy, 1f);
        }

        private void OnPieceLoaded(GameObject piece)
        {
            _piece = piece;
            piece.transform.SetAsFirstSibling();
            SetColor(piece.transform, M.cr, M.cg, M.cb, M.ch, M.cs, M.cv);

            foreach (LayerNameIndexColor layer in M.layers)
            {
                Transform layerTransform = piece.transform.Find(layer.n);
                if (layerTransform == null)
                {
                    continue;
                }
                SetColor(layerTransform, layer.cr, layer.cg, layer.cb, layer.ch, layer.cs, layer.cv);
                if (layer.i != null)
                {
                    // Leaves active only the child named layer.i: with children A, B, C and i "B",
                    // A and C are hidden; layers with null i keep their children as they are.
                    for (int i = 0; i < layerTransform.childCount; i++)
                    {
                        layerTransform.GetChild(i).gameObject.SetActive(layerTransform.GetChild(i).name == layer.i);
                    }
                }
            }
        }

        private static void SetColor(Transform t, float r, float g, float b, float h, float s, float v)
        {
            ColorMultiplier colorMultiplier = t.GetOrAddComponent<ColorMultiplier>();
            colorMultiplier.color = new Color(r, g, b);
            colorMultiplier.hsv = new Vector3(h, s, v);
        }
    }
}
