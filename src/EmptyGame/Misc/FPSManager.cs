/*
 * Sets the application's target frame rate to 60 on Awake.
 */
using UnityEngine;

namespace EmptyGame.Misc
{
    public class FPSManager : MonoBehaviour
    {
        private void Awake()
        {
            Application.targetFrameRate = 60;
        }
    }
}
