/*
 * Multiplies colors down the transform hierarchy. The color written to a Graphic, TMP text,
 * SpriteRenderer or Renderer material is this object's color, times the component's own captured
 * color, times the colors of the ColorMultipliers on its parents. Setting color stores the value
 * and applies it, then re-applies each child, adding a ColorMultiplier to any child that lacks
 * one, unless _stopHere is set, so a change spreads through the subtree. Setting hsv works the
 * same way on materials that have _Hue, _Sat and _Val. The visual component is resolved on the
 * first color set.
 */
using UnityEngine;
using System.Collections.Generic;
using Framework.Extensions;
using TMPro;
using UnityEngine.UI;

namespace Framework.Display
{
    [ExecuteAlways]
    [DisallowMultipleComponent]
    public class ColorMultiplier : MonoBehaviour
    {
        /// <summary>
        /// Initialize clears this when no usable component exists; after that, color sets only
        /// store and spread the value.
        /// </summary>
        [SerializeField] private bool _hasVisualComponent = true;
        /// <summary>
        /// Stays false until the first apply, and while false SetColor captures the component's
        /// current color as the base. SetColorDidSet lets callers force a recapture.
        /// </summary>
        [SerializeField] protected bool _localColorDidSet;
        [SerializeField] protected Color _localComponentColor = new Color(1,1,1,1);
        /// <summary>
        /// This is the object's own multiplier; the final color written out is computed in
        /// MultiplyColor.
        /// </summary>
        [SerializeField][ReadOnly] private Color _color = new Color(1,1,1,1);
        [SerializeField][HideInInspector] private Vector3 _localComponentHSV = new Vector3(0,1,1);

        [SerializeField][HideInInspector] private Vector3 _hsv = new Vector3(0,1,1);
        [HideInInspector][SerializeField] private bool _localHSVDidSet;
        
        [SerializeField] protected bool _stopHere;
        
        protected Component _visualComponent;
        
        private bool _isInitialized;

        void Initialize()
        {
            if (_hasVisualComponent)
            {
                DefineVisualComponent();
                // A UIRaycast counts as having no visual component.
                if (!_visualComponent || _visualComponent is UIRaycast)
                {
                    _visualComponent = null;
                    _hasVisualComponent = false;
                }
            }
        }

        protected virtual void DefineVisualComponent()
        {
            _visualComponent = GetComponent<Graphic>();
            if (!_visualComponent)
            {
                _visualComponent = GetComponent<Renderer>();
            }
        }

        public void SetColorDidSet(bool value)
        {
            _localColorDidSet = value;
        }

        public Color color
        {
            get => _color;
            set
            {
                // The component is resolved on the first color set, which OnEnable usually
                // triggers by assigning the stored color.
                if (!_isInitialized)
                {
                    _isInitialized = true;
                    
                    Initialize();
                }
                
                _color = value;
                if (_hasVisualComponent && _visualComponent)
                {
                    SetColor();
                    _localColorDidSet = true;
                }

                if (!_stopHere)
                {
                    for (int i = 0; i < transform.childCount; i++)
                    {
                        ColorMultiplier colorMultiplier = transform.GetChild(i).GetComponent<ColorMultiplier>();
                        if (colorMultiplier == null)
                        {
                            colorMultiplier = transform.GetChild(i).gameObject.AddComponent<ColorMultiplier>();
                        }

                        // Assigning the child's color to itself reruns the child's setter, so it
                        // recomputes from the new parent color. The recursion stops at leaves or
                        // at a _stopHere object.
                        colorMultiplier.color = colorMultiplier.color;
                    }
                }
                
                
            }
        }

        protected virtual void SetColor()
        {
            
            if (_visualComponent is TMP_SubMeshUI tmpSubMesh)
            {
                if (!_localColorDidSet && tmpSubMesh.sharedMaterial != null && tmpSubMesh.sharedMaterial.HasProperty("_Color"))
                {
                    _localComponentColor = tmpSubMesh.material.color;
                    
                }
                if (tmpSubMesh.sharedMaterial != null && tmpSubMesh.sharedMaterial.HasProperty("_Color"))
                {
                    tmpSubMesh.material.color = MultiplyColor();
                }
            }
            else if (_visualComponent is Graphic graphic)
            {
                // The base is captured only once, so repeated sets multiply the original color. A
                // graphic at (1,0.5,0.5,1) with color (0.5,1,1,1) gives (0.5,0.5,0.5,1) every
                // time, not 0.25 on the second set.
                if (!_localColorDidSet)
                {
                    _localComponentColor = graphic.color;
                }

                graphic.color = MultiplyColor();
            }
            else if (_visualComponent is TMP_Text tmp)
            {
                if (!_localColorDidSet)
                {
                    _localComponentColor = tmp.color;
                }

                tmp.color = MultiplyColor();
            }
            else if (_visualComponent is SpriteRenderer spriteRenderer)
            {
                if (!_localColorDidSet)
                {
                    _localComponentColor = spriteRenderer.color;
                }

                spriteRenderer.color = MultiplyColor();
            }
            else if (_visualComponent is Renderer renderer)
            {
                var color = MultiplyColor();
                // Nothing is written and no base is captured when the result already equals the
                // shared material's color, so no material copy is made.
                if (renderer.sharedMaterial  != null && renderer.sharedMaterial .HasProperty("_Color") && color != renderer.sharedMaterial.color)
                {
                    if (!_localColorDidSet)
                    {
                        _localComponentColor = renderer.material.color;
                    }

                    renderer.material.color = color;
                }
            }
        }

        /// <summary>
        /// The shader IDs for the hue, saturation and value floats are looked up once.
        /// </summary>
        static readonly int hue = Shader.PropertyToID("_Hue");
        static readonly int sat = Shader.PropertyToID("_Sat");
        static readonly int val = Shader.PropertyToID("_Val");
        public Vector3 hsv
        {
            get => _hsv;
            set
            {
                _hsv = value;
                
                if (_hasVisualComponent)
                {
                    if (_visualComponent is Graphic graphic)
                    {
                        Material m = graphic.material;
                        // HSV is applied only to Graphic materials that expose all three floats;
                        // in any other case the value is just stored and spread to children.
                        if (m != null && m.HasProperty("_Hue") && m.HasProperty("_Sat") && m.HasProperty("_Val"))
                        {
                            if (!_localHSVDidSet)
                            {
                                _localComponentHSV = new Vector3(
                                    m.GetFloat(hue),
                                    m.GetFloat(sat),
                                    m.GetFloat(val));
                            }
                            Vector3 finalHSV = MultiplyHSV();
                            m.SetFloat(hue, finalHSV.x); 
                            m.SetFloat(sat, finalHSV.y);
                            m.SetFloat(val, finalHSV.z);
                        }
                    }

                    _localHSVDidSet = true;
                }
                
                if (!_stopHere)
                {
                    for (int i = 0; i < transform.childCount; i++)
                    {
                        ColorMultiplier colorMultiplier = transform.GetChild(i).GetComponent<ColorMultiplier>();
                        if (colorMultiplier == null)
                        {
                            colorMultiplier = transform.GetChild(i).gameObject.AddComponent<ColorMultiplier>();
                        }

                        colorMultiplier.hsv = colorMultiplier.hsv;
                    }
                }
            }
        }

        /// <summary>
        /// Gives every Graphic in the subtree, inactive ones included, its own copy of the given
        /// material unless it already uses that shader.
        /// </summary>
        public void EnableHSVMaterial(Material material)
        {
            Graphic[] graphics = gameObject.GetComponentsInChildren<Graphic>(true);
            foreach (var graphic in graphics)
            {
                if (graphic.material == null || graphic.material.shader != material.shader)
                {
                    graphic.material = new Material(material);
                }
            }
        }
        
        Vector3 MultiplyHSV()
        {
            // Hue is added while saturation and value are multiplied: a base of (0.1,1,0.8) with
            // _hsv (0.2,0.5,1) gives (0.3,0.5,0.8). The parent's combined result is then folded in
            // the same way, recursively up the chain.
            Vector3 localHSV = new Vector3(_localComponentHSV.x + _hsv.x, _localComponentHSV.y * _hsv.y ,_localComponentHSV.z * _hsv.z);
            
            if (transform.parent && transform.parent.GetComponent<ColorMultiplier>())
            {
                Vector3 parentHSV =transform.parent.GetComponent<ColorMultiplier>().MultiplyHSV();
                return new Vector3(localHSV.x + parentHSV.x,localHSV.y * parentHSV.y ,localHSV.z * parentHSV.z);
            }
            return localHSV;
        }
        
        

        
        private void OnEnable()
        {
            // The list stays null until MultiplyColor has run with a parent, so enabling keeps
            // reapplying the stored color until that has happened.
            if (_parentsColorMultiplier == null)
            {
                color = _color;
            }
        }

        List<ColorMultiplier> _parentsColorMultiplier;
        protected Color MultiplyColor()
        {           
            if (transform && transform.parent)
            {
                if (_parentsColorMultiplier == null)
                {
                    _parentsColorMultiplier = new List<ColorMultiplier>();
                }
                // The list is allocated once and reused for each lookup.
                transform.GetComponentsInParentsNoGC(_parentsColorMultiplier);

            }
            if (_parentsColorMultiplier?.Count > 0)
            {
                // With color (1,1,1,0.5), base (1,0,0,1) and one parent color (0.5,0.5,0.5,1), the
                // result is (0.5,0,0,0.5). Parents contribute only their multiplier, not their
                // base, and this object is skipped if the lookup returns it.
                Color finalColor = color * _localComponentColor;
                for (int i = 0; i < _parentsColorMultiplier.Count; i++)
                {
                    if (_parentsColorMultiplier[i] && _parentsColorMultiplier[i] != this)
                    {
                        finalColor *= _parentsColorMultiplier[i].color;
                    }
                }
                return finalColor;
            }
            else
            {
                return color * _localComponentColor;
            }
        }
    }
}
