/*
 * Buzzes the device when a fever starts, a rewarded video is offered or the game ends, and
 * provides static vibration helpers that first check the player's vibration setting.
 */
using UnityEngine;

public class VibrationManager : MonoBehaviour {

    void Awake()
    {
        if (!Vibration.HasVibrator())
        {
            // Destroy is deferred and does not return, so the subscriptions below still run;
            // OnDestroy removes them.
            Destroy(this);
        }
        
        EventsManager.OnProposeRewardedVideo += OnProposeRewardedVideo;
        EventsManager.OnGameOver += OnGameOver;
        EventsManager.OnFeverMod += OnFeverMod;
    }

    void OnDestroy()
    {
        EventsManager.OnProposeRewardedVideo -= OnProposeRewardedVideo;
        EventsManager.OnGameOver -= OnGameOver;
        EventsManager.OnFeverMod -= OnFeverMod;
    }
    
    private void OnFeverMod()
    {
        StrongVibration();
    }

    private void OnProposeRewardedVideo()
    {
        StrongVibration();
    }

    private void OnGameOver()
    {
        StrongVibration();
    }

    private void OnRemoveDefense()
    {
        StrongVibration();
    }

    public static void Vibrate(float force)
    {
        // Skipped during fever or when the player turned vibrations off. The length passed on is
        // (force + 1) * 5 rounded to a whole number, so force 1 gives 10.
        if (EventsManager.feverEnabled || !Features.GetVibrations()) return;

        Vibration.Vibrate(System.Convert.ToInt64((force + 1) * 5));
    }

    public static void StrongVibration()
    {
        // Unlike Vibrate, this ignores feverEnabled.
        if (!Features.GetVibrations()) return;

        Handheld.Vibrate();
    }
}
