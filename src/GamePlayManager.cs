/*
 * Spawns missiles and enemies for each gameplay mode and decides when a challenge is won.
 * OnStartGame resets the counters and starts the coroutine for GameManager.gamePlay, storing it in
 * c_autospawn so that OnGameOver can stop it. SpawnObjects picks a spawn point near the player's
 * heading that no collider occupies, and adds the new missile to listMissiles. RemoveMissile and
 * the collision handlers take missiles out again and feed the counters that the wave, fever and
 * zeppelin loops wait on. Progress goes to UIManager as score text such as 3/7 or 12s.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using System;

public class GamePlayManager : MonoBehaviour
{
    public static GamePlayManager Instance = null;
    Coroutine c_autospawn;

    public GameObject missile1Prefab, missile2Prefab, missile3Prefab, missile4Prefab;
    public GameObject[] missilePrefabs;
    public Transform spawnPointParent;
    List<Transform> missileSpawnPoints;
    /// <summary>
    /// Missiles that are currently tracked. The spawn loops compare its count against the
    /// live-missile cap.
    /// </summary>
    public List<GameObject> listMissiles = new List<GameObject>();
    /// <summary>
    /// Zeppelins still alive. RemoveZeppelin decrements it, and the DestroyZeppelins loop ends when
    /// it reaches zero.
    /// </summary>
    public static int zeppelinTotal;
    static int zeppelinToSpawn;
    /// <summary>
    /// Incremented only by SpawnObjects. The first ten spawns are forced to missile1, and the value
    /// raises the live cap from 3 toward 10.
    /// </summary>
    int missileSinceLevelStart;
    int missileCollisionCount;
    int fevercount, fevercountTarget;
    public GameObject[] ennemiesPrefab;
    public LayerMask ennemySpawnLayerRaycast;
    int missilesToSpawn, missileExplosionTotal;

    private void Awake()
    {
        Instance = this;
        EventsManager.OnStartGame += OnStartGame;
        EventsManager.OnRetryGame += OnStartGame;
        EventsManager.OnGameOver += OnGameOver;

        EventsManager.OnMissileCollision += OnMissileCollision;
        EventsManager.OnDestroyMissile += OnDestroyMissile;

        EventsManager.OnFeverMod += OnFeverMod;
        EventsManager.OnEndFeverMod += OnEndFeverMod;

        EventsManager.OnSetFov += OnSetFov;
        
        missileSpawnPoints = new List<Transform>();
        foreach (Transform child in spawnPointParent.transform)
        {
            missileSpawnPoints.Add(child);

            // Rotates each spawn point based on where it sits around the origin. Vector3.Angle
            // gives 0 to 180 from the right axis, and 90 is added; points below the x axis, where
            // the cross z is negative, get -angle-180. For example, (0,5) gets 180, and (0,-5)
            // gets 180 turned into -360.
            float angle = Vector3.Angle(Vector3.right, child.transform.position)+90;
            if(Vector3.Cross(Vector3.right, child.transform.position).z <0)
            {
                angle = -angle-180;
            }
            child.transform.eulerAngles = Vector3.forward*angle;
        }
    }

    private void OnSetFov(float fov)
    {
        // Kills any running scale tween first so that repeated FOV changes do not fight. Scaling
        // the parent moves every spawn point, e.g. fov 1.5 pushes them out to 1.5 times their
        // distance over 1 second.
        spawnPointParent.transform.DOKill();
        spawnPointParent.transform.DOScale(Vector3.one*fov,1);
    }

    void OnFeverMod()
    {
        if(GameManager.gamePlay == GameManager.GamePlay.FeverCount)
        {
            AddFeverCount();
        }
    }

    void OnEndFeverMod()
    {
        // Dropping the references resets the live count to zero. Base then starts one spawn each
        // of the first three missile types at once.
        listMissiles.Clear();
        if(GameManager.gamePlay == GameManager.GamePlay.Base)
        {
            StartCoroutine(SpawnObjects(missile1Prefab,true));
            StartCoroutine(SpawnObjects(missile2Prefab,true));
            StartCoroutine(SpawnObjects(missile3Prefab,true));
        }
    }

    void OnStartGame()
    {
        missileSinceLevelStart = 0;
        missileCollisionCount = 0;
        missileExplosionTotal = 0;
        zeppelinTotal = 0;
        switch (GameManager.gamePlay)
        {
            case GameManager.GamePlay.Base:
                // Players in the Incremental cohort get the incremental loop; all other Base
                // players get the plain loop, which Runner also reuses.
                if(VoodooSauce.GetPlayerCohort() == "Incremental") c_autospawn = StartCoroutine(GamePlayBaseIncrementalProcess());
                else c_autospawn = StartCoroutine(GamePlayBaseProcess());
                break;
            case GameManager.GamePlay.DestroyZeppelins:
                c_autospawn = StartCoroutine(GamePlayDestroyZeppelinsProcess());
                break;
            case GameManager.GamePlay.FeverCount:
                c_autospawn = StartCoroutine(GamePlayFeverCountProcess());
                break;
            case GameManager.GamePlay.Missile:
                c_autospawn = StartCoroutine(GamePlayMissileProcess());
                break;
            case GameManager.GamePlay.MissilesWaves:
                c_autospawn = StartCoroutine(GamePlayMissilesWavesProcess());
                break;
            case GameManager.GamePlay.PlaneIO:
                c_autospawn = StartCoroutine(GamePlayPlaneIOProcess());
                break;
            case GameManager.GamePlay.Runner:
                c_autospawn = StartCoroutine(GamePlayBaseProcess());
                break;
            case GameManager.GamePlay.TimeTrial:
                c_autospawn = StartCoroutine(GamePlayTimeTrialProcess());
                break;
            default:
                break;
        }
    }

    void OnGameOver()
    {
        StopCoroutine(c_autospawn);
    }
    
    /// <summary>
    /// decale is the half-width, in degrees, of the arc around the player's heading where a missile
    /// may appear. The coroutine stops without spawning whenever play leaves InGame.
    /// </summary>
    IEnumerator SpawnObjects(GameObject prefab, bool getRotation, float decale = 20f)
    {
        var wait = new WaitForSeconds(0.1f);

        bool findNewPoint = true;
        int randomPointSpawn = 0;
        while(findNewPoint)
        {
            findNewPoint = false;
            if(GameManager.gameMod !=  GameManager.GameMod.InGame) yield break;
            randomPointSpawn = UnityEngine.Random.Range(0, missileSpawnPoints.Count);
            // The point qualifies when (player z minus point z) wrapped into 0..360 is within
            // decale of 0. For example, player 10 and point 350 give -340, which wraps to 20 and
            // is accepted with decale 20. A new random point is tried once per frame until one
            // fits.
            float angle = Player.Instance.transform.eulerAngles.z - missileSpawnPoints[randomPointSpawn].transform.eulerAngles.z;
            if(angle <0) angle+= 360;
            while(angle > decale && angle < 360-decale)
            {
                randomPointSpawn = UnityEngine.Random.Range(0, missileSpawnPoints.Count);
                angle = Player.Instance.transform.eulerAngles.z - missileSpawnPoints[randomPointSpawn].transform.eulerAngles.z;
                if(angle <0) angle+= 360;
                if(GameManager.gameMod !=  GameManager.GameMod.InGame) yield break;
                yield return null;
            }

            // A 0.5 radius cast at the chosen point rejects occupied spots, and the whole search
            // restarts after 0.1 seconds.
            RaycastHit2D hit = Physics2D.CircleCast(missileSpawnPoints[randomPointSpawn].transform.position, 0.5f,Vector2.zero);
            if(hit.collider != null)
            {
                findNewPoint = true;
                yield return wait;
            }
        }
        
        Vector3 spawnPosition = missileSpawnPoints[randomPointSpawn].transform.position;

        GameObject g;
        if(getRotation) g = Instantiate(prefab,spawnPosition,missileSpawnPoints[randomPointSpawn].transform.rotation);
        else g = Instantiate(prefab,spawnPosition,Quaternion.identity);

        // The suffix is random in 0..999, so names can repeat.
        g.name = "Missile "+UnityEngine.Random.Range(0,1000);
        listMissiles.Add(g);
        missileSinceLevelStart++;
    }

    public void RemoveMissile(GameObject missile)
    {
        // Only tracked missiles count, so a second call for the same missile does not add another
        // explosion.
        if(listMissiles.Contains(missile))
        {
            listMissiles.Remove(missile);
            missileExplosionTotal++;
            if(GameManager.gamePlay == GameManager.GamePlay.MissilesWaves)
            {
                RefreshMissileWavesCounter();
            }
        }
    }

    public void SpawnMissile(int missileID, Vector3 position, Quaternion rotation)
    {
        // Out-of-range ids are clamped, e.g. with four prefabs, -1 becomes 0 and 9 becomes 3.
        // These spawns do not advance missileSinceLevelStart.
        missileID = Mathf.Clamp(missileID,0,missilePrefabs.Length-1);
        GameObject t = Instantiate(missilePrefabs[missileID],position,rotation);
        listMissiles.Add(t);
    }

    public void MissileCollision(Vector3 position, GameObject missile1,GameObject missile2)
    {
        // Both missiles must still be tracked, so pairs where either one has already been removed
        // are skipped.
        if(listMissiles.Contains(missile1) && listMissiles.Contains(missile2))
        {
            // Points are (typeA + typeB + 2) * 4, e.g. types 0 and 1 give (0+1+2)*4 = 12.
            int pointMissile = ((int)missile1.GetComponent<Missile>().missileType+(int)missile2.GetComponent<Missile>().missileType+2) * 4;
            EventsManager.SetMissileCollision(EventsManager.AddPointType.MissileCollision, pointMissile, position, missile1,missile2);
            if(GameManager.gameMod == GameManager.GameMod.InGame) SoundManager.PlaySoundFX("BOMB MISSILS HIT");
        }
    }

    void OnMissileCollision(int points, Vector3 position, GameObject missile1, GameObject missile2) 
    {
        // Only Base games count collisions toward the stored maximum and the feature unlocks.
        if(GameManager.gamePlay == GameManager.GamePlay.Base)
        {
            missileCollisionCount++;
            Features.SetMaxMissileCollision(missileCollisionCount);
            Features.CheckUnlockFeature(missileCollisionCount, Features.FeatureType.MissileCollision);
        }

        missile1.GetComponent<Missile>().Destroy();
        missile2.GetComponent<Missile>().Destroy();
    }
    void OnDestroyMissile(GameObject missile)
    {
        missile.GetComponent<Missile>().Destroy(0,true);
    }

    void RandomSpawnMissile(float _decale)
    {
        // The first ten spawns keep random at 0 and so always use missile1. After that, below 0.4
        // gives missile1 and below 0.8 gives missile2. Base gives the remaining 20% to missile3,
        // while other modes split it into 0.8 to 0.9 for missile3 and the rest for missile4.
        float random = 0;
        if(missileSinceLevelStart < 10) random = 0;
        else random = UnityEngine.Random.Range(0f,1f);

        if (random < 0.4f) StartCoroutine(SpawnObjects(missile1Prefab, true,_decale));
        else if (random < 0.8f) StartCoroutine(SpawnObjects(missile2Prefab, true,_decale));
        else if(GameManager.gamePlay != GameManager.GamePlay.Base)
        {
            if (random < 0.9f) StartCoroutine(SpawnObjects(missile3Prefab, true,_decale));
            else StartCoroutine(SpawnObjects(missile4Prefab, true,_decale));
        }
        else StartCoroutine(SpawnObjects(missile3Prefab, true,_decale));
    }

    IEnumerator GamePlayBaseProcess()
    {
        yield return new WaitForSeconds(2);
        // One missile spawns per second, or every 0.3 seconds during fever. Outside fever the loop
        // then waits in 1 second steps while live missiles reach clamp(spawned+3, 3, 10), e.g. the
        // cap is 7 after 4 spawns and 10 after 7 or more.
        while (true)
        {
            RandomSpawnMissile(20);
            if(EventsManager.feverEnabled) yield return new WaitForSeconds(0.3f);
            else yield return new WaitForSeconds(1);
            if(!EventsManager.feverEnabled){
                while(listMissiles.Count >= Mathf.Clamp(missileSinceLevelStart+3,3,10) && !EventsManager.feverEnabled) yield return new WaitForSeconds(1);
            }
        }
    }

    IEnumerator GamePlayBaseIncrementalProcess()
    {
        yield return new WaitForSeconds(2);

        int bulletLvl = Features.GetIncrementalLevel(0);
        int missileLvl = Features.GetIncrementalLevel(1);
        int droneLvl = Features.GetIncrementalLevel(2);
        // The three incremental levels are summed. missileWave = round(5.8 × 1.06^lvl), e.g. lvl
        // 10 gives round(5.8 × 1.79) = 10. The spawning loop itself matches Base.
        int lvl = bulletLvl+missileLvl+droneLvl;
        int missileWave = Mathf.RoundToInt(5.8f * Mathf.Pow(1.06f,lvl));

        print("bulletLvl "+bulletLvl);
        print("missileLvl "+missileLvl);
        print("droneLvl "+droneLvl);
        print("lvl "+lvl);
        print("missileWave "+missileWave);

        while (true)
        {
            RandomSpawnMissile(20);
            if(EventsManager.feverEnabled) yield return new WaitForSeconds(0.3f);
            else yield return new WaitForSeconds(1);
            if(!EventsManager.feverEnabled){
                while(listMissiles.Count >= Mathf.Clamp(missileSinceLevelStart+3,3,10) && !EventsManager.feverEnabled) yield return new WaitForSeconds(1);
            }
        }
    }

    IEnumerator GamePlayDestroyZeppelinsProcess()
    {
        // The count is 1 + round(2·ln(level)), so level 1 gives 1 and level 5 gives 1 +
        // round(3.22) = 4. Both the remaining and the total counters start at that value.
        zeppelinToSpawn = zeppelinTotal = 1 + Mathf.RoundToInt(Mathf.Log(Features.GetChallengeLevel(GameManager.gamePlay))*2);
        print("zeppelinToSpawn "+zeppelinToSpawn);

        yield return null;
        UIManager.Instance.SetScore("0/"+zeppelinToSpawn.ToString());

        for (int i = 0; i < zeppelinToSpawn; i++)
        {
            // Placement starts 20 units ahead of the player. While a radius-1 cast on the enemy
            // layer hits something, the offset random-walks on a 5 unit grid (left, right or
            // further ahead, about one third each) and the cast is retried.
            Vector3 spawnLocation = Player.Instance.transform.position+Player.Instance.transform.up*20;
            RaycastHit2D hit = Physics2D.CircleCast(spawnLocation,1,Vector2.zero,0,ennemySpawnLayerRaycast);
            int iteration = 0;
            Vector2Int offset = new Vector2Int();
            while(hit.collider != null)
            {
                float randomOffset = UnityEngine.Random.value;
                if(randomOffset < 0.33f) offset.x -=1;
                else if(randomOffset < 0.66f) offset.x +=1;
                else offset.y +=1;
                iteration++;
                spawnLocation  = Player.Instance.transform.position+Player.Instance.transform.up*20+new Vector3(offset.x,offset.y)*5;
                hit = Physics2D.CircleCast(spawnLocation,1,Vector2.zero,0,ennemySpawnLayerRaycast);
            }

            // The prefab index follows the spawn order i, is jittered by Random.Range(-3,3) (which
            // yields -3 to 2) and is then clamped, e.g. i=1 with 5 prefabs gives an index from 0
            // to 3.
            int j = Mathf.Clamp(i,0,ennemiesPrefab.Length-1);
            j += UnityEngine.Random.Range(-3,3);
            j = Mathf.Clamp(j,0,ennemiesPrefab.Length-1);

            GameObject ennemy = Instantiate(ennemiesPrefab[j],spawnLocation, Quaternion.Euler(0, 0, UnityEngine.Random.Range(0, 360)));
            ennemy.GetComponent<Ennemy>().Init();
        }

        // Polls each frame until RemoveZeppelin brings the count to zero, then reports success.
        while(zeppelinTotal > 0)
        {
            yield return null;
        }
        EventsManager.OnChallengeSucceeded();
    }

    public static void RemoveZeppelin()
    {
        // Called once per destroyed zeppelin. The score shows destroyed out of total, e.g. 4
        // spawned with 1 left shows 3/4.
        zeppelinTotal--;
        UIManager.Instance.SetScore((zeppelinToSpawn-zeppelinTotal).ToString()+"/"+zeppelinToSpawn.ToString());
    }

    IEnumerator GamePlayFeverCountProcess()
    {
        fevercount = 0;
        // Uses the same target formula as the zeppelin count, so level 5 needs 4 fevers.
        fevercountTarget = 1 + Mathf.RoundToInt(Mathf.Log(Features.GetChallengeLevel(GameManager.gamePlay))*2);

        yield return null;
        UIManager.Instance.SetScore("0/"+fevercountTarget.ToString());

        // fevercount only advances through AddFeverCount, which runs on each fever event while
        // gamePlay is FeverCount. Reaching the target ends fever mode one second later and then
        // reports success.
        while (fevercount < fevercountTarget) 
        {
            RandomSpawnMissile(20);
            if(EventsManager.feverEnabled) yield return new WaitForSeconds(0.3f);
            else yield return new WaitForSeconds(1);
            if(!EventsManager.feverEnabled){
                while(listMissiles.Count >= Mathf.Clamp(missileSinceLevelStart+3,3,10) && !EventsManager.feverEnabled) yield return new WaitForSeconds(1);
            }
        }

        yield return new WaitForSeconds(1);
        EventsManager.EndFeverMod();
        EventsManager.OnChallengeSucceeded();

    }

    void AddFeverCount()
    {
        fevercount++;
        UIManager.Instance.SetScore(fevercount.ToString()+"/"+fevercountTarget);
    }

    IEnumerator GamePlayMissileProcess()
    {
        int planeToKill = Features.GetChallengeLevel(GameManager.gamePlay);
        float time = planeToKill*10;

        while (planeToKill > 0)
        {
            yield return null;
        }
    }

    IEnumerator GamePlayMissilesWavesProcess()
    {
        // Two missiles per level, e.g. level 3 spawns 6, one every 0.5 seconds after a 2 second
        // delay.
        missilesToSpawn = Features.GetChallengeLevel(GameManager.gamePlay)*2;
        missileExplosionTotal = 0;
        yield return null;

        UIManager.Instance.SetScore("0/"+missilesToSpawn.ToString());
        
        yield return new WaitForSeconds(2);
        for (int i = 0; i < missilesToSpawn; i++)
        {
            // A decale of 270 makes the arc test accept every angle, because no value is both
            // above 270 and below 90. Only the collider check can delay a spawn.
            RandomSpawnMissile(270);
            yield return new WaitForSeconds(0.5f);
        }
        
        // missileExplosionTotal grows in RemoveMissile and was reset both here and in OnStartGame,
        // so only this wave's explosions count.
        while (missileExplosionTotal < missilesToSpawn)
        {
            yield return null;
        }

        yield return new WaitForSeconds(1);
        EventsManager.OnChallengeSucceeded();
    }

    IEnumerator GamePlayTimeTrialProcess()
    {
        yield return null;
        // The duration is 10 + round(clamp(10·ln(level−1), 0, ∞)). Level 1 gives ln 0 = -∞,
        // clamped to 0, for 10 seconds; level 3 gives 10·ln 2 ≈ 6.93, rounded to 7, for 17
        // seconds.
        int timeChallenge = 10+Mathf.RoundToInt(Mathf.Clamp(Mathf.Log(Features.GetChallengeLevel(GameManager.gamePlay)-1)*10,0,Mathf.Infinity));
        UIManager.Instance.SetScore(timeChallenge.ToString()+"s");

        yield return new WaitForSeconds(2);

        while (timeChallenge > 0f)
        {
            RandomSpawnMissile(20);
            yield return new WaitForSeconds(1);

            timeChallenge--;
            UIManager.Instance.SetScore(timeChallenge.ToString()+"s");
            // Seconds spent blocked at the missile cap still count down, so a full field cannot
            // stall the timer. Fever lifts the block.
            while(timeChallenge > 0 && listMissiles.Count >= Mathf.Clamp(missileSinceLevelStart+3,3,10) && !EventsManager.feverEnabled)
            {
                yield return new WaitForSeconds(1);

                timeChallenge--;
                UIManager.Instance.SetScore(timeChallenge.ToString()+"s");
            }
        }
        
        UIManager.Instance.SetScore("0");
        EventsManager.OnChallengeSucceeded();
    }

    void RefreshMissileWavesCounter()
    {
        UIManager.Instance.SetScore(missileExplosionTotal.ToString()+"/"+missilesToSpawn.ToString());
    }

    IEnumerator GamePlayPlaneIOProcess()
    {
        // planeToSpawn is twice the level. The coroutine waits 1.5 seconds in total and then
        // reports success.
        int planeToSpawn = Features.GetChallengeLevel(GameManager.gamePlay)*2;

        yield return new WaitForSeconds(0.5f);

        yield return new WaitForSeconds(1);
        EventsManager.OnChallengeSucceeded();
    }
}
