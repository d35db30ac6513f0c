/*
 * Fits a note's background to its text and stores that size as the model's width and length.
 */
using Framework.Extensions;
using TMPro;
using UnityEngine;

namespace Game.Table
{
    public class TextOnTable : ElementOnTable
    {
        [SerializeField] private TMP_Text _text;
        [SerializeField] private Transform _bg;

        protected override void OnModelChange()
        {
            if (_text.text != Model.info)
                _text.text = Model.info;

            ((RectTransform) _text.transform).sizeDelta = new Vector2(286, 24);

            // Width is measured after resetting to 286 so the text wraps there; 100 by 24 text
            // gives a 114 by 34 background.
            var width = Mathf.Min(286, _text.preferredWidth);
            var height = _text.preferredHeight;

            ((RectTransform) _text.transform).sizeDelta = new Vector2(width, height);

            _bg.SetScaleX(width + 14);
            _bg.SetScaleY(height + 10);

            Model.width = _bg.GetScaleX();
            Model.length = _bg.GetScaleY();

            base.OnModelChange();
        }
    }
}
