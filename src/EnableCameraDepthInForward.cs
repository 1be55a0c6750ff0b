/*
 * Turns on the depth texture of the attached camera at Start, keeping any depth texture mode
 * already set.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class EnableCameraDepthInForward : MonoBehaviour
{
    void Start()
    {
        Set();
    }

    void Set()
    {
        if (this.GetComponent<Camera>().depthTextureMode == DepthTextureMode.None)
            this.GetComponent<Camera>().depthTextureMode = DepthTextureMode.Depth;
    }
}
