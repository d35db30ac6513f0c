/*
 * Scales a SpriteRenderer so that its sprite fills the RectTransform's rect. This happens on
 * Awake, whenever the rect's dimensions change (in edit mode too), and from a context menu.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Framework.Display
{
    [RequireComponent(typeof(RectTransform))]
    [RequireComponent(typeof(SpriteRenderer))]
    [ExecuteInEditMode]
    public class SpriteRendererRectTransform : UIBehaviour
    {
        private RectTransform _rectTransform;
        private SpriteRenderer _spriteRenderer;

        protected override void Awake()
        {
            base.Awake();
            this.UpdateScale();
        }

        protected override void OnRectTransformDimensionsChange()
        {
            this.UpdateScale();
        }

        [ContextMenu("Update Scale")]
        public void UpdateScale()
        {
            if (!this._rectTransform)
            {
                this._rectTransform = GetComponent<RectTransform>();
            }

            if (!this._spriteRenderer)
            {
                this._spriteRenderer = GetComponent<SpriteRenderer>();
            }

            if (this._spriteRenderer.sprite)
            {
                var pixelsPerUnit = this._spriteRenderer.sprite.pixelsPerUnit;

                // Scale is rect size times pixels per unit over sprite pixel size, so a 200-unit
                // rect with a 100-pixel sprite at 100 pixels per unit gives 200. Without a sprite,
                // nothing changes.
                transform.localScale = new Vector2(
                this._rectTransform.rect.width * pixelsPerUnit / this._spriteRenderer.sprite.rect.width,
                this._rectTransform.rect.height * pixelsPerUnit / this._spriteRenderer.sprite.rect.height
                );
            }
        }
    }
}
