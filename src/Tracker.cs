/*
 * Marks this object with an on-screen edge marker while it is off-camera and destroys it once it
 * gets too far away. Awake spawns a hidden marker from the prefab; each LateUpdate hides it inside
 * a padded screen area or clamps it to the screen edge, and destroying the object removes the
 * marker.
 */
using UnityEngine;


public class Tracker : MonoBehaviour
{
    private const float borderSize = 0.04f;

    public GameObject trackerPrefab;
    public bool distanceKill = true;
    public float limitDestroy = 25f;

    private GameObject tracker;
    private SpriteRenderer spriteRenderer;
    private float trackerScale = 0.7f;

    private void Awake()
    {
        tracker = Instantiate(trackerPrefab, Vector3.zero, Quaternion.identity);
        spriteRenderer = tracker.GetComponent<SpriteRenderer>();
        spriteRenderer.enabled = false;
    }

    private void LateUpdate()
    {
        Vector3 pos = Vector3.zero;
        try
        {
            pos = Camera.main.WorldToViewportPoint(transform.position);
        }
        catch { }

        float dis = Vector3.Distance(Camera.main.transform.position, transform.position);
        if (dis > limitDestroy && distanceKill)
        {
            // Destroy is deferred to the end of the frame, so the rest of this LateUpdate still
            // runs.
            Destroy(gameObject);
        }

        //Dynamic center reference for all aspect ratios
        float centerWorldMultiplier = Camera.main.fieldOfView / 60;
        // A 90-pixel bottom band in viewport units, e.g. 90/1800 = 0.05 on an 1800-pixel-tall
        // screen.
        float centerTopViewportY = Camera.main.ScreenToViewportPoint(Vector2.up * 90).y;

        //If within screen do not show tracker
        if (pos.x > -borderSize && pos.x < 1 + borderSize && pos.y > -borderSize + centerTopViewportY && pos.y < 1 + borderSize)
        {
            spriteRenderer.enabled = false;
        }
        else
        {
            spriteRenderer.enabled = true;

            // With borderSize 0.04 and a 0.05 band, x stays within 0.04 to 0.96 and y within 0.09
            // to 0.96.
            pos.x = Mathf.Clamp(pos.x, borderSize, 1 - borderSize);
            pos.y = Mathf.Clamp(pos.y, borderSize + centerTopViewportY, 1 - borderSize);

            tracker.transform.position = Camera.main.ViewportToWorldPoint(pos);
            // Marker scale follows the field of view: at 90 degrees it is 1.5 × 0.7 = 1.05.
            tracker.transform.localScale = Vector3.one * centerWorldMultiplier * trackerScale;
        }
    }

    private void OnDestroy()
    {
        try
        {
            CameraManager.Instance.ChangeBaseFOV(60);
            Destroy(tracker);
        }
        catch
        {

        }
    }

    public void DestroyTracker()
    {
        Destroy(tracker);
        Destroy(this);
    }

}
