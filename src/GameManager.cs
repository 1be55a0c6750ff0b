/*
 * Holds the game's global state: on Awake it subscribes to EventsManager events and then keeps the
 * game mode (intro, in game, game over) and the chosen gameplay in static fields that other
 * scripts read. StartGame sets gamePlay before it raises the start event, so OnStartGame and the
 * other listeners see the mode that was picked. Each start resets the missile speed and, for every
 * mode but DestroyZeppelins, ramps it up with DOTween. The player plane prefab is swapped when the
 * save loads and when the main menu is shown.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using DG.Tweening;
using UnityEngine.UI;
using System.Xml.Serialization;

using Tapjoy;
using UnityEngine.SceneManagement;
using System.Linq;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so a later GameManager would replace it.
    /// </summary>
    public static GameManager Instance;

    [System.Flags]
    public enum GameMod
    {
        Init,Intro,
        InGame,
        GameOver
    }
    public static GameMod gameMod;

    GameObject playerInstance;

    public enum GamePlay
    {
        Base,
        TimeTrial,
        Missile,
        FeverCount,
        DestroyZeppelins,
        MissilesWaves,
        PlaneIO,
        Runner
    }
    /// <summary>
    /// Kept so that a new start or retry can kill the running ramp before it builds another one,
    /// which stops two tweens from writing missileSpeed.
    /// </summary>
    DG.Tweening.Sequence missileSpeedTween;
    public static GamePlay gamePlay;
    public static float playerActualSpeed = 4;
    public static float missileActualSpeed = 1.46f;
    public static float playerSpeed = 4;
    /// <summary>
    /// This is the value the ramp animates, and OnStartGame resets it to 1.45.
    /// </summary>
    public static float missileSpeed = 1.45f;
    public static float playerFeverSpeed = 6;
    public static float missileFeverSpeed = 1.26f;

    public static float ads_BannerHight = 50f;

    private void Awake()
    {
        Instance = this;

        EventsManager.OnShowMainMenu += OnShowMainMenu;
        EventsManager.OnStartGame += OnStartGame;
        EventsManager.OnRetryGame += OnStartGame;
        EventsManager.OnGameOver += OnGameOver;

        EventsManager.OnChallengeSucceeded += OnChallengeSucceeded;
        EventsManager.OnProposeRewardedVideo += OnProposeRewardedVideo;

        EventsManager.OnSaveLoaded += OnSaveLoaded;

        transform.DOShakeScale(0.1f,0.1f,1,90,true);

        Camera.main.transform.localPosition = new Vector3(0,0,-10);
        gameMod = GameMod.Intro;

        TextManager.Load();
    }

    void Start()
    {
        VoodooSauce.ShowBanner(ShowBannerCallback);
    }

    private void OnProposeRewardedVideo()
    {
        VoodooSauce.TrackCustomEvent("RV proposed");
    }

    void OnShowMainMenu()
    {
        gameMod = GameMod.Intro;
        ChangePlane();
    }

    void OnStartGame()
    {
        if(missileSpeedTween != null) missileSpeedTween.Kill();
        missileActualSpeed = missileSpeed = 1.45f;
        // After a 10 second wait, missileSpeed rises linearly from 1.45 to 1.6 over 60 seconds,
        // which is about 0.0025 per second. DestroyZeppelins keeps the speed constant.
        if(gamePlay != GamePlay.DestroyZeppelins)
        {
            missileSpeedTween = DG.Tweening.DOTween.Sequence();
            missileSpeedTween.AppendInterval(10).Append(DG.Tweening.DOTween.To(()=> missileSpeed, x => missileSpeed = x,1.6f,60).SetEase(Ease.Linear));
        }
        gameMod = GameMod.InGame;

        Dictionary<string,object> json = new Dictionary<string, object>();
        json.Add("Gameplay",gamePlay.ToString()); 
        json.Add("Challenge Level",Features.GetChallengeLevel(gamePlay));
        VoodooSauce.TrackCustomEvent("Challenges" , json); 
        VoodooSauce.OnGameStarted();
    }

    void OnGameOver()
    {
        gameMod = GameMod.GameOver;
        // Only Base games report a finished score.
        if(gamePlay == GamePlay.Base) VoodooSauce.OnGameFinished(UIManager.GetScore());
    }

    void OnChallengeSucceeded()
    {
    }

    void ShowBannerCallback()
    {
    }

    void OnSaveLoaded()
    {
        print("OnSaveLoaded");
        
        ChangePlane();
        // After the save loads, listeners receive the stored fever mode and background and refresh
        // the coins, so the UI matches the saved data.
        EventsManager.OnSelectFeverMod(Features.GetFeverActual());
        EventsManager.OnSelectBackground(Features.GetBackgroundActual());
        EventsManager.OnRefreshCoins();
    }

    public void StartGame(int _gamePlayID)
    {
        // The int is cast straight to GamePlay in declaration order, e.g. 0 gives Base, 1 gives
        // TimeTrial and 2 gives Missile.
        gamePlay = (GamePlay)_gamePlayID;
        EventsManager.StartGame();
    }

    public void StartGame(GamePlay _gamePlay)
    {
        gamePlay = _gamePlay;
        EventsManager.StartGame();
    }

    public void RetryGame()
    {
        EventsManager.RetryGame();
    }

    public void ShowMainMenu()
    {
        EventsManager.ShowMainMenu();
    }

    public void ChangePlane()
    {
        // The old plane is destroyed first, so at most one player plane exists.
        if(playerInstance != null) Destroy(playerInstance);
        // The prefab path is built from the player id, e.g. id 3 loads Planes/Plane3/Plane.
        playerInstance = Instantiate(Resources.Load("Planes/Plane"+ Features.GetPlayerId() +"/Plane") as GameObject, Vector3.zero, Quaternion.identity);
        EventsManager.OnSelectPlane();       
    }
}
