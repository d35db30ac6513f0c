/*
 * Writes a bound color onto this object's visual component. The observer may deliver a Color or a
 * uint, and a uint is first turned into a Color by DisplayUtils.UIntToColor. Listeners are added
 * in Start, and the observer is disposed in OnDestroy.
 */
using UnityEngine;
using Framework.Extensions;
using Framework.Mvvm;
using TMPro;
using UnityEngine.UI;

namespace Framework.Display
{
    public class ColorBinder : MonoBehaviour
    {
        [Observes(typeof(Color), typeof(uint))] [SerializeField] private Observer _color;

        void Start()
        {
            _color.AddListener<Color>(OnChange);
            _color.AddListener<uint>(OnChange);
        }

        void OnChange(uint uintColor)
        {
            OnChange(DisplayUtils.UIntToColor(uintColor));
        }
        void OnChange(Color color)
        {
            // The target is resolved on the first change and cached: a Graphic, else a Renderer,
            // else a ColorMultiplier that is fetched or added, so there is always something to
            // write to.
            if (!_visualComponent)
            {
                _visualComponent = GetComponent<Graphic>();
                if (!_visualComponent)
                {
                    _visualComponent = GetComponent<Renderer>();
                    if (!_visualComponent)
                    {
                        _visualComponent = gameObject.GetOrAddComponent<ColorMultiplier>();
                    }
                }
            }

            // TMP_SubMeshUI derives from Graphic, so it has to be tested first. Its material is
            // colored only if the shared material has _Color.
            if (_visualComponent is TMP_SubMeshUI tmpSubMesh)
            {
                if (tmpSubMesh.sharedMaterial != null && tmpSubMesh.sharedMaterial.HasProperty("_Color"))
                {
                    tmpSubMesh.material.color = color;
                }
            }
            else if (_visualComponent is Graphic graphic)
            {
                graphic.color = color;
            }
            else if(_visualComponent is TMP_Text tmp)
            {
                tmp.color = color;
            }
            else if (_visualComponent is SpriteRenderer spriteRenderer)
            {
                spriteRenderer.color = color;
            }
            else if(_visualComponent is ColorMultiplier cm)
            {
                cm.color = color;
            }
            else if (_visualComponent is Renderer renderer)
            {
                // Reading renderer.material makes a per-renderer copy, so the write is skipped
                // when the shared material already has this color.
                if (renderer.sharedMaterial != null && renderer.sharedMaterial.HasProperty("_Color") && color != renderer.sharedMaterial.color)
                {
                    renderer.material.color = color;
                }
            }
        }

        void OnDestroy()
        {
            _color.Dispose();
        }

        private Component _visualComponent;
    }
}
