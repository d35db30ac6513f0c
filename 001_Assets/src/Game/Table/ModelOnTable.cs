/*
 * Shows one model element as a sprite on the table. Awake adds a sprite renderer, a box collider
 * and a touch alpha check, and subscribes to ModelSavedEvent, which OnDestroy removes. LoadModel
 * requests the texture by model id and version and shows a tiled placeholder until OnTextureLoaded
 * builds the sprite and SetProperSprite swaps it in. OnModelChange adds a wounds counter and
 * switches between the real sprite and the placeholder when the hidden state flips. The wound
 * methods push the changed element to the server.
 */
using System.Collections.Generic;
using Framework.Assets;
using Framework.Common;
using Framework.Common.Data;
using Framework.Events;
using Framework.Extensions;
using Framework.Touch;
using Game.Common.BinaryData;
using Game.Common.Data;
using Game.Multiplayer;
using Game.Popups.EditModel;
using UnityEngine;

namespace Game.Table
{
    public class ModelOnTable : ElementOnTable
    {
        public SpriteRenderer SpriteRenderer { get; private set; }
        public BoxCollider2D BoxCollider2d { get; private set; }

        public ModelsBaseContainer ModelsBaseContainerLink { get; set; }

        private Sprite _defaultSprite;
        private WoundsCounter _woundsCounter;
        private Sprite _sprite;
        private Vector2 _spritePivot;
        private bool _hidden;

        protected override void Awake()
        {
            this.SpriteRenderer = this.gameObject.AddComponent<SpriteRenderer>();
            this.BoxCollider2d = this.gameObject.AddComponent<BoxCollider2D>();

            this.gameObject.AddComponent<SpriteRendererTouchAlphaCheck>();

            DomainEvents.Register<ModelSavedEvent>(OnModelReload);

            base.Awake();
        }

        public void SetDefaultSprite(Sprite defaultSprite)
        {
            this._defaultSprite = defaultSprite;
        }

        private void OnModelReload(ModelSavedEvent m)
        {
            // Reloads only for the same model with a new version. The version is stored first so
            // that the texture path built in LoadModel carries it.
            if (Model.modelId == m.Model.id && Model.version != m.Model.version)
            {
                Model.version = m.Model.version;
                LoadModel();
            }
        }

        public void LoadModel()
        {
            Locator.Get<IAssetService>().LoadTexture2D("models/" + Model.modelId.ToString() + ".png?v=" + Model.version.ToString(), OnTextureLoaded, false, true);
            // A sprite already on screen stays while a new texture loads. The placeholder is used
            // only when nothing is shown yet.
            if (this.SpriteRenderer.sprite == null)
            {
                this.SetDefaultSprite();
            }
        }

        private void SetDefaultSprite()
        {
            this.SpriteRenderer.sprite = this._defaultSprite;
            this.SpriteRenderer.drawMode = SpriteDrawMode.Tiled;
            // With no width or length set, the size falls back to texture size divided by
            // image_scale; for example, 400×200 at scale 2 gives 200×100. Tiled mode lets
            // SpriteRenderer.size stretch the placeholder to that size.
            var size = Model.width == 0 || Model.length == 0 ? new Vector3(Model.texture_width / Model.image_scale, Model.texture_height / Model.image_scale, 1) : new Vector3(Model.width,
                Model.length, 1);

            // Sizes of 4096 or more leave the scale and size unchanged.
            if (size.x < 4096 && size.y < 4096)
            {
                this.transform.SetScale(1);

                this.SpriteRenderer.size = size;
                this.BoxCollider2d.size = size;
            }
        }

        private void OnTextureLoaded(IAssetLoader loader)
        {
            // The callback can arrive after the object or its components are gone. Unity's bool
            // conversion of a destroyed component is false.
            if (Model != null && loader?.Loaded == true && !this.gameObject.IsDestroyed() && this.BoxCollider2d && this.SpriteRenderer)
            {
                if (loader is Texture2DLoader texture2DLoader)
                {
                    // Converts the pivot to the 0–1 range of the texture. For example, pivot_x 100
                    // with scale 2 on a 400-wide texture gives 0.5.
                    _spritePivot = new Vector2(Model.pivot_x * Model.image_scale / Model.texture_width,
                        Model.pivot_y * Model.image_scale / Model.texture_height);
                    _sprite = texture2DLoader.GetSprite(Model.image_scale, _spritePivot.x, _spritePivot.y);

                    // The sprite is kept even while hidden, so OnModelChange can show it later
                    // without loading again.
                    if (_sprite != null && !_hidden)
                    {
                        SetProperSprite();
                    }
                }
            }
        }

        private void SetProperSprite()
        {
            this.BoxCollider2d.size = new Vector2(Model.texture_width / Model.image_scale, Model.texture_height / Model.image_scale);
            //Ustawiam w pierwszej kolejności, ponieważ potem tworzenie Outline potrzebuje maja na temat "scale".
            this.transform.SetScale(1);

            // Resetting the size clears the placeholder's tiled size, and Simple mode draws the
            // sprite at its own size.
            this.SpriteRenderer.size = Vector2.one;
            this.SpriteRenderer.drawMode = SpriteDrawMode.Simple;
            this.SpriteRenderer.sprite = _sprite;

            // Moves the collider centre from the pivot to the sprite centre. For example, pivot x
            // 0.25 on a 200-wide collider gives an x offset of 50.
            this.BoxCollider2d.offset = new Vector2((0.5f - _spritePivot.x) * this.BoxCollider2d.size.x,
                (0.5f - _spritePivot.y) * this.BoxCollider2d.size.y);
        }

        public override void Delete()
        {
            // Takes the model out of its container's list before the element itself is deleted.
            if (ModelsBaseContainerLink != null && ModelsBaseContainerLink.ModelsOnTable != null)
            {
                ModelsBaseContainerLink.RemoveModel(this);
            }
            base.Delete();
        }

        public void SetSortingOrder(int order)
        {
            this.SpriteRenderer.sortingOrder = order;
        }

        public void AddWound()
        {
            Model.wounds++;
            Model.RaiseChange();
            UpdateModelOnServer();
        }

        public void RemoveWound()
        {
            // Wounds never go below zero. AddWound has no upper limit.
            Model.wounds = Mathf.Max(0, Model.wounds - 1);
            Model.RaiseChange();
            UpdateModelOnServer();
        }

        private void UpdateModelOnServer()
        {
            // Sends only this element, wrapped in a one-item list, as an UpdateElements message.
            var elementsBinaryData = new ElementsListBinaryData()
            {
                elements = new List<ElementBinaryData>() { Model }
            };
            Locator.Get<IMultiplayerServerService>().SendMessage("UpdateElements",
                elementsBinaryData.GetBinaryData());
        }

        protected override void OnModelChange()
        {
            // The counter is created once, on the first change with positive wounds, and parented
            // to this model.
            if (_woundsCounter == null && Model.wounds > 0)
            {
                _woundsCounter = Instantiate(Locator.Get<TableComponents>().WoundsCounter, this.transform, false);
                _woundsCounter.Model = Model;
            }

            // Only non-interactable Model elements with hidden equal to 1 get the placeholder.
            // Interactable ones keep the real sprite.
            bool isHidden = Model.ElementType == ElementType.Model && !IsInteractable && Model.hidden == 1;
            // Acts only when the state flips. Unhiding before the texture has loaded keeps the
            // placeholder.
            if (isHidden != _hidden)
            {
                _hidden = isHidden;
                if (!isHidden && this._sprite != null)
                {
                    SetProperSprite();
                }
                else
                {
                    this.SetDefaultSprite();
                }
            }

            base.OnModelChange();
        }

        protected override void OnDestroy()
        {
            DomainEvents.Unregister<ModelSavedEvent>(OnModelReload);
            base.OnDestroy();
        }
    }
}
