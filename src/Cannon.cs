using System.Collections;
using UnityEngine;

/// <summary>
/// A zeppelin's gun. While the game runs and the plane is within range it fires a missile at it
/// every fireRate seconds, from a point fireDistance beyond itself, outside its own and its
/// zeppelin's colliders.
/// </summary>
public class Cannon : MonoBehaviour
{
    public int missileID = 0;
    public float fireRate = 4f;
    public float fireDistance = 1.5f;
    public float range = 15f;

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

            if (GameManager.gameMod == GameManager.GameMod.InGame && !dead && Vector3.Distance(transform.position, Player.Instance.transform.position) < range)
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
