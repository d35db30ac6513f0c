/*
 * Drives the maps popup: fetches map lists from the server by category, selects a map and loads
 * its preview, renames or deletes the user's own maps, and places a chosen map on the table.
 * Category, search and page changes all end in LoadMaps. Its reply selects the first map, which
 * loads that map's texture; Loading stays true across this chain until the texture callback or an
 * empty reply clears it. Placing a map takes two steps that share _matchDataModel: LoadMapOnTable
 * parses the saved match and requests model data by id, then OnLoadAllModelsInfo builds the
 * element list and sends it to the multiplayer server.
 */
using Framework.Assets;
using Framework.Common;
using Framework.Common.Data;
using Framework.Data;
using Framework.Extensions;
using Framework.Mvvm;
using Framework.Popups.Message;
using Framework.Touch;
using Game.Common.BinaryData;
using Game.Data;
using Game.Languages;
using Game.Multiplayer;
using Game.Popups.PromoPurchasePro;
using Game.Server;
using Game.Table;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Popups.Map
{
    public class MapsService : ModelService<MapsModel>
    {
        /// <summary>
        /// Parsed match kept between LoadMapOnTable and its asynchronous callback
        /// OnLoadAllModelsInfo, which reads its elements.
        /// </summary>
        private MatchDataModel _matchDataModel;
        private IDataService _dataService => Locator.Get<IDataService>();

        public void LoadMaps()
        {
            // Base request for the getMaps event; extra fields depend on the category, and any
            // other category sends it unchanged.
            var request = EndPoints.GetRequestBase("event", "getMaps");
            if (Model.Category == Category.Mostused)
            {                
                request["mapsOwnerUserId"] = 1;
            }
            else if (Model.Category == Category.Search)
            {
                // A null filter is sent as an empty string.
                request.Add("search", Model.SearchFilter ?? "");
                request.Add("page", Model.SearchPage);
            }
            else if (Model.Category == Category.Mine)
            {
                request["mapsOwnerUserId"] = _dataService.UserData.id;
            }
            // Set before the call and published by the RaiseChange after it, so the view shows
            // loading while the request is in flight.
            Model.Loading = true;
            Locator.Get<IRemoteCaller>().Call(EndPoints.Map, request, (RawDBMatchDataModel[] maps) =>
            {
                if (maps != null)
                {
                    Model.Maps = maps;
                    if (maps.Length > 0)
                    {
                        // SelectMap keeps Loading true until the preview texture callback, so this
                        // branch does not reset it.
                        SelectMap(maps[0]);
                    }                    
                    else
                    {
                        Model.Loading = false;                        
                        Model.RaiseChange();
                    }
                }
                else
                {
                    Model.Loading = false;                    
                    Model.RaiseChange();
                }
            });
            Model.RaiseChange();
        }
        /// <summary>
        /// Acts only on an actual change: it clears the previous selection and list, publishes
        /// that, then loads the new category.
        /// </summary>
        public void SetCategory(Category category)
        {
            if (Model.Category != category)
            {
                Model.Loading = false;
                Model.LoadedMap = null;
                Model.IsLoadedMapPersonal = false;
                Model.Maps = null;
                Model.Category = category;                
                Model.RaiseChange();
                LoadMaps();
            }
        }
        public void DeleteLoadedMap()
        {                       
            // Only the owner can delete. The id is captured now, so the confirmation callback uses
            // the map that was selected when the prompt was shown.
            if (Model.LoadedMap != null && Model.LoadedMap.user_id == _dataService.UserData.id)
            {
                var id = Model.LoadedMap.id;                
                Locator.Get<MessagePromptDeliveryService>().Deliver(Words.sureMapDelete.Localize(), () => 
                {                    
                    var request = EndPoints.GetRequestBase("event", "delete");
                    request.Add("id", id.ToString());                    
                    // The delete request is sent without waiting for a reply, and the local list
                    // is updated right away.
                    Locator.Get<IRemoteCaller>().Call<object>(EndPoints.Map, request);
                    if (Model.Maps != null)
                    {
                        foreach (var m in Model.Maps)
                        {
                            if (m.id == id)
                            {
                                // Stops at the first map with that id, updating the list,
                                // selection and ownership flag together.
                                Model.Maps = Model.Maps.RemoveFromArray(m);
                                Model.LoadedMap = null;
                                Model.IsLoadedMapPersonal = false;
                                Model.RaiseChange();                                
                                return;
                            }
                        }                        
                    }                    
                });
            }
        }

        public void LoadMapOnTable()
        {
            // Users without pro status get the purchase or register gate instead of the map.
            if(!_dataService.UserData.HasProStatus)
            {            
                Locator.Get<BuyProOrRegisterGateService>().InvokeGate();
                return;
            }
            // A map with empty code carries only a ground, which is applied directly without
            // placing any elements.
            if (Model.LoadedMap.code == "")
            {
                Locator.Get<TableMapService>().SetGround(Model.LoadedMap.ground_id);
                return;
            }            
            List<int> ids = new List<int>();
             _matchDataModel = JSONParser.FromJsonString<MatchDataModel>(Model.LoadedMap.code);
            Locator.Get<TableMapService>().Set(_matchDataModel.groundId, _matchDataModel.groundWidth, _matchDataModel.groundHeight);
            Locator.Get<TableMapService>().SetGroundOnServer();
            // Collects distinct model ids from the elements so each id is requested once; for
            // example, elements with ids 5, 5 and 8 give the list [5, 8].
            for (var i = 0; i < _matchDataModel.elements.Count; i++)
            {
                var id = _matchDataModel.elements[i].id;
                if (!ids.Contains(id))
                {
                    ids.Add(id);
                }
            }
            var request = EndPoints.GetRequestBase("event", "getListOfModelsBasedOnIDs");
            request.Add("ids", ids);

            var call = Locator.Get<IRemoteCaller>().Call<ModelDataModel[]>(EndPoints.Model, request, OnLoadAllModelsInfo);
            Locator.Get<LoadingSpinnerService>().Add(call);
        }

        /// <summary>
        /// Turns each saved element into binary element data, filling size, pivot, texture and
        /// version from the fetched model with the same id. It then sends the whole list in one
        /// AddElementsList message; a null reply sends nothing.
        /// </summary>
        private void OnLoadAllModelsInfo(ModelDataModel[] modelDataModels)
        {
            if (modelDataModels != null)
            {
                Dictionary<int, ModelDataModel> models = new Dictionary<int, ModelDataModel>();
                for (var i = 0; i < modelDataModels.Length; i++)
                {
                    models.Add(modelDataModels[i].id, modelDataModels[i]);
                }
                ElementsListBinaryData elementsList = new ElementsListBinaryData();
                elementsList.elements = new List<ElementBinaryData>();
                foreach (var savedElement in _matchDataModel.elements)
                {
                    ElementBinaryData element = new ElementBinaryData();
                    elementsList.elements.Add(element);

                    element.userId = savedElement.userId;
                    element.modelId = savedElement.id;
                    element.elementType = (byte)savedElement.t;
                    element.x = savedElement.x;
                    element.y = savedElement.y;
                    element.rotation = savedElement.r;
                    element.name = savedElement.name;
                    element.info = savedElement.info;
                    element.extra = savedElement.extra;
                    element.hidden = savedElement.hidden;                    
                    element.activated = savedElement.activated;
                    element.wounds = savedElement.w;

                    element.uniqueId = 0;
                    if (models.ContainsKey(savedElement.id))
                    {
                        var model = models[savedElement.id];
                        element.width = model.width;
                        element.length = model.length;
                        element.pivot_x = model.pivot_x;
                        element.pivot_y = model.pivot_y;
                        element.texture_width = model.texture_width;
                        element.texture_height = model.texture_height;
                        element.image_scale = model.image_scale;
                        element.version = model.version;
                        element.base_shape = model.base_shape;

                        // An element saved without a name takes the model's name.
                        if (element.name == "")
                        {
                            element.name = model.name;
                        }
                    }
                    else
                    {
                        // Elements whose model was not returned get fixed fallback dimensions,
                        // with pivot values set to half the width and length.
                        element.width = 25f;
                        element.length = 25f;
                        element.pivot_x = 12.5f;
                        element.pivot_y = 12.5f;
                        element.texture_width = 100;
                        element.texture_height = 100;
                        element.image_scale = 4f;
                    }
                }                                                             
                Locator.Get<IMultiplayerServerService>().SendMessage("AddElementsList", elementsList.GetBinaryData());
            }
        }

        public void ListAllUserMaps(string username)
        {
            // Filters by owner through a u: prefix and switches to Search; SetCategory reloads
            // only when the category was not already Search.
            Model.SearchFilter = "u:" + username;            
            SetCategory(Category.Search);
        }     
        public void SetSearchFilter(string searchFilter)
        {
            Model.SearchFilter = searchFilter;            
            // A new filter restarts at page 0.
            SetSearchPage(0);
        }
        public void SetSearchPage(int searchPage)
        {
            Model.SearchPage = searchPage;
            // Sets the Search category directly, bypassing SetCategory's reset of the list and
            // selection, then reloads.
            Model.Category = Category.Search;
            Model.RaiseChange();
            LoadMaps();
        }
        public void SelectMap(RawDBMatchDataModel map)
        {
            Model.LoadedMap = map;            
            // Ownership is recomputed for each selected map.
            Model.IsLoadedMapPersonal = map.user_id == _dataService.UserData.id;            
            Model.Loading = true;
            Model.Texture = null;            
            // Preview textures are looked up by map id; for example, map 42 loads maps/42.png.
            var path = $"maps/{map.id}.png";
            Locator.Get<IAssetService>().LoadTexture2D(path, (IAssetLoader loader) => 
            {
                // On a failed load, Texture stays null as cleared above, and Loading is still
                // reset.
                if (loader != null && loader.Loaded)
				{					
					Model.Texture = loader.GetAsset() as Texture2D;                    
                }
                Model.Loading = false;
                Model.RaiseChange();                    
            });
            Model.RaiseChange();
        }

        public void SaveLoadedMapName(string mapName)
        {            
            mapName = mapName.Trim();
            // Renames only when the name is non-empty, actually changed, and on a map the user
            // owns. The local name is updated before the request, and the request's reply is not
            // awaited.
            if (mapName != "" && mapName != Model.LoadedMap.name && Model.LoadedMap.user_id == _dataService.UserData.id)
            {
                Model.LoadedMap.name = mapName;
                var data = EndPoints.GetRequestBase();
                data.Add("event", "changeName");
                data.Add("id", Model.LoadedMap.id.ToString());
                data.Add("name", mapName);
                Locator.Get<IRemoteCaller>().Call<object>(EndPoints.Map, data);
            }

        }
    }
}
