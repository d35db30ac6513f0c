/*
 * Keeps an ordered list of PopupModel entries, with the last one on top. AddPopup reuses an entry
 * with the same asset source and either the same content model or the same unique id, and moves it
 * to the top. Otherwise it creates a new entry and logs an analytics event. SetState updates a
 * popup and removes it once Disposed, then recomputes Hidden flags. After list changes,
 * IsAnyPopupReady is recomputed and the model raises a change.
 */
using System;
using System.Collections.Generic;
using Framework.Analytics;
using Framework.Analytics.Events;
using Framework.Assets;
using Framework.Common;
using Framework.Console;
using Framework.Extensions;

namespace Framework.Popups
{
    /// <summary>
    /// Service allowing to add/remove popups to stack of popups displayed in canvas
    /// </summary>
    public class PopupsStackService : IPopupsStackService
    {
        public PopupsStackModel Model { get; }

        /// <summary>
        /// Create and cache model of popups to display
        /// </summary>
        public PopupsStackService()
        {
            Model = new PopupsStackModel();
            // Created here so the list is never null for callers.
            Model.Popups = new List<PopupModel>();
            GameConsole.AddCallback("Popups", "Remove All Popup", RemoveAllPopup, "Removes all popups on display");
        }

        /// <summary>
        /// Will add a Popup to the stack.
        /// New popups are displayed on top of others.
        /// No Popups are added twice.
        /// </summary>
        public PopupModel AddPopup(AssetSource contentAssetSource, object contentModel = null, string uniqueId = null)
        {
            // A generated id never matches an existing entry, so without an id, matching relies on
            // the content model reference. Two calls with the same asset and no content model both
            // have null and reuse one entry.
            if (uniqueId == null) uniqueId = Guid.NewGuid().ToString();
            PopupModel popupModel = null;
            for (int i = 0; i < Model.Popups.Count; i++)
            {
                if (Model.Popups[i].ContentAssetSource.Equals(contentAssetSource))
                {
                    // Content models are compared by reference, not by value.
                    if (Model.Popups[i].ContentModel == contentModel ||
                        Model.Popups[i].UniqueId == uniqueId)
                    {
                        popupModel = Model.Popups[i];
                        popupModel.ContentModel = contentModel;
                        popupModel.Hidden = false;
                        popupModel.RaiseChange();
                        // The reused entry is taken out of its position so that the Add below puts
                        // it on top.
                        Model.Popups.Remove(popupModel);
                        if(Model.Popups.Count > 0)
                        {
                            int last = Model.Popups.Count-1;
                            // The entry that will sit just beneath the re-added popup is hidden.
                            Model.Popups[last].Hidden = true;
                            Model.Popups[last].RaiseChange();
                        }
                        // Only the first match is reused.
                        break;
                    }
                }
            }
            if (popupModel == null)
            {
                popupModel = new PopupModel()
                {
                    ContentAssetSource = contentAssetSource,
                    ContentModel = contentModel,
                    UniqueId = uniqueId
                };
                // Analytics run only when a service is registered, and the event is named after
                // the asset without ".prefab".
                if (Locator.Exists<IAnalyticsService>())
                    Locator.Get<IAnalyticsService>().LogEvent(new BaseEvent(Domain.POPUP, contentAssetSource.AssetName.Replace(".prefab", "")));
            }

            // Appending makes this popup the topmost.
            Model.Popups.Add(popupModel);
            Model.RaiseChange(nameof(PopupsStackModel.Popups));
            SetTrueIfAnyPopupIsReady();
            return popupModel;
        }

        /// <summary>
        /// Not meant to be called directly.
        /// Call model.RemoveFromStack() instead
        /// </summary>
        public void RemovePopup(PopupModel popupModel)
        {
            // Removal is by reference; if the popup is absent, the change is still raised.
            Model.Popups.Remove(popupModel);
            Model.RaiseChange(nameof(PopupsStackModel.Popups));
            SetTrueIfAnyPopupIsReady();
        }

        /// <summary>
        /// Attempts to close the last Popup.
        /// Will not succeed if Popup is set to DisableDefaultClose
        /// </summary>
        public void TryCloseLastPopup()
        {
            if (Model.Popups.Count > 0)
            {
                int last = Model.Popups.Count - 1;
                // Closing goes through SetState, so hidden flags are recomputed as the top one
                // closes.
                if (!Model.Popups[last].DisableDefaultClose)
                {
                    SetState(Model.Popups[last], PopupModel.States.Close);
                    SetTrueIfAnyPopupIsReady();
                }
            }
        }

        /// <summary>
        /// Closes all popups.
        /// </summary>
        public void RemoveAllPopup()
        {
            // Clears the list without changing the state of the removed popups.
            Model.Popups.Clear();
            Model.RaiseChange(nameof(PopupsStackModel.Popups));
            SetTrueIfAnyPopupIsReady();
        }

        /// <summary>
        /// Sets the IsAnyPopupReady state of the model.
        /// </summary>
        public void SetTrueIfAnyPopupIsReady()
        {
            // With one popup, readiness depends on its own state. With two or more the flag is
            // true whatever their states; for example, [Opening, Opening] still gives true.
            if (Model.Popups.Count == 0)
                Model.IsAnyPopupReady = false;
            else if (Model.Popups.Count == 1)
                Model.IsAnyPopupReady = Model.Popups[0].State == PopupModel.States.Ready;
            else
                Model.IsAnyPopupReady = true;
            Model.RaiseChange();
        }

        /// <summary>
        /// Sets a Popup state
        /// </summary>
        public void SetState(PopupModel model, PopupModel.States state)
        {
            // Assignment, removal and notification run only on a real change. The visibility pass
            // below runs even when the state is the same.
            if (state != model.State)
            {
                model.State = state;
                if (model.State == PopupModel.States.Disposed)
                {
                    // Removed before its change is raised, so listeners already see it gone from
                    // the stack.
                    RemovePopup(model);
                }

                model.RaiseChange();
                SetTrueIfAnyPopupIsReady();
            }

            // A lone remaining popup is always shown.
            if (Model.Popups.Count == 1)
            {
                if (Model.Popups[0].Hidden)
                {
                    Model.Popups[0].Hidden = false;
                    Model.Popups[0].RaiseChange();
                }
            }
            else if (Model.Popups.Count > 1)
            {
                PopupModel.States lastState = Model.Popups[Model.Popups.Count - 1].State;
                // Flags are recomputed only when the top popup is Ready or closing; other top
                // states leave them as they are.
                if (lastState == PopupModel.States.Ready || lastState == PopupModel.States.Close)
                {
                    for (int i = 0; i < Model.Popups.Count; i++)
                    {
                        // A popup is shown only if it is Ready and is either the top or sits just
                        // under a closing top. For example, [A Ready, B Ready, C Close] shows B
                        // and hides A and C.
                        if (Model.Popups[i].State == PopupModel.States.Ready &&
                            (Model.Popups[i] == Model.Popups[Model.Popups.Count - 1] ||
                             Model.Popups[Model.Popups.Count - 1].State == PopupModel.States.Close &&
                             Model.Popups[i] == Model.Popups[Model.Popups.Count - 2]))
                        {
                            Model.Popups[i].Hidden = false;
                        }
                        else
                        {
                            Model.Popups[i].Hidden = true;
                        }
                        Model.Popups[i].RaiseChange();
                    }
                }
            }
        }
    }
}
