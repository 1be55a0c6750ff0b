/*
 * Keeps the object carrying this component alive across scene loads.
 */
using UnityEngine;

namespace EmptyGame.Misc
{
    public class DontDestroyOnLoad : MonoBehaviour
    {
        private void Awake()
        {
            DontDestroyOnLoad(gameObject);            
        }
    }
}
