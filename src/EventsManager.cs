/*
 * Static event hub that the game's systems subscribe to through public Action fields. Each wrapper
 * method raises its event only when it has subscribers. Several wrappers also apply guards first:
 * they skip based on GameManager.gameMod, or on the fever and avoid flags, so repeated calls do
 * not raise duplicate events. The hub also holds small shared state that listeners read: the combo
 * count, the fever flag and a count of rewarded-video offers. Events without a wrapper here are
 * raised directly by their callers.
 */
using System;
using UnityEngine;

public static class EventsManager
{
    public enum AddPointType
    {
        MissileCollision,
        MissileAutoExplosion,
        MissileCollideOnTrail,
        BeginFeverMod,
        DestroyZepplin,
    }

    public static Action OnSaveLoaded;
    public static Action OnShowMainMenu;
    public static Action OnStartGame;
    public static Action OnRetryGame;
    public static Action OnInvisible;
    public static Action OnProposeRewardedVideo;
    public static Action OnProposeRewardedVideoDone;
    public static Action OnGameOver;
    public static Action<int, Vector3, GameObject, GameObject> OnMissileCollision;
    public static Action<GameObject> OnDestroyMissile;
    public static Action<Vector3> OnAddDefense;
    public static Action OnRemoveDefense;
    public static Action<AddPointType, int, Vector3> OnAddPoints;
    public static Action<int> OnAddCoin;
    public static Action OnRefreshCoins;

    /// <summary>
    /// Starts at 1 and is reset to 1 whenever fever mode starts or ends.
    /// </summary>
    public static int comboCount = 1;

    public static bool feverEnabled;
    public static Action OnFeverMod;
    public static Action OnEndFeverMod;

    public static Action OnIncrementCombo;

    public static Action OnAvoid;
    public static Action OnUnAvoid;

    public static Action<float, float> OnChangeSpeed;

    public static Action<int> OnUnlockFeature;

    public static Action<float> OnSetFov;

    public static Action OnSelectPlane;
    public static Action<int> OnSelectFeverMod;
    public static Action<int> OnFeverBought;
    public static Action<int> OnSelectBackground;
    public static Action<int> OnBackgroundBought;
    public static Action OnChallengeSucceeded;
    public static Action OnDestroyAllMissiles;

    /// <summary>
    /// Counts rewarded-video offers in the current run; reset by StartGame and RetryGame.
    /// </summary>
    public static int rewardedvideo = 0;
    #region Static methods

    public static void ShowMainMenu()
    {
        // No menu is shown while the intro runs.
        if (GameManager.gameMod == GameManager.GameMod.Intro)
            return;

        if (OnShowMainMenu != null)
            OnShowMainMenu();
    }

    public static void StartGame()
    {
        // The counter is reset even when the start is skipped below.
        rewardedvideo = 0;

        if (GameManager.gameMod == GameManager.GameMod.InGame)
            return;

        if (OnStartGame != null)
            OnStartGame();
    }

    public static void RetryGame()
    {
        rewardedvideo = 0;
        if (OnRetryGame != null)
            OnRetryGame();
    }

    public static void ProposeRewardedVideo()
    {
        if (OnProposeRewardedVideo != null)
            OnProposeRewardedVideo();

        // Counted after listeners run, so during the first offer they still read 0.
        ++rewardedvideo;
    }

    public static void GameOver()
    {
        if (GameManager.gameMod == GameManager.GameMod.GameOver)
            return;

        if (OnGameOver != null)
            OnGameOver();
    }

    public static void SetMissileCollision(AddPointType addPointType, int points, Vector3 position, GameObject missile1, GameObject missile2)
    {
        // Points are raised before the collision event, so score listeners handle it before
        // collision listeners.
        AddPoints(addPointType, points, position);

        if (OnMissileCollision != null)
            OnMissileCollision(points, position, missile1, missile2);
    }

    public static void DestroyMissile(GameObject missile)
    {
        if (OnDestroyMissile != null)
            OnDestroyMissile(missile);
    }

    public static void AddDefense(Vector3 position)
    {
        if (OnAddDefense != null)
            OnAddDefense(position);
    }

    public static void RemoveDefense()
    {
        if (OnRemoveDefense != null)
            OnRemoveDefense();
    }

    public static void ChangeSpeedPlayer(float speedPlayer, float speedMissile)
    {
        // Stored before notifying, so listeners can also read the new speeds from GameManager.
        GameManager.playerActualSpeed = speedPlayer;
        GameManager.missileActualSpeed = speedMissile;
        if (OnChangeSpeed != null)
            OnChangeSpeed(speedPlayer, speedMissile);
    }

    public static void FeverMod()
    {
        // Guard against re-entering fever mode; a second call while it is active raises nothing
        // and keeps the combo count.
        if (feverEnabled)
            return;

        comboCount = 1;
        feverEnabled = true;
        if (OnFeverMod != null)
            OnFeverMod();
    }

    public static void EndFeverMod()
    {
        if (!feverEnabled)
            return;

        comboCount = 1;
        feverEnabled = false;

        if (OnEndFeverMod != null)
            OnEndFeverMod();
    }

    public static void IncrementCombo()
    {
        comboCount++;
        if (OnIncrementCombo != null)
            OnIncrementCombo();
    }

    public static void AddPoints(AddPointType addPointType, int points, Vector3 position)
    {
        if (OnAddPoints != null)
            OnAddPoints(addPointType, points, position);
    }
    /// <summary>
    /// Tracks avoid state so OnAvoid and OnUnAvoid each fire once per change, never twice in a row.
    /// </summary>
    static bool avoidActivated = false;
    public static void ActiveAvoid()
    {
        if (avoidActivated)
            return;

        avoidActivated = true;

        if(OnAvoid != null)
            OnAvoid();
    }
    public static void UnactiveAvoid()
    {
        if (!avoidActivated)
            return;
        
        avoidActivated = false;
        
        if (OnUnAvoid != null)
            OnUnAvoid();
    }

    /// <summary>
    /// Features subscribes during Load to persist the unlock; other listeners may react too.
    /// </summary>
    public static void UnlockFeature(int id)
    {
        if (OnUnlockFeature != null)
            OnUnlockFeature(id);
    }

    #endregion
}
