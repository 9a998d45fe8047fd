using UnityEngine;

namespace QuizMaker
{
    /// <summary>
    /// Use this to set canvas width as it should be for current screen resolution.
    /// For make design always fill screen width and vertical extended for fit screen ratio.
    /// </summary>
    [ExecuteInEditMode]
    public class UpdateWorldSpaceCanvas : MonoBehaviour
    {
        Canvas cnv;
        RectTransform rt;
        float savedScreenRatio;

        void Awake()
        {
            cnv = GetComponent<Canvas>();
            rt = transform as RectTransform;

            updateCanvasSize();
        }

        /// <summary>
        /// Keeps height fixed and sets width to height times width over height of the screen. For
        /// example, 1080x1920 and a height of 1920 give a width of 1080.
        /// </summary>
        private void updateCanvasSize()
        {
            if (cnv != null && cnv.renderMode == RenderMode.WorldSpace)
            {
                float screenHeight = Screen.height;
                float screenWidth = Screen.width;
                float ratio = screenHeight / screenWidth;

                // Resizes only when the ratio changed, so repeated calls leave the rect alone.
                if (ratio != savedScreenRatio)
                {
                    Vector2 size = rt.sizeDelta;
                    size.x = size.y / ratio;
                    rt.sizeDelta = size;

                    savedScreenRatio = ratio;
                }
            }
        }
    }
}
