/*
 * Drives the army popup by fetching army lists and an army's models through IRemoteCaller and
 * writing the results into the shared ArmiesModel, raising change notifications so the view
 * refreshes. A list load clears the loaded army, requests armies for the current category and
 * builds the buttons. It then calls GetModels for one army, whose reply lands in SetLoadedArmy.
 * Renaming, starring, reordering and deleting change the local model themselves and send requests
 * with no reply handler. The two limits are read from game configuration on the first list load,
 * so checks using them depend on that load having run.
 */
using System;
using System.Collections.Generic;
using Framework.Common;
using Framework.Data;
using Framework.Events;
using Framework.Extensions;
using Framework.Mvvm;
using Framework.Popups.Message;
using Game.Common.Data;
using Game.Data;
using Game.Languages;
using Game.Popups.EditModel;
using Game.Popups.PromoPurchasePro;
using Game.Server;

namespace Game.Popups.EditArmy
{
    public class ArmiesService : ModelService<ArmiesModel>
    {
        /// <summary>
        /// Read from game configuration in LoadArmies. Zero means not read yet, and then every
        /// "count &lt; limit" check below is false.
        /// </summary>
        int _maxModelsPerArmy;
        int _maxArmiesPerUser;

        /// <summary>
        /// Resolved from the Locator on each access.
        /// </summary>
        IDataService _dataService => Locator.Get<IDataService>();

        public ArmiesService()
        {
            // Subscribes when the service is created so that saved models are merged into the
            // loaded army.
            DomainEvents.Register<ModelSavedEvent>(OnModelSaved);
        }

        /// <summary>
        /// Acts only when the saved model belongs to the loaded army. A model with the same id
        /// takes the new data in place and returns without raising changes here. An unknown id is
        /// appended, and CanAddModel is recomputed against the limit.
        /// </summary>
        void OnModelSaved(ModelSavedEvent e)
        {
            if (Model.LoadedArmy?.id == e.Model.army_id)
            {
                foreach (var m in Model.LoadedArmy.models)
                {
                    if (m.id == e.Model.id)
                    {
                        m.ReplaceData(e.Model);
                        return;
                    }
                }

                Model.LoadedArmy.models = Model.LoadedArmy.models.AddToArray(e.Model);
                Model.CanAddModel = Model.LoadedArmy.models.Length < _maxModelsPerArmy;

                Model.RaiseChange();
                Model.LoadedArmy.RaiseChange();
            }
        }

        /// <summary>
        /// Loads only when no army is loaded, so repeated calls keep the current army. Pro users
        /// start on their own armies and others start on featured ones.
        /// </summary>
        public void LoadFirstArmy()
        {
            if (Model.LoadedArmy == null)
            {
                if (_dataService.UserData.HasProStatus)
                    Model.Category = Category.Mine;
                else
                    Model.Category = Category.Featured;

                LoadArmies();
            }
        }

        void LoadArmies()
        {
            // SetLoadedArmy(null) also resets the personal, can-add and highlight state and clears
            // Loading. Loading is then set again below for the list request.
            SetLoadedArmy(null);
            Model.Armies = null;

            // int.Parse throws on a non-numeric value. A configured 0 would be read again on every
            // load.
            if (_maxModelsPerArmy == 0)
                _maxModelsPerArmy = int.Parse(_dataService.GameData.game_configs.max_models_per_army);

            if (_maxArmiesPerUser == 0)
                _maxArmiesPerUser = int.Parse(_dataService.GameData.game_configs.max_personal_armies);

            var request = EndPoints.GetRequestBase("event", "getArmies");

            // Mine and Shared add no parameter, so they send only the base request.
            if (Model.Category == Category.Featured)
                request.Add("featured", 1);
            else if (Model.Category == Category.Favourite)
                request.Add("favourite", 1);
            else if (Model.Category == Category.Search)
            {
                // A null filter is sent as an empty string. The page starts at 0 when set by
                // SetSearchFilter.
                request.Add("search", Model.SearchFilter ?? "");
                request.Add("page", Model.SearchPage);
            }

            Model.Loading = true;

            // A null reply only clears Loading and refreshes the view.
            Locator.Get<IRemoteCaller>().Call<ArmyDataModel[]>(EndPoints.Army, request, (ArmyDataModel[] armies) =>
            {
                if (armies != null)
                {
                    if (Model.Category == Category.Featured)
                    {
                        // Sorting by name, ignoring case, puts the entries within each featured
                        // group in name order before grouping.
                        Array.Sort(armies, (a1, a2) => string.Compare(a1.name, a2.name, StringComparison.OrdinalIgnoreCase));
                        M.AllFeaturedArmies = armies;

                        // Defaults to the "Generic" group the first time. A group already chosen
                        // is kept across reloads.
                        if (string.IsNullOrEmpty(Model.FeaturedCategory))
                            Model.FeaturedCategory = "Generic";

                        ShowSelectedFeaturedCategory();
                    }
                    else
                    {
                        var buttons = new List<ArmyButton>();

                        foreach (var army in armies)
                            buttons.Add(new ArmyButton { Name = army.name, Army = army });

                        Model.Armies = buttons;
                    }

                    // Prefers the user's default army if it is in the reply, otherwise the first
                    // one. For featured lists that army may sit in a group that is not open.
                    if (armies.Length > 0)
                    {
                        ArmyDataModel selectedArmy = armies[0];
                        
                        foreach (ArmyDataModel army in armies)
                        {
                            if(army.id == _dataService.UserData.defaultArmyId)
                            {
                                selectedArmy = army;
                                break;
                            }
                        }
                        
                        // GetModels sets Loading again, and its reply clears it through
                        // SetLoadedArmy.
                        GetModels(selectedArmy);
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
            }, null);
            
            // Raised right away so the view shows the cleared list and the Loading flag while the
            // request is pending.
            Model.RaiseChange();
        }

        /// <summary>
        /// Rebuilds the buttons by splitting names of the form "Group - Entry". Each group adds one
        /// header at its first appearance, and entries are added only for the selected
        /// FeaturedCategory. Names without " - " are left out, and text after a second " - " is
        /// dropped. Example with sorted names "Elves - Guard", "Orcs - Horde", "Orcs - Raiders" and
        /// group "Orcs": the buttons are Elves, Orcs, Horde, Raiders. With a null group only the
        /// headers appear.
        /// </summary>
        void ShowSelectedFeaturedCategory()
        {
            var buttons = new List<ArmyButton>();
            List<string> categories = new List<string>();

            foreach (var army in M.AllFeaturedArmies)
            {
                if (army.name.Contains(" - "))
                {
                    var nameParts = army.name.Split(" - ");

                    if (!categories.Contains(nameParts[0]))
                    {
                        categories.Add(nameParts[0]);
                        buttons.Add(new ArmyButton { Name = nameParts[0], Template = ArmyButton.Templates.Category });
                    }

                    if (Model.FeaturedCategory == nameParts[0])
                        buttons.Add(new ArmyButton { Name = nameParts[1], Army = army });
                }
            }

            Model.Armies = buttons;
        }

        /// <summary>
        /// Reloads only when the category actually changes; picking the current one again does
        /// nothing.
        /// </summary>
        public void SetCategory(Category category)
        {
            if (Model.Category != category)
            {
                Model.Category = category;
                Model.RaiseChange();
                LoadArmies();
            }
        }

        /// <summary>
        /// The reply goes straight to SetLoadedArmy, which clears Loading and replaces the loaded
        /// army.
        /// </summary>
        public void GetModels(ArmyDataModel army)
        {
            Model.Loading = true;
            Model.RaiseChange();

            var request = EndPoints.GetRequestBase("event", "getModels");
            request.Add("id", army.id);

            Locator.Get<IRemoteCaller>().Call<ArmyDataModel>(EndPoints.Army, request, SetLoadedArmy, null, false);
        }

        /// <summary>
        /// If a button holds an army with the same id, the fetched models, username and favourite
        /// flag are copied onto that existing object, and that object becomes LoadedArmy. Later
        /// edits to LoadedArmy therefore show on the list button, and the reference match in
        /// SaveLoadedArmyName works. A null army clears every derived flag.
        /// </summary>
        void SetLoadedArmy(ArmyDataModel army)
        {
            if (army != null)
            {
                if (Model?.Armies != null)
                {
                    foreach (var button in Model.Armies)
                    {
                        if (button?.Army != null && button.Army.id == army.id)
                        {
                            button.Army.models = army.models;
                            button.Army.username = army.username;
                            button.Army.favourite = army.favourite;
                            button.RaiseChange();

                            // Make sure that we reference the same object as the first armies
                            army = button.Army;

                            break;
                        }
                    }
                }
            }

            Model.LoadedArmy = army;
            // With a null army the lifted comparison is false, so nothing counts as personal.
            Model.IsLoadedArmyPersonal = army?.user_id == _dataService.UserData.id;
            // Example with a limit of 10: a personal army with 9 models can take another, one with
            // 10 cannot. Other users' armies never can.
            Model.CanAddModel = Model.IsLoadedArmyPersonal && army?.models != null && army.models.Length < _maxModelsPerArmy;
            Model.Loading = false;
            Model.HighlightedModel = null;
            Model.RaiseChange();
        }

        public void ListAllUserArmies(string username)
        {
            // Unlike SearchArmiesByUsername, this goes through SetCategory. When Search is already
            // active, no reload happens and SearchPage is not reset.
            Model.SearchFilter = "u:" + username;
            SetCategory(Category.Search);
        }

        public void StarArmy(ArmyDataModel army)
        {
            // The flag flips locally first. The request has no reply handler, so the server's
            // result never updates it.
            if (army != null && Locator.Get<BuyProOrRegisterGateService>().CanAccessGatedArea())
            {
                army.favourite = !army.favourite;
                army.RaiseChange();

                var request = EndPoints.GetRequestBase("event", "favourite");
                request.Add("id", army.id);

                Locator.Get<IRemoteCaller>().Call<object>(EndPoints.Army, request);
            }
        }

        public void SearchArmiesByArmyId(int armyId)
        {
            SetSearchFilter("a:" + armyId);
        }

        public void SearchArmiesByUsername(string username)
        {
            SetSearchFilter("u:" + username);
        }

        /// <summary>
        /// Any new filter restarts at page 0.
        /// </summary>
        public void SetSearchFilter(string searchFilter)
        {
            Model.SearchFilter = searchFilter;
            SetSearchPage(0);
        }

        /// <summary>
        /// Sets Category directly, not through SetCategory, so the list reloads even when Search is
        /// already active.
        /// </summary>
        public void SetSearchPage(int searchPage)
        {
            Model.SearchPage = searchPage;
            Model.Category = Category.Search;
            Model.RaiseChange();
            LoadArmies();
        }

        public void AddNewArmy()
        {
            if (Locator.Get<BuyProOrRegisterGateService>().CanAccessGatedArea())
            {
                // Counts whatever list is shown. If Armies is null or the limit is still 0, the
                // lifted comparison is false and the too-many message appears.
                if (Model.Armies?.Count < _maxArmiesPerUser)
                {
                    SetLoading(true);

                    var request = EndPoints.GetRequestBase("event", "new");
                    // New armies get the localized default name.
                    request.Add("name", Words.army.Localize());

                    Locator.Get<IRemoteCaller>().Call<ArmyDataModel>(EndPoints.Army, request,
                        (ArmyDataModel army) =>
                        {
                            if (army != null)
                            {
                                // The new button has no Name set. GetModels then links the fetched
                                // army to this button by id.
                                var button = new ArmyButton { Army = army };
                                Model.Armies.Add(button);
                                GetModels(army);
                            }
                            else
                                SetLoading(false);
                        });
                }
                else
                    Locator.Get<MessagePromptDeliveryService>().Deliver(Words.TOO_MANY_ARMIES.Localize());
            }
        }

        /// <summary>
        /// Raises a change only when the flag actually flips.
        /// </summary>
        void SetLoading(bool loading)
        {
            if (Model.Loading != loading)
            {
                Model.Loading = loading;
                Model.RaiseChange();
            }
        }

        /// <summary>
        /// Only the owner can delete. The id is captured before the confirmation, so the callback
        /// deletes the army that was loaded when the prompt appeared.
        /// </summary>
        public void DeleteLoadedArmy()
        {
            if (Model.LoadedArmy != null && Model.LoadedArmy.user_id == _dataService.UserData.id)
            {
                var id = Model.LoadedArmy.id;

                Locator.Get<MessagePromptDeliveryService>().Deliver(Words.areYouSureDeleteArmy.Localize(), () =>
                {
                    var request = EndPoints.GetRequestBase("event", "delete");
                    request.Add("id", id.ToString());
                    Locator.Get<IRemoteCaller>().Call<object>(EndPoints.Army, request);

                    Model.LoadedArmy = null;
                    Model.IsLoadedArmyPersonal = false;
                    Model.HighlightedModel = null;

                    // Stops right after Remove so the list is not enumerated further after being
                    // modified.
                    foreach (var button in Model.Armies)
                    {
                        if (button.Army.id == id)
                        {
                            Model.Armies.Remove(button);
                            break;
                        }
                    }

                    Model.RaiseChange();
                });
            }
        }

        public void CloneLoadedArmy()
        {
            // Limited to Legendary rank and allowed on any loaded army, not only the user's own.
            if (Model.LoadedArmy != null && _dataService.UserData.Rank == PlayerRank.Legendary)
            {
                var id = Model.LoadedArmy.id;

                Locator.Get<MessagePromptDeliveryService>().Deliver(Words.ARE_YOU_SURE_CLONE_ARMY.Localize(), () =>
                {
                    var request = EndPoints.GetRequestBase("event", "clone");
                    request.Add("id", id.ToString());
                    Locator.Get<IRemoteCaller>().Call<object>(EndPoints.Army, request);

                    // Switches to Mine and reloads at once, without waiting for the clone
                    // request's reply.
                    Model.Category = Category.Mine;
                    Model.RaiseChange();
                    LoadArmies();
                });
            }
        }

        public void SaveLoadedArmyName(string armyName)
        {
            // After trimming, empty or unchanged names send nothing. Only the owner can rename.
            armyName = armyName.Trim();

            if (armyName != "" && armyName != Model.LoadedArmy.name && Model.LoadedArmy.user_id == _dataService.UserData.id)
            {
                Model.LoadedArmy.name = armyName;
                Model.LoadedArmy.RaiseChange();
                // Buttons are matched by reference. This works because SetLoadedArmy makes
                // LoadedArmy the same object the button holds.
                foreach (var button in Model.Armies)
                    if (button.Army == Model.LoadedArmy) { button.Name = armyName; button.RaiseChange(); }

                var request = EndPoints.GetRequestBase();
                request.Add("event", "changeName");
                request.Add("id", Model.LoadedArmy.id.ToString());
                request.Add("name", armyName);

                Locator.Get<IRemoteCaller>().Call<object>(EndPoints.Army, request);
            }
        }

        /// <summary>
        /// Accepts only the user's own model for the loaded army. A model already present by id
        /// only triggers a refresh; a new one is appended and the can-add flag is recomputed.
        /// </summary>
        public void SaveModel(ModelDataModel model)
        {
            if (model.user_id == _dataService.UserData.id && model.army_id == Model.LoadedArmy.id)
            {
                for (var i = 0; i < Model.LoadedArmy.models.Length; i++)
                {
                    if (Model.LoadedArmy.models[i].id == model.id)
                    {
                        Model.LoadedArmy.RaiseChange();
                        return;
                    }
                }

                Model.LoadedArmy.models = Model.LoadedArmy.models.AddToArray(model);
                Model.LoadedArmy.RaiseChange();
                Model.CanAddModel = Model.LoadedArmy.models.Length < _maxModelsPerArmy;
                Model.RaiseChange();
            }
        }

        public void DeleteModel(ModelDataModel model)
        {
            if (model != null)
            {
                // The delete request is sent for any model. Local removal happens only when its id
                // is in the loaded army.
                var request = EndPoints.GetRequestBase("event", "delete");
                request.Add("id", model.id);
                Locator.Get<IRemoteCaller>().Call<object>(EndPoints.Model, request);

                // Remove the item from the loaded army
                for (var i = 0; i < Model.LoadedArmy.models.Length; i++)
                {
                    if (Model.LoadedArmy.models[i].id == model.id)
                    {
                        Model.LoadedArmy.models = Model.LoadedArmy.models.RemoveFromArrayIndex(i);
                        Model.CanAddModel = Model.LoadedArmy.models.Length < _maxModelsPerArmy;
                        Model.RaiseChange();
                        Model.LoadedArmy.RaiseChange();
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Only personal armies allow highlighting. Moving the highlight to another model first
        /// saves the current order, which also clears the old highlight.
        /// </summary>
        public void HighlightModel(ModelDataModel model)
        {
            if (Model.IsLoadedArmyPersonal)
            {
                if (Model.HighlightedModel != null && Model.HighlightedModel != model)
                    SaveHighlightedModelIndex();

                Model.HighlightedModel = model;
                Model.RaiseChange();
            }
        }

        /// <summary>
        /// Moves the highlighted model locally, without contacting the server;
        /// SaveHighlightedModelIndex sends the order later. Example: [A,B,C] with C highlighted and
        /// index 0 gives [C,A,B]. The index applies after removal, so it ranges from 0 to Length-1.
        /// </summary>
        public void SetHighlightedModelIndex(int index)
        {
            if (Model.HighlightedModel != null && Model.LoadedArmy != null)
            {
                var models = new List<ModelDataModel>(Model.LoadedArmy.models);
                models.Remove(Model.HighlightedModel);
                models.Insert(index, Model.HighlightedModel);
                Model.LoadedArmy.models = models.ToArray();
                Model.LoadedArmy.RaiseChange();
            }
        }

        /// <summary>
        /// Ends the highlight and sends every model id of the loaded army in array order.
        /// </summary>
        public void SaveHighlightedModelIndex()
        {
            if (Model.HighlightedModel != null && Model.LoadedArmy != null)
            {
                Model.HighlightedModel = null;
                Model.RaiseChange();

                var ids = new int[Model.LoadedArmy.models.Length];

                for (var i = 0; i < Model.LoadedArmy.models.Length; i++)
                {
                    ids[i] = Model.LoadedArmy.models[i].id;
                }

                var data = EndPoints.GetRequestBase("event", "positionOrder");
                data.Add("positions", ids);

                Locator.Get<IRemoteCaller>().Call<object>(EndPoints.Model, data);
            }
        }

        public void SetDefaultArmy(ArmyDataModel army)
        {
            if (army != null)
            {
                var userData = Locator.Get<IDataService>().UserData;

                // Armies with free == 1 can be made default without pro status; otherwise the gate
                // is invoked.
                if (userData.HasProStatus || army.free == 1)
                {
                    userData.defaultArmyId = army.id;
                    // Stored in the user data, through PlayerPrefsProxy and on the server.
                    PlayerPrefsProxy.SetInt(LocalConstants.DEFAULT_ARMY_ID, army.id);
                    userData.RaiseChange();

                    var request = EndPoints.GetRequestBase("event", "setDefault");
                    request.Add("id", army.id);
                    Locator.Get<IRemoteCaller>().Call<object>(EndPoints.Army, request);
                }
                else
                    Locator.Get<BuyProOrRegisterGateService>().InvokeGate();
            }
        }
        
        public void SetFeaturedCategory(string category)
		{
            // Toggles the group: choosing the open group closes it (null, headers only), and
            // choosing another opens it. The list is rebuilt from the cached featured armies
            // without a reload.
            M.FeaturedCategory = M.FeaturedCategory != category ? category : null;
            ShowSelectedFeaturedCategory();
            M.RaiseChange();
        }
    }
}
