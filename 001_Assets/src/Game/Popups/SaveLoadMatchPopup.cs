/*
 * Saves the table layout to a server slot, or loads a saved layout back. The same layout can also
 * be exported or imported as a code string through a file panel. Start binds the actions and
 * requests the slot list. Saving collects scenics, active containers, models and tools into a
 * MatchDataModel, then JSON-encodes and gzips it. Loading decompresses when needed and sets the
 * ground, then fetches model definitions for the referenced ids. It builds a binary element list
 * and sends it to the multiplayer server. The strip flag zeroes owner ids on save and on load.
 */
using System;
using System.Collections.Generic;
using Framework.Assets;
using Framework.Common;
using Framework.Common.Data;
using Framework.Data;
using Framework.Extensions;
using Framework.Mvvm;
using Framework.Popups;
using Framework.Popups.Message;
using Game.Common.BinaryData;
using Game.Common.Data;
using Game.Data;
using Game.Languages;
using Game.Multiplayer;
using Game.Server;
using Game.Table;
using UnityEngine;


namespace Game.Popups
{
    public class SaveLoadMatchPopup : ObservableBehaviour
    {
        /// <summary>
        /// Resolved through the locator on every access.
        /// </summary>
        private TableComponents _tc { get { return Locator.Get<TableComponents>(); } }

        [SerializeField] private SaveLoadFilePanel _saveLoadFilePanel;
        [SerializeField] private AssetSource _namePopupAssetSource;


        private ObservableList<RawDBMatchDataModel> _matches;
        private Observable<RawDBMatchDataModel> _placeholderSaveModel;
        private Observable<bool> _hasAvailableSlot;
        private Observable<Category> _category;
        private ObservableAction<Category> _setCategory;
        private ObservableAction<RawDBMatchDataModel> _selectMatch;
        private ObservableAction<RawDBMatchDataModel> _deleteMatch;
        private ObservableAction _saveLoadFile;
        private ObservableTrigger _saveLoadCompleteTrigger;

        private Observable<bool> _loading;

        private Observable<bool> _stripUserId;
        private ObservableAction _toggleStripUserId;


        private MatchDataModel _matchDataModel;
        private IDataService _ubDataService;

        public SaveLoadMatchPopup()
        {
            // Creates the observable fields. This must run before Start assigns their Values.
            AddObservablesWithReflections();
        }

        void Start()
        {
            _ubDataService = Locator.Get<IDataService>();
            _placeholderSaveModel.Value = new RawDBMatchDataModel();
            _setCategory.Value = SetCategory;
            _selectMatch.Value = SelectMatch;
            _deleteMatch.Value = DeleteMatch;
            _saveLoadFile.Value = SaveLoadFile;
            _toggleStripUserId.Value = ToggleStripUserId;
            // The popup opens on the Save tab.
            SetCategory(Category.Save);
            Dictionary<string, object> request = EndPoints.GetRequestBase("event", "loadDates");
            _loading.Value = true;
            // OnMatches clears the loading flag whether or not matches arrive.
            Locator.Get<IRemoteCaller>().Call<RawDBMatchDataModel[]>(EndPoints.Match, request, OnMatches);
        }

        private void ToggleStripUserId()
        {
            _stripUserId.Value = !_stripUserId.Value;
        }

        private void SaveLoadFile()
        {
            if (_category.Value == Category.Save)
            {
                // Save mode hands the current compressed code to the panel. Load mode passes
                // LoadCode as the callback, so pasted codes take the same path as server loads.
                _saveLoadFilePanel.SavePanel(GetSaveString());
            }
            else
            {
                _saveLoadFilePanel.LoadPanel(LoadCode);

            }
        }

        private void OnMatches(RawDBMatchDataModel[] matches)
        {
            if (matches != null)
            {
                // A slot is free while the count is below the configured maximum. For example,
                // with a maximum of 5, four saves gives true and five gives false. A null response
                // leaves both values unchanged.
                _hasAvailableSlot.Value = matches.Length < Convert.ToUInt32(_ubDataService.GameData.game_configs.max_saving_slots);
                _matches.Value = matches;
            }

            _loading.Value = false;
        }

        private void SetCategory(Category category)
        {
            // Writes only on a real change, so observers are not notified for the same category.
            if (_category.Value != category)
            {
                _category.Value = category;
            }
        }

        private string GetSaveString()
        {
            MatchDataModel matchDataModel = new MatchDataModel();
            matchDataModel.groundId = Locator.Get<TableMapService>().Model.GroundId;
            // Ground size is converted from pixels to inches and rounded to whole numbers.
            matchDataModel.groundWidth = (int)Mathf.Round(_tc.Ground.transform.GetWidth() / LocalConstants.INCH_TO_PIXEL);
            matchDataModel.groundHeight = (int)Mathf.Round(_tc.Ground.transform.GetHeight() / LocalConstants.INCH_TO_PIXEL);
            // The element type code t is 1 for scenics, 0 for containers, 2 for models and 3 for
            // tools. Loading reads it back as the byte elementType.
            matchDataModel.elements = new List<ElementOnTableDataModel>();
            // SCENIC
            for (int i = 0; i < _tc.Scenics.Elements.Count; i++)
            {
                ElementOnTableDataModel item = new ElementOnTableDataModel();
                item.id = _tc.Scenics.Elements[i].ModelId;
                // Positions and rotation are rounded to two decimals, so 12.3456 becomes 12.35.
                item.x = (float)Math.Round(_tc.Scenics.Elements[i].Model.x, 2);
                item.y = (float)Math.Round(_tc.Scenics.Elements[i].Model.y, 2);
                item.r = (float)Math.Round(_tc.Scenics.Elements[i].Model.rotation, 2);
                item.t = 1;
                item.info = _tc.Scenics.Elements[i].Info;
                item.extra = _tc.Scenics.Elements[i].Model.extra;
                item.hidden = _tc.Scenics.Elements[i].Model.hidden;
                item.activated = _tc.Scenics.Elements[i].Model.activated;
                matchDataModel.elements.Add(item);
            }
            // CONTAINERS
            for (int i = 0; i < _tc.ModelBases.transform.childCount; i++)
            {
                ModelsBaseContainer modelsBaseContainer = _tc.ModelBases.transform.GetChild(i).GetComponent<ModelsBaseContainer>();
                // Containers whose GameObject is inactive are not saved.
                if (modelsBaseContainer.gameObject.activeSelf)
                {
                    ElementOnTableDataModel item = new ElementOnTableDataModel();
                    // A container stores its UniqueId as id. Models point to it through cId, and
                    // loading copies it into uniqueId.
                    item.id = modelsBaseContainer.UniqueId;
                    item.x = (float)Math.Round(modelsBaseContainer.Model.x, 2);
                    item.y = (float)Math.Round(modelsBaseContainer.Model.y, 2);
                    item.r = (float)Math.Round(modelsBaseContainer.Model.rotation, 2);
                    item.cW = (int)modelsBaseContainer.Model.width;
                    item.cH = (int)modelsBaseContainer.Model.length;
                    item.cC = modelsBaseContainer.Columns;
                    item.cR = modelsBaseContainer.Rows;
                    item.cFS = modelsBaseContainer.FormationSpace;
                    item.name = modelsBaseContainer.Model.name;
                    // With stripping on, the owner is saved as 0.
                    item.userId = _stripUserId.Value ? 0 : modelsBaseContainer.UserId;
                    item.t = 0;
                    item.info = modelsBaseContainer.Info;
                    item.extra = modelsBaseContainer.Model.extra;
                    item.hidden = modelsBaseContainer.Model.hidden;
                    item.activated = modelsBaseContainer.Model.activated;
                    matchDataModel.elements.Add(item);
                }
            }
            // MODELS
            for (int i = 0; i < _tc.Models.Elements.Count; i++)
            {
                ElementOnTableDataModel item = new ElementOnTableDataModel();
                // Every entry in Models is treated as a ModelOnTable.
                ModelOnTable modelOnTable = (ModelOnTable)_tc.Models.Elements[i];
                item.id = modelOnTable.ModelId;
                item.x = (float)Math.Round(modelOnTable.Model.x, 2);
                item.y = (float)Math.Round(modelOnTable.Model.y, 2);
                item.r = (float)Math.Round(modelOnTable.Model.rotation, 2);
                item.name = modelOnTable.Model.name;
                item.userId = _stripUserId.Value ? 0 : modelOnTable.UserId;
                item.t = 2;
                item.info = modelOnTable.Info;
                item.extra = modelOnTable.Model.extra;
                item.hidden = modelOnTable.Model.hidden;
                item.activated = modelOnTable.Model.activated;
                item.w = modelOnTable.Model.wounds;
                // cId is written only for models linked to a container.
                if (modelOnTable.ModelsBaseContainerLink != null)
                {
                    item.cId = modelOnTable.ModelsBaseContainerLink.UniqueId;
                }
                matchDataModel.elements.Add(item);
            }
            // TOOLS
            for (int i = 0; i < _tc.Tools.Elements.Count; i++)
            {
                ElementOnTableDataModel item = new ElementOnTableDataModel();
                ElementOnTable element = _tc.Tools.Elements[i];
                item.id = element.ModelId;
                item.x = (float)Math.Round(element.Model.x, 2);
                item.y = (float)Math.Round(element.Model.y, 2);
                item.r = (float)Math.Round(element.Model.rotation, 2);
                item.userId = _stripUserId.Value ? 0 : element.UserId;
                item.t = 3;
                item.info = element.Info;
                item.extra = element.Model.extra;
                item.hidden = element.Model.hidden;
                item.activated = element.Model.activated;
                item.w = element.Model.wounds;
                // A tool that is also a ModelOnTable keeps its container link.
                if (element is ModelOnTable)
                {
                    if (((ModelOnTable)element).ModelsBaseContainerLink != null)
                    {
                        item.cId = ((ModelOnTable)element).ModelsBaseContainerLink.UniqueId;
                    }
                }

                matchDataModel.elements.Add(item);
            }

            // The JSON is gzip-compressed into a string. LoadCode tells it apart from plain JSON.
            return Framework.Extensions.GZipStreamExtension.GZipStringCompress(JSONParser.ToJsonString(matchDataModel));
        }


        private void Save(int slotId, string saveName)
        {
            // Write File
            string saveData = GetSaveString();

            // Sends slot id, name, ground and code. No callback is registered, and the completion
            // trigger fires right after sending without waiting for the reply.
            Dictionary<string, object> save = EndPoints.GetRequestBase("event", "save");
            save.Add("id", slotId);
            save.Add("name", saveName);
            save.Add("ground_id", Locator.Get<TableMapService>().Model.GroundId);
            save.Add("code", saveData);
            IRemoteCall remoteCall = Locator.Get<IRemoteCaller>().Call<object>(EndPoints.Match, save, null);

            Locator.Get<LoadingSpinnerService>().Add(remoteCall);
            _saveLoadCompleteTrigger.Invoke();
        }


        private void Load(int slotId)
        {
            Dictionary<string, object> request = EndPoints.GetRequestBase("event", "loadFull");
            request.Add("id", slotId);
            IRemoteCall remoteCall = Locator.Get<IRemoteCaller>().Call<RawDBMatchDataModel>(EndPoints.Match, request, OnLoadFullResponse);
            Locator.Get<LoadingSpinnerService>().Add(remoteCall);
        }


        private void Delete(int id)
        {
            Dictionary<string, object> request = EndPoints.GetRequestBase("event", "delete");
            request.Add("id", id);
            // The delete request is sent without a callback. The local list is updated at once
            // rather than on a response.
            Locator.Get<IRemoteCaller>().Call<RawDBMatchDataModel>(EndPoints.Match, request, null);

            if (_matches.Value != null)
            {
                foreach (var match in _matches.Value)
                {
                    // Only the first match with this id is removed. Slot availability is then
                    // recomputed from the shortened list.
                    if (match.id == id)
                    {
                        _matches.Value = _matches.Value.RemoveFromArray(match);
                        break;
                    }
                }

                _hasAvailableSlot.Value = _matches.Value.Count < Convert.ToUInt32(_ubDataService.GameData.game_configs.max_saving_slots);
            }
        }

        private void SelectMatch(RawDBMatchDataModel rawDbMatchDataModel)
        {
            if (_category.Value == Category.Save)
            {
                // Save path: after confirmation, a name popup opens prefilled with the slot's
                // current name. The name entered is saved into that slot's id.
                Locator.Get<MessagePromptDeliveryService>().Deliver(Words.saveOnSlot.Localize(), () =>
                {
                    // Add Name Popup
                    NamePopupModel namePopupModel = new NamePopupModel();
                    namePopupModel.Name = rawDbMatchDataModel.name;
                    namePopupModel.SetName = (s) =>
                    {
                        Save(rawDbMatchDataModel.id, s);
                    };
                    Locator.Get<IPopupsStackService>().AddPopup(_namePopupAssetSource, namePopupModel);
                });
            }
            else
            {
                // Load path: after confirmation, the full saved match for that slot is requested.
                Locator.Get<MessagePromptDeliveryService>().Deliver(Words.loadSlot.Localize(),
                    () => { Load(rawDbMatchDataModel.id); });
            }
        }

        private void DeleteMatch(RawDBMatchDataModel rawDbMatchDataModel)
        {
            Locator.Get<MessagePromptDeliveryService>().Deliver(Words.SURE_DELETE_MATCH.Localize(), () => { Delete(rawDbMatchDataModel.id); });
        }

        private void OnLoadFullResponse(RawDBMatchDataModel rawDBMatchDataModel)
        {
            // A null response loads nothing.
            if (rawDBMatchDataModel != null)
            {
                LoadCode(rawDBMatchDataModel.code);
            }
        }

        private void LoadCode(string code)
        {
            // Text ending in "}" is taken as plain JSON. Anything else is gzip-decompressed first,
            // so both compressed and uncompressed codes load.
            if (!code.EndsWith("}"))
            {
                // Decompress
                code = code.GZipStringDecompress();
            }

            // Kept in a field because OnLoadAllModelsInfo reads it once the model definitions
            // arrive.
            _matchDataModel = JSONParser.FromJsonString<MatchDataModel>(code);
            if (_matchDataModel != null)
            {
                // The ground is applied locally and pushed to the server before any elements are
                // added.
                Locator.Get<TableMapService>().Set(_matchDataModel.groundId, _matchDataModel.groundWidth, _matchDataModel.groundHeight);
                Locator.Get<TableMapService>().SetGroundOnServer();


                // Get all model ids before calling load
                List<int> modelIds = new List<int>();
                // Collects each id once, so elements with ids 7, 7 and 9 request [7, 9]. Container
                // unique ids are included too.
                for (int i = 0; i < _matchDataModel.elements.Count; i++)
                {
                    int modelId = _matchDataModel.elements[i].id;
                    if (!modelIds.Contains(modelId))
                    {
                        modelIds.Add(modelId);
                    }
                }

                // Call load models request
                Dictionary<string, object> query = EndPoints.GetRequestBase("event", "getListOfModelsBasedOnIDs");
                query.Add("ids", modelIds);
                IRemoteCall remoteCall = Locator.Get<IRemoteCaller>().Call<ModelDataModel[]>(EndPoints.Model, query, OnLoadAllModelsInfo);
                Locator.Get<LoadingSpinnerService>().Add(remoteCall);
            }
        }

        private void OnLoadAllModelsInfo(ModelDataModel[] modelDataModels)
        {
            // A failed lookup stops the load without firing the completion trigger.
            if (modelDataModels == null)
            {
                return;
            }
            // Create Dictionary
            Dictionary<int, ModelDataModel> modelDataModelsDictionary = new Dictionary<int, ModelDataModel>();
            for (int i = 0; i < modelDataModels.Length; i++)
            {
                // Add throws if the response lists the same id twice.
                modelDataModelsDictionary.Add(modelDataModels[i].id, modelDataModels[i]);
            }

            ElementsListBinaryData elementsList = new ElementsListBinaryData();
            elementsList.elements = new List<ElementBinaryData>();

            foreach (ElementOnTableDataModel savedElement in _matchDataModel.elements)
            {
                ElementBinaryData data = new ElementBinaryData();
                elementsList.elements.Add(data);
                // Stripping applies here too, so codes saved with owners can be loaded without
                // them.
                data.userId = _stripUserId.Value ? 0 : savedElement.userId;
                data.modelId = savedElement.id;
                data.elementType = (byte)savedElement.t;
                data.x = savedElement.x;
                data.y = savedElement.y;
                data.rotation = savedElement.r;
                data.name = savedElement.name;
                data.info = savedElement.info;
                data.extra = savedElement.extra;
                data.hidden = savedElement.hidden;
                data.activated = savedElement.activated;

                // Containers take their geometry and layout from the saved fields.
                if (data.ElementType == ElementType.Container)
                {
                    data.uniqueId = savedElement.id;
                    data.width = savedElement.cW;
                    data.length = savedElement.cH;
                    data.containerColumns = savedElement.cC;
                    data.containerRows = savedElement.cR;
                    data.containerFormationSpace = savedElement.cFS;

                    // This is a fix because previous version didn't have columns and rows saved for container
                    if (data.containerColumns == 0 || data.containerRows == 0)
                    {
                        // Find a model with this id
                        foreach (ElementOnTableDataModel otherElement in _matchDataModel.elements)
                        {
                            // Uses the first linked model whose definition is known. For example,
                            // width 100 with model width 25 gives 4 columns, and length 50 with
                            // model length 25 gives 2 rows. If no linked model is found, zero
                            // stays.
                            if (otherElement.cId == savedElement.id && modelDataModelsDictionary.TryGetValue(otherElement.id, out ModelDataModel modelDataModel))
                            {
                                data.containerColumns = Mathf.RoundToInt(data.width / modelDataModel.width);
                                data.containerRows = Mathf.RoundToInt(data.length / modelDataModel.length);
                                Debug.Log(string.Format("Found Incomplete container with model: {0}", modelDataModel));
                                break;
                            }
                        }
                    }
                }
                else
                {
                    // Non-containers carry no unique id. Their size and texture come from the
                    // server definition.
                    data.uniqueId = 0;

                    if (modelDataModelsDictionary.ContainsKey(savedElement.id))
                    {
                        ModelDataModel modelDataModel = modelDataModelsDictionary[savedElement.id];

                        // A saved name wins. The definition's name only fills a blank one.
                        if (string.IsNullOrEmpty(data.name))
                        {
                            data.name = modelDataModel.name;
                        }
                        data.width = modelDataModel.width;
                        data.length = modelDataModel.length;
                        data.pivot_x = modelDataModel.pivot_x;
                        data.pivot_y = modelDataModel.pivot_y;
                        data.texture_width = modelDataModel.texture_width;
                        data.texture_height = modelDataModel.texture_height;
                        data.image_scale = modelDataModel.image_scale;
                        data.version = modelDataModel.version;
                        data.base_shape = modelDataModel.base_shape;
                    }
                    else
                    {
                        // An unknown id gets a placeholder: a 25 by 25 model with a centred pivot,
                        // a 100 by 100 texture and image scale 4.
                        Debug.LogWarning(string.Format("Missing Element ID: {0}", savedElement.id));
                        data.name = "Model";
                        data.width = 25f;
                        data.length = 25f;
                        data.pivot_x = 12.5f;
                        data.pivot_y = 12.5f;
                        data.texture_width = 100;
                        data.texture_height = 100;
                        data.image_scale = 4;
                    }


                    // Container link and wounds are copied only for non-container elements.
                    data.containerUniqueId = savedElement.cId;
                    data.wounds = savedElement.w;
                }
            }

            // All elements go to the server in one message, and then the popup signals completion.
            Locator.Get<IMultiplayerServerService>().SendMessage("AddElementsList", elementsList.GetBinaryData());
            _saveLoadCompleteTrigger.Invoke();
        }

        /// <summary>
        /// Selects whether slot selection and the file panel act as save or as load.
        /// </summary>
        private enum Category
        {
            Save,
            Load,
        }
    }
}
