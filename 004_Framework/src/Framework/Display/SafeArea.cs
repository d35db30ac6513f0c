/*
 * Converts a pixel safe-area rect into margins and sizes in scaled units, first reserving a 2%
 * inset where the safe area touches the screen edge on very tall portrait or very wide landscape
 * screens.
 */
using UnityEngine;

namespace Framework.Display
{
    public readonly struct SafeArea
    {
        public SafeArea(Rect rect, float scale)
        {
            bool isLandscape = Screen.width > Screen.height;
            float currentRatio = (float) Screen.width / Screen.height;
            // Example: on a 1080 by 2340 portrait screen (ratio about 0.46) a full-screen rect
            // becomes y 46.8 and height 2246.4, leaving 46.8 pixels top and bottom. rect is a
            // copy, so these edits stay local.
            if (!isLandscape && currentRatio <= 0.515f)
            {
                if (Screen.height - rect.max.y < 0.01f)
                    rect.height -= Screen.height * 0.02f;
                if (rect.y < 0.01f)
                {
                    rect.y = Screen.height * 0.02f;
                    rect.height -= rect.y;
                }
            }
            else if (isLandscape && currentRatio >= 1.941f)
            {
                if (Screen.width - rect.max.x < 0.01f)
                    rect.width -= Screen.width * 0.02f;
                if (rect.x < 0.01f)
                {
                    rect.x = Screen.width * 0.02f;
                    rect.width -= rect.x;
                }
            }
            
            // Each value is rounded up after scaling, so a partial unit counts as a whole one.
            TopMargin = Mathf.Ceil((Screen.height - (rect.height + rect.y)) * scale);
            BottomMargin = Mathf.Ceil(rect.y * scale);
            Height = Mathf.Ceil(rect.height * scale);

            RightMargin = Mathf.Ceil((Screen.width - (rect.width + rect.x)) * scale);
            LeftMargin = Mathf.Ceil(rect.x * scale);
            Width = Mathf.Ceil(rect.width * scale);

            // True when the adjusted rect leaves any screen edge uncovered, which the 2% inset
            // above also causes.
            Active = rect.x > 0 || rect.max.x < Screen.width || rect.y > 0 || rect.max.y < Screen.height;
        }

        public float TopMargin { get; }
        public float BottomMargin { get; }
        public float Height { get; }

        public float LeftMargin { get; }
        public float RightMargin { get; }
        public float Width { get; }

        public bool Active { get; }

        public override string ToString()
        {
            return $"TopMargin: {TopMargin}, BottomMargin: {BottomMargin}, Height: {Height}, RightMargin: {RightMargin}, LeftMargin: {LeftMargin}, Width: {Width}";
        }

    }
}
