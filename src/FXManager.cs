/*
 * Turns game events into visual and audio feedback: explosion, point, defense and coin prefabs,
 * music changes, vibration and tweens on shared material parameters. Awake sets the static
 * Instance, loads explosion prefabs from Resources and subscribes the handlers, and Start zeroes
 * the material parameters and starts menu music. The shared materials carry two floats:
 * "_FeverLerp" rises when fever starts and falls when it ends, and "_ExplosionLerp" flashes on
 * missile collisions. The feverSwitching flag blocks that flash while a fever tween runs. Other
 * scripts call MissileExplosion, which plays the hit sound, adds combo points and chooses coin or
 * item drops through AddItem.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

public class FXManager : MonoBehaviour
{
	public static FXManager Instance;

	private static GameObject explosion2Missiles;

	/// <summary>
	/// Everything in Resources "Prefabs/Explosions"; index 0 is the game-over explosion and
	/// MissileExplosion's id indexes it, so an id past the loaded count throws.
	/// </summary>
	private static GameObject[] explosionsPrefab;
	public GameObject[] items;
	public GameObject feedback_addPoint;
	public GameObject feedback_defense;
	public GameObject feedback_speed;

	public GameObject landscapeParent;

	public GameObject addCoinSpawner;
	public GameObject addCoinPrefab;
	public GameObject coinPrefab;



	public Material[] sharedFeverMats;


	/// <summary>
	/// True for the 1 s or 2 s that a fever tween runs, set by OnFeverMod and OnEndFeverMod and
	/// cleared by their sequence callbacks or ResetBackgroundColor.
	/// </summary>
	private bool feverSwitching;

	private void Awake()
	{
		// Assigned with no duplicate check, so the last FXManager to wake becomes Instance.
		Instance = this;

		explosion2Missiles = Resources.Load("Prefabs/explosion2Missiles") as GameObject;
		explosionsPrefab = Resources.LoadAll<GameObject>("Prefabs/Explosions");

		EventsManager.OnStartGame += OnStartGame;
		EventsManager.OnRetryGame += OnStartGame;
		EventsManager.OnGameOver += OnGameOver;
		EventsManager.OnChallengeSucceeded += OnChallengeSucceeded;

		EventsManager.OnDestroyMissile += OnDestroyMissile;
		EventsManager.OnAddDefense += OnAddDefense;
		EventsManager.OnFeverMod += OnFeverMod;
		EventsManager.OnEndFeverMod += OnEndFeverMod;
		EventsManager.OnAddPoints += OnAddPoints;
		EventsManager.OnMissileCollision += OnMissileCollision;
		EventsManager.OnAddCoin += OnAddCoin;
		EventsManager.OnInvisible += OnInvisible;

		EventsManager.OnProposeRewardedVideo += OnProposeRewardedVideo;
		EventsManager.OnProposeRewardedVideoDone += OnProposeRewardedVideoDone;
	}

	private void Start()
	{
		ResetBackgroundColor(0);

		SoundManager.PlayMenuMusic();
	}

	private void OnStartGame()
	{
		ResetBackgroundColor(0);
		SoundManager.StopMenuMusic();
		SoundManager.PlayPlaneMusic();
		SoundManager.PlayGamePlayMusic();
	}

	private void OnGameOver()
	{
		print("OnGameOver");
		GameObject explosion = Instantiate(explosionsPrefab[0], Player.Instance.transform.position, Quaternion.identity);
		Destroy(explosion, 6);

		SoundManager.PlayMenuMusic();
		SoundManager.StopPlaneMusic();
		SoundManager.StopGamePlayMusic();
	}

	private void OnChallengeSucceeded()
	{
		SoundManager.PlayMenuMusic();
		SoundManager.StopPlaneMusic();
		SoundManager.StopGamePlayMusic();
	}

	private void OnProposeRewardedVideo()
	{
		SoundManager.StopPlaneMusic();
		SoundManager.StopGamePlayMusic();
	}

	private void OnProposeRewardedVideoDone()
	{
		SoundManager.PlayPlaneMusic();
		SoundManager.PlayGamePlayMusic();
	}

	private void OnAddPoints(EventsManager.AddPointType addPointType, int points, Vector3 position)
	{
		// Point popups appear only in the MissilesWaves mode; elsewhere points give no popup.
		if (GameManager.gamePlay != GameManager.GamePlay.MissilesWaves)
		{
			return;
		}
		GameObject addPoint = Instantiate(feedback_addPoint, position, Quaternion.identity);
		TextMeshPro addPointText = addPoint.transform.GetChild(0).GetComponent<TextMeshPro>();
		string text = "+" + points.ToString();
		// The first child's label and that child's own first child both get the same "+N" text.
		addPoint.transform.GetChild(0).transform.GetChild(0).GetComponent<TextMeshPro>().text = text;
		addPointText.text = text;
		// Scale grows with field of view: 60 gives 1 and 80 gives 2, so popups stay readable when
		// the camera widens.
		addPoint.transform.localScale = Vector3.one * (((Camera.main.fieldOfView - 60) / 20) + 1);
		Destroy(addPoint, 3);
	}

	private void OnFeverMod()
	{
		foreach (Material material in sharedFeverMats)
		{
			// Killing by material target stops any flash or earlier fever tween, so only the new 1
			// s ramp of "_FeverLerp" to 1 runs.
			DOTween.Kill(material);
			if (material.HasProperty("_ExplosionLerp"))
				material.SetFloat("_ExplosionLerp", 0);
			if (material.HasProperty("_FeverLerp"))
				material.DOFloat(1, "_FeverLerp", 1f);
		}

		SoundManager.PlaySoundFX("BOMB FEVER HIT");
		SoundManager.PlayFeverMusic();
		SoundManager.StopGamePlayMusic(0.5f);

		// The empty sequence only times the 1 s fever ramp, then clears feverSwitching so
		// explosion flashes work again.
		Sequence s = DOTween.Sequence();
		feverSwitching = true;
		s.AppendInterval(1f).OnComplete(()=>feverSwitching = false);
	}

	private void OnEndFeverMod()
	{
		foreach (Material material in sharedFeverMats)
		{
			DOTween.Kill(material);
			if (material.HasProperty("_ExplosionLerp"))
				material.SetFloat("_ExplosionLerp", 0);
			if (material.HasProperty("_FeverLerp"))
				material.DOFloat(0, "_FeverLerp", 2f);
		}

		SoundManager.PlayGamePlayMusic();
		SoundManager.StopFeverMusic();

		// Matches the 2 s fade of "_FeverLerp" back to 0.
		Sequence s = DOTween.Sequence();
		feverSwitching = true;
		s.AppendInterval(2f).OnComplete(() => feverSwitching = false);
	}

	private void OnAddDefense(Vector3 position)
	{
		GameObject defense = Instantiate(feedback_defense, position, Quaternion.identity);
		Destroy(defense, 2);
	}

	private void OnInvisible()
	{
		SoundManager.PlaySoundFX("PLAN CLIGNOTAGE V1");
	}

	private void OnDestroyMissile(GameObject missile)
	{
	}

	private void OnMissileCollision(int points, Vector3 position, GameObject missile1, GameObject missile2)
	{
		BackgroundExplosionColor();
		GameObject explosion = Instantiate(explosion2Missiles, position, Quaternion.identity);
		// Vibration strength falls with distance to the player: 0.8 units gives floor(2.5) = 2,
		// and anything beyond 2 units gives 0.
		float d = Mathf.Floor(2 / Vector3.Distance(position, Player.Instance.transform.position));
		VibrationManager.Vibrate(d);
		SpawnCoin(position);
		Destroy(explosion, 6);
	}

	private void OnAddCoin(int addCoins)
	{
		GameObject coin = Instantiate(addCoinPrefab);
		// Parenting to the spawner with zero local position and unit scale puts the coin at the
		// spawner whatever the prefab's own transform is.
		coin.transform.SetParent(addCoinSpawner.transform);
		coin.transform.localPosition = Vector3.zero;
		coin.transform.localScale = Vector3.one;

		SoundManager.PlaySoundFX("COIN SOUND", 0.3f);
		Destroy(coin, 1);
	}

	/// <summary>
	/// Sets both parameters to f with no tween and clears feverSwitching; both callers pass 0.
	/// </summary>
	private void ResetBackgroundColor(float f)
	{
		feverSwitching = false;
		foreach (Material material in sharedFeverMats)
		{
			DOTween.Kill(material);
			if (material.HasProperty("_ExplosionLerp"))
				material.SetFloat("_ExplosionLerp", f);
			if (material.HasProperty("_FeverLerp"))
				material.SetFloat("_FeverLerp", f);
		}

	}

	private void BackgroundExplosionColor()
	{
		// DOTween.Kill on a material would also stop a running "_FeverLerp" tween, so the flash is
		// skipped during fever transitions.
		if (feverSwitching)
			return;

		foreach (Material material in sharedFeverMats)
		{
			DOTween.Kill(material);
			if (material.HasProperty("_ExplosionLerp"))
			{
				// The value jumps to 1 and then tweens back to 0 over 1 s, which makes a short
				// flash.
				material.SetFloat("_ExplosionLerp", 1);
				material.DOFloat(0, "_ExplosionLerp", 1f);
			}
		}
	}

	/// <summary>
	/// Spawns explosionsPrefab[id] for 6 s. In game it increments the combo while fever is on and
	/// then awards (1 + points) × comboCount, so points 4 at combo 3 gives 15.
	/// </summary>
	public void MissileExplosion(Vector3 position, int id = 0, int points = 0)
	{
		GameObject explosion = Instantiate(explosionsPrefab[id], position, Quaternion.identity);
		Destroy(explosion, 6);
		if (GameManager.gameMod == GameManager.GameMod.InGame)
		{
			SoundManager.PlaySoundFX("BOMB MISSILS HIT");
		}

		if (GameManager.gameMod == GameManager.GameMod.InGame)
		{
			if (EventsManager.feverEnabled)
				EventsManager.IncrementCombo();

			// A points value of 0 adds nothing, even when a combo is running.
			if (points != 0)
			{
					EventsManager.AddPoints(EventsManager.AddPointType.MissileCollideOnTrail, (1 + points) * EventsManager.comboCount, position);
			}
			VibrationManager.Vibrate(0);
			if (GameManager.gamePlay == GameManager.GamePlay.MissilesWaves)
			{

				AddItem(position);
			}
		}
	}
	
	public void AddItem(Vector3 position)
	{
		if (GameManager.gameMod != GameManager.GameMod.InGame)
		{
			return;
		}

		// During fever each explosion drops three coins, each offset by up to 0.6 in x and y.
		if (EventsManager.feverEnabled)
		{
			for (int i = 0; i < 3; i++)
			{
				float range = 0.6f;
				SpawnCoin(position + new Vector3(Random.Range(-range, range), Random.Range(-range, range), 0));
			}
			return;
		}
		// Outside fever about 8% of rolls (above 920 of 1000) pick an item: item 0 60% of the time
		// and item 1 40%. The rest spawn one coin.
		float random = Random.Range(0f, 1000);
		if (random > 920)
		{
			int itemToSpawn = 0;
			random = Random.Range(0f, 1000f);
			if (random < 600)
			{
				itemToSpawn = 0;
			}
			else
			{
				itemToSpawn = 1;
			}

			// An item is spawned only when its tag is "Defend"; any other pick spawns nothing, and
			// no coin replaces it.
			if (items[itemToSpawn].tag == "Defend")
			{
				Instantiate(items[itemToSpawn], position, Quaternion.identity);
			}
		}
		else
		{
			SpawnCoin(position);
		}
	}

	/// <summary>
	/// No lifetime is set here, so the coin remains until something else destroys it.
	/// </summary>
	public void SpawnCoin(Vector3 position)
	{
		Instantiate(coinPrefab, position, Quaternion.identity);
	}
}
