using System.Collections;
using UnityEngine;

/// <summary>
/// A zeppelin's gun. While the game runs it fires a missile at the plane every fireRate seconds,
/// from a point fireDistance beyond itself, outside its own and its zeppelin's colliders.
/// </summary>
public class Cannon : MonoBehaviour
{
    public int missileID = 0;
    public float fireRate = 4f;
    public float fireDistance = 1.5f;

    // Set by Ennemy.Init.
    public Ennemy ennemy;

    private bool dead;

    private void Start()
    {
        StartCoroutine(Fire());
    }

    IEnumerator Fire()
    {
        var wait = new WaitForSeconds(fireRate);
        while (!dead)
        {
            yield return wait;

            if (GameManager.gameMod == GameManager.GameMod.InGame && !dead)
            {
                // Fires outwards from the zeppelin; the missile then turns to home in on the plane.
                Vector3 outward = (transform.position - transform.parent.position).normalized;
                GamePlayManager.Instance.SpawnMissile(missileID, transform.position + outward * fireDistance, Quaternion.FromToRotation(Vector3.up, outward));
            }
        }
    }

    public void Kill()
    {
        if (dead)
            return;

        dead = true;
        GetComponent<Collider2D>().enabled = false;
        FXManager.Instance.MissileExplosion(transform.position);

        if (ennemy != null)
            ennemy.CannonKilled(this);

        Destroy(gameObject);
    }
}
