/*
 * Controls one missile: it steers toward its target with a randomized sine wobble, speeds up with
 * distance, blinks near the end of its life and then goes away. Speeds come from GameManager
 * values scaled per missile type, and speed-change events reset them. Destroy starts a two-stage
 * death. Colliders go off first; after a delay the missile is marked dead, explodes and hides its
 * sprite, and the object is removed five seconds later. Trigger hits are dispatched by tag, and a
 * missile given a target through SetTarget ignores hits with the player and other missiles.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using DG.Tweening;
using EmptyGame.Misc;

public class Missile : MonoBehaviour
{
    public enum MissileType { Missile1=0,Missile2,Missile3,Missile4 };
   
    Player player;
    /// <summary>
    /// Set when the death coroutine starts, before dead; either flag makes Destroy return at once.
    /// </summary>
    bool deadprocess = false;

    public MissileType missileType;

    public float life = 1f;
    public float fovAngle = 1f;
    public float changeSpeed = 1f;
    public bool dead = false;

    public GameObject spawnOnDeath;

    public float addSpeedDistance;

    public float normal_speed;
    public float normal_osciFrequency;
    public float normal_OSci;
    public float normal_turnSpeed;

    public float missed_speed;
    public float missed_osciFrequency;
    public float missed_OSci;
    public float missed_turnSpeed;

    float actual_speed;
    float actual_osciFrequency;
    float actual_OSci;
    float actual_turnSpeed;

    /// <summary>
    /// Set only by SetTarget; see the tag checks in OnTriggerEnter2D.
    /// </summary>
    bool stopFindTarget = false;

    public Transform target;

    private void Awake()
    {
        float randomPower = 0.3f;

        // Starts at a fifth of the inspector normal_speed, read before OnChangeSpeed below
        // replaces it, and is eased upward in Update.
        actual_speed = normal_speed / 5;
        // Each instance scales its wobble and turn values by a random factor from 0.7 to 1.3.
        normal_osciFrequency *= Random.Range(1-randomPower,1+randomPower);
        normal_OSci *= Random.Range(1 - randomPower, 1 + randomPower);
        normal_turnSpeed *= Random.Range(1 - randomPower, 1 + randomPower);

        player = Player.Instance;
        target = player.transform;
        EventsManager.OnGameOver += OnGameOver;
        EventsManager.OnChallengeSucceeded += OnGameOver;
        EventsManager.OnChangeSpeed += OnChangeSpeed;
        EventsManager.OnEndFeverMod += OnEndFeverMod;
        EventsManager.OnDestroyAllMissiles += OnGameOver;
        StartCoroutine(LifeAndDeath());

        // Fever mode uses the actual missile speed factor; otherwise the base one is used.
        if (EventsManager.feverEnabled)
        {
            OnChangeSpeed(GameManager.playerActualSpeed, GameManager.missileActualSpeed);
        }
        else
        {
            OnChangeSpeed(GameManager.playerActualSpeed, GameManager.missileSpeed);
        }
    }
    void OnEndFeverMod()
    {
        Destroy(0, true);
    }

    void OnChangeSpeed(float _speedPlayer, float _speedMissile)
    {
        // Multipliers per type: with player speed 10 and missile factor 1, Missile2 gets 13 and
        // Missile4 gets 15.
        switch (missileType)
        {
            case MissileType.Missile1:
                normal_speed = _speedPlayer * 1.06f * _speedMissile;
                break;
            case MissileType.Missile2:
                normal_speed = _speedPlayer * 1.3f * _speedMissile;
                break;
            case MissileType.Missile3:
                normal_speed = _speedPlayer * 1.16f * _speedMissile;
                break;
            case MissileType.Missile4:
                normal_speed = _speedPlayer * 1.5f * _speedMissile;
                break;
        }
    }

    IEnumerator LifeAndDeath()
    {
        // Life is jittered by ±20%, and the last three seconds are spent blinking: two seconds
        // slow (0.3 s shown, 0.15 s hidden), then one second fast. A life of 10 scaled to 9 waits
        // 6 seconds before blinking.
        life *= Random.Range(0.8f, 1.2f);
        yield return new WaitForSeconds(life-3);

        DG.Tweening.Sequence s = DG.Tweening.DOTween.Sequence();
        s.Append(GetComponent<SpriteRenderer>().DOColor(Color.white,0f));
        s.AppendInterval(0.3f);
        s.Append(GetComponent<SpriteRenderer>().DOColor(Color.clear, 0f));
        s.AppendInterval(0.15f);
        s.SetLoops(-1);

        yield return new WaitForSeconds(2);
        s.Kill();

        s = DG.Tweening.DOTween.Sequence();
        s.Append(GetComponent<SpriteRenderer>().DOColor(Color.white, 0));
        s.AppendInterval(0.1f);
        s.Append(GetComponent<SpriteRenderer>().DOColor(Color.clear, 0));
        s.AppendInterval(0.1f);
        s.SetLoops(-1);

        yield return new WaitForSeconds(1);
        s.Kill();
        EventsManager.DestroyMissile(gameObject);
    }


    void Update()
    {
        if (dead)
        {
            return;
        }

        if(GameManager.gameMod != GameManager.GameMod.InGame)
        {
            Destroy(0, true);
        }

        // A target other than the player is expected to carry a Missile component; once that
        // missile is dead, this one blows up too.
        if (target != player.transform && target.GetComponent<Missile>().dead)
        {
            Destroy(0, true);
        }

        Vector3 targetPos = Vector3.zero;
        Vector3 pos = transform.position;

        if (target == null)
        {
            // if no target spin around for effect
            transform.Rotate(Vector3.forward * Time.deltaTime * 100f);
        }
        else
        {
            // Seek the target

            #region SEEK
            targetPos = target.position;

            float addSpeed = Vector3.Distance(targetPos, pos) * addSpeedDistance;
            // Each blend moves a fraction deltaTime*changeSpeed toward its goal. The speed goal
            // adds addSpeedDistance per unit of distance, so far missiles catch up.
            actual_speed = Mathf.Lerp(actual_speed,normal_speed + addSpeed, Time.deltaTime*changeSpeed);
            actual_osciFrequency = Mathf.Lerp(actual_osciFrequency, normal_osciFrequency, Time.deltaTime * changeSpeed);
            actual_OSci = Mathf.Lerp(actual_OSci, normal_OSci, Time.deltaTime * changeSpeed);

            float missileTurnSpeed = player.transform.eulerAngles.z - transform.eulerAngles.z;
            if (missileTurnSpeed < 0)
            {
                missileTurnSpeed += 360;
            }
            actual_turnSpeed = Mathf.Lerp(actual_turnSpeed, normal_turnSpeed, Time.deltaTime * changeSpeed);

            // Angle in degrees of the vector from target to missile. Adding 90 turns transform.up
            // to face the target, and the sine offset swings that heading back and forth.
            float dirToTarg = (Mathf.Atan2(pos.y - targetPos.y, pos.x - targetPos.x) * 180) / Mathf.PI ;
            float osciOffset = Mathf.Sin(Time.time * actual_osciFrequency) * actual_OSci;
            transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.Euler(0, 0, dirToTarg + osciOffset + 90), Time.deltaTime * (actual_turnSpeed));
            #endregion
        }

        // Moves forward along its own up axis even with no target, so it keeps flying while
        // spinning.
        transform.Translate(transform.up * Time.deltaTime * actual_speed, Space.World);
    }

    public void SetTarget(Transform t)
    {
        target = t;
        stopFindTarget = true;
        // A targeted missile uses the Missile2 multiplier whatever its own type.
        normal_speed = GameManager.playerActualSpeed * 1.3f * GameManager.missileActualSpeed;
    }

    private void OnGameOver()
    {
        Destroy(0f,true);
    }

    /// <summary>
    /// Calls for a missile that is already dying are ignored, so several hits in one frame give one
    /// death and one explosion.
    /// </summary>
    public void Destroy(float delay = 0, bool explosion = false, int addpoints = 0)
    {
        if (dead||deadprocess)
        {
            return;
        }

        GamePlayManager.Instance.RemoveMissile(gameObject);

        if (spawnOnDeath != null)
        {
            Instantiate(spawnOnDeath, transform.position, Quaternion.identity);
        }

        StartCoroutine(DestroyProcess(delay, explosion, addpoints));
    }

    /// <summary>
    /// Both this collider and the one on child 1 go off at once, so no further triggers arrive
    /// during the delay.
    /// </summary>
    IEnumerator DestroyProcess(float delay, bool explosion, int addpoints)
    {
        deadprocess = true;

        GetComponent<Collider2D>().enabled = false;
        transform.GetChild(1).GetComponent<Collider2D>().enabled = false;

        yield return new WaitForSeconds(delay);

        // From here Update returns early, so the missile stops moving.
        dead = true;

        EventsManager.OnGameOver -= OnGameOver;
        EventsManager.OnChallengeSucceeded -= OnGameOver;
        EventsManager.OnDestroyAllMissiles -= OnGameOver;

        if (explosion)
        {
            // Points are the type index plus one plus addpoints: a Missile3 hitting a cannon
            // passes 6 and scores 9.
            FXManager.Instance.MissileExplosion(transform.position, (int)missileType, ((int)missileType + 1) + addpoints);
        }

        GetComponent<SpriteRenderer>().enabled = false;

        yield return new WaitForSeconds(5);

        // GameObject.Destroy is named explicitly because this class declares its own Destroy.
        GameObject.Destroy(gameObject);
    }

    // However the missile goes (a Tracker destroys it when it flies too far), it leaves the events.
    private void OnDestroy()
    {
        EventsManager.OnGameOver -= OnGameOver;
        EventsManager.OnChallengeSucceeded -= OnGameOver;
        EventsManager.OnChangeSpeed -= OnChangeSpeed;
        EventsManager.OnEndFeverMod -= OnEndFeverMod;
        EventsManager.OnDestroyAllMissiles -= OnGameOver;
    }



    void OnTriggerEnter2D(Collider2D collision)
    {
        // This check is a separate if, so a Missile tag still runs through the else-if chain
        // below, where no branch matches it.
        if (collision.gameObject.tag == "Missile")
        {
            if (stopFindTarget)
                return;

            collision.enabled = false;
            GamePlayManager.Instance.MissileCollision(this.transform.position, gameObject, collision.GetComponent<Collider2D>().gameObject);
        }

        if (collision.gameObject.tag == "MissilePlayer")
        {
            if (stopFindTarget)
                return;

            collision.enabled = false;
            GamePlayManager.Instance.MissileCollision(this.transform.position, gameObject, collision.GetComponent<Collider2D>().gameObject);
        }
        else if (collision.gameObject.tag == "MissileCollision")
        {
            // Ignores its own child hit zone. Otherwise it disables both the other hit zone and
            // its parent's collider before reporting the pair.
            if (stopFindTarget || collision.gameObject == transform.GetChild(1).gameObject)
                return;

            collision.enabled = false;
            collision.transform.parent.GetComponent<Collider2D>().enabled = false;
            GamePlayManager.Instance.MissileCollision(this.transform.position, gameObject, collision.transform.parent.GetComponent<Collider2D>().gameObject);
        }
        else if (collision.gameObject.tag == "Shield")
        {
            collision.gameObject.SetActive(false);
            GetComponent<Collider2D>().enabled = false;

            Destroy(0,true);
        }
        else if (collision.gameObject.tag == "Player")
        {
            if (stopFindTarget)
                return;

            if (player.defenseActive)
            {
                EventsManager.RemoveDefense();
            }
            else if (EventsManager.feverEnabled)
            {
                Destroy(0, true);
            }
            else
            {
                EventsManager.ProposeRewardedVideo();
                SoundManager.PlaySoundFX("CRASH");
            }
            // The missile is destroyed in every player-hit branch; the extra call in fever mode is
            // absorbed by the guard in Destroy.
            Destroy(0,true);
        }
        else if (collision.gameObject.tag == "ContreMesures")
        {
            // A targeted missile is only stopped by the countermeasure it is chasing.
            if (stopFindTarget && collision.transform != target)
                return;

            Destroy(0,true);
            collision.GetComponent<ContreMesures>().Kill();
        }
        else if (collision.gameObject.tag == "FeverZone")
        {
            // Counts one missile inside the fever zone; OnTriggerExit2D removes it again.
            FeverManager.AddMissileZone(1);
        }
        else if (collision.gameObject.tag == "FeverKillMissile")
        {
            Destroy(0,true);
            VibrationManager.StrongVibration();

        }
        else if (collision.gameObject.tag == "Cannon")
        {
            collision.gameObject.GetComponentInChildren<Cannon>().Kill();
            // Cannon and enemy hits award double the type-based bonus, e.g. 4 extra for Missile2.
            Destroy(0,true,((int)missileType + 1)*2);
        }
        else if (collision.gameObject.tag == "Ennemy")
        {
            collision.GetComponent<Ennemy>().HitRamdomly();
            Destroy(0,true,((int)missileType + 1)*2);
        }
    }

    void OnTriggerExit2D(Collider2D collision)
    {

        if (collision.gameObject.tag == "FeverZone")
        {
            FeverManager.RemoveMissileZone(1);
        }
    }

}
