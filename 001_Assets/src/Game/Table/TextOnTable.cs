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

            var w = Mathf.Min(286, _text.preferredWidth);
            var h = _text.preferredHeight;

            ((RectTransform) _text.transform).sizeDelta = new Vector2(w, h);

            _bg.SetScaleX(w + 14);
            _bg.SetScaleY(h + 10);

            Model.width = _bg.GetScaleX();
            Model.length = _bg.GetScaleY();

            base.OnModelChange();
        }
    }
}
