/*
 * Drives one float shader property on the material of the Graphic or Renderer on the same object,
 * and can swap that material for an entry of _swapMaterials. Awake finds the component. Update
 * applies a change only when the float or the swap index differs from what was last applied.
 * Initialize re-reads the material from the component after each swap, optionally replacing it
 * with a private copy. OnEnable calls Update so the value is applied as soon as the component is
 * enabled.
 */
using Framework.Display;
using TMPro;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace Framework.Mvvm
{
    public class MaterialPropertyChange : MonoBehaviour
    {
        [SerializeField] Material[] _swapMaterials;   
        /// <summary>
        /// Index into _swapMaterials; -1 keeps the component's own material, and setting -1 again
        /// later does not restore it.
        /// </summary>
        [SerializeField] private int _materialIndex = -1;
        [SerializeField] float _float;                
        [SerializeField] string _propertyName;        
        /// <summary>
        /// When set, each Initialize assigns a new Material built from the current one, so SetFloat
        /// changes only this object's copy.
        /// </summary>
        [SerializeField] bool _generateNewMaterial;   

        Component _visualComponent;                   
        Material _material;                           
        int _previousMaterialIndex = -1;              
        /// <summary>
        /// Null until the first apply, which forces the first Update to push the value even if it
        /// equals the default.
        /// </summary>
        float? _previousFloat;                        
        bool _initialized;                            

        void Awake()
        {
            // Graphic is tried first; Renderer is the fallback for objects without a UI graphic.
            _visualComponent = GetComponent<Graphic>();

            if (!_visualComponent)
            {
                _visualComponent = GetComponent<Renderer>();
            }
        }

        void OnEnable()
        {
            Update();
        }

        void Initialize()
        {
            _initialized = true;
            if (_visualComponent)
            {
                if (_visualComponent is Graphic graphic)
                {
                    if (_generateNewMaterial)
                    {
                        graphic.material = _material = new Material(graphic.material);
                    }
                    else
                    {
                        _material = graphic.material;
                    }
                }
                else if (_visualComponent is TMP_Text text)
                {
                    if (_generateNewMaterial)
                    {
                        text.fontMaterial = _material = new Material(text.fontMaterial);
                    }
                    else
                    {
                        _material = text.fontMaterial;
                    }
                } 
                else if (_visualComponent is SpriteRenderer spriteRenderer)
                {
                    if (_generateNewMaterial)
                    {
                        spriteRenderer.material = _material = new Material(spriteRenderer.material);
                    }
                    else
                    {
                        _material = spriteRenderer.material;
                    }
                }
                else if (_visualComponent is Renderer renderer)
                {
                    if (_generateNewMaterial)
                    {
                        renderer.material = _material = new Material(renderer.material);
                    }
                    else
                    {
                        _material = renderer.material;
                    }
                }
            }
        }

        void SwapMaterial(Material material)
        {
            if (_visualComponent)
            {
                if (_visualComponent is Graphic graphic)
                {
                    graphic.material = material;
                }
                else if (_visualComponent is TMP_Text text)
                {
                    text.fontMaterial = material;
                } 
                else if (_visualComponent is SpriteRenderer spriteRenderer)
                {
                    spriteRenderer.material = material;
                }
                else if (_visualComponent is Renderer renderer)
                {
                    renderer.material = material;
                }
            }
        }

        void Update()
        {
            // Example: if _float changes from 0 to 1 with the index unchanged, only SetFloat runs.
            // If the index changes from 0 to 2, the material is swapped and re-read first.
            if (_previousFloat == null || _previousFloat != _float || _materialIndex > -1 && _previousMaterialIndex != _materialIndex)
            {
                Debug.Log(this);
                if (_materialIndex > -1 && _previousMaterialIndex != _materialIndex || !_initialized)
                {
                    if (_materialIndex > -1)
                    {
                        // The swap happens before Initialize so that _material refers to the
                        // swapped-in material, or a copy of it, rather than the old one.
                        SwapMaterial(_swapMaterials[_materialIndex]);    
                    }
                    _previousMaterialIndex = _materialIndex;
                    Initialize();
                }
                _previousFloat = _float;
                _material.SetFloat(_propertyName, _float);
            }
        }
    }
}
