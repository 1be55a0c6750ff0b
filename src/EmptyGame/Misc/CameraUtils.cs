/*
 * Returns world Bounds of the main orthographic camera's view, caching Camera.main on first call;
 * e.g. orthographicSize 5 on 1920x1080 gives 17.78 by 10, centred on the camera.
 */
using UnityEngine;

namespace EmptyGame.Misc
{
    public class CameraUtils
    {
        private static Camera _mainCamera;

        public static Bounds GetCameraBounds()
        {
            if (_mainCamera == null)
            {
                _mainCamera = Camera.main;
            }
            var sizeX = (float) Screen.width / Screen.height;
            var sizeY = _mainCamera.orthographicSize * 2;
            var bounds = new Bounds(_mainCamera.transform.position, new Vector3(sizeY * sizeX, sizeY, 0));
            return bounds;
        }
    }
}
