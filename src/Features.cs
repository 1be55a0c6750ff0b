/*
 * Static save and progress store on PlayerPrefs. Load must run before anything else: it fills the
 * cached values, forces item 0 of features, fevers and backgrounds to unlocked, updates the
 * days-played streak, builds the fixed feature list, subscribes to selection and unlock events,
 * and then raises OnSaveLoaded, which the shops wait for. Purchases check coins in memory,
 * subtract them, write an unlock key made of a prefix and the ID, and then raise the bought event.
 * Getters return the cached fields, while setters update the cache and PlayerPrefs together.
 */
using UnityEngine;

public static class Features
{
    public enum FeatureType
    {
        Score,
        MissileCollision,
        Time,
        TotalRoundPlayed,
        Fever,
        DaysPlayed
    }
    /// <summary>
    /// Per-feature keys are this prefix plus the feature index, such as "FeatureUnlocked3".
    /// </summary>
    private static string featureUnlocked = "FeatureUnlocked";
    private static string featureNew = "FeatureNew";

    /// <summary>
    /// A plane unlock: a threshold for one progress stat, its localized label, and assets loaded by
    /// list index.
    /// </summary>
    public class Feature
    {
        public string name;
        public bool isNew;
        public bool unlocked;
        public int scoreToUnlock;
        public Sprite icon;
        public GameObject playerObject;
        public FeatureType featureType;
    }

    private static string startDay = "_StartTime";
    private static string lastDay = "_LastTime";
    private static string playerPrefs = "playerID";
    private static string bestScorePrefs = "BestScore";
    private static string bestTimeRowPrefs = "BestTimeRow";
    private static string coinsPrefs = "Coins";
    private static string vibrationPrefs = "Vibrations";
    private static string feverActualPrefs = "feverActual";
    private static string feverUnlockedPrefs = "feverUnlocked";
    private static string backgroundActualPrefs = "backgroundActual";
    private static string backgroundUnlockedPrefs = "backgroundUnlocked";
    private static string incrementalLvlPrefs = "IncrementalLvlPrefs";

    private static System.Collections.Generic.List<Feature> featuresList;

    private static int playerID;
    private static int days;
    private static int bestScore;
    private static int bestTimeRow;
    private static int maxMissileCollideCounter;
    private static int feverMaxCounter;
    private static int coins;
    private static bool vibrations;
    private static int feverActual;
    private static int backgroundActual;

    public static int GetBackgroundActual()
    {
        return backgroundActual;
    }

    public static void SetBackgroundActual(int bgID)
    {
        backgroundActual = bgID;
        PlayerPrefs.SetInt(backgroundActualPrefs, bgID);
    }

    public static bool CheckBackgroundBought(int bgID)
    {
        // Any stored value other than 0 counts as bought; the key is the prefix plus the ID, such
        // as "backgroundUnlocked3".
        return PlayerPrefs.GetInt(backgroundUnlockedPrefs + bgID, 0) == 0 ? false : true;
    }

    public static void TryToBuyBackground(int bgID, int price)
    {
        // Both checks use cached coins and saved unlocks, so an owned background is never charged
        // twice.
        if (price <= coins && !CheckBackgroundBought(bgID))
        {
            SubCoins(price);
            BuyBackgroundFeature(bgID);
            // Raises only the bought event; unlike fever purchases, it does not also select the
            // new background.
            EventsManager.OnBackgroundBought(bgID);
        }
    }

    public static void BuyBackgroundFeature(int bgID)
    {
        PlayerPrefs.SetInt(backgroundUnlockedPrefs + bgID, 1);
    }
    
    public static int GetFeverActual()
    {
        return feverActual;
    }

    public static void SetFeverActual(int feverID)
    {
        feverActual = feverID;
        PlayerPrefs.SetInt(feverActualPrefs, feverID);
    }

    public static bool CheckFeverBought(int feverID)
    {
        return PlayerPrefs.GetInt(feverUnlockedPrefs + feverID, 0) == 0 ? false : true;
    }

    public static void TryToBuyFever(int feverID, int price)
    {
        if (price <= coins && !CheckFeverBought(feverID))
        {
            SubCoins(price);
            BuyFeverFeature(feverID);
            // Buying a fever also raises its selection, so it becomes the active fever mode right
            // away.
            EventsManager.OnFeverBought(feverID);
            EventsManager.OnSelectFeverMod(feverID);
        }
    }

    public static void BuyFeverFeature(int feverID)
    {
        PlayerPrefs.SetInt(feverUnlockedPrefs + feverID, 1);
    }

    #region Settings

    public static bool GetVibrations()
    {
        return vibrations;
    }

    /// <summary>
    /// Toggles rather than sets: each call flips the stored flag.
    /// </summary>
    public static void SetVibrations()
    {
        vibrations = !vibrations;
        PlayerPrefs.SetInt(vibrationPrefs, vibrations == false ? 0 : 1);
    }

    #endregion

    #region ChallengeData

    public static int GetChallengeLevel(GameManager.GamePlay gamePlay)
    {
        // Keyed by the enum name and defaults to level 1 before any challenge is saved.
        return PlayerPrefs.GetInt(gamePlay.ToString(), 1);
    }

    public static void SetChallengeLevel(GameManager.GamePlay gamePlay)
    {
        // The first success stores 2, because the missing key reads as 1.
        int i = PlayerPrefs.GetInt(gamePlay.ToString(), 1);
        i += 1;
        PlayerPrefs.SetInt(gamePlay.ToString(), i);
    }

    public static int GetCoinsChallenge(int level)
    {
        // Rounds level × 5.1: level 3 gives 15.3, so 15 coins; level 10 gives exactly 51.
        return Mathf.RoundToInt(level * 5.1f);
    }

    #endregion

    #region GetScore

    public static int GetSpecificScore(FeatureType featureType)
    {
        switch (featureType)
        {
            case FeatureType.Score:
                return bestScore;
            case FeatureType.MissileCollision:
                return maxMissileCollideCounter;
            case FeatureType.Time:
                return bestTimeRow;
            case FeatureType.TotalRoundPlayed:
                return bestScore;
            case FeatureType.Fever:
                return feverMaxCounter;
            case FeatureType.DaysPlayed:
                return days;
            default:
                return 0;
        }
    }

    #endregion

    #region SetScore

    public static void SetBestScore(int i)
    {
        if (i > bestScore)
        {
            bestScore = i;
            PlayerPrefs.SetInt(bestScorePrefs, bestScore);
        }
    }

    public static void SetBestTimeRow(float time)
    {
        // Only whole seconds are kept: a 45.8 s run stores 45, and only when 45 beats the saved
        // value.
        if (Mathf.FloorToInt(time) > bestTimeRow)
        {
            bestTimeRow = Mathf.FloorToInt(time);
            PlayerPrefs.SetInt(bestTimeRowPrefs, bestTimeRow);
        }
    }

    public static int GetMaxMissileCollision()
    {
        return maxMissileCollideCounter;
    }

    public static void SetMaxMissileCollision(int i)
    {
        if (i > maxMissileCollideCounter)
        {
            maxMissileCollideCounter = i;
            PlayerPrefs.SetInt("maxMissileCollideCounter", i);
        }
    }

    #endregion

    #region Coins Manager

    public static int GetCoins()
    {
        return coins;
    }

    public static void AddCoins(int addcoins)
    {
        coins += addcoins;
        PlayerPrefs.SetInt(coinsPrefs, coins);
        EventsManager.OnRefreshCoins();
    }

    public static void SubCoins(int subcoins)
    {
        // No lower bound is applied here; the purchase methods check the balance before calling
        // this.
        coins -= subcoins;
        PlayerPrefs.SetInt(coinsPrefs, coins);
        EventsManager.OnRefreshCoins();
    }

    /// <summary>
    /// Reads a DateTime saved as its ToBinary string and returns the whole days between it and now,
    /// truncated. For example, 47 hours ago gives 1. The addDays argument shifts the old date
    /// first.
    /// </summary>
    private static int GetDifference(string saveName, int addDays = 0)
    {
        var today = System.DateTime.Now;
        // Needs the key to exist with a numeric string; Load creates both date keys before its
        // first call.
        var previousTime = System.Convert.ToInt64(PlayerPrefs.GetString(saveName));
        System.DateTime oldDate = System.DateTime.FromBinary(previousTime);

        if (addDays != 0)
            oldDate = oldDate.AddDays(addDays);

        return today.Subtract(oldDate).Days;
    }

    public static void BuyIncrementalLevel(int _id, int _price)
    {
        if (GetCoins() < _price)
            return;

        Features.SubCoins(_price);
        // The level defaults to 1, so the first purchase stores 2.
        PlayerPrefs.SetInt(incrementalLvlPrefs + _id, GetIncrementalLevel(_id) + 1);
    }

    public static int GetIncrementalLevel(int _id)
    {
        return PlayerPrefs.GetInt(incrementalLvlPrefs + _id, 1);
    }
    #endregion

    public static void Load()
    {
        playerID = PlayerPrefs.GetInt(playerPrefs, 0);
        bestScore = PlayerPrefs.GetInt(bestScorePrefs, 0);
        bestTimeRow = PlayerPrefs.GetInt(bestTimeRowPrefs, 0);
        maxMissileCollideCounter = PlayerPrefs.GetInt("maxMissileCollideCounter", 0);
        feverMaxCounter = PlayerPrefs.GetInt("feverMaxCounter", 0);

        coins = PlayerPrefs.GetInt(coinsPrefs, 0);
        // Vibrations default to on when never saved.
        vibrations = PlayerPrefs.GetInt(vibrationPrefs, 1) == 0 ? false : true;
        feverActual = PlayerPrefs.GetInt(feverActualPrefs, 0);
        backgroundActual = PlayerPrefs.GetInt(backgroundActualPrefs, 0);

        featuresList = new System.Collections.Generic.List<Feature>();

        // Feature, fever and background 0 are rewritten as owned on every load, so a default item
        // is always available.
        PlayerPrefs.SetInt(featureUnlocked + "0", 1);
        // Feature 0 is also marked as not new.
        PlayerPrefs.SetInt(featureNew + "0", 0);

        PlayerPrefs.SetInt(feverUnlockedPrefs + "0", 1);
        PlayerPrefs.SetInt(backgroundUnlockedPrefs + "0", 1);

        if (!PlayerPrefs.HasKey(startDay))
            PlayerPrefs.SetString(startDay, System.DateTime.Now.ToBinary().ToString());

        if (!PlayerPrefs.HasKey(lastDay))
            PlayerPrefs.SetString(lastDay, System.DateTime.Now.ToBinary().ToString());

        // A gap of more than one whole day since the last launch breaks the streak: the day count
        // restarts at 0 from now. Otherwise days counts whole days since the streak start.
        if (GetDifference(lastDay) > 1)
        {
            days = 0;
            PlayerPrefs.SetString(startDay, System.DateTime.Now.ToBinary().ToString());
        }
        else
            days = GetDifference(startDay);

        // Updated after the comparison, so the next launch measures its gap from this one.
        PlayerPrefs.SetString(lastDay, System.DateTime.Now.ToBinary().ToString());

        // The call order fixes each feature's index, and the index keys its saved unlock, its new
        // flag and its Resources folder. Reordering these calls would attach saved unlocks to
        // different planes.
        CreateFeature(0, FeatureType.Score);
        CreateFeature(1, FeatureType.Fever);
        CreateFeature(7, FeatureType.MissileCollision);
        CreateFeature(30, FeatureType.Time);
        CreateFeature(2, FeatureType.DaysPlayed);
        CreateFeature(4, FeatureType.Fever);
        CreateFeature(15, FeatureType.MissileCollision);
        CreateFeature(1000, FeatureType.Score);
        CreateFeature(50, FeatureType.MissileCollision);
        CreateFeature(4, FeatureType.DaysPlayed);
        CreateFeature(5000, FeatureType.Score);
        CreateFeature(7, FeatureType.DaysPlayed);

        EventsManager.OnUnlockFeature += OnUnlockFeature;
        EventsManager.OnSelectBackground += OnSelectBackground;
        EventsManager.OnSelectFeverMod += OnSelectFeverMod;

        // Raised last, so subscribers see the cached values and the complete feature list.
        EventsManager.OnSaveLoaded();
    }

    static public void SaveFeature(int id)
    {
        PlayerPrefs.SetInt(featureUnlocked + id, 1);
    }

    public static void CheckUnlockFeature(int _score, FeatureType _featureType)
    {
        // The best fever count is stored before the unlock scan, so GetSpecificScore stays
        // current.
        if (_featureType == FeatureType.Fever && _score > feverMaxCounter)
        {
            feverMaxCounter = _score;
            PlayerPrefs.SetInt("feverMaxCounter", feverMaxCounter);
        }
        // Every locked feature of the matching type whose threshold is met is unlocked in one
        // pass. For example, a Score of 1200 unlocks the 1000-point feature (index 7) but not the
        // 5000-point one.
        for (int i = 0; i < featuresList.Count; i++)
        {
            if (!featuresList[i].unlocked && featuresList[i].featureType == _featureType && featuresList[i].scoreToUnlock <= _score)
            {
                // Goes through the event, so the handler subscribed in Load sets the flag and
                // saves it.
                EventsManager.UnlockFeature(i);
            }
        }
    }

    public static void CheckDaysFeatureUnlocked()
    {
        CheckUnlockFeature(days, FeatureType.DaysPlayed);
    }

    static void OnUnlockFeature(int id)
    {
        featuresList[id].unlocked = true;
        SaveFeature(id);
    }

    static void OnSelectBackground(int id)
    {
        SetBackgroundActual(id);
    }

    static void OnSelectFeverMod(int id)
    {
        SetFeverActual(id);
    }

    #region List Events
    public static Feature GetFeature(int i)
    {
        return featuresList[i];
    }

    public static int GetFeatureLenght()
    {
        return featuresList.Count;
    }

    /// <summary>
    /// Sets only the in-memory flag; SaveFeature is what writes the unlock to PlayerPrefs.
    /// </summary>
    public static void UnlockFeature(int i)
    {
        featuresList[i].unlocked = true;
    }

    public static bool UnlockedFeature(int i)
    {
        return featuresList[i].unlocked;
    }
    #endregion

    #region Get and Set

    public static int GetPlayerId()
    {
        return playerID;
    }

    public static void SelectPlayer(int id)
    {
        playerID = id;
        PlayerPrefs.SetInt(playerPrefs, playerID);
        // Selecting a plane clears its "new" flag under the same feature index.
        PlayerPrefs.SetInt(featureNew + id, 0);
    }

    #endregion

    #region CredateItem

    private static void CreateFeature(int _score, FeatureType _featureType)
    {
        // The index is the current list size, so the first feature created is 0, the next is 1,
        // and so on.
        string i = featuresList.Count.ToString();

        Feature feature = new Feature();
        feature.unlocked = PlayerPrefs.GetInt(featureUnlocked + i, 0) == 1 ? true : false;
        // A missing key reads as 1, so a feature counts as new until the key is cleared.
        feature.isNew = PlayerPrefs.GetInt(featureNew + i, 1) == 1 ? true : false;
        feature.scoreToUnlock = _score;
        // Both assets come from the Resources folder named by the index, such as
        // "Planes/Plane3/Icon". A load that finds nothing leaves the field null.
        feature.icon = Resources.Load("Planes/Plane" + i + "/Icon", typeof(Sprite)) as Sprite;
        feature.playerObject = Resources.Load("Planes/Plane" + i + "/Plane", typeof(GameObject)) as GameObject;
        feature.featureType = _featureType;
        switch (_featureType)
        {
            case FeatureType.Score:
                // The label places the threshold between two localized halves; TotalRoundPlayed
                // gets no label.
                feature.name = TextManager.GetText("UnlockScore1") + " " + _score + " " + TextManager.GetText("UnlockScore2");
                break;
            case FeatureType.Time:
                feature.name = TextManager.GetText("UnlockSurvive1") + " " + _score + " " + TextManager.GetText("UnlockSurvive2");
                break;
            case FeatureType.MissileCollision:
                feature.name = TextManager.GetText("UnlockCollide1") + " " + _score + " " + TextManager.GetText("UnlockCollide2");
                break;
            case FeatureType.TotalRoundPlayed:
                break;
            case FeatureType.Fever:
                feature.name = TextManager.GetText("UnlockTrigger1") + " " + _score + " " + TextManager.GetText("UnlockTrigger2");
                break;
            case FeatureType.DaysPlayed:
                feature.name = TextManager.GetText("UnlockDays1") + " " + _score + " " + TextManager.GetText("UnlockDays2");
                break;
            default:
                break;
        }

        featuresList.Add(feature);
    }

    #endregion
}
