/*
 * Tests drive the game through GameSession, pressing menu buttons and waiting for game time, then
 * call Features, GamePlayManager, FeverManager, FXManager, EventsManager and VibrationManager
 * directly and check the resulting on-screen text, saved values and log entries. Each test opens
 * its own session in a using block, so it starts from the values passed to the constructor.
 * Key/value pairs after the locale and null seed saved data, such as a coin balance or a challenge
 * level. Score reads whatever the Score label shows, which in challenges is the goal or countdown
 * rather than points.
 */
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The rules the jobs rest on: stores, unlocks, challenges, scoring, fever, prompts, vibration.</summary>
public class RuleTests
{
    /// <summary>
    /// Encodes a moment a given number of days back with DateTime.ToBinary as a string, the form
    /// the _StartTime and _LastTime seeds are given in.
    /// </summary>
    static string DaysAgo(int days) => DateTime.Now.AddDays(-days).ToBinary().ToString();

    static string Score => GameSession.Text<Text>("Score").text;

    [Fact]
    public void StoresChargeOnceAndNeverMoreThanTheCoins()
    {
        // Starts with 80 coins: the 150-coin fever is refused, one 75-coin fever leaves 5, the
        // 5-coin background leaves 0, and the 1-coin background is then refused; repeating a
        // purchase charges nothing.
        using var game = new GameSession("en_US", null, "Coins", 80);
        Features.TryToBuyFever(2, 150);
        Assert.False(Features.CheckFeverBought(2));
        Features.TryToBuyFever(1, 75);
        Features.TryToBuyFever(1, 75);
        Assert.Equal(5, Features.GetCoins());
        Features.TryToBuyBackground(1, 5);
        Features.TryToBuyBackground(1, 5);
        Features.TryToBuyBackground(2, 1);
        Assert.False(Features.CheckBackgroundBought(2));
        Assert.Equal(0, game.Saved("Coins").GetInt32());
    }

    [Fact]
    public void EachUnlockTypeUnlocksItsOwnPlanesAtTheirThreshold()
    {
        using var game = new GameSession();
        // Each tuple is (unlock type, threshold, plane id).
        foreach (var (type, threshold, id) in new[] {
            (Features.FeatureType.Score, 1000, 7), (Features.FeatureType.MissileCollision, 7, 2), (Features.FeatureType.Time, 30, 3),
            (Features.FeatureType.Fever, 1, 1), (Features.FeatureType.DaysPlayed, 2, 4) })
        {
            // One short of the threshold, or the right value under TotalRoundPlayed, must not
            // unlock this plane; only the matching type at the threshold does, which saves
            // FeatureUnlocked<id> as 1 and adds a New marker to that plane's cell in the selection
            // grid.
            Features.CheckUnlockFeature(threshold - 1, type);
            Features.CheckUnlockFeature(threshold, Features.FeatureType.TotalRoundPlayed);
            Assert.False(Features.UnlockedFeature(id));
            Features.CheckUnlockFeature(threshold, type);
            Assert.True(Features.UnlockedFeature(id));
            Assert.Equal(1, game.Saved("FeatureUnlocked" + id).GetInt32());
            Assert.Equal("New(Clone)", GameSession.Find("SelectionGrid").transform.GetChild(id).GetChild(0).name);
        }
        // Plane 10 is not tied to any of the five thresholds reached here.
        Assert.False(Features.UnlockedFeature(10));

        // The banners queue: each shows for 4 s, one after another.
        game.Do("wait 1.5");
        // Banners follow unlock order, 4 s each: Plane7 from 0 to 4 s, then Plane2, Plane3, Plane1
        // and Plane4, so Plane2 shows at 5.5 s.
        Assert.Equal("Plane7 icon", GameSession.Find("UnlockedBannerIcon").GetComponent<Image>().sprite.name);
        game.Do("wait 4");
        Assert.Equal("Plane2 icon", GameSession.Find("UnlockedBannerIcon").GetComponent<Image>().sprite.name);
        // One unlocked while a banner plays waits for the three still queued.
        Features.CheckUnlockFeature(4, Features.FeatureType.DaysPlayed);
        // At 1.5 + 4 + 14 = 19.5 s Plane4 is in its 16–20 s slot; one second later the Plane9
        // banner, queued by DaysPlayed 4, has taken over.
        game.Do("wait 14");
        Assert.Equal("Plane4 icon", GameSession.Find("UnlockedBannerIcon").GetComponent<Image>().sprite.name);
        game.Do("wait 1");
        Assert.Equal("Plane9 icon", GameSession.Find("UnlockedBannerIcon").GetComponent<Image>().sprite.name);
    }

    [Fact]
    public void ChallengeRewardsGrowWithTheLevelOfEachMode()
    {
        using var game = new GameSession();
        // Coin rewards for challenge levels 1, 3 and 10 are 5, 15 and 51.
        Assert.Equal(new[] { 5, 15, 51 }, new[] { 1, 3, 10 }.Select(Features.GetCoinsChallenge));
        // Levels start at 1 and each call raises only the named mode, so two calls take TimeTrial
        // to 3 while FeverCount stays at 1.
        Features.SetChallengeLevel(GameManager.GamePlay.TimeTrial);
        Features.SetChallengeLevel(GameManager.GamePlay.TimeTrial);
        Assert.Equal(3, Features.GetChallengeLevel(GameManager.GamePlay.TimeTrial));
        Assert.Equal(1, Features.GetChallengeLevel(GameManager.GamePlay.FeverCount));
    }

    [Fact]
    public void DaysPlayedCountFromTheFirstDayUntilADayIsMissed()
    {
        // Started five days ago and last played yesterday counts 5 days, enough to unlock plane 9
        // but not plane 11.
        using (new GameSession("en_US", null, "_StartTime", DaysAgo(5), "_LastTime", DaysAgo(1)))
        {
            Assert.Equal(5, Features.GetSpecificScore(Features.FeatureType.DaysPlayed));
            Assert.True(Features.UnlockedFeature(9));
            Assert.False(Features.UnlockedFeature(11));
        }
        // A last visit three days ago breaks the streak, so the count drops to 0 and plane 4
        // (threshold 2) stays locked.
        using (new GameSession("en_US", null, "_StartTime", DaysAgo(5), "_LastTime", DaysAgo(3)))
        {
            Assert.Equal(0, Features.GetSpecificScore(Features.FeatureType.DaysPlayed));
            Assert.False(Features.UnlockedFeature(4));
        }
    }

    [Fact]
    public void CollisionsScoreOnceAndFeverExplosionsMultiplyByTheCombo()
    {
        using var game = new GameSession();
        game.Do("press Play", "wait 0.5");
        GameObject m1 = GameSession.Missile(3, GameSession.Plane.position + Vector3.right * 10);
        GameObject m2 = GameSession.Missile(0, GameSession.Plane.position - Vector3.right * 10);
        // The same pair reported twice scores only once: 20 points.
        GamePlayManager.Instance.MissileCollision(Vector3.zero, m1, m2);
        GamePlayManager.Instance.MissileCollision(Vector3.zero, m1, m2);
        Assert.Equal("20", Score);

        // Entering fever raises the score from 20 to 70; the two explosions that follow add 15 and
        // leave the combo label at x3.
        EventsManager.FeverMod();
        Assert.Equal("70", Score);
        FXManager.Instance.MissileExplosion(Vector3.zero, 0, 2);
        FXManager.Instance.MissileExplosion(Vector3.zero, 0, 2);
        Assert.Equal("85", Score);
        Assert.Equal("x3", GameSession.Text<TextMeshProUGUI>("Combo").text);
    }

    /// <summary>
    /// Fever fill as read from the bar material's _amound property.
    /// </summary>
    static float Gauge => UnityEngine.Object.FindObjectOfType<FeverManager>().feverBarre.material.GetFloat("_amound");

    [Fact]
    public void FeverTimeAddsLessAsFeverGoesOnAndNeverPassesSixSeconds()
    {
        using var game = new GameSession();
        game.Do("press Play", "wait 0.5");
        EventsManager.FeverMod();
        // Three seconds added right at fever start fill the gauge completely.
        FeverManager.IncreaseTime(3);
        game.Do("wait 0.05");
        Assert.Equal(1, Gauge, 1);

        // Five seconds into fever, adding 2 s leaves the gauge at about 2 of 6; Assert.Equal
        // rounds both values to one decimal before comparing.
        game.Do("wait 4.95");
        FeverManager.IncreaseTime(2);
        game.Do("wait 0.05");
        Assert.Equal(2f / 6, Gauge, 1);
    }

    [Fact]
    public void FeverGaugeFillsByTheTimeMissilesAreHeldAtAnyFrameRate()
    {
        using var game = new GameSession();
        game.Do("press Challenges", "press Missile", "wait 0.5");
        FeverManager.AddMissileZone(1);
        // Frames of half the time, as on a device at 120 fps: one second held in 120 frames.
        Time.timeScale = 0.5f;
        game.Do("wait 2");
        Assert.InRange(Gauge, 0.31f, 0.33f);
    }

    [Fact]
    public void ScoreAndFeverUnlocksCountOnlyInTheEndlessMode()
    {
        using var game = new GameSession();
        // The Runner challenge does not count a collision, fever points, the fever unlock or the
        // missile-collision record.
        game.Do("press Challenges", "press Runner", "wait 0.5");
        GamePlayManager.Instance.MissileCollision(Vector3.zero, GameSession.Missile(1, Vector3.one * 50), GameSession.Missile(1, -Vector3.one * 50));
        EventsManager.FeverMod();
        Assert.Equal("0", Score);
        Assert.False(Features.UnlockedFeature(1));
        Assert.Equal(0, Features.GetMaxMissileCollision());

        EventsManager.EndFeverMod();
        // Fever ends before the run so the endless-mode fever below starts fresh; plane 1 unlocks
        // at fever threshold 1.
        game.EndRun();
        game.Do("press Home", "press Play", "wait 0.5");
        EventsManager.FeverMod();
        Assert.True(Features.UnlockedFeature(1));
    }

    [Fact]
    public void ChallengeGoalsGrowWithTheirLevel()
    {
        // With every challenge saved at level 3 the goals read 3 zeppelins, 3 fevers, 6 waves and
        // a 17 s countdown.
        using var game = new GameSession("en_US", null, "DestroyZeppelins", 3, "FeverCount", 3, "MissilesWaves", 3, "TimeTrial", 3);
        foreach (var (card, goal) in new[] { ("DestroyZeppelins", "0/3"), ("FeverCount", "0/3"), ("MissilesWaves", "0/6"), ("TimeTrial", "17s") })
        {
            game.Do("press Challenges", "press " + card, "wait 0.2");
            Assert.Equal(goal, Score);
            if (card == "DestroyZeppelins")
                Assert.Equal(3, Host.Objects.Count(o => o.name == "Zeppelin(Clone)"));
            // TimeTrial is left running, so the wait after the loop checks that its countdown goes
            // down.
            if (card != "TimeTrial")
            {
                game.EndRun();
                game.Do("press Home");
            }
        }
        game.Do("wait 3");
        Assert.Equal("16s", Score);
    }

    [Fact]
    public void TimeTrialWinsAtZeroEvenWithMissilesStillAround()
    {
        using var game = new GameSession();
        game.Do("press Challenges", "press TimeTrial", "wait 0.1");
        // Missiles fired far away are gone from the field but still counted.
        for (int i = 0; i < 5; i++) GameSession.Missile(0, GameSession.Plane.position + Vector3.right * 40 + Vector3.up * 3 * i);
        game.Do("wait 14");
        Assert.Equal("0", Score);
        Assert.Contains("menu: ShowChallengeSucceded", game.Screen());
    }

    [Fact]
    public void CannonsFireAtThePlaneOnlyWithinRange()
    {
        using var game = new GameSession();
        game.Do("press Challenges", "press DestroyZeppelins", "wait 0.1");
        Transform zeppelin = GameSession.Find("Zeppelin(Clone)").transform;
        // At 30 units below the zeppelin no missile is fired; at 10 units its cannons fire three.
        GameSession.Plane.position = zeppelin.position - Vector3.up * 30;
        game.Circle(4.2f, () => false);
        Assert.Empty(GamePlayManager.Instance.listMissiles);

        GameSession.Plane.position = zeppelin.position - Vector3.up * 10;
        game.Circle(4.2f, () => GamePlayManager.Instance.listMissiles.Count > 0);
        Assert.Equal(3, GamePlayManager.Instance.listMissiles.Count);
        foreach (GameObject missile in GamePlayManager.Instance.listMissiles)
            Assert.True(Vector3.Distance(missile.transform.position, zeppelin.position) > 3.5f);
    }

    [Fact]
    public void MissilesThatLiveOutTheirLifeBlinkAndExplode()
    {
        using var game = new GameSession();
        game.Do("press Challenges", "press Missile", "wait 0.5");
        // Changing the prefab before spawning gives the new missile a life of 4 s.
        UnityEngine.Object.FindObjectOfType<GamePlayManager>().missilePrefabs[1].GetComponent<Missile>().life = 4;
        GameObject missile = GameSession.Missile(1, GameSession.Plane.position - GameSession.Plane.up * 12);
        SpriteRenderer sprite = missile.GetComponent<SpriteRenderer>();
        game.Do("wait 2");
        bool white = false, clear = false;
        // Over 30 frames after the 2 s wait the alpha must hit both 1 and 0, which a steady sprite
        // would not.
        for (int i = 0; i < 30; i++)
        {
            Host.Frame();
            white |= sprite.color.a == 1;
            clear |= sprite.color.a == 0;
        }
        Assert.True(white && clear);

        // At 5 s, past its 4 s life, the missile is dead and has left an Explosion1 instance.
        game.Do("wait 3");
        Assert.True(missile.GetComponent<Missile>().dead);
        Assert.NotNull(GameSession.Find("Explosion1(Clone)"));
    }

    [Fact]
    public void GameOverShowsTheRatePromptEveryThirdTimeAndAdsOnlyWithoutPremium()
    {
        using var game = new GameSession();
        game.Do("press Play");
        for (int run = 0; run < 3; run++)
        {
            game.EndRun();
            game.Do("press Retry");
        }
        game.Do("wait 2.1");
        // Splitting on the marker yields one more piece than there are occurrences, so this counts
        // interstitial calls: two after three game overs, along with the rate prompt.
        Assert.Equal(2, game.Log.Split("VoodooSauce.ShowInterstitial").Length - 1);
        Assert.Contains("RateBox.Show Enjoying the game? |", game.Log);

        VoodooSauce.EnablePremium();
        game.EndRun();
        // With premium on, a fourth game over adds no interstitial and the menu stays interactive.
        Assert.Equal(2, game.Log.Split("VoodooSauce.ShowInterstitial").Length - 1);
        Assert.True(UIManager.Instance.menu_Animator.GetComponent<CanvasGroup>().interactable);
    }

    [Fact]
    public void VibrationsLastByForceFollowTheSettingAndPauseInFever()
    {
        using var game = new GameSession();
        VibrationManager.Vibrate(0.5f);
        VibrationManager.Vibrate(1.5f);
        // Force 0.5 gives 8 ms and force 1.5 gives 12 ms.
        Assert.Contains("Vibration.Vibrate 8 ms", game.Log);
        Assert.Contains("Vibration.Vibrate 12 ms", game.Log);

        // SetVibrations toggles the setting: the first call turns vibration off, so nothing is
        // logged; the second turns it back on.
        Features.SetVibrations();
        // Only log text written after this point is checked.
        int before = game.Log.Length;
        VibrationManager.Vibrate(0);
        VibrationManager.StrongVibration();
        Assert.DoesNotContain("Vibrat", game.Log.Substring(before));

        Features.SetVibrations();
        before = game.Log.Length;
        EventsManager.FeverMod();
        VibrationManager.Vibrate(0);
        // During fever Vibrate goes to Handheld.Vibrate instead of the timed Vibration.Vibrate
        // call.
        Assert.Contains("Handheld.Vibrate", game.Log.Substring(before));
        Assert.DoesNotContain("Vibration.Vibrate", game.Log.Substring(before));
    }
}
