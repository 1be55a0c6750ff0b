/*
 * Declares an empty MonoBehaviour component with no fields or methods.
 */
using UnityEngine;

namespace EmptyGame.Misc
{
    public class ScreenshotController : MonoBehaviour {
    }
}
