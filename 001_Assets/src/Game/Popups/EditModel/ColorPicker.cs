/*
 * Turns a touch on the picker's sprite into a color, and keeps observable color, packed uint and
 * six-digit hex values in step with an observed model color. Model changes arrive through the
 * listeners added in Start, while picks and typed hex both pass through SetColor, which fires
 * _onColorPick.
 */
using Framework.Display;
using Framework.Mvvm;
using Framework.Touch;
using Game.Data;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Game.Popups.EditModel
{
    public class ColorPicker : ObservableBehaviour, IPointerDownHandler
    {        
        [SerializeField]
        [Observes(typeof(uint), typeof(Color))]
        private Observer _modelBaseColor;

        [SerializeField]
        private ActionObserver _onColorPick;
        private Observable<Color> _color;
        private Observable<uint> _uintColor;
        private Observable<string> _hexColor;
        private ObservableAction<string> _setHexColor;

        public ColorPicker()
        {
            AddObservable("_color", ref _color);            
            AddObservable("_uintColor", ref _uintColor);
            AddObservable("_hexColor", ref _hexColor);
            // Exposes SetHexColor as an observable action so that bound views can submit typed hex
            // text.
            AddObservable("_setHexColor", ref _setHexColor).Value = SetHexColor;
        }

        void Start()
        {
            _modelBaseColor.AddListener<uint>(OnBaseColorChange);
            _modelBaseColor.AddListener<Color>(OnBaseColorChange);
        }

        private void OnBaseColorChange(uint uintColor)
        {            
            // "X6" pads to at least six digits and the substring keeps characters two to seven, so
            // 0xFF336699 becomes "FF336699" and then "336699".
            _hexColor.Value = uintColor.ToString("X6").Substring(2, 6);
        }
        private void OnBaseColorChange(Color color)
        {            
            _hexColor.Value = DisplayUtils.ColorToHex(color).Substring(0, 6);
            _color.Value = color;
        }

        public void OnPointerDown(PointerEventData eventData)
        {                        
            Texture2D texture = GetComponent<Image>().sprite.texture;
            Vector2 point = transform.InverseTransformPoint(TouchManager.GetTouchPosition(eventData.pointerId));            
            Rect rect = (transform as RectTransform).rect;
            // Shifts the center-origin local point to a corner origin and scales it to texture
            // pixels: with a width of 200, a texture 512 wide and x = -50, the result is (-50 +
            // 100) * 2.56 = 128.
            point.x = (point.x + (rect.width / 2)) * (texture.width / rect.width);
            point.y = (point.y + (rect.height / 2)) * (texture.height / rect.height);            
            Color color = texture.GetPixel(Mathf.RoundToInt(point.x), Mathf.RoundToInt(point.y));
            SetColor(color);
            // SetColor leaves the hex text alone, so it is refreshed here.
            _hexColor.Value = DisplayUtils.ColorToHex(_color.Value).Substring(0, 6);
        }
        private void SetColor(Color color)
        {
            _color.Value = color;
            _uintColor.Value = DisplayUtils.ColorToUInt(_color.Value);
            _onColorPick.Invoke();              
        }

        private void SetHexColor(string hex)
        {            
            if (hex == null) return;
            // Right-pads short input, so "3F" becomes "3F0000".
            while (hex.Length < 6)
            {
                hex += "0";
            }
            // The appended "FF" makes the parsed color fully opaque.
            if (ColorUtility.TryParseHtmlString("#" + hex + "FF", out Color color))
            {
                SetColor(color);
                return;
            }
            // On a failed parse the text is reset to the current color's hex.
            _hexColor.Value = DisplayUtils.ColorToHex(_color.Value).Substring(0, 6);            
        }

        private void OnDestroy()
        {
            _modelBaseColor.Dispose();
        }
    }
}
