/*
 * Keeps the instantiated popup views in step with an observed list of PopupModel objects. On each
 * list change it opens views for new models, destroys views whose models have left the list, and
 * reorders the views to match the list order. Opening is asynchronous. The model is first added to
 * _pendingPopupModels, its asset bundle is loaded if it is not cached, its content is created, and
 * the content is wrapped in either an override skeleton or the default skeleton. Only then does
 * the view join _popups and the model leave the pending list. The listener is attached in Start
 * and the observer is disposed in OnDestroy.
 */
using System.Collections;
using System.Collections.Generic;
using Framework.Assets;
using Framework.Common;
using Framework.Data;
using Framework.Extensions;
using Framework.Mvvm;
using UnityEngine;

namespace Framework.Popups
{
    public class PopupsStackBinder : MonoBehaviour
    {
        [SerializeField]
        [Observes(typeof(IList))]
        private Observer _popupsList;

        [SerializeField]
        private AssetSource _defaultSkeleton;

        /// <summary>
        /// _popups holds views that are fully built; _pendingPopupModels holds models whose opening
        /// has started but not yet finished.
        /// </summary>
        private List<PopupVM>    _popups     = new List<PopupVM>();
        private List<PopupModel> _pendingPopupModels     = new List<PopupModel>();
        private IAssetService    _assetService;

        private void Start()
        {
            _assetService = Locator.Get<IAssetService>();
            _popupsList.AddListener<IList>(OnPopups);
        }

        /// <summary>
        /// A null list changes nothing, so existing popups stay open.
        /// </summary>
        private void OnPopups(IList list)
        {
            // Add new popups
            if (list != null)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    // An entry that is not a PopupModel becomes null here.
                    var currentPopupModel = list[i] as PopupModel;
                    // A model that is still loading or already shown is skipped, so repeated
                    // notifications do not open it twice.
                    if (_pendingPopupModels.Contains(currentPopupModel))
                    {
                        currentPopupModel = null;
                    }
                    else
                    {
                        for (int j = 0; j < _popups.Count; j++)
                        {
                            if (_popups[j].Model == currentPopupModel)
                            {
                                currentPopupModel = null;
                                break;
                            }
                        }
                    }

                    if (currentPopupModel != null)
                    {
                        OpenPopup(currentPopupModel);
                    }
                }

                // Remove old popups
                for (int i = _popups.Count - 1; i >= 0; i--)
                {
                    // The loop runs backwards so that RemoveAt does not shift entries it has yet
                    // to visit. A view is destroyed when no list entry references its model.
                    var currentPopup = _popups[i];
                    for (int j = 0; j < list.Count; j++)
                    {
                        var popupModel = list[j] as PopupModel;
                        if (_popups[i].Model == popupModel)
                        {
                            currentPopup = null;
                            break;
                        }
                    }

                    if (currentPopup != null)
                    {
                        _popups.RemoveAt(i);
                        Destroy(currentPopup.gameObject);
                    }
                }

                // Sort popups
                if (list.Count > 1)
                {
                    // Each view is moved to the sibling index equal to its model's position in the
                    // list, so later entries sit later among the siblings and draw on top. For
                    // example, with a list of [A, B, C], C's view goes to index 2.
                    for (int j = 0; j < _popups.Count; j++)
                    {
                        var popup = _popups[j];
                        for (int k = 0; k < list.Count; k++)
                        {
                            if (popup.Model == list[k])
                            {
                                if (popup.transform.GetSiblingIndex() != k)
                                {
                                    popup.transform.SetSiblingIndex(k);
                                }

                                break;
                            }
                        }
                    }
                }
            }
        }

        private void OpenPopup(PopupModel popupModel)
        {
            // The model is marked pending before any asynchronous work starts, which covers list
            // changes that arrive while its bundle is loading.
            _pendingPopupModels.Add(popupModel);
            
            if (_assetService.IsAssetCached(popupModel.ContentAssetSource.AssetBundleName))
            {
                OpenPopupImmediately(popupModel);
            }
            else
            {
                // The returned callback is handed to LoadingSpinnerService. A failed load is
                // logged and the model leaves the pending list, so a later list change can try
                // again.
                AsyncSuccessCallback successCallback =
                    _assetService.LoadAssetBundleAndDependencies(popupModel.ContentAssetSource.AssetBundleName,
                                                                 (success) =>
                                                                 {
                                                                     if (success)
                                                                     {
                                                                         OpenPopupImmediately(popupModel);
                                                                     }
                                                                     else
                                                                     {
                                                                         Debug.Log($"Failed to load Popup: {popupModel.ContentAssetSource}");
                                                                         _pendingPopupModels.Remove(popupModel);
                                                                     }
                                                                 });

                Locator.Get<LoadingSpinnerService>().Add(successCallback);
            }
        }

        private void OpenPopupImmediately(PopupModel popupModel)
        {
            // Content is created under this transform, and a null or destroyed result is dropped
            // without calling OnPopupContentLoaded.
            _assetService.CreateAssetAsync<PopupContentVM>(popupModel.ContentAssetSource,
                                                           popupContent =>
                                                           {
                                                               if (popupContent)
                                                               {
                                                                   OnPopupContentLoaded(popupContent, popupModel);
                                                               }
                                                           }, transform);
        }

        private void OnPopupContentLoaded(PopupContentVM popupContentVm, PopupModel popupModel)
        {
            // The content stays hidden until it has been moved into a skeleton's container.
            popupContentVm.gameObject.SetActive(false);

            if (popupContentVm is PopupContentVMBinder popupVmBinder)
            {
                // A binder's override skeleton is instantiated synchronously; otherwise the
                // default skeleton is created asynchronously.
                var overrideDefaultSkeleton = popupVmBinder.GetOverrideDefaultSkeleton();
                if (overrideDefaultSkeleton != null)
                {
                    CreateMask(Instantiate(overrideDefaultSkeleton, transform, false));
                    return;
                }
            }

            _assetService.CreateAssetAsync<PopupVM>(_defaultSkeleton, CreateMask, transform);

            // Both skeleton paths share this local function. It rechecks both objects because
            // either may have been destroyed while the asynchronous creation was running.
            void CreateMask(PopupVM popup)
            {
                if (popup != null && popup.gameObject != null && popupContentVm != null && popupContentVm.gameObject != null)
                {
                    popupContentVm.Model = popupModel;
                    popup.Model = popupModel;
                    // The skeleton takes the content's name, and the content is renamed "Content"
                    // inside it.
                    popup.name = popupContentVm.name;
                    popupContentVm.name = "Content";
                    popupContentVm.transform.SetParent(popup.GetContainer().transform, false);
                    popupContentVm.gameObject.SetActive(true);
                
                    var rectTransform = (RectTransform) popupContentVm.transform;
                    // The content's own size is recorded on the model before the anchors and
                    // offsets below stretch it to fill the container.
                    popupModel.Width = rectTransform.sizeDelta.x;
                    popupModel.Height = rectTransform.sizeDelta.y;
                    
                    rectTransform.anchorMin = Vector2.zero;
                    rectTransform.anchorMax = Vector2.one;
                    rectTransform.offsetMin = Vector2.zero;
                    rectTransform.offsetMax = Vector2.zero;

                    // Only from this point does the removal and sorting pass in OnPopups see this
                    // popup.
                    _popups.Add(popup);
                
                    _pendingPopupModels.Remove(popupModel);
                    // Setting State to Start and raising a change notifies observers of the model
                    // that the popup is ready.
                    popupModel.State = PopupModel.States.Start;
                    popupModel.RaiseChange();
                }
            }
        }

        private void OnDestroy()
        {
            // Releases the observer whose listener was attached in Start.
            _popupsList.SafeDispose();
        }
    }
}
