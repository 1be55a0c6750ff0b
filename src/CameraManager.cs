using UnityEngine;

/// <summary>
/// The camera rig, parent of the main camera and of the missile spawn ring. It follows the plane,
/// so missiles spawn around it, and sets the camera's base field of view.
/// </summary>
public class CameraManager : MonoBehaviour
{
    public static CameraManager Instance;

    private void Awake()
    {
        Instance = this;
    }

    private void LateUpdate()
    {
        if (Player.Instance == null)
            return;

        Vector3 target = Player.Instance.transform.position;
        transform.position = new Vector3(target.x, target.y, transform.position.z);
    }

    /// <summary>
    /// Sets the field of view and scales what depends on it by fov / 60 (the spawn ring in
    /// GamePlayManager).
    /// </summary>
    public void ChangeBaseFOV(float fov)
    {
        Camera.main.fieldOfView = fov;

        if (EventsManager.OnSetFov != null)
            EventsManager.OnSetFov(fov / 60);
    }
}
