/*
 * Plays the game end to end through GameSession, one xUnit fact per job. Each test launches a
 * fresh session, optionally with saved progress, a device language or an A/B cohort, and then
 * drives it with player commands such as press, wait and show. It then asserts on the printed
 * screen, the accumulated log, the saved-progress file and live objects. Time advances either by
 * wait commands or by loops that call Host.Frame up to seconds times 60. The scripts keep state in
 * statics, so tests run one at a time and each disposes its session through using.
 */
using System;
using System.Linq;
using EmptyGame.Misc;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>One test a job of shared/JOBS.md, played through the start as a player plays it.</summary>
public class JobTests
{
    /// <summary>
    /// Saved timestamps are stored as DateTime.ToBinary text, so DaysAgo(3) gives the local time
    /// three days back in that form.
    /// </summary>
    static string DaysAgo(int days) => DateTime.Now.AddDays(-days).ToBinary().ToString();

    /// <summary>
    /// Takes the item-th child of the first object named SelectionGrid, so item 5 is the sixth grid
    /// cell; a missing grid throws NullReferenceException.
    /// </summary>
    static Transform Grid(int item) => GameSession.Find("SelectionGrid").transform.GetChild(item);

    [Fact]
    public void BootLoadsSavedProgressIntoTheMainMenu()
    {
        // Saved progress is passed as alternating key and value, read in pairs by the session:
        // Coins 120, playerID 3, and so on. _StartTime three days back and _LastTime one day back
        // are what make DaysPlayed read 3 below.
        using var game = new GameSession("en_US", null, "Coins", 120, "playerID", 3, "FeatureUnlocked3", 1, "FeatureUnlocked1", 1,
            "feverActual", 1, "feverUnlocked1", 1, "backgroundActual", 2, "backgroundUnlocked2", 1, "TimeTrial", 3,
            "_StartTime", DaysAgo(3), "_LastTime", DaysAgo(1));
        // Opening Challenges and Skins before show puts the challenge levels and the plane grid
        // into the printed screen.
        string screen = game.Do("press Challenges", "press Skins", "show");

        Assert.Contains("TapToPlay: Tap to play", screen);
        Assert.Contains("TotalCoins: 120", screen);
        Assert.Contains("TimeTrialLevel=3, TimeTrialReward=+15", screen);
        Assert.Contains("music: [ATMOSPHERE MENU LOOP", screen);
        Assert.Contains("VoodooSauce.ShowBanner", game.Log);
        Assert.Equal("Plane3(Clone)", Player.Instance.name);
        Assert.Equal("Fever1", GameSession.Find("FeverSelector").transform.parent.name);
        Assert.Equal("Background2", GameSession.Find("BackgroundSelector").transform.parent.name);
        Assert.Equal(3, Features.GetSpecificScore(Features.FeatureType.DaysPlayed));
        Assert.True(Features.UnlockedFeature(4));
        // The expected listing must match character for character: cell 3 reads selected because
        // playerID is 3, and cells 2 and 5 stay locked.
        Assert.Contains("plane grid: 0, 1 new, 2 locked, 3 selected, 4 new, 5 locked,", screen);

        // In the menu the plane keeps flying, so one second must lift it more than 2 units.
        float y = GameSession.Plane.position.y;
        game.Do("wait 1");
        Assert.True(GameSession.Plane.position.y > y + 2);
    }

    [Fact]
    public void EndlessGameScoresCollisionsAndPicksUpCoins()
    {
        using var game = new GameSession();
        game.Do("press Play", "wait 1");
        // Missiles of types 1 and 2 are dropped 4 units ahead of the plane and 0.2 apart, so they
        // collide with each other within 0.05 s and score 20 before either reaches the plane.
        Vector3 ahead = GameSession.Plane.position + GameSession.Plane.up * 4;
        GameSession.Missile(1, ahead);
        GameSession.Missile(2, ahead + Vector3.right * 0.2f);
        game.Do("wait 0.05");

        Assert.Equal("20", GameSession.Text<Text>("Score").text);
        Assert.NotNull(GameSession.Find("explosion2Missiles(Clone)"));
        Assert.Contains("Vibration.Vibrate", game.Log);
        Assert.Equal(1, game.Saved("maxMissileCollideCounter").GetInt32());

        // A further second lets the plane collect the coin the collision left, raising both the
        // label and the saved Coins to 1.
        game.Do("wait 1");
        Assert.Equal("1", GameSession.Text<Text>("Coins").text);
        Assert.Equal(1, game.Saved("Coins").GetInt32());
    }

    /// <summary>
    /// Steps one frame at a time, at 60 frames to a second, and stops as soon as done is true. For
    /// example, 8 seconds allows at most 480 frames. It asserts nothing, so the caller checks
    /// afterwards whether done was reached.
    /// </summary>
    static void RunUntil(Func<bool> done, float seconds)
    {
        for (int i = 0; i < seconds * 60 && !done(); i++) Host.Frame();
    }

    [Fact]
    public void MissilesHeldInTheZoneStartAFeverThatEndsWithABlink()
    {
        using var game = new GameSession();
        game.Do("press Play", "wait 1");
        // StartFever circles until feverEnabled is set, so the assertions below hold only if fever
        // really started within its 20 seconds.
        game.StartFever();

        Assert.True(EventsManager.feverEnabled);
        Assert.True(int.Parse(GameSession.Text<Text>("Score").text) >= 50);
        Assert.Equal(6, Player.Instance.speed);
        string fever = game.Do("wait 1", "show");
        Assert.Contains("[MELO FEVER LOOP 1.0]", fever);
        Assert.Contains("landscape RGBA(1.00, 0.30, 0.10, 1.00) at 1.00, clouds RGBA(1.00, 0.30, 0.10, 1.00) at 1.00", fever);
        Assert.True(EventsManager.comboCount > 1);
        Assert.Equal("x" + EventsManager.comboCount, GameSession.Text<TextMeshProUGUI>("Combo").text);

        // The list is copied, so missiles removed from listMissiles later are still checked at the
        // end.
        var feverMissiles = GamePlayManager.Instance.listMissiles.ToList();
        RunUntil(() => !EventsManager.feverEnabled, 8);
        Assert.False(EventsManager.feverEnabled);
        Assert.Equal(4, Player.Instance.speed);
        Material body = Player.Instance.GetComponent<Renderer>().material;
        // The bounds start inverted, so the first sample sets both. Over 90 frames, or 1.5 s,
        // _forceColor must dip below 0.3 and rise above 0.7, which is the blink after fever.
        float low = 1, high = 0;
        for (int i = 0; i < 90; i++)
        {
            Host.Frame();
            low = Math.Min(low, body.GetFloat("_forceColor"));
            high = Math.Max(high, body.GetFloat("_forceColor"));
        }
        Assert.True(low < 0.3f && high > 0.7f);
        // A destroyed missile compares equal to null through UnityEngine.Object equality; a
        // survivor must at least be marked dead.
        Assert.All(feverMissiles, m => Assert.True(m == null || m.GetComponent<Missile>().dead));
    }

    [Fact]
    public void CrashOffersAVideoThenEndsTheRunWhenTheCountdownRunsOut()
    {
        using var game = new GameSession();
        game.Do("press Play", "wait 2");
        // A crash two seconds into the run must open the video offer in slow motion, at time scale
        // 0.05.
        game.Crash();

        string offer = game.Screen();
        Assert.Contains("panels: RewardVideo", offer);
        Assert.Contains("WatchVideo enabled", offer);
        Assert.Equal(0.05f, Time.timeScale);
        Assert.NotNull(GameSession.Find("Explosion0(Clone)"));

        // Waiting 5.2 s lets the offer run out without a press, which moves the game to the game
        // over screen.
        game.Do("wait 5.2");
        string over = game.Screen();
        Assert.Contains("menu: ShowGameOver", over);
        Assert.Contains("GameOverPanel", over);
        int score = UIManager.GetScore();
        // Fresh progress holds no earlier best, so the run's score becomes the best score and is
        // saved.
        Assert.Contains("GameOverScore=" + score + ", BestScore=" + score, over);
        Assert.Equal(score, game.Saved("BestScore").GetInt32());
        Assert.Equal(2, game.Saved("BestTimeRow").GetInt32());
        Assert.Contains("VoodooSauce.ShowInterstitial", game.Log);
        Assert.Contains("CrossPromoManager.ShowCrossPromo", game.Log);
    }

    [Fact]
    public void OneVideoARunGivesASecondChance()
    {
        using var game = new GameSession();
        game.Do("press Play", "wait 1");
        // One missile flies too far and is gone; the rest are cleared by the video.
        GameSession.Missile(1, GameSession.Plane.position + Vector3.right * 30);
        // This missile stays 6 units away, so it is still alive when the video clears the field.
        GameSession.Missile(1, GameSession.Plane.position + Vector3.right * 6);
        game.Crash();
        game.Do("press WatchVideo", "wait 0.1");

        Assert.Equal(1, Time.timeScale);
        Assert.Equal(GameManager.GameMod.InGame, GameManager.gameMod);
        Assert.Contains("missiles: 0", game.Screen());
        Assert.DoesNotContain("Exception", game.Log);
        // After the video the plane respawns with a blinking object whose name contains PLAN
        // CLIGNOTAGE V1.
        Assert.Contains("PLAN CLIGNOTAGE V1", string.Join(" ", Host.Objects.Select(o => o.name)));
        Assert.Contains("music: [MELO 0.5] [PLANE LOOP 1.0]", game.Do("wait 1", "show"));

        // A second crash in the same run offers no video: WatchVideo is disabled and pressing it
        // is refused. Even after 6 s the run waits in InGame until NoThanks is pressed.
        game.Crash();
        Assert.Contains("WatchVideo disabled", game.Screen());
        Assert.Contains("cannot be pressed now", game.Do("press WatchVideo"));
        game.Do("wait 6");
        Assert.Equal(GameManager.GameMod.InGame, GameManager.gameMod);
        game.Do("press NoThanks", "wait 0.1");
        Assert.Equal(GameManager.GameMod.GameOver, GameManager.gameMod);
        game.Do("wait 5.1");
        // After game over no OnChangeSpeed handler may still belong to a destroyed missile.
        Assert.DoesNotContain(EventsManager.OnChangeSpeed.GetInvocationList(), d => d.Target is Missile m && m == null);

        // Retry starts a new run with its own video, so the third crash offers WatchVideo again.
        Assert.Contains("[MELO 0.5] [PLANE LOOP 1.0]", game.Do("press Retry", "wait 1", "show"));
        game.Crash();
        Assert.Contains("WatchVideo enabled", game.Screen());
    }

    [Fact]
    public void APickedUpShieldAbsorbsOneHit()
    {
        using var game = new GameSession();
        game.Do("press Play", "wait 1");
        // The shield item is spawned 2 units ahead of the plane, so the plane flies through it
        // within the 0.5 s wait.
        UnityEngine.Object.Instantiate(FXManager.Instance.items[0], GameSession.Plane.position + GameSession.Plane.up * 2, Quaternion.identity);
        Assert.Contains("items: ShieldItem(", game.Screen());
        Assert.Contains(", shield up", game.Do("wait 0.5", "show"));

        // The first crash only consumes the shield, with no video offer; the second crash is a
        // real crash.
        game.Crash();
        Assert.False(Player.Instance.defenseActive);
        Assert.DoesNotContain("RewardVideo", game.Screen());
        game.Crash();
        Assert.Contains("panels: RewardVideo", game.Screen());
    }

    [Fact]
    public void RetryStartsAFreshRunAndHomeReturnsToTheMenu()
    {
        using var game = new GameSession();
        game.Do("press Play", "wait 3");
        game.EndRun();
        // Play belongs to the main menu, so pressing it from the game over screen is refused.
        Assert.Contains("is not on the screen now", game.Do("press Play"));

        game.Do("press Retry", "wait 0.1");
        Assert.Equal("0", GameSession.Text<Text>("Score").text);
        // Retry must reset the score, the time level, the plane position near the origin and the
        // missile list.
        Assert.True(UIManager.GetTimeLevel() < 0.2f);
        Assert.True(GameSession.Plane.position.magnitude < 1);
        Assert.Empty(GamePlayManager.Instance.listMissiles);

        game.EndRun();
        game.Do("press Home", "wait 0.1");
        Assert.Contains("menu: ShowMainMenu", game.Screen());
        // Home returns the game to Intro mode, where Play starts a run again.
        Assert.Equal(GameManager.GameMod.Intro, GameManager.gameMod);
        game.Do("press Play");
        Assert.Equal(GameManager.GameMod.InGame, GameManager.gameMod);
    }

    [Fact]
    public void ChallengeCardsStartTheirModeWithItsGoal()
    {
        using var game = new GameSession();
        // Each pair is a challenge button and the Score label it must show at start: a 10 s timer
        // for TimeTrial and 0 of N for the others. The button name must also equal
        // GameManager.gamePlay's enum name. Home after each run is required because Challenges is
        // pressed from the menu.
        foreach (var (card, goal) in new[] { ("TimeTrial", "10s"), ("MissilesWaves", "0/2"), ("FeverCount", "0/1"), ("DestroyZeppelins", "0/1") })
        {
            game.Do("press Challenges", "press " + card, "wait 0.1");
            Assert.Equal(card, GameManager.gamePlay.ToString());
            Assert.Equal(goal, GameSession.Text<Text>("Score").text);
            game.EndRun();
            game.Do("press Home");
        }
        // Runner mode must have spawned missiles within 3 s, while Missile mode must have spawned
        // none.
        game.Do("press Challenges", "press Runner", "wait 3");
        Assert.NotEmpty(GamePlayManager.Instance.listMissiles);
        game.EndRun();
        game.Do("press Home", "press Challenges", "press Missile", "wait 3");
        Assert.Empty(GamePlayManager.Instance.listMissiles);
    }

    [Fact]
    public void ASucceededChallengeCountsUpItsRewardAndLevelsUp()
    {
        // At PlaneIO level 2 with 100 coins, success must pay +10 and raise the level to 3. The
        // +15 expected afterwards at level 3 matches the TimeTrial level 3 reward in the boot
        // test.
        using var game = new GameSession("en_US", null, "Coins", 100, "PlaneIO", 2);
        game.Do("press Challenges", "press PlaneIO");
        RunUntil(() => UIManager.Instance.menu_Animator.lastTrigger == "ShowChallengeSucceded", 3);

        Assert.Contains("menu: ShowChallengeSucceded", game.Screen());
        Assert.Equal("+10", GameSession.Text<TextMeshProUGUI>("ChallengeAddedCoins").text);
        Assert.Equal("3", GameSession.Text<TextMeshProUGUI>("ChallengeNewLevel").text);
        Assert.Equal(110, game.Saved("Coins").GetInt32());
        Assert.Equal(3, game.Saved("PlaneIO").GetInt32());
        // The saved 110 is immediate, but the ChallengeCoins label counts up from 100: 105 after 3
        // s and 110 once Home is pressed, when the added-coins label resets to +0.
        game.Do("wait 3");
        Assert.Equal("105", GameSession.Text<TextMeshProUGUI>("ChallengeCoins").text);
        game.Do("wait 1.5", "press Home", "wait 0.1");
        Assert.Equal("110", GameSession.Text<TextMeshProUGUI>("ChallengeCoins").text);
        Assert.Equal("+0", GameSession.Text<TextMeshProUGUI>("ChallengeAddedCoins").text);
        Assert.Contains("PlaneIOLevel=3, PlaneIOReward=+15", game.Do("press Challenges", "show"));
    }

    [Fact]
    public void MissilesBringDownTheZeppelinsAndWinTheChallenge()
    {
        using var game = new GameSession();
        game.Do("press Challenges", "press DestroyZeppelins", "wait 0.2");
        GameObject zeppelin = GameSession.Find("Zeppelin(Clone)");
        // Each missile fired at the zeppelin's centre must remove exactly one cannon, so the count
        // goes 2, 1, 0. With no cannon left, the zeppelin itself is destroyed.
        for (int cannons = 2; cannons >= 0; cannons--)
        {
            GameSession.Missile(0, zeppelin.transform.position);
            game.Do("wait 0.1");
            Assert.Equal(cannons, zeppelin.transform.Cast<Transform>().Count(c => c.GetComponent<Cannon>() != null));
        }
        Assert.True(zeppelin == null);
        Assert.Equal("1/1", GameSession.Text<Text>("Score").text);
        Assert.Contains("menu: ShowChallengeSucceded", game.Screen());
        // Winning raises DestroyZeppelins to level 2, which is why the retried challenge starts at
        // 0/2.
        Assert.Equal(2, game.Saved("DestroyZeppelins").GetInt32());

        // Flying into a zeppelin ends the run once, with its zeppelins gone and no slow motion left.
        game.Do("press Home", "press Challenges", "press DestroyZeppelins");
        // With no missile fired, the run goes on until the plane hits a zeppelin and the video
        // offer appears, within 10 s or 600 frames.
        RunUntil(() => UIManager.Instance.rewardVideo.activeSelf, 10);
        string over = game.Do("press NoThanks", "wait 1", "show");
        // Removing carriage returns lets \n anchor the line ends: ChallengeOverPanel must be the
        // only panel, and the zeppelin list must be empty.
        Assert.Contains("panels: ChallengeOverPanel\n", over.Replace("\r", ""));
        Assert.Contains("zeppelins:\n", over.Replace("\r", ""));
        Assert.Equal(1, Time.timeScale);
        Assert.Equal("0/2", GameSession.Text<Text>("Score").text);
    }

    [Fact]
    public void MissilesWavesCountsExplodedMissilesWithPointPopups()
    {
        using var game = new GameSession();
        game.Do("press Challenges", "press MissilesWaves", "wait 0.2");
        Vector3 ahead = GameSession.Plane.position + GameSession.Plane.up * 4;
        // Two type 0 missiles at the same point collide at once. That counts both toward 2/2, pops
        // a +8 point label and drops a coin.
        GameSession.Missile(0, ahead);
        GameSession.Missile(0, ahead);
        game.Do("wait 0.05");

        Assert.Equal("2/2", GameSession.Text<Text>("Score").text);
        Assert.Equal("+8", GameSession.Find("AddPoint(Clone)").transform.GetChild(0).GetComponent<TextMeshPro>().text);
        Assert.NotNull(GameSession.Find("Coin(Clone)"));
        // Four more seconds let the completed wave lead to the success menu.
        game.Do("wait 4");
        Assert.Contains("menu: ShowChallengeSucceded", game.Screen());
    }

    [Fact]
    public void FeverCountChallengeSucceedsAfterItsFevers()
    {
        using var game = new GameSession();
        game.Do("press Challenges", "press FeverCount", "wait 0.5");
        game.StartFever();
        Assert.Equal("1/1", GameSession.Text<Text>("Score").text);
        game.Do("wait 2.5");
        Assert.Contains("menu: ShowChallengeSucceded", game.Screen());
    }

    [Fact]
    public void PlaneGridShowsUnlockProgressOrSwapsInTheUnlockedPlane()
    {
        // Only plane 5 is saved as unlocked, so Plane2 opens the unlock panel with its condition
        // and progress of 0 out of 7.
        using var game = new GameSession("en_US", null, "FeatureUnlocked5", 1);
        game.Do("press Skins", "press Plane2");
        string locked = game.Screen();
        Assert.Contains("PlaneSelectionPanel UnlockPanel", locked);
        Assert.Contains("UnlockCondition=Make 7 missiles collide, UnlockProgress=0/7", locked);
        Assert.Equal(0, GameSession.Text<Slider>("UnlockSlider").value);

        // An unlocked but unseen plane carries a New badge as its first grid child. Choosing it
        // replaces the badge with the selection icon, leaving one child.
        Assert.Equal("New(Clone)", Grid(5).GetChild(0).name);
        game.Do("press CloseUnlock", "press Plane5", "wait 0.1");
        Assert.Equal("Plane5(Clone)", Player.Instance.name);
        Assert.Equal(5, game.Saved("playerID").GetInt32());
        Assert.Equal("SelectionIcon", Grid(5).GetChild(0).name);
        Assert.Equal(1, Grid(5).childCount);
    }

    [Fact]
    public void FeverStoreBuysWithCoinsOrSelectsAnOwnedStyle()
    {
        // With 100 coins, buying Fever1 at its listed price of 75 leaves 25 and makes it the
        // active style.
        using var game = new GameSession("en_US", null, "Coins", 100);
        Assert.Equal("x75", GameSession.Text<TextMeshProUGUI>("Fever1Price").text);
        game.Do("press Fever1", "wait 0.1");
        Assert.Equal(25, game.Saved("Coins").GetInt32());
        Assert.Equal(1, game.Saved("feverActual").GetInt32());
        Assert.Contains("fever style: Fever1Effect, landscape RGBA(0.20, 0.60, 1.00, 1.00) at 0.00, clouds RGBA(0.20, 0.60, 1.00, 1.00)", game.Screen());

        // Fever2 must not spend the 25 coins left, and Fever0, being owned, is selected for free.
        game.Do("press Fever2", "press Fever0");
        Assert.Equal(25, game.Saved("Coins").GetInt32());
        Assert.Equal(0, game.Saved("feverActual").GetInt32());
        Assert.Equal("Fever0", GameSession.Find("FeverSelector").transform.parent.name);
    }

    [Fact]
    public void BackgroundStoreBuysWithCoinsOrSelectsAnOwnedOne()
    {
        // With 60 coins, the first press on Background1 buys it, leaving 10. The second press
        // selects it, both in saved progress and in Features.
        using var game = new GameSession("en_US", null, "Coins", 60);
        game.Do("press Background1");
        Assert.Equal(10, game.Saved("Coins").GetInt32());
        Assert.Equal(1, game.Saved("backgroundUnlocked1").GetInt32());
        game.Do("press Background1");
        Assert.Equal(1, game.Saved("backgroundActual").GetInt32());
        Assert.Equal(1, Features.GetBackgroundActual());
        Assert.Equal("Background1", GameSession.Find("BackgroundSelector").transform.parent.name);

        // Background2 must not spend the remaining 10 coins, and Background0 is selected without
        // cost.
        game.Do("press Background2", "press Background0");
        Assert.Equal(10, game.Saved("Coins").GetInt32());
        Assert.Equal(0, game.Saved("backgroundActual").GetInt32());
        Assert.Equal("Background0", GameSession.Find("BackgroundSelector").transform.parent.name);
    }

    [Fact]
    public void OptionsToggleVibrationAndMute()
    {
        using var game = new GameSession();
        game.Do("press Options");
        Assert.Contains("menu: showhideOptionPanel", game.Screen());
        game.Do("press Vibration");
        Assert.Equal(0, game.Saved("Vibrations").GetInt32());
        Assert.Contains("options: vibration off, sound on", game.Screen());
        // Turning vibration back on gives a test buzz, which shows up as Handheld.Vibrate in the
        // printed output.
        Assert.Contains("Handheld.Vibrate", game.Do("press Vibration"));

        // Once muted, the empty music line and the absence of a button sound object after pressing
        // Background0 show that sound is off.
        game.Do("press Mute", "wait 2.5", "press Background0");
        Assert.Equal(1, game.Saved("Mute").GetInt32());
        Assert.Contains("options: vibration on, sound off", game.Screen());
        Assert.Contains("music:\n", game.Screen().Replace("\r", ""));
        Assert.Null(GameSession.Find("SoundFX BUTTON SHORT"));
    }

    [Fact]
    public void NoAdsPurchaseIsDeclinedAndOnlyAPaidAnswerRemovesTheAds()
    {
        using var game = new GameSession();
        // The stub billing declines every purchase and restores nothing, so premium stays off and
        // the no ads option stays unbought.
        game.Do("press Options", "press NoAds", "press Restore");
        Assert.Contains("VoodooSauce.Purchase " + Scenes.NoAdsProduct, game.Log);
        Assert.Contains("VoodooSauce.RestorePurchases", game.Log);
        Assert.False(VoodooSauce.IsPremium());
        Assert.Contains("options: vibration on, sound on, no ads\n", game.Screen().Replace("\r", ""));

        // Here alone billing answers paid: it calls the registered delegate back as on a paid purchase.
        UnityEngine.Object.FindObjectOfType<MyPurchaseDelegate>().OnPurchaseComplete(Scenes.NoAdsProduct);
        Assert.True(VoodooSauce.IsPremium());
        Assert.Contains("options: vibration on, sound on, no ads bought", game.Screen());
        game.Do("press Play", "wait 1");
        game.EndRun();
        // The log covers the whole session, so no interstitial may appear anywhere once premium is
        // on, including at this game over.
        game.Do("wait 2.5");
        Assert.DoesNotContain("VoodooSauce.ShowInterstitial", game.Log);
    }

    [Fact]
    public void TextsFollowTheDeviceLanguageAndFallBackToEnglish()
    {
        foreach (var (lang, play, condition) in new[] {
            ("fr_FR", "Touche pour jouer", "Fais se percuter 7 missiles"),
            ("zh_TW", "點擊開始", "讓 7 枚導彈相撞"),
            ("it_IT", "Tap to play", "Make 7 missiles collide") })
        {
            // Each language gets its own session, disposed at the end of the iteration. Italian
            // has no translation, so the English texts are expected.
            using var game = new GameSession(lang);
            Assert.Equal(play, GameSession.Text<Text>("TapToPlay").text);
            Assert.Equal(condition, Features.GetFeature(2).name);
        }
    }

    [Fact]
    public void IncrementalCohortLogsTheUpgradeLevels()
    {
        // The cohort reaches the game through the PLAYER_COHORT variable that the session sets,
        // which is read by the stubbed GetPlayerCohort.
        using var game = new GameSession("en_US", "Incremental");
        Assert.Null(GameSession.Find("IncrementalShop").GetComponent<IncrementalShop>());
        Assert.False(GameSession.Find("IncrementalPanel").activeSelf);
        Assert.Equal("Bullets lvl 1", GameSession.Text<Text>("IncrementalTitle").text);

        // Within 2.1 s of play the log must record the upgrade levels, bullet level 1 and missile
        // wave 7.
        string log = game.Do("press Play", "wait 2.1");
        Assert.Contains("bulletLvl 1", log);
        Assert.Contains("missileWave 7", log);
    }

    [Fact]
    public void OffScreenObjectsShowAnEdgeArrowUntilTooFar()
    {
        using var game = new GameSession();
        game.Do("press Play", "wait 0.5");
        GameSession.Missile(0, GameSession.Plane.position + Vector3.right * 8);
        game.Do("wait 0.05");
        // Single requires exactly one enabled TrackerArrow; the missile 8 units to the right puts
        // that arrow near the right screen edge, about 3 units from the camera.
        SpriteRenderer arrow = Host.Objects.Select(o => o.GetComponent<SpriteRenderer>()).Single(r => r != null && r.name == "TrackerArrow(Clone)" && r.enabled);
        Assert.InRange(arrow.transform.position.x - Camera.main.transform.position.x, 2.8f, 3.2f);
        Assert.Equal(0.7f, arrow.transform.localScale.x, 3);

        // Raising the base field of view from 60 to 90 scales the arrow and the spawn points by
        // 90/60 = 1.5, so 0.7 becomes 1.05. These are compared to three decimals.
        CameraManager.Instance.ChangeBaseFOV(90);
        game.Do("wait 1.1");
        Assert.Equal(1.05f, arrow.transform.localScale.x, 3);
        Assert.Equal(1.5f, GameSession.Find("MissileSpawnPoints").transform.localScale.x, 3);

        // A second missile 30 units away must leave the field of view back at 60 and the spawn
        // points back at scale 1.
        GameSession.Missile(0, GameSession.Plane.position + Vector3.right * 30);
        game.Do("wait 1.1");
        Assert.Equal(60, Camera.main.fieldOfView);
        Assert.Equal(1f, GameSession.Find("MissileSpawnPoints").transform.localScale.x, 3);
    }

    [Fact]
    public void EngineHelpersSetUpTheScenes()
    {
        using (var game = new GameSession())
        {
            Assert.Equal(60, Application.targetFrameRate);
            // The Preload label must read like 16.7 ms (60 fps): one decimal of milliseconds and a
            // whole frame rate.
            Assert.Matches(@"^\d+\.\d ms \(\d+ fps\)$", GUI.labels["Preload"]);
            Assert.Equal("Background", GameSession.Find("Background").GetComponent<Renderer>().sortingLayerName);
            Assert.Equal(DepthTextureMode.Depth, Camera.main.depthTextureMode);
            Assert.Equal(1, SceneManager.sceneCount);
            Assert.NotNull(GameSession.Find("Preload"));
            // The camera bounds are 5.625 by 10, a ratio of 0.5625, the same 1080 by 1920 shape as
            // the touch coordinates, where 540 960 is the centre.
            Assert.Equal(new Vector3(5.625f, 10, 0), CameraUtils.GetCameraBounds().size);
        }
        // Launching straight into the game scene must still load Preload, leaving two scenes open.
        using (GameSession.InGameScene())
        {
            Assert.Equal(2, SceneManager.sceneCount);
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<Preload>());
        }
    }

    [Fact]
    public void MusicFollowsTheGameAndEffectsPlayByName()
    {
        using var game = new GameSession();
        game.Do("press Play", "wait 2.1");
        string playing = game.Screen();
        Assert.Contains("music: [MELO 0.5] [PLANE LOOP 1.0]", playing);

        // A missile 1.2 units behind the plane must within 0.25 s start both scanner sounds
        // layered over the music.
        GameSession.Missile(0, GameSession.Plane.position - GameSession.Plane.up * 1.2f);
        game.Do("wait 0.25");
        Assert.Contains("[SCANNER ROUGE LONG 1.0] [SCANNER BLANC 1.0]", game.Screen());
        game.StartFever();
        Assert.NotNull(GameSession.Find("SoundFX BOMB FEVER HIT"));
        Assert.Contains("[MELO FEVER LOOP", game.Screen());
    }
}
