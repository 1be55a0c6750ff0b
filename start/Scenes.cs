/*
 * Builds in code every scene and prefab the game loads. Register makes the prefabs and named
 * assets first, then registers one builder for scene 0, the preload object, and one for scene 1,
 * the game; Host calls those builders when a scene loads. MakePrefabs fills the static fields
 * below and registers clips, plane icons and prefabs with Resources under path strings, and
 * BuildGame later wires those prefabs into the managers, so MakePrefabs has to run before any
 * scene is built. Small helpers create objects, UI nodes, sprites, colliders, labels and buttons,
 * and each art asset is a Sprite that carries only a name.
 */
using System;
using System.Collections.Generic;
using EmptyGame.Misc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds in code what the game's scenes and prefabs hold: the objects, their components, public
/// fields, children and tags, with blank placeholders for art and sound.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// The product identifier that the NoAds button hands to MyPurchaseDelegate.Purchase.
    /// </summary>
    public const string NoAdsProduct = "io.voodoo.goplane1.noads";

    /// <summary>
    /// Effect clips are registered under Sounds/FX/ at 0.5 seconds long; music under Sounds/Musics/
    /// at 30 seconds.
    /// </summary>
    static readonly string[] soundsFX = { "BUTTON SHORT", "BOMB FEVER HIT", "PLAN CLIGNOTAGE V1", "COIN SOUND", "BOMB MISSILS HIT", "CRASH" };
    static readonly string[] musics = { "ATMOSPHERE MENU LOOP", "MELO", "MELO FEVER LOOP", "PLANE LOOP", "SCANNER ROUGE LONG", "SCANNER BLANC" };
    /// <summary>
    /// One store item per price, the first at 0; feverPrices' length also fixes how many fever
    /// features exist.
    /// </summary>
    static readonly int[] backgroundPrices = { 0, 50, 100, 200 };
    static readonly int[] feverPrices = { 0, 75, 150 };
    /// <summary>
    /// The zeppelin and its cannons use this layer, and the game's spawn raycast mask is 1 &lt;&lt;
    /// 8 = 256.
    /// </summary>
    const int ennemyLayer = 8;

    /// <summary>
    /// Filled by MakePrefabs and read later by BuildGame, after Register has run.
    /// </summary>
    static GameObject[] missiles;
    static GameObject coin, shieldItem, treasureItem, zeppelin, addPoint, defense, addCoin, itemGrid, newBadge;
    static FeverManager.FeverFeature[] feverFeatures;
    static Material[] feverMats;

    /// <summary>Registers the prefabs, assets and the two scenes, as the built game holds them.</summary>
    public static void Register()
    {
        // The flag brackets MakePrefabs only, and it is cleared again before either scene builder
        // is registered.
        Host.MakingPrefabs = true;
        MakePrefabs();
        Host.MakingPrefabs = false;
        // Only the builders are registered here; none of them runs until its scene is loaded.
        Host.RegisterScene(0, BuildPreload);
        Host.RegisterScene(1, BuildGame);
    }

    /// <summary>
    /// Only the name is set; Show prints sprite names to report icons and button states.
    /// </summary>
    static Sprite Art(string name) => new Sprite { name = name };

    /// <summary>
    /// SetParent with false keeps local values, so a localPosition set afterwards is relative to
    /// the parent.
    /// </summary>
    static GameObject Obj(string name, Transform parent = null, string tag = "Untagged")
    {
        GameObject go = new GameObject(name);
        go.tag = tag;
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>
    /// UI nodes get a RectTransform so they can be cast to one, as for ingamePanel and the banner.
    /// </summary>
    static GameObject Ui(string name, Transform parent)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>
    /// Adds the collider and returns the T found on the same object; every caller passes
    /// CircleCollider2D and ignores the result.
    /// </summary>
    static T Circle<T>(GameObject go, float radius) where T : Component
    {
        go.AddComponent<CircleCollider2D>().radius = radius;
        return go.GetComponent<T>();
    }

    /// <summary>
    /// Without a material argument the shared material is left null.
    /// </summary>
    static SpriteRenderer Sprite(GameObject go, string art, Material material = null)
    {
        SpriteRenderer renderer = go.AddComponent<SpriteRenderer>();
        renderer.sprite = Art(art);
        renderer.sharedMaterial = material;
        return renderer;
    }

    static void MakePrefabs()
    {
        foreach (string name in soundsFX) Resources.Register("Sounds/FX/" + name, new AudioClip { name = name, length = 0.5f });
        foreach (string name in musics) Resources.Register("Sounds/Musics/" + name, new AudioClip { name = name, length = 30 });

        // Twelve planes, Plane0 to Plane11, each with an icon and a prefab under Planes/PlaneN/.
        for (int i = 0; i < 12; i++)
        {
            Resources.Register("Planes/Plane" + i + "/Icon", Art("Plane" + i + " icon"));
            Resources.Register("Planes/Plane" + i + "/Plane", MakePlane(i));
        }

        GameObject defensePlane = Obj("DefensePlane");
        Sprite(defensePlane, "shield bubble");
        Resources.Register("Prefabs/DefensePlane", defensePlane);
        GameObject explosion = Obj("explosion2Missiles");
        explosion.AddComponent<ParticleSystem>();
        Resources.Register("Prefabs/explosion2Missiles", explosion);
        // Four explosion prefabs, registered as Prefabs/Explosions/0 to 3.
        for (int i = 0; i < 4; i++)
        {
            GameObject e = Obj("Explosion" + i);
            e.AddComponent<ParticleSystem>();
            Resources.Register("Prefabs/Explosions/" + i, e);
        }

        // The arrow is never registered; it is shared as the tracker prefab of every missile and
        // of the zeppelin.
        GameObject arrow = Obj("TrackerArrow");
        Sprite(arrow, "arrow");

        missiles = new GameObject[4];
        // Index i holds the prefab of missile type i, named Missile(i+1).
        for (int i = 0; i < 4; i++) missiles[i] = MakeMissile(i, arrow);

        // The Coin and Defend tags are the ones Show lists as items.
        coin = Obj("Coin", null, "Coin");
        Sprite(coin, "coin");
        Circle<CircleCollider2D>(coin, 0.5f);
        shieldItem = Obj("ShieldItem", null, "Defend");
        Sprite(shieldItem, "shield item");
        Circle<CircleCollider2D>(shieldItem, 0.6f);
        treasureItem = Obj("TreasureItem", null, "Tresure");
        Sprite(treasureItem, "treasure item");
        Circle<CircleCollider2D>(treasureItem, 0.6f);

        // On the ennemy layer, so a raycast masked with 1 << 8 hits it; its collider radius is 2.
        zeppelin = Obj("Zeppelin", null, "Ennemy");
        zeppelin.layer = ennemyLayer;
        Sprite(zeppelin, "zeppelin");
        Circle<CircleCollider2D>(zeppelin, 2f);
        zeppelin.AddComponent<Ennemy>();
        Tracker zeppelinTracker = zeppelin.AddComponent<Tracker>();
        zeppelinTracker.trackerPrefab = arrow;
        // Unlike the missile trackers, which keep their default, the zeppelin's tracker has
        // distanceKill turned off.
        zeppelinTracker.distanceKill = false;
        for (int i = 0; i < 3; i++)
        {
            GameObject cannon = Obj("Cannon" + i, zeppelin.transform, "Cannon");
            cannon.layer = ennemyLayer;
            // Cannons sit every 120 degrees at 2.6 units: Cannon0 at (0, 2.6), Cannon1 at about
            // (-2.25, -1.3), Cannon2 at about (2.25, -1.3), just outside the zeppelin's radius of
            // 2.
            cannon.transform.localPosition = Quaternion.Euler(0, 0, i * 120) * Vector3.up * 2.6f;
            Sprite(cannon, "cannon");
            Circle<CircleCollider2D>(cannon, 0.5f);
            // i % 2 gives missile IDs 0, 1, 0.
            cannon.AddComponent<Cannon>().missileID = i % 2;
        }

        // The floating points feedback: a TextMeshPro text with a second TextMeshPro under it
        // named Shadow.
        addPoint = Obj("AddPoint");
        GameObject addPointText = Obj("Text", addPoint.transform);
        addPointText.AddComponent<TextMeshPro>();
        Obj("Shadow", addPointText.transform).AddComponent<TextMeshPro>();
        defense = Obj("DefenseFeedback");
        defense.AddComponent<ParticleSystem>();
        // UI prefabs get no parent here; they are given one when they are spawned.
        addCoin = Ui("AddCoin", null);
        addCoin.AddComponent<Image>().sprite = Art("coin");
        itemGrid = Ui("ItemGrid", null);
        itemGrid.AddComponent<Image>();
        itemGrid.AddComponent<Button>();
        newBadge = Ui("New", null);
        newBadge.AddComponent<Image>().sprite = Art("new badge");

        // One colour per fever price; the landscape's explosion colour is half the base, e.g. (1,
        // 0.3, 0.1) gives (0.5, 0.15, 0.05).
        Color[] colours = { new Color(1, 0.3f, 0.1f), new Color(0.2f, 0.6f, 1), new Color(0.6f, 1, 0.2f) };
        feverFeatures = new FeverManager.FeverFeature[feverPrices.Length];
        for (int i = 0; i < feverFeatures.Length; i++)
        {
            GameObject fever = Obj("Fever" + i + "Effect");
            Obj("Sparks", fever.transform).AddComponent<ParticleSystem>();
            Obj("Smoke", fever.transform).AddComponent<ParticleSystem>();
            feverFeatures[i] = new FeverManager.FeverFeature
            {
                feverPrefab = fever,
                feverLandscapeColor = colours[i],
                feverLandscapeExplosionColor = colours[i] * 0.5f,
                feverCloudsColor = colours[i],
                feverCloudsExplosionColor = Color.white,
            };
        }
        // The landscape and clouds materials: FeverManager sets their fever colours, FXManager fades them.
        feverMats = new[] { new Material("Landscape", "_ExplosionLerp", "_FeverLerp", "_BaseColorFever", "_FeverExplosionColor"),
            new Material("Clouds", "_ExplosionLerp", "_FeverLerp", "_FeverColor", "_FeverExplosionColor") };
    }

    /// <summary>
    /// Each plane prefab has a Player, wings, a fever trail and a fever zone, with the trail and
    /// the zone as children.
    /// </summary>
    static GameObject MakePlane(int id)
    {
        GameObject plane = Obj("Plane" + id, null, "Player");
        // Plane and wings get their own materials exposing _forceColor.
        Sprite(plane, "plane " + id, new Material("Plane", "_forceColor"));
        Circle<CircleCollider2D>(plane, 0.4f);
        Player player = plane.AddComponent<Player>();
        player.colorTurnWings = new Color(0.6f, 0.8f, 1);

        GameObject wings = Obj("Wings", plane.transform);
        Sprite(wings, "wings " + id, new Material("Wings", "_forceColor"));
        Obj("WingL", wings.transform);
        Obj("WingR", wings.transform);
        player.wings = wings;

        // Tagged FeverKillMissile, sitting 0.5 below the plane; its TrailRenderer is what Show
        // reads as fevermodTrail.
        GameObject trail = Obj("Trail", plane.transform, "FeverKillMissile");
        trail.transform.localPosition = new Vector3(0, -0.5f);
        player.fevermodTrail = trail.AddComponent<TrailRenderer>();
        trail.AddComponent<EdgeCollider2D>();
        trail.AddComponent<Trail2DCollider>();

        // A 2.5 radius trigger area tagged FeverZone, around the plane's 0.4 radius body.
        GameObject zone = Obj("FeverZone", plane.transform, "FeverZone");
        Circle<CircleCollider2D>(zone, 2.5f);
        return plane;
    }

    static GameObject MakeMissile(int type, GameObject arrow)
    {
        GameObject go = Obj("Missile" + (type + 1), null, "Missile");
        Sprite(go, "missile " + type);
        Circle<CircleCollider2D>(go, 0.3f);
        Missile missile = go.AddComponent<Missile>();
        missile.missileType = (Missile.MissileType)type;
        // Tuning grows with type: life 12, 14, 16, 18 and normal turn speed 1.6, 1.9, 2.2, 2.5 for
        // types 0 to 3.
        missile.life = 12 + 2 * type;
        missile.changeSpeed = 2;
        missile.addSpeedDistance = 0.05f;
        missile.normal_osciFrequency = 3;
        missile.normal_OSci = 8;
        missile.normal_turnSpeed = 1.6f + 0.3f * type;
        missile.missed_speed = 3;
        missile.missed_osciFrequency = 2;
        missile.missed_OSci = 20;
        missile.missed_turnSpeed = 1;
        Tracker tracker = go.AddComponent<Tracker>();
        tracker.trackerPrefab = arrow;
        Sprite(Obj("Flame", go.transform), "flame");
        // The Collision child's radius of 0.5 is larger than the body's 0.3 and is tagged
        // MissileCollision.
        Circle<CircleCollider2D>(Obj("Collision", go.transform, "MissileCollision"), 0.5f);
        return go;
    }

    /// <summary>
    /// Scene 0 holds one object that carries the Preload, DontDestroyOnLoad and FPS components.
    /// </summary>
    static void BuildPreload()
    {
        GameObject preload = Obj("Preload");
        preload.AddComponent<Preload>();
        preload.AddComponent<DontDestroyOnLoad>();
        preload.AddComponent<FPSManager>();
        preload.AddComponent<FPSDisplayer>();
    }

    /// <summary>
    /// With a key, a TextLoader is added and given it as keyText.
    /// </summary>
    static Text Label(string name, Transform parent, string key = null)
    {
        Text text = Ui(name, parent).AddComponent<Text>();
        if (key != null) text.gameObject.AddComponent<TextLoader>().keyText = key;
        return text;
    }

    static TextMeshProUGUI Tmp(string name, Transform parent) => Ui(name, parent).AddComponent<TextMeshProUGUI>();

    /// <summary>
    /// A button with an Image and one click listener; Commands finds it by its object name.
    /// </summary>
    static Button Press(string name, Transform parent, Action onClick)
    {
        GameObject go = Ui(name, parent);
        go.AddComponent<Image>();
        Button button = go.AddComponent<Button>();
        button.onClick.AddListener(onClick);
        return button;
    }

    /// <summary>
    /// Builds scene 1: managers, the camera rig, the gameplay spawner, the menu canvas with all its
    /// panels, then the stores and challenge cards.
    /// </summary>
    static void BuildGame()
    {
        // GameManager wakes first: its Awake loads the texts that later Awakes read.
        GameObject managers = Obj("GameManager");
        GameManager game = managers.AddComponent<GameManager>();
        Obj("ForcePreload").AddComponent<ForcePreload>();

        GameObject rig = Obj("CameraRig");
        rig.AddComponent<CameraManager>();
        GameObject cameraObject = Obj("Main Camera", rig.transform, "MainCamera");
        cameraObject.AddComponent<Camera>();
        cameraObject.AddComponent<EnableCameraDepthInForward>();
        GameObject ring = Obj("MissileSpawnPoints", rig.transform);
        // 36 spawn points every 10 degrees at radius 12 around the rig, e.g. point 9 at 90 degrees
        // lies at (-12, 0); as children of the rig they move with it.
        for (int i = 0; i < 36; i++)
            Obj("SpawnPoint" + i, ring.transform).transform.localPosition = Quaternion.Euler(0, 0, i * 10) * Vector3.up * 12;
        SpriteRenderer feverZone = Sprite(Obj("FeverZoneSprite", rig.transform), "fever zone");
        // Alpha 0 keeps the fever zone sprite invisible until its colour is changed.
        feverZone.color = new Color(1, 0.2f, 0.2f, 0);

        GameObject background = Obj("Background");
        Sprite(background, "background", feverMats[0]);
        SetSortingLayer sorting = background.AddComponent<SetSortingLayer>();
        sorting.sortingLayer = "Background";
        sorting.orderInLayer = -10;

        GamePlayManager gamePlay = Obj("GamePlayManager").AddComponent<GamePlayManager>();
        gamePlay.missile1Prefab = missiles[0];
        gamePlay.missile2Prefab = missiles[1];
        gamePlay.missile3Prefab = missiles[2];
        gamePlay.missile4Prefab = missiles[3];
        // The same four prefabs are given both one by one and as an array.
        gamePlay.missilePrefabs = missiles;
        gamePlay.spawnPointParent = ring.transform;
        gamePlay.ennemiesPrefab = new[] { zeppelin };
        gamePlay.ennemySpawnLayerRaycast = 1 << ennemyLayer;

        // The UI canvas: the menu animator's object holds every panel and button.
        GameObject menu = Ui("Menu", null);
        // Commands reads this animator's lastTrigger and bools to decide which screen is showing.
        Animator animator = menu.AddComponent<Animator>();
        menu.AddComponent<CanvasGroup>();
        Transform canvas = menu.transform;

        FXManager fx = Obj("FXManager").AddComponent<FXManager>();
        fx.items = new[] { shieldItem, treasureItem };
        fx.feedback_addPoint = addPoint;
        fx.feedback_defense = defense;
        // The spawner is a canvas child, so coin feedback is placed in UI space.
        fx.addCoinSpawner = Ui("AddCoinSpawner", canvas);
        fx.addCoinPrefab = addCoin;
        fx.coinPrefab = coin;
        fx.sharedFeverMats = feverMats;

        // The fever bar and its particles are children of the rig, so they follow the plane.
        GameObject feverBar = Obj("FeverBar", rig.transform);
        FeverManager fever = Obj("FeverManager").AddComponent<FeverManager>();
        fever.feverPart1 = Obj("FeverParticles", rig.transform).AddComponent<ParticleSystem>();
        fever.feverZone = feverZone;
        fever.comboCounter = Tmp("Combo", canvas);
        // The bar's material exposes _amound, which Show prints as the fever gauge.
        fever.feverBarre = Sprite(feverBar, "fever bar", new Material("FeverBar", "_Alpha", "_amound"));
        fever.backgroundMaterial = feverMats[0];
        fever.cloudMaterial = feverMats[1];
        fever.feverFeatures = feverFeatures;

        SoundManager sound = Obj("SoundManager").AddComponent<SoundManager>();
        sound.muteButtonActive = Art("sound on");
        sound.muteButtonUnactive = Art("sound off");

        GameObject swipe = Ui("SwipePoint", canvas);
        // Deactivated at build time, so the swipe point stays hidden until it is shown.
        swipe.SetActive(false);
        Obj("InputCustom").AddComponent<InputCustom>().swipePoint = (RectTransform)swipe.transform;
        Obj("VibrationManager").AddComponent<VibrationManager>();
        MyPurchaseDelegate purchase = Obj("Purchase").AddComponent<MyPurchaseDelegate>();

        UIManager ui = Obj("UIManager").AddComponent<UIManager>();
        ui.menu_Animator = animator;
        // Score is a canvas child with no children, so Show prints it on its own line.
        ui.ingame_Score = Label("Score", canvas);
        ui.ingame_ScoreColorNormal = Color.white;
        ui.ingame_ScoreColorFever = Color.red;
        ui.ingame_Coins = Label("Coins", canvas);
        ui.ingamePanel = (RectTransform)Ui("InGamePanel", canvas).transform;
        Label("TapToPlay", canvas, "TapToPlay");

        ui.panel_gameoverBase = Ui("GameOverPanel", canvas);
        ui.panel_gameoverBase.SetActive(false);
        Label("GameOverTitle", ui.panel_gameoverBase.transform, "GameOver");
        ui.gameOver_Score = Tmp("GameOverScore", ui.panel_gameoverBase.transform);
        ui.gameOver_BestScore = Tmp("BestScore", ui.panel_gameoverBase.transform);
        ui.panel_gameoverChallenge = Ui("ChallengeOverPanel", canvas);
        ui.panel_gameoverChallenge.SetActive(false);
        // TotalCoins sits directly on the canvas, not under the succeeded panel.
        ui.challenge_totalCoins = new[] { Tmp("TotalCoins", canvas) };
        GameObject challengeDone = Ui("ChallengeSucceededPanel", canvas);
        ui.challenge_actualCoins = Tmp("ChallengeCoins", challengeDone.transform);
        ui.challenge_addedCoins = Tmp("ChallengeAddedCoins", challengeDone.transform);
        ui.challenge_newLevel = Tmp("ChallengeNewLevel", challengeDone.transform);
        GameObject successIcon = Ui("ChallengeSuccessIcon", challengeDone.transform);
        ui.challengeSuccessIcon = new[] { successIcon.AddComponent<Image>() };
        // Seven icons, for GamePlay values 1 to 7, named after each value.
        ui.challengeIconList = new Sprite[7];
        for (int i = 0; i < 7; i++) ui.challengeIconList[i] = Art(((GameManager.GamePlay)(i + 1)) + " icon");
        ui.menuButtonList = new RectTransform[0];
        ui.optionButtons = (RectTransform)Ui("OptionButtons", canvas).transform;

        // The rewarded-video offer: child 0's child 0 is the countdown fill.
        ui.rewardVideo = Ui("RewardVideo", canvas);
        // Countdown is added before the buttons so that it stays child 0, the index Show reads.
        Ui("Countdown", ui.rewardVideo.transform).AddComponent<Image>();
        Ui("CountdownFill", ui.rewardVideo.transform.GetChild(0)).AddComponent<Image>().fillAmount = 0;
        ui.rewardVideoButton = Press("WatchVideo", ui.rewardVideo.transform, () => ui.ShowRewardedVideo());
        Press("NoThanks", ui.rewardVideo.transform, () => ui.HideRewardedVideo());
        Label("NoThanksLabel", ui.rewardVideo.transform, "NoThanks");

        // Play always starts mode 0; the challenge cards start the other modes.
        Press("Play", canvas, () => game.StartGame(0));
        Press("Retry", canvas, () => game.RetryGame());
        Press("Home", canvas, () => game.ShowMainMenu());
        // The options trigger opens the option buttons' panel, or closes it when it is open.
        GameObject options = ui.optionButtons.gameObject;
        // When the last trigger is already showhideOptionPanel and the panel is active, the press
        // deactivates it; in every other case it activates it, and then ShowHideOptions runs.
        Press("Options", canvas, () => { options.SetActive(animator.lastTrigger != "showhideOptionPanel" || !options.activeSelf); ui.ShowHideOptions(); });
        Press("Vibration", ui.optionButtons, () => ui.Vibrations());
        // Vibration is the first child added, so child 0 is its image; the order of these Press
        // calls matters.
        ui.img_vibe = ui.optionButtons.GetChild(0).GetComponent<Image>();
        ui.s_vibe_active = Art("vibration on");
        ui.s_vibe_unactive = Art("vibration off");
        sound.muteButton = Press("Mute", ui.optionButtons, () => sound.Mute()).GetComponent<Image>();
        ui.img_noAds = Press("NoAds", ui.optionButtons, () => purchase.Purchase(NoAdsProduct)).GetComponent<Image>();
        ui.s_noAds_active = Art("no ads");
        ui.s_noAds_unactive = Art("no ads bought");
        Press("Restore", ui.optionButtons, () => purchase.RestorePurchases());
        // Hidden only after its children are wired, so the option buttons start out closed.
        options.SetActive(false);

        // The plane selection: UIManager fills the grid and wires its items.
        ui.planeSelection_Panel = Ui("PlaneSelectionPanel", canvas);
        ui.planeSelection_Panel.SetActive(false);
        // The panel is activated before OpenSkinPanel runs.
        Button skins = Press("Skins", canvas, () => { ui.planeSelection_Panel.SetActive(true); ui.OpenSkinPanel(); });
        ui.newItemEvent = new[] { Ui("SkinsNew", skins.transform) };
        // Commands names this grid's items Plane0, Plane1 and so on, by their index in the grid.
        ui.selectionGrid = Ui("SelectionGrid", ui.planeSelection_Panel.transform);
        ui.selectionIcon = Ui("SelectionIcon", ui.planeSelection_Panel.transform);
        ui.itemGridPrefab = itemGrid;
        ui.newUIPrefab = newBadge;
        ui.unlockedWith_Panel = Ui("UnlockPanel", canvas);
        ui.unlockedWith_Panel.SetActive(false);
        ui.unlockedWith_Icon = Ui("UnlockIcon", ui.unlockedWith_Panel.transform).AddComponent<Image>();
        ui.unlockedWith_Condition = Label("UnlockCondition", ui.unlockedWith_Panel.transform);
        ui.unlockedWith_NextLevel = Tmp("UnlockProgress", ui.unlockedWith_Panel.transform);
        ui.unlockedWith_NextLevelSlider = Ui("UnlockSlider", ui.unlockedWith_Panel.transform).AddComponent<Slider>();
        Press("CloseUnlock", ui.unlockedWith_Panel.transform, () => ui.unlockedWith_Panel.SetActive(false));
        // The banner starts at y 70, the value Show treats as out of view.
        ui.unlockedFeaturePanel = Ui("UnlockedBanner", canvas);
        ((RectTransform)ui.unlockedFeaturePanel.transform).anchoredPosition = new Vector2(0, 70);
        Ui("UnlockedBannerIcon", ui.unlockedFeaturePanel.transform).AddComponent<Image>();

        IncrementalShop shop = Obj("IncrementalShop").AddComponent<IncrementalShop>();
        shop.incrementalPanel = Ui("IncrementalPanel", canvas);
        shop.title = Label("IncrementalTitle", shop.incrementalPanel.transform);
        shop.description = Label("IncrementalDescription", shop.incrementalPanel.transform);
        shop.buttons = new Button[4];
        for (int i = 0; i < 4; i++)
        {
            // Each iteration gets its own copy, so buttons 0 to 3 pass their own index instead of
            // a shared loop variable.
            int id = i;
            shop.buttons[i] = Press("Incremental" + i, shop.incrementalPanel.transform, () => shop.Refreshbuttons(id));
        }
        shop.buyIncrementalImg = Press("BuyIncremental", shop.incrementalPanel.transform, () => shop.BuyIncrementalLevel()).GetComponent<Image>();
        shop.s_buyIncrementalOk = Art("buy");
        shop.s_buyIncrementalNotOk = Art("buy disabled");
        shop.buyIncrementalPrice = Label("IncrementalPrice", shop.incrementalPanel.transform);
        shop.text_incrementalTotalCoin = Label("IncrementalCoins", shop.incrementalPanel.transform);
        // The coin prefab is reused as the bullet and drone prefab.
        shop.bulletPrefab = coin;
        shop.missilePrefab = missiles[0];
        shop.dronePrefab = coin;

        GameObject bgPanel = Ui("BackgroundStore", canvas);
        BGStore bgStore = Obj("BGStore").AddComponent<BGStore>();
        bgStore.BGItemList = new List<BGStoreItem>();
        for (int i = 0; i < backgroundPrices.Length; i++)
        {
            BGStoreItem item = Ui("Background" + i, bgPanel.transform).AddComponent<BGStoreItem>();
            item.price = backgroundPrices[i];
            item.priceText = Tmp("Background" + i + "Price", item.transform);
            item.unlockObjects = new[] { item.priceText.gameObject };
            // item is declared inside the loop, so each listener buys its own item.
            item.gameObject.AddComponent<Button>().onClick.AddListener(() => item.TryToBought());
            bgStore.BGItemList.Add(item);
        }
        // The selector is created under the panel itself.
        bgStore.BGSelectorObject = Ui("BackgroundSelector", bgPanel.transform);

        GameObject feverPanel = Ui("FeverStore", canvas);
        FeverStore feverStore = Obj("FeverStore").AddComponent<FeverStore>();
        feverStore.feverItemList = new List<FeverStoreItem>();
        for (int i = 0; i < feverPrices.Length; i++)
        {
            FeverStoreItem item = Ui("Fever" + i, feverPanel.transform).AddComponent<FeverStoreItem>();
            item.price = feverPrices[i];
            item.priceText = Tmp("Fever" + i + "Price", item.transform);
            item.unlockObjects = new[] { item.priceText.gameObject };
            item.gameObject.AddComponent<Button>().onClick.AddListener(() => item.TryToBought());
            feverStore.feverItemList.Add(item);
        }
        feverStore.feverSelectorObject = Ui("FeverSelector", feverPanel.transform);

        // One card a challenge mode; the card's button starts it.
        GameObject cards = Ui("ChallengesPanel", canvas);
        Press("Challenges", canvas, () => ui.OpenChallengePanel(true));
        Label("ChallengesLabel", cards.transform, "Challenges");
        // Starts at 1 because Play uses mode 0; one card for each further value the GamePlay enum
        // defines.
        for (int i = 1; i < Enum.GetValues(typeof(GameManager.GamePlay)).Length; i++)
        {
            GameManager.GamePlay mode = (GameManager.GamePlay)i;
            UIChallengeMenu card = Ui(mode.ToString(), cards.transform).AddComponent<UIChallengeMenu>();
            card.challenge = mode;
            card.levelChallenge = Tmp(mode + "Level", card.transform);
            card.addCoins = Tmp(mode + "Reward", card.transform);
            // Pressing a card starts that card's challenge.
            card.gameObject.AddComponent<Button>().onClick.AddListener(() => card.StartChallenge());
        }
    }
}
