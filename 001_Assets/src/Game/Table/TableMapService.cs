/*
 * Owns the table map model and changes it in response to user actions: loading scenery lists per
 * category from the server with a cache, adding scenery, setting the ground texture and size,
 * locking, rotating, resetting and saving. Each change is followed by RaiseChange so view models
 * refresh. Ground, size and lock changes are also sent to other players, while Set, rotation and
 * grid stay local. Saving first checks the access gate and the remaining map slots, then renders a
 * thumbnail and uploads the scenery layout.
 */
using System;
using System.Collections.Generic;
using Framework.Assets;
using Framework.Common;
using Framework.Data;
using Framework.Display;
using Framework.Extensions;
using Framework.Mvvm;
using Framework.Popups.Message;
using Game.Data;
using Game.Languages;
using Game.Multiplayer;
using Game.Popups.PromoPurchasePro;
using Game.Server;
using Game.Table.UndoCommands;
using UnityEngine;

namespace Game.Table
{
    public class TableMapService : ModelService<TableMapModel>
    {
        /// <summary>
        /// Holds only successful responses, so a category whose load failed is requested again the
        /// next time it is chosen.
        /// </summary>
        private Dictionary<Category, ArmyDataModel> _modelsCache = new Dictionary<Category, ArmyDataModel>();

        public const string MODEL_REQUESTED = "MODEL_REQUESTED";

        private TableComponents _tc { get { return Locator.Get<TableComponents>(); } }

        public void SetCategory(Category category)
        {
            // A cache hit switches at once; otherwise category and models stay as they were until
            // the request returns.
            if (_modelsCache.ContainsKey(category))
            {
                Model.Category = category;
                Model.Models = _modelsCache[category].models;
            }
            else
            {
                LoadCategoryModel(category);
            }

            Model.RaiseChange();
        }

        private int GetArmyIdByCategory(Category category)
        {
            switch (category)
            {
                case Category.Walls:
                    return 1;
                case Category.Hills:
                    return 2;
                case Category.Plants:
                    return 3;
                case Category.Relics:
                    return 4;
                case Category.Water:
                    return 5;
                case Category.Rocks:
                    return 6;
                case Category.Various:
                    return 7;
                case Category.Buildings:
                    return 8;
                default:
                    // Any category not listed above throws before a request is made.
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void LoadCategoryModel(Category category)
        {
            var requestBase = EndPoints.GetRequestBase("event", "getModels");
            requestBase.Add("id", GetArmyIdByCategory(category));

            // Loading is set before the call and cleared in the callback whether or not data
            // arrived.
            Model.Loading = true;
            Model.RaiseChange();

            Locator.Get<IRemoteCaller>().Call<ArmyDataModel>(EndPoints.Army, requestBase, (models) =>
            {
                if (models != null)
                {
                    _modelsCache[category] = models;
                    Model.Category = category;
                    Model.Models = _modelsCache[category].models;
                }

                Model.Loading = false;
                Model.RaiseChange();
            });
        }

        public void AddModel(ModelDataModel model)
        {
            // Adds the scenery at position 0,0 and raises a named change that TableMapVM turns
            // into its ModelAdded trigger.
            _tc.TableContent.RequestToAddModels(model, Game.Common.Data.ElementType.Scenic, 0, 0);

            Model.RaiseChange(MODEL_REQUESTED);
        }

        public void SetGround(int groundId)
        {
            Model.GroundId = groundId;
            Model.RaiseChange();

            SetGroundOnServer();
        }

        /// <summary>
        /// Unlike SetGround, SetWidth and SetHeight, this applies all three values without sending
        /// SetGroundSize.
        /// </summary>
        public void Set(int groundId, int width, int height)
        {
            Model.GroundId = groundId;
            Model.Width = width;
            Model.Height = height;
            Model.RaiseChange();
        }

        public void SetWidth(int width)
        {
            Model.Width = width;
            Model.RaiseChange();

            SetGroundOnServer();
        }

        public void SetHeight(int height)
        {
            Model.Height = height;
            Model.RaiseChange();

            SetGroundOnServer();
        }

        public void ToggleLock()
        {
            bool lockState = !Model.Locked;
            SetMapLockInternal(lockState);

            Locator.Get<IMultiplayerServerService>().SendMessage("LockMap", lockState);
        }

        /// <summary>
        /// While locked, every scenery BoxCollider2D is switched off, including inactive ones,
        /// which also keeps locked scenery out of box selection in TableGround. Only ToggleLock
        /// sends the new state to other players.
        /// </summary>
        internal void SetMapLockInternal(bool locked)
        {
            Model.Locked = locked;

            BoxCollider2D[] colliders = Locator.Get<TableComponents>().Scenics.GetComponentsInChildren<BoxCollider2D>(true);
            foreach (var collider in colliders)
            {
                collider.enabled = !locked;
            }

            Model.RaiseChange();
        }

        public void Save()
        {
            if (!Locator.Get<BuyProOrRegisterGateService>().CanAccessGatedArea())
                return;
            
            _tc.TableZoom.ResetTableFit();

            var requestBase = EndPoints.GetRequestBase("event", "count");
            var loading = Locator.Get<IRemoteCaller>().Call<MapsCount>(EndPoints.Map, requestBase, mapsCount =>
            {
                var dataService = Locator.Get<IDataService>();
                // Stops with an error message once the player's saved map count reaches the
                // configured maximum.
                if (mapsCount.maps_count >= Convert.ToUInt32(dataService.GameData.game_configs.max_personal_maps))
                {
                    Locator.Get<MessagePromptDeliveryService>().Deliver(Words.error.Localize(), Words.mapsSlotsFilled.Localize());
                    return;
                }

                var mapData = new MatchDataModel();

                _tc.RenderCamera.gameObject.SetActive(true);
                // Half the ground height times the parent scale lets the orthographic camera take
                // in the whole ground height. The image is 400 pixels high, with its width
                // following the ground's shape; for example, a ground of 2000 by 1000 gives 800 by
                // 400.
                _tc.RenderCamera.orthographicSize = _tc.Ground.transform.GetHeight() / 2 * _tc.Ground.transform.parent.GetScale();
                var renderTexture = DisplayUtils.RenderCameraToTexture2D(_tc.RenderCamera, (int)(400 * (_tc.Ground.transform.GetWidth() / _tc.Ground.transform.GetHeight())), 400);
                _tc.RenderCamera.gameObject.SetActive(false);

                mapData.groundId = Model.GroundId;
                // Converted back from pixels to whole inches.
                mapData.groundWidth = (int)Mathf.Round(_tc.Ground.transform.GetWidth() / LocalConstants.INCH_TO_PIXEL);
                mapData.groundHeight = (int)Mathf.Round(_tc.Ground.transform.GetHeight() / LocalConstants.INCH_TO_PIXEL);
                mapData.elements = new List<ElementOnTableDataModel>();

                // Only scenery is saved, with position and rotation rounded to two decimals and
                // each element tagged t = 1.
                for (int i = 0; i < _tc.Scenics.Elements.Count; i++)
                {
                    var element = new ElementOnTableDataModel();
                    element.id = _tc.Scenics.Elements[i].ModelId;
                    element.x = (float)Math.Round(_tc.Scenics.Elements[i].Model.x, 2);
                    element.y = (float)Math.Round(_tc.Scenics.Elements[i].Model.y, 2);
                    element.r = (float)Math.Round(_tc.Scenics.Elements[i].Model.rotation, 2);
                    element.t = 1;
                    mapData.elements.Add(element);
                }

                var saveRequest = EndPoints.GetRequestBase("event", "save");
                saveRequest.Add("ground_id", mapData.groundId);
                saveRequest.Add("name", dataService.UserData.username);
                saveRequest.Add("code", JSONParser.ToJsonString(mapData));
                saveRequest.Add("image", Convert.ToBase64String(renderTexture.texture.EncodeToPNG()));
                var saveCall = Locator.Get<IRemoteCaller>().Call<object>(EndPoints.Map, saveRequest);

                Locator.Get<LoadingSpinnerService>().Add(saveCall);
            });

            // This spinner covers the count request; the save request gets its own spinner inside
            // the callback.
            Locator.Get<LoadingSpinnerService>().Add(loading);
        }

        public void ResetMap()
        {
            Locator.Get<MessagePromptDeliveryService>().Deliver(Words.sureResetMap.Localize(), OnResetMapInternal);
        }

        private void OnResetMapInternal()
        {
            // All scenery is deleted through the undo/redo command executor instead of being
            // destroyed directly.
            var command = new DeleteElementsCommand(_tc.TableContent.GetElementBinaryDataFromElementsOnTable(_tc.Scenics.Elements));
            _tc.TableCommandsUndoRedo.ExecuteCommand(command);
        }

        public void SetGroundOnServer()
        {
            Locator.Get<IMultiplayerServerService>().SendMessage("SetGroundSize", Model.GroundId, Model.Width, Model.Height);
        }

        /// <summary>
        /// Rotation and grid toggles change only the local model and send nothing to other players.
        /// </summary>
        public void ToggleRotation()
        {
            Model.Rotated = !Model.Rotated;
            Model.RaiseChange();
        }

        public void ToggleGrid()
        {
            Model.HasGrid = !Model.HasGrid;
            Model.RaiseChange();
        }
    }
}
