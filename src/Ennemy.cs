using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A zeppelin of the DestroyZeppelins challenge. Each hit kills one of its cannons; once no
/// cannon is left it explodes and counts down the challenge.
/// </summary>
public class Ennemy : MonoBehaviour
{
    // Points raised when the zeppelin goes down, as many as the start of a fever gives.
    private const int destroyPoints = 50;

    private List<Cannon> cannons = new List<Cannon>();
    private bool dead;

    private void Awake()
    {
        EventsManager.OnShowMainMenu += OnLeaveRun;
        EventsManager.OnRetryGame += OnLeaveRun;
        EventsManager.OnGameOver += OnLeaveRun;
    }

    private void OnDestroy()
    {
        EventsManager.OnShowMainMenu -= OnLeaveRun;
        EventsManager.OnRetryGame -= OnLeaveRun;
        EventsManager.OnGameOver -= OnLeaveRun;
    }

    public void Init()
    {
        cannons.Clear();
        foreach (Transform child in transform)
        {
            Cannon cannon = child.GetComponent<Cannon>();
            if (cannon != null)
            {
                cannon.ennemy = this;
                cannons.Add(cannon);
            }
        }
    }

    public void HitRamdomly()
    {
        if (dead)
            return;

        if (cannons.Count == 0)
        {
            Explode();
            return;
        }

        // Killing the cannon calls CannonKilled, which explodes the zeppelin after the last one.
        cannons[Random.Range(0, cannons.Count)].Kill();
    }

    public void CannonKilled(Cannon cannon)
    {
        cannons.Remove(cannon);
        if (cannons.Count == 0)
            Explode();
    }

    private void Explode()
    {
        if (dead)
            return;

        dead = true;
        FXManager.Instance.MissileExplosion(transform.position);
        EventsManager.AddPoints(EventsManager.AddPointType.DestroyZepplin, destroyPoints, transform.position);
        GamePlayManager.RemoveZeppelin();
        Destroy(gameObject);
    }

    // A zeppelin goes with its cannons at game over, or when the player retries or goes home.
    private void OnLeaveRun()
    {
        dead = true;
        Destroy(gameObject);
    }
}
