/*
 * Shows a smoothed frame time and frame rate as a small dark blue label near the bottom-right of
 * the screen.
 */
using UnityEngine;

namespace EmptyGame.Misc
{
    public class FPSDisplayer : MonoBehaviour
    {
        private float deltaTime;
        
        private void Update()
        {
            // Moves the average 10% toward each new frame time, e.g. an average of 0.020 and a
            // 0.030 frame give 0.021.
            deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
        }

        private void OnGUI()
        {
            var w = Screen.width;
            var h = Screen.height;

            var style = new GUIStyle();

            Rect rect = new Rect(w * -0.02f, h * 0.96f, w, h * 0.02f);
            style.alignment = TextAnchor.LowerRight;
            style.fontSize = h * 2 / 100;
            style.normal.textColor = new Color(0.0f, 0.0f, 0.5f, 1.0f);
            float msec = deltaTime * 1000.0f;
            float fps = 1.0f / deltaTime;
            string text = string.Format("{0:0.0} ms ({1:0.} fps)", msec, fps);
            GUI.Label(rect, text, style);
        }
    }
}
