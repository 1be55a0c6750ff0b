/*
 * On Awake, loads scene index 1 when only one scene is loaded.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace  EmptyGame.Misc
{
    public class Preload : MonoBehaviour
    {
        private void Awake()
        {
            if (SceneManager.sceneCount == 1)
            {
                SceneManager.LoadScene(1);
            }
        }
    }
}
