/*
 * Each frame, copies the trail renderer's points into the edge collider so the trail's path can
 * collide.
 */
using UnityEngine;


public class Trail2DCollider : MonoBehaviour
{
    private EdgeCollider2D coll;
    private TrailRenderer trail;

    private void Awake()
    {
        coll = GetComponent<EdgeCollider2D>();
        trail = GetComponent<TrailRenderer>();
    }


    private void Update()
    {
        Vector3[] positions = new Vector3[trail.positionCount];

        trail.GetPositions(positions);

        Vector2[] points = new Vector2[positions.Length];

        for (int i = 0; i < positions.Length; i++)
        {
            // Drops z and converts world points into this object's local space, which the
            // collider's points use.
            points[i] = transform.InverseTransformPoint(new Vector2(positions[i].x, positions[i].y));
        }

        if (points.Length > 1)
        {
            coll.points = points;
        }
        else
        {
            // An edge collider needs at least two points, so a short trail gets a zero-length
            // edge.
            coll.points = new Vector2[2] { Vector2.zero, Vector2.zero };
        }
    }
}
