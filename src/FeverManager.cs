/*
 * Runs the fever gauge. A static count of missiles in the zone around the player is changed
 * through AddMissileZone and RemoveMissileZone. While the count is positive, Update fills the
 * gauge and otherwise drains it. Past feverLimit it raises EventsManager.FeverMod. During fever,
 * Update counts the fever time down to EndFeverMod, and IncreaseTime can extend it. Other handlers
 * reset the gauge, fade the zone sprite and the bar, update the combo text and push the selected
 * FeverFeature's colors onto the background and cloud materials. Rewarded-video prompts pause
 * Update through stopAbsorbe.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

public class FeverManager : MonoBehaviour
{
	public ParticleSystem feverPart1;

	public float particleEmissionRate = 10f;

	/// <summary>
	/// Static, so the static add and remove methods can reach it. In MissilesWaves and TimeTrial
	/// those methods return early, so the count stays at its start-of-game 0.
	/// </summary>
	private static int missileInZone = 0;

	private float absorbePartsTime;

	private float timeSinceAbsorbeBegin;

	private bool feverBarreActive;

	/// <summary>
	/// Seconds of fever left. It is static so IncreaseTime can extend it.
	/// </summary>
	private static float feverActualTime = 0;
	private const float feverTime = 6;
	private const float feverTimeFeverCountChallenge = 2;

	/// <summary>
	/// Seconds spent in the current fever, zeroed by OnFeverMod and used by IncreaseTime to shrink
	/// extensions.
	/// </summary>
	private static float feverTotalTime = 0;

	/// <summary>
	/// Gauge value that starts fever. The bar's "_amound" is the gauge divided by this, so a gauge
	/// of 2 shows a half-full bar.
	/// </summary>
	private float feverLimit = 4;

	private bool stopAbsorbe = false;

	public SpriteRenderer feverZone;

	public TextMeshProUGUI comboCounter;

	public Renderer feverBarre;

	public Material backgroundMaterial;

	public Material cloudMaterial;

	public FeverFeature[] feverFeatures;

	private FeverFeature actualFever;

	[System.Serializable]
	public class FeverFeature
	{
		public GameObject feverPrefab;
		public Color feverLandscapeColor;
		public Color feverLandscapeExplosionColor;
		public Color feverCloudsColor;
		public Color feverCloudsExplosionColor;
	}

	private void Awake()
	{
		EventsManager.OnShowMainMenu += OnShowMainMenu;

		EventsManager.OnStartGame += OnStartGame;
		EventsManager.OnRetryGame += OnStartGame;
		EventsManager.OnGameOver += OnGameOver;
		EventsManager.OnFeverMod += OnFeverMod;
		EventsManager.OnEndFeverMod += OnEndFeverMod;
		EventsManager.OnSelectPlane += OnSelectPlane;

		EventsManager.OnProposeRewardedVideo += OnProposeRewardedVideo;
		EventsManager.OnProposeRewardedVideoDone += OnProposeRewardedVideoDone;

		EventsManager.OnAvoid += OnAvoid;
		EventsManager.OnUnAvoid += OnUnAvoid;
		EventsManager.OnIncrementCombo += OnIncrementCombo;
		EventsManager.OnChallengeSucceeded += OnChallengeSucceeded;
		EventsManager.OnSelectFeverMod += OnSelectFeverMod;

		// The bar starts dim at alpha 0.2 and brightens to 1 once missiles enter the zone.
		feverBarre.material.SetFloat("_Alpha", 0.2f);
	}

	private void OnSelectFeverMod(int featureID)
	{
		actualFever = feverFeatures[featureID];
        Player.Instance.LoadFever(actualFever.feverPrefab);
        ChangeFeverColor();
	}

	private void OnSelectPlane()
	{
		// The index from Features.GetFeverActual picks the entry, and an index outside
		// feverFeatures throws.
		actualFever = feverFeatures[Features.GetFeverActual()];
        Player.Instance.LoadFever(actualFever.feverPrefab);
        ChangeFeverColor();
        OnSelectFeverMod(Features.GetFeverActual());
    }

	private void ChangeFeverColor()
	{
		//BackgroundTerrain
		backgroundMaterial.SetColor("_BaseColorFever", actualFever.feverLandscapeColor);
		backgroundMaterial.SetColor("_FeverExplosionColor", actualFever.feverLandscapeExplosionColor);
		//Clouds
		cloudMaterial.SetColor("_FeverColor", actualFever.feverCloudsColor);
		cloudMaterial.SetColor("_FeverExplosionColor", actualFever.feverCloudsExplosionColor);
	}

	private void OnShowMainMenu()
	{
		DOTween.Kill(feverZone);
		Color t = feverZone.color;
		feverZone.color = new Color(t.r, t.g, t.b, 0);
	}

	private void OnAvoid()
	{
		// The zone highlight stays hidden in the MissilesWaves and TimeTrial modes.
		if (GameManager.gamePlay == GameManager.GamePlay.MissilesWaves || GameManager.gamePlay == GameManager.GamePlay.TimeTrial)
		{
			return;
		}

		DOTween.Kill(feverZone);
		Color t = feverZone.color;
		feverZone.DOColor(new Color(t.r, t.g, t.b, 0.2f), 0.5f);
	}

	private void OnUnAvoid()
	{
		DOTween.Kill(feverZone);
		Color t = feverZone.color;
		feverZone.DOColor(new Color(t.r, t.g, t.b, 0f), 0.5f);
	}

	private void Update()
	{
		if (stopAbsorbe)
			return;

		if (missileInZone > 0)
		{
			EventsManager.ActiveAvoid();
		}
		else
		{
			EventsManager.UnactiveAvoid();
		}

		float feverLimitActual = feverLimit;

		
		if (!EventsManager.feverEnabled)
		{
			if (missileInZone > 0)
			{
				// The hold timer runs at a quarter of real time, and each 60th of a second the
				// gauge gains its square times the missile count, so filling speeds up the longer
				// missiles stay near, at any frame rate. After 2 s with one missile the timer is
				// 0.5 and a frame at 60 fps adds 0.25.
				timeSinceAbsorbeBegin += Time.deltaTime / 4f;
				absorbePartsTime += timeSinceAbsorbeBegin * timeSinceAbsorbeBegin * missileInZone * Time.deltaTime * 60;
				if (!feverBarreActive)
				{
					feverBarreActive = true;
					DOTween.Kill(feverBarre.material);
					feverBarre.material.DOFloat(1f, "_Alpha", 1f);
				}
			}
			else if (absorbePartsTime > 0)
			{
				// Once no missile is near, the hold timer resets so the next approach fills slowly
				// again, and the gauge drains by 1 per second: a gauge of 3 empties in 3 s.
				timeSinceAbsorbeBegin = 0;
				absorbePartsTime -= Time.deltaTime;
			}
			else
			{
				timeSinceAbsorbeBegin = 0;
			}
			// The bar dims only when no missile is near and no fever time is left.
			if (missileInZone <= 0 && feverActualTime <= 0 && feverBarreActive)
			{
				feverBarreActive = false;
				DOTween.Kill(feverBarre.material);
				feverBarre.material.DOFloat(0.2f, "_Alpha", 1f);
			}
			// Checked every frame outside fever, so FeverMod is raised on each frame the gauge
			// stays above the limit.
			if (absorbePartsTime > feverLimitActual)
			{
				EventsManager.FeverMod();
			}
			feverBarre.material.SetFloat("_amound", absorbePartsTime / feverLimitActual);
		}
		else
		{
			feverTotalTime += Time.deltaTime;
			feverActualTime -= Time.deltaTime;
			if (feverActualTime <= 0)
			{
				EventsManager.EndFeverMod();
			}
			// Shows the time left as a fraction of 6 s: 3 s left fills half the bar, and a
			// FeverCount fever starts at 2/6.
			feverBarre.material.SetFloat("_amound", feverActualTime / feverTime);
		}
		// Emission follows the gauge: a gauge of 2 at rate 10 gives 5 particles per second.
		// OnFeverMod zeroes the gauge, so emission drops to 0 during fever.
		var spawnRate = absorbePartsTime / feverLimitActual * particleEmissionRate;
		feverPart1.emissionRate = spawnRate;
	}

	private void OnProposeRewardedVideo()
	{
		stopAbsorbe = true;
	}

	private void OnProposeRewardedVideoDone()
	{
		stopAbsorbe = false;
	}

	private void OnStartGame()
	{
		absorbePartsTime = 0;
		missileInZone = 0;
		stopAbsorbe = false;
		Color t = feverZone.color;
		feverZone.color = new Color(t.r, t.g, t.b, 0);
	}

	private void OnGameOver()
	{
		absorbePartsTime = 0;
	}

	private void OnChallengeSucceeded()
	{
		// Invokes the EventsManager.OnEndFeverMod delegate directly, so its subscribers run
		// without going through EndFeverMod.
		EventsManager.OnEndFeverMod();
	}
	
	private void OnFeverMod()
	{
		absorbePartsTime = 0f;
		feverTotalTime = 0;
		// A FeverCount challenge grants 2 s of fever and every other mode grants 6 s.
		if (GameManager.gamePlay == GameManager.GamePlay.FeverCount)
		{
			feverActualTime = feverTimeFeverCountChallenge;
		}
		else
		{
			feverActualTime = feverTime;
		}
		OnIncrementCombo();
	}

	private void OnIncrementCombo()
	{
		// Stops the running punch and color tweens and resets the scale, so quick repeated
		// increments don't pile up scale.
		comboCounter.transform.DOKill();
		comboCounter.DOKill();
		comboCounter.transform.localScale = Vector3.one;
		comboCounter.transform.DOPunchScale(Vector3.one * 0.1f, 0.5f, 10, 1);
		comboCounter.color = Color.red;
		comboCounter.DOColor(Color.white, 0.3f);
	
		comboCounter.text = "x" + EventsManager.comboCount.ToString();
	}

	private void OnEndFeverMod()
	{
		absorbePartsTime = 0f;
	}

	public static void AddMissileZone(int force)
	{
		if (GameManager.gamePlay == GameManager.GamePlay.MissilesWaves || GameManager.gamePlay == GameManager.GamePlay.TimeTrial)
		{
			return;
		}
		missileInZone+=force;
		// Scan sounds start only when the count lands exactly on 1 and stop only at exactly 0, so
		// a force above 1 from zero skips the start.
		if (missileInZone == 1)
		{
            SoundManager.PlayRedScanMusic();
            SoundManager.PlayWhiteScanMusic();
        }
	}

	public static void RemoveMissileZone(int force)
	{
		if (GameManager.gamePlay == GameManager.GamePlay.MissilesWaves || GameManager.gamePlay == GameManager.GamePlay.TimeTrial)
		{
			return;
		}
		missileInZone-=force;
        if (missileInZone == 0)
        {
            SoundManager.StopRedScanMusic();
            SoundManager.StopWhiteScanMusic();
        }
    }

	public static void IncreaseTime(float addTime)
	{
		// Extensions shrink as fever lasts: after 5 s of fever, adding 1 s gives 0.5 s. The result
		// is clamped to between 0 and 6 s.
		feverActualTime += addTime / (1 + feverTotalTime/5);
		feverActualTime = Mathf.Clamp(feverActualTime, 0, feverTime);
	}
}
