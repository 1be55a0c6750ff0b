/*
 * Drives the player object: it moves it forward along its facing and steers it toward
 * InputCustom.direction each frame, and it reacts to game-wide events from EventsManager such as
 * start, retry, game over, shield, fever and rewarded-video prompts. Trigger contacts decide the
 * outcome of a hit: it is ignored, it consumes the shield, it kills a cannon during fever, or it
 * raises the rewarded-video prompt. The unbreakable flag, the shield state and the fever particle
 * list are shared between the event handlers. Fever ends by running the blinking invisibility
 * sequence, which is what finally clears unbreakable and turns the collider back on.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using DG.Tweening;



public class Player : MonoBehaviour {

    /// <summary>
    /// Set in Awake, so whichever Player wakes last is the one reached through it.
    /// </summary>
    public static Player Instance;

    public GameObject wings;
    public Color colorTurnWings;
    public float speed = 1;
    GameObject defenseObject;

    public TrailRenderer fevermodTrail;

    public float maxSelfRotationAmplitude = 4f;
    public float maxSelfRotationAngle = 30f;

    float angle = 0;
    Quaternion rotation;

    private void Awake ()
    {
        Instance = this;

        EventsManager.OnShowMainMenu += OnShowMainMenu;
        EventsManager.OnStartGame += OnStartGame;
        EventsManager.OnRetryGame += OnRetryGame;
        EventsManager.OnGameOver += OnGameOver;
        EventsManager.OnChallengeSucceeded += OnChallengeSucceeded;
        EventsManager.OnAddDefense += OnAddDefense;
        EventsManager.OnRemoveDefense += OnRemoveDefense;
        EventsManager.OnChangeSpeed += OnChangeSpeed;
        EventsManager.OnFeverMod += OnFeverMod;
        EventsManager.OnEndFeverMod += OnEndFeverMod;
        EventsManager.OnProposeRewardedVideo += OnProposeRewardedVideo;
        EventsManager.OnProposeRewardedVideoDone += OnProposeRewardedVideoDone;
        EventsManager.OnInvisible += OnInvisible;

        // The shield is a child instance of a prefab loaded from Resources. It is centred on the
        // player and scaled five times, and it stays hidden until OnAddDefense shows it.
        defenseObject = (GameObject)Instantiate(Resources.Load("Prefabs/DefensePlane"));
        defenseObject.transform.SetParent(transform);
        defenseObject.transform.localPosition = Vector3.zero;
        defenseObject.transform.localScale = Vector3.one * 5f;
        defenseObject.SetActive(false);

        // Désactivation TrailRenderer
        fevermodTrail.time = 0;
    }


    GameObject feverPartsParent;
    /// <summary>
    /// Replaces any previous fever effect with a new instance of the prefab. The instance is
    /// parented under the first direct child tagged FeverKillMissile, or left at the scene root if
    /// no child has that tag. Its direct children that carry a ParticleSystem are collected, with
    /// emission off, for OnFeverMod and OnEndFeverMod to toggle.
    /// </summary>
    public void LoadFever (GameObject feverPrefab)
    {
        if (feverPartsParent != null)
            Destroy(feverPartsParent);

        feverPartsParent = Instantiate(feverPrefab);

        // Set a Child as his Parent
        foreach (Transform child in transform)
        {
            if (child.tag == "FeverKillMissile")
            {
                feverPartsParent.transform.SetParent(child);
                break;
            }
        }

        // These run after reparenting, so the effect sits exactly on its new parent whatever that
        // parent's transform is.
        feverPartsParent.transform.localScale = Vector3.one;
        feverPartsParent.transform.localPosition = Vector3.zero;
        feverPartsParent.transform.localEulerAngles = Vector3.zero;

        fevermodParticles = new List<ParticleSystem>();
        foreach (Transform fevermodTransform in feverPartsParent.transform)
        {
            if (fevermodTransform.GetComponent<ParticleSystem>())
            {
                fevermodParticles.Add(fevermodTransform.GetComponent<ParticleSystem>());
                fevermodParticles[fevermodParticles.Count - 1].enableEmission = false;
            }
        }
    }

    void OnProposeRewardedVideoDone ()
    {
        // Restores collisions once the rewarded-video prompt is done. OnProposeRewardedVideo turns
        // them off so the player cannot be hit again while the prompt is open.
        GetComponent<Collider2D>().enabled = true;
    }

    void OnProposeRewardedVideo ()
    {
        GetComponent<Collider2D>().enabled = false;
    }

    void Start ()
    {
        speed = GameManager.playerActualSpeed;
    }


    List<ParticleSystem> fevermodParticles;
    /// <summary>
    /// Fever makes the player unbreakable, switches both speeds to the fever values, shows the
    /// trail and starts every collected particle emitter. It awards 50 points and forces the
    /// _forceColor shader value to 1 on the body and the wings.
    /// </summary>
    void OnFeverMod ()
    {
        unbreakable = true;
        EventsManager.ChangeSpeedPlayer(GameManager.playerFeverSpeed, GameManager.missileFeverSpeed);
        
        // Activation Trail
        fevermodTrail.time = 2f;

        // Loop FeverParticles
        foreach (ParticleSystem fevermodParticle in fevermodParticles)
        {
            // Enable Emission
            if (fevermodParticle == null)
                continue;

            ParticleSystem.EmissionModule em = fevermodParticle.emission;
            em.enabled = true;

        }

        // Add 50 Points because of FeverMode
        EventsManager.AddPoints(EventsManager.AddPointType.BeginFeverMod, 50, Instance.transform.position);

        // This is set instantly. The value is only brought back to 0 by the blinking sequence in
        // OnInvisible.
        GetComponent<Renderer>().material.SetFloat("_forceColor", 1); 
        wings.GetComponent<Renderer>().material.SetFloat("_forceColor", 1);

    }

    /// <summary>
    /// Restores normal speeds, fades the trail out over one second and stops the fever emitters. It
    /// then raises the invisibility event, so unbreakable stays true until that sequence completes.
    /// Because OnGameOver calls this method, the same sequence also runs on game over.
    /// </summary>
    void OnEndFeverMod ()
    {
        EventsManager.ChangeSpeedPlayer(GameManager.playerSpeed, GameManager.missileSpeed);

        if (fevermodTrail != null)
            fevermodTrail.DOTime(0f, 1);

        foreach (ParticleSystem fevermodParticle in fevermodParticles)
        {
            // Disable Emission
            if (fevermodParticle == null)
                continue;

            ParticleSystem.EmissionModule em = fevermodParticle.emission;
            em.enabled = false;

        }

        EventsManager.OnInvisible();
    }

    void OnInvisible ()
    {
        // Each loop tweens _forceColor to 1 over 0.2 s, waits 0.2 s, tweens it back to 0 and waits
        // 0.2 s again. Five loops make about 2 seconds of blinking. Only at the end are the
        // collider re-enabled and unbreakable cleared.
        Sequence mySequence = DOTween.Sequence();
        mySequence.AppendCallback (delegate () {
            GetComponent<Renderer> ().material.DOFloat (1, "_forceColor", 0.2f);
            wings.GetComponent<Renderer> ().material.DOFloat (1, "_forceColor", 0.2f);
        });
        mySequence.AppendInterval (0.2f);
        mySequence.AppendCallback (delegate () {
            GetComponent<Renderer> ().material.DOFloat (0, "_forceColor", 0.2f);
            wings.GetComponent<Renderer> ().material.DOFloat (0, "_forceColor", 0.2f);
        });
        mySequence.AppendInterval (0.2f);
        mySequence.SetLoops (5);
        mySequence.OnComplete (delegate () {
            GetComponent<Collider2D> ().enabled = true;
            unbreakable = false;
        });
    }

    /// <summary>
    /// Unsubscribes every handler added in Awake, so the static events keep no reference to a
    /// destroyed player.
    /// </summary>
    void OnDestroy ()
    {
        EventsManager.OnShowMainMenu -= OnShowMainMenu;
        EventsManager.OnStartGame -= OnStartGame;
        EventsManager.OnRetryGame -= OnRetryGame;
        EventsManager.OnChallengeSucceeded -= OnChallengeSucceeded;
        EventsManager.OnGameOver -= OnGameOver;
        EventsManager.OnAddDefense -= OnAddDefense;
        EventsManager.OnRemoveDefense -= OnRemoveDefense;
        EventsManager.OnChangeSpeed -= OnChangeSpeed;
        EventsManager.OnFeverMod -= OnFeverMod;
        EventsManager.OnEndFeverMod -= OnEndFeverMod;
        EventsManager.OnProposeRewardedVideo -= OnProposeRewardedVideo;
        EventsManager.OnProposeRewardedVideoDone -= OnProposeRewardedVideoDone;
        EventsManager.OnInvisible -= OnInvisible;
    }

    void OnChangeSpeed (float _speedPlayer, float speedMissile)
    {
        // The parameters are not used here; the speed is read back from
        // GameManager.playerActualSpeed instead.
        speed = GameManager.playerActualSpeed;
    }


    void OnAddDefense (Vector3 position)
    {
        print("OnAddDefense");
        defenseObject.SetActive(true);
        defenseActive = true;
    }

    void OnRemoveDefense ()
    {
        defenseObject.SetActive(false);
        defenseActive = false;
    }

    bool unbreakable = false;
	public bool defenseActive = false;
    void OnShowMainMenu ()
    {
        // Also hides the shield, so a shield picked up during a run does not survive a return to
        // the menu.
        OnRemoveDefense();
        GetComponent<SpriteRenderer>().enabled = false;
    }

    void OnStartGame ()
    {
        GetComponent<SpriteRenderer>().enabled = true;
        GetComponent<Collider2D>().enabled = true;

        if (wings != null)
            wings.SetActive(true);

        unbreakable = false;
        OnRemoveDefense();
    }

    void OnRetryGame ()
    {
        GetComponent<SpriteRenderer>().enabled = true;
        GetComponent<Collider2D>().enabled = true;

        // A retry puts the player back at the origin, facing up. It also reactivates every wing
        // child that OnChallengeSucceeded may have hidden.
        transform.position = Vector3.zero;
        transform.eulerAngles = Vector3.zero;

        unbreakable = false;
        OnRemoveDefense();

        if (wings != null)
        {
            wings.SetActive(true);

            foreach(Transform wing in wings.transform)
            {
                wing.gameObject.SetActive(true);
            }
        }
    }

    void OnGameOver ()
    {
        OnEndFeverMod();

        GetComponent<SpriteRenderer>().enabled = false;

        if (wings != null)
            wings.SetActive(false);
    }

    void OnChallengeSucceeded()
    {
        if (wings != null)
        {
            foreach (Transform wing in wings.transform)
            {
                wing.gameObject.SetActive(false);
            }
        }
    }

    // Update is called once per frame
    void Update ()
    {
        // In the intro the player flies straight up at half the in-game rate, and the steering
        // direction is forced to up.
        if (GameManager.gameMod == GameManager.GameMod.Intro)
        {
            rotation = Quaternion.identity;
            InputCustom.direction = Vector2.up;
            transform.Translate(transform.up * speed / 2 * Time.deltaTime * 1.5f, Space.World);
        }


        if (GameManager.gameMod == GameManager.GameMod.InGame)
        {
            // The 1.5 factor scales movement in both modes. Scaling the position by (1, 1, 0) pins
            // z to 0 so the player stays on the 2D plane.
            transform.Translate(transform.up * speed * Time.deltaTime * 1.5f, Space.World);
            transform.position = Vector3.Scale(transform.position, new Vector3(1, 1, 0));

            rotation = Quaternion.FromToRotation(Vector3.up, InputCustom.direction);

            if (wings != null)
            {
                // The signed difference between the target and current z angles is wrapped into
                // -180..180. For example, a target of 350 and a current angle of 10 give 340,
                // which becomes -20, so the wings lean the short way.
                float angle = rotation.eulerAngles.z - transform.eulerAngles.z;
                if (angle > 180)
                {
                    angle -= 360;
                }
                else if (angle < -180)
                {
                    angle += 360;
                }

                // The tilt is maxSelfRotationAngle times the angle difference, clamped to
                // ±maxSelfRotationAmplitude. With the defaults, a 10° difference gives 300,
                // clamped to 4° of yaw, and the wings ease toward it at rate 2 per second.
                wings.transform.localRotation = Quaternion.Slerp(wings.transform.localRotation, Quaternion.Euler(0, Mathf.Clamp(maxSelfRotationAngle * angle, -maxSelfRotationAmplitude, maxSelfRotationAmplitude), 0), Time.deltaTime * 2);

                // The lerp factor is the quaternion's y component, not an angle. A 4° yaw gives
                // about sin(2°) ≈ 0.035, so turns only slightly tint the wings toward four times
                // colorTurnWings.
                float lerp = Mathf.Abs(wings.transform.localRotation.y);
                wings.GetComponent<SpriteRenderer>().color = Color.Lerp(Color.white, colorTurnWings * 4, lerp);
            }


            // The body turns toward the target at rate 8 per second, faster than the wings ease.
            transform.rotation = Quaternion.Slerp(transform.rotation, rotation, Time.deltaTime * 8);
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.tag == "Defend")
        {
            // A shield pickup raises the add-defense event with the pickup's position, and the
            // pickup is then removed.
            EventsManager.AddDefense(collision.transform.position);
            Destroy(collision.gameObject);
        }
        else if (collision.tag == "Ennemy")
        {
            // During fever, enemy contacts are ignored. Otherwise an active shield absorbs the
            // hit. Without a shield, and when not unbreakable, the hit raises the rewarded-video
            // prompt and plays an explosion.
            if (!EventsManager.feverEnabled)
            {
                if (defenseActive)
                {
                    EventsManager.RemoveDefense();
                }
                else if (!unbreakable)
                {
                    EventsManager.ProposeRewardedVideo();
                    FXManager.Instance.MissileExplosion(transform.position, 0, 0);
				}
            }
        }
        else if (collision.tag == "Cannon")
        {
            if (EventsManager.feverEnabled)
            {
               // During fever a cannon is destroyed on contact and the fever lasts 0.5 more.
               collision.gameObject.GetComponentInChildren<Cannon>().Kill();
                FeverManager.IncreaseTime(0.5f);
            }
            else if (defenseActive)
            {
				EventsManager.RemoveDefense();
			}
			else if (!unbreakable)
			{
                EventsManager.ProposeRewardedVideo();
				FXManager.Instance.MissileExplosion(transform.position, 0, 0);
			}
		}
        else if (collision.tag == "Coin")
        {
            Destroy(collision.gameObject);
            EventsManager.OnAddCoin(1);
            // Destroy only takes effect at the end of the frame. Disabling the collider now keeps
            // the same coin from being counted twice before then.
            collision.enabled = false;
        }
        else if (collision.tag == "Tresure")
        {
            Destroy(collision.gameObject);
        }

    }
}
