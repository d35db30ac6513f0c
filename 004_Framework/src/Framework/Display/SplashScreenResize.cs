/*
 * Sizes a full-screen splash RawImage in Awake from the main camera's orthographic size and the
 * screen's aspect ratio. In Start it asks ScreenSizeHelper to check for a resize.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Framework.Display
{
    public class SplashScreenResize : MonoBehaviour
    {
        [SerializeField] private Camera _mainCamera;

        void Awake()
        {
            var rawImageComponent = gameObject.GetComponent<RawImage>();
            rawImageComponent.color = new Color(1, 1, 1, 1);
            bool isLandscapeImage = rawImageComponent.texture.width > rawImageComponent.texture.height;
            float screenAspectRatio = (float)Screen.width / Screen.height;

            // A landscape image on a portrait screen uses the inverted ratio, which is above 1.
            if (isLandscapeImage && Screen.width < Screen.height)
            {
                screenAspectRatio = 1 / screenAspectRatio;
            }

            var camSize = _mainCamera.orthographicSize;

            if (!isLandscapeImage && screenAspectRatio < 0.5607477f)
            {
                // Narrow portrait screens scale the size by 9:16 over the ratio; size 5 at ratio
                // 0.5 gives 5.625.
                camSize = camSize * 2f * (9f / 16f) / screenAspectRatio * 0.5f;
            }
            else
            {
                var rectHeightRatio = (Screen.height / Screen.safeArea.height);
                camSize *= rectHeightRatio;
            }

            var height = camSize * 2f;
            // A ratio below 1 doubles the height; otherwise the width is doubled.
            float width = Mathf.Ceil(height * screenAspectRatio);
            ((RectTransform)transform).sizeDelta = new Vector2(width * (screenAspectRatio < 1 ? 1 : 2), height * (screenAspectRatio < 1 ? 2 : 1));
        }

        void Start()
        {
            ScreenSizeHelper.CheckIfScreenResized();
            Debug.Log("[SplashScreen] Started");
        }
    }
}
