/*
 * Drives the game's menus and HUD by reacting to static events raised through EventsManager, which
 * Awake subscribes to after publishing the Instance singleton. Start loads Features and builds one
 * selection-grid cell per feature, so the grid child index and the feature id match for
 * SelectPlane and OnUnlockFeature. During a run, score, elapsed play time and fever count live in
 * static fields that InitGame resets and that the static getters expose to other code. Game over
 * either records the base-mode results or shows the challenge panel, then picks between a rate
 * box, an interstitial ad or simply re-enabling menu input. A rewarded-video offer slows the game
 * and, when an ad can be shown, runs a countdown that ends the run unless the player watches it to
 * a reward.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using DG.Tweening.Core;

    public class UIManager : MonoBehaviour
    {
        /// <summary>
        /// Assigned in Awake without a check, so if two instances exist the later Awake wins.
        /// </summary>
        public static UIManager Instance = null;
        public Animator menu_Animator;
        public GameObject panel_gameoverBase;
        public GameObject panel_gameoverChallenge;
        public Text ingame_Score;
        public Color ingame_ScoreColorNormal;
        public Color ingame_ScoreColorFever;
        public RectTransform ingamePanel;
        public TextMeshProUGUI gameOver_Score;
        public TextMeshProUGUI gameOver_BestScore;
        public static float ads_BannerHeight;
        public GameObject itemGridPrefab;
        public GameObject selectionIcon;
        public GameObject selectionGrid;
        private List<GameObject> scoreEventList = new List<GameObject>();
        private List<Sequence> scoreSequenceList = new List<Sequence>();
        /// <summary>
        /// Static so GetScore works without an instance; only OnAddPoints in Base gameplay raises
        /// it, so challenge runs end with 0.
        /// </summary>
        private static int score = 0;
        public GameObject scoreAddPointParent, scoreAddPointPrefab;
        public GameObject scoreEventParent, scoreEventTextPrefab;
        public Text ingame_Coins;
        /// <summary>
        /// Seconds of scaled play time, added in Update only while gameMod is InGame; during the
        /// 0.05 time scale of a rewarded offer it grows 20 times slower than real time.
        /// </summary>
        private static float timeLevel = 0;
        /// <summary>
        /// Counted in every gameplay mode, though only Base runs feed it into feature unlocks.
        /// </summary>
        private static int feverModCount = 0;
        public GameObject rewardVideo;
        public Button rewardVideoButton;
        /// <summary>
        /// Shared "new" markers: shown when any feature is new or gets unlocked, hidden again by
        /// OpenSkinPanel.
        /// </summary>
        public GameObject[] newItemEvent;
        public GameObject newUIPrefab;
        public GameObject unlockedFeaturePanel;
        /// <summary>
        /// Always the most recently queued unlock banner; OnUnlockFeature reads its remaining time
        /// to chain the next one.
        /// </summary>
        Sequence unlockFeatureSequence;
        public GameObject planeSelection_Panel;
        public GameObject unlockedWith_Panel;
        public Image unlockedWith_Icon;
        public Text unlockedWith_Condition;
        public TextMeshProUGUI unlockedWith_NextLevel;
        public Slider unlockedWith_NextLevelSlider;
        public Sprite s_noAds_active, s_noAds_unactive;
        public Image img_noAds;
        public Sprite s_vibe_active, s_vibe_unactive;
        public Image img_vibe;
        public GameObject rvWarning;
        public TextMeshProUGUI[] challenge_totalCoins;
        public TextMeshProUGUI challenge_actualCoins, challenge_addedCoins, challenge_newLevel;
        public Image[] challengeSuccessIcon;
        public Sprite[] challengeIconList;
        public RectTransform[] menuButtonList;
        public RectTransform optionButtons;
        private static TweenCallback hr;
        void Awake()
        {
            Instance = this;
            // The first two arguments turn on recycling by default and safe mode, which is why the
            // sequence below has to opt out of recycling explicitly.
            DOTween.Init(true, true);
            // Starting with an empty sequence means OnUnlockFeature can call IsActive without a
            // null check. Kept out of recycling, so the reference never stands for another tween.
            unlockFeatureSequence = DOTween.Sequence().SetRecyclable(false);

            // Subscribing in Awake, before any Start runs, lets events raised from other objects'
            // Start methods already reach these handlers.
            EventsManager.OnShowMainMenu += OnShowMainMenu;
            EventsManager.OnStartGame += OnStartGame;
            EventsManager.OnRetryGame += OnRetryGame;
            EventsManager.OnGameOver += OnGameOver;
            EventsManager.OnChallengeSucceeded += OnChallengeSucceeded;
            EventsManager.OnFeverMod += OnFeverMod;
            EventsManager.OnEndFeverMod += OnEndFeverMod;
            EventsManager.OnUnlockFeature += OnUnlockFeature;
            EventsManager.OnAddPoints += OnAddPoints;
            EventsManager.OnAddCoin += OnAddCoin;
            EventsManager.OnProposeRewardedVideo += OnProposeRewardedVideo;
            EventsManager.OnProposeRewardedVideoDone += OnProposeRewardedVideoDone;
            EventsManager.OnRefreshCoins += OnRefreshCoins;
        }

        void Start()
        {
            // Loaded first because the grid built below, and SelectPlane, read feature data.
            Features.Load();
            // Markers start hidden; the loop turns them on if any unlocked feature is still
            // flagged new.
            foreach (GameObject item in newItemEvent)
            {
                item.gameObject.SetActive(false);
            }
            for (int i = 0; i < Features.GetFeatureLenght(); i++)
            {
                Features.Feature f = Features.GetFeature(i);
                GameObject g = Instantiate(itemGridPrefab);
                g.transform.SetParent(selectionGrid.transform);
                // SetParent keeps the world scale by default, so the local scale is reset to match
                // the grid's own sizing.
                g.transform.localScale = Vector3.one;

                g.GetComponent<Image>().sprite = f.icon;
                // Locked features get their icon at 10% alpha; OnUnlockFeature sets the color back
                // to white when one unlocks.
                if (!f.unlocked)
                    g.GetComponent<Image>().color = new Color(1, 1, 1, 0.1f);
                else if (f.isNew)
                {
                    foreach (GameObject item in newItemEvent)
                    {
                        item.gameObject.SetActive(true);
                    }
                    GameObject newi = Instantiate(newUIPrefab);
                    newi.transform.SetParent(g.transform);
                    // The badge sits 70 units right and up from its anchor inside the cell, the
                    // same spot OnUnlockFeature uses.
                    newi.GetComponent<RectTransform>().anchoredPosition = Vector2.one * 70;
                    newi.transform.localScale = Vector3.one;
                }
                // A fresh copy per iteration: the lambda captures the variable, and capturing i
                // would leave every button calling SelectPlane with the loop's final value.
                int j = i;
                // GetChild(i) is the cell just created only while the grid had no children before
                // Start, the same index mapping the rest of the class relies on.
                selectionGrid.transform.GetChild(i).GetComponent<Button>().onClick.AddListener(() => { SelectPlane(j); });
            }
            // forceInstantiate is needed because the stored player id is already the selected one;
            // without it SelectPlane would only close the selection panel instead of applying the
            // plane and placing the selection icon.
            SelectPlane(Features.GetPlayerId(), true);
            Features.CheckDaysFeatureUnlocked();
            rewardVideo.SetActive(false);
            RefreshButtons();
        }
        private void CrossPromoInit(float yPos)
        {
            foreach (RectTransform rt in menuButtonList)
            {
                rt.anchoredPosition = new Vector2(Screen.width / 2 / menu_Animator.GetComponent<RectTransform>().localScale.x, yPos + 150 / menu_Animator.GetComponent<RectTransform>().localScale.x);
            }
            optionButtons.anchoredPosition = new Vector2(-90, yPos + 150 / menu_Animator.GetComponent<RectTransform>().localScale.x);
        }

        void Update()
        {
            // Time.deltaTime is scaled, so slow motion slows this timer and a zero time scale
            // stops it.
            if (GameManager.gameMod == GameManager.GameMod.InGame)
                timeLevel += Time.deltaTime;
        }

        public void Vibrations()
        {
            // Runs after the setting change, so StrongVibration, which checks the setting, buzzes
            // only if vibrations are now enabled, and RefreshButtons then shows the new state.
            Features.SetVibrations();
            VibrationManager.StrongVibration();
            RefreshButtons();
        }

        public void RefreshButtons()
        {
            // Premium players see s_noAds_unactive and everyone else s_noAds_active.
            img_noAds.sprite = (VoodooSauce.IsPremium()) ? s_noAds_unactive : s_noAds_active;
            img_vibe.sprite = (Features.GetVibrations()) ? s_vibe_active : s_vibe_unactive;
        }

        public static int GetScore()
        {
            return score;
        }

        public static float GetTimeLevel()
        {
            return timeLevel;
        }

        public static int GetFeverModCount()
        {
            return feverModCount;
        }

        /// <summary>
        /// Changes only the label, not the static score, so the next OnAddPoints overwrites it with
        /// the counted value.
        /// </summary>
        public void SetScore(string _score)
        {
            ingame_Score.text = _score;
        }

        private void OnAddPoints(EventsManager.AddPointType addPointType, int points, Vector3 position)
        {
            // Challenge modes ignore points entirely. In Base, a score of 40 plus 10 points shows
            // 50 and checks score-type unlocks against 50.
            if (GameManager.gamePlay != GameManager.GamePlay.Base) return;
            score += points;
            ingame_Score.text = score.ToString();

            Features.CheckUnlockFeature(score, Features.FeatureType.Score);
        }

        private void OnFeverMod()
        {
            ingame_Score.color = ingame_ScoreColorFever;
            // Counted before the unlock check, so the first fever checks Fever-type unlocks with
            // 1; the animator flag stays set until OnEndFeverMod clears it.
            feverModCount++;
            if (GameManager.gamePlay == GameManager.GamePlay.Base)
                Features.CheckUnlockFeature(feverModCount, Features.FeatureType.Fever);
            menu_Animator.SetBool("ActiveFeverMod", true);
        }

        private void OnAddCoin(int addCoins)
        {
            // The total is saved through Features first and the label then reads it back.
            Features.AddCoins(addCoins);
            ingame_Coins.text = Features.GetCoins().ToString();
        }
        private void OnEndFeverMod()
        {
            ingame_Score.color = ingame_ScoreColorNormal;
            menu_Animator.SetBool("ActiveFeverMod", false);
        }
        private void OnShowMainMenu()
        {
            menu_Animator.SetTrigger("ShowMainMenu");
        }
        private void OnStartGame()
        {
            // Clears the challenge-panel flag so the menu leaves that panel before the start
            // trigger fires.
            menu_Animator.SetBool("ShowChallenges", false);
            menu_Animator.SetTrigger("StartGame");
            if (GameManager.gamePlay != GameManager.GamePlay.Base)
            {
                foreach (Image i in challengeSuccessIcon)
                {
                    // Every success icon gets the sprite at the gameplay enum value minus one, so
                    // value 1 uses the first sprite; Base skips this and keeps whatever icons are
                    // set.
                    i.sprite = challengeIconList[(int)(GameManager.gamePlay - 1)];
                }
            }
            
            InitGame();
        }
        private void OnRetryGame()
        {
            // Unlike OnStartGame, it leaves the challenge flag and success icons as the last start
            // set them.
            menu_Animator.SetTrigger("StartGame");
            InitGame();
        }

        private void OnProposeRewardedVideo()
        {
            Debug.Log("OnProposeRewardedVideo");
            // With no ad ready, or once rewardedvideo is above zero, the panel shows with an
            // empty, disabled button, animator layer 3 off and no countdown.
            if (!VoodooSauce.IsRewardedVideoAvailable() || EventsManager.rewardedvideo > 0)
            {
                rewardVideo.SetActive(true);
                rewardVideo.transform.GetChild(0).transform.GetChild(0).GetComponent<Image>().fillAmount = 0;
                rewardVideoButton.interactable = false;
                menu_Animator.SetLayerWeight(3, 0);
            }
            else
            {
                rewardVideo.SetActive(true);
                rewardVideo.transform.GetChild(0).transform.GetChild(0).GetComponent<Image>().fillAmount = 0;
                // The fill runs from 0 to 1 over 5 seconds; SetUpdate(true) makes it ignore the
                // time scale, so those are 5 real seconds despite the slow motion set below, and
                // finishing calls HideRewardedVideo to end the run.
                rewardVideo.transform.GetChild(0).transform.GetChild(0).GetComponent<Image>().DOFillAmount(1, 5).SetEase(Ease.Linear).SetUpdate(true).OnComplete(() =>
                {
                    HideRewardedVideo();
                });
                rewardVideoButton.interactable = true;
                menu_Animator.SetLayerWeight(3, 1);
            }

            // The game runs at one twentieth speed while the offer is up;
            // OnProposeRewardedVideoDone or InitGame sets it back to 1.
            Time.timeScale = 0.05f;
        }
        private void OnProposeRewardedVideoDone()
        {
            Debug.Log("OnProposeRewardedVideoDone");
            Time.timeScale = 1;
            rewardVideo.SetActive(false);
        }

        public void ShowRewardedVideo()
        {
            Debug.Log("ShowRewardedVideo");
            // Killing the countdown before the ad opens keeps its OnComplete from ending the run
            // while the ad plays, since DOKill without completing skips the callback.
            rewardVideo.transform.GetChild(0).transform.GetChild(0).GetComponent<Image>().DOKill();
            VoodooSauce.ShowRewardedVideo(OnRewardedVideoCallBack);
            rewardVideo.SetActive(false);
        }
        public void HideRewardedVideo()
        {
            Debug.Log("HideRewardedVideo");
            // Also stops the countdown when reached from a refused ad; the done event restores the
            // time scale and hides the panel before GameOver brings up the game-over screen.
            rewardVideo.transform.GetChild(0).transform.GetChild(0).GetComponent<Image>().DOKill();
            EventsManager.OnProposeRewardedVideoDone();
            EventsManager.GameOver();
            SoundManager.PlaySoundFX("BUTTON SHORT", 1f);
        }

        public void ShowHideOptions()
        {
            menu_Animator.SetTrigger("showhideOptionPanel");
        }

        private void OnRewardedVideoCallBack(bool rewarded)
        {
            Debug.Log("OnRewardedVideoCallBack " + rewarded);
            // A reward raises OnInvisible and OnDestroyAllMissiles and lets the run go on;
            // anything else ends the run just as the countdown running out would.
            if (rewarded)
            {
                EventsManager.OnProposeRewardedVideoDone();
                EventsManager.OnInvisible();
                EventsManager.OnDestroyAllMissiles();
            } else HideRewardedVideo();
        }

        private void OnGameOver()
        {
            menu_Animator.SetTrigger("ShowGameOver");

            // Only Base runs store best score and time and check time-based unlocks.
            if (GameManager.gamePlay == GameManager.GamePlay.Base)
            {
                panel_gameoverBase.SetActive(true);
                panel_gameoverChallenge.SetActive(false);
                Features.SetBestScore(score);
                Features.SetBestTimeRow(timeLevel);
                // Time unlocks compare whole seconds, so 12.8 s counts as 12.
                Features.CheckUnlockFeature(Mathf.FloorToInt(timeLevel), Features.FeatureType.Time);
                gameOver_Score.text = score.ToString("0");
                // Read after SetBestScore has been given this run's score.
                gameOver_BestScore.text = Features.GetSpecificScore(Features.FeatureType.Score).ToString("0");
            }
            else
            {
                panel_gameoverBase.SetActive(false);
                panel_gameoverChallenge.SetActive(true);
            }

            // The three branches are exclusive: a rate box, an ad for non-premium players, or menu
            // input re-enabled at once.
            if (PaperPlaneTools.RateBox.Instance.CheckConditionsAreMet())
            {
                Sequence s = DOTween.Sequence();
                // The rate box appears 2 seconds after game over, and menu input is re-enabled
                // when it shows.
                s.AppendInterval(2f).AppendCallback(() =>
                {
                    PaperPlaneTools.RateBox.Instance.Show(TextManager.GetText("RateBoxTitle"), TextManager.GetText("RateBoxMessage"), TextManager.GetText("RateBoxButtonTitle"), TextManager.GetText("RateBoxPostPone"));
                    menu_Animator.GetComponent<CanvasGroup>().interactable = true;
                });
            }
            else if (!VoodooSauce.IsPremium())
            {
                // When no rewarded video was used, menu input is locked, the interstitial follows
                // after 2 seconds, and OnRewardedInterstitialCallBack unlocks input; otherwise the
                // interstitial is requested at once.
                if (EventsManager.rewardedvideo == 0)
                {
                    DOTween.Sequence().AppendCallback(() =>
                    {
                        menu_Animator.GetComponent<CanvasGroup>().interactable = false;
                    }).
                    AppendInterval(2f).
                    AppendCallback(() =>
                    {
                        VoodooSauce.ShowInterstitial(OnRewardedInterstitialCallBack);
                    });

                }
                else
                {
                    VoodooSauce.ShowInterstitial(OnRewardedInterstitialCallBack);
                }
            }
            else
            {
                menu_Animator.GetComponent<CanvasGroup>().interactable = true;
            }
        }

        private void OnChallengeSucceeded()
        {
            menu_Animator.SetTrigger("ShowChallengeSucceded");
            // Level, reward and coin total are read before AddCoins and SetChallengeLevel change
            // them, and the tweens below animate these snapshots.
            int actualChallengeLevel = Features.GetChallengeLevel(GameManager.gamePlay);
            int addCoins = Features.GetCoinsChallenge(actualChallengeLevel);
            int actualCoins = Features.GetCoins();

            challenge_actualCoins.text = actualCoins.ToString();
            challenge_addedCoins.text = "+" + addCoins.ToString();
            challenge_newLevel.text = (actualChallengeLevel + 1).ToString();
            print("challenge completed");
            DOTween.Sequence().AppendInterval(2f).AppendCallback(() =>
            {
                // After a 2 second wait, both labels count over 2 seconds: with 100 coins and a
                // reward of 30, at the halfway point they show 115 and +15, ending at 130 and +0.
                DOTween.To(
                                    value => { challenge_actualCoins.text = Mathf.RoundToInt(Mathf.Lerp(actualCoins, actualCoins + addCoins, value)).ToString(); },
                                    0, 1, 2f).SetEase(Ease.Linear);
                DOTween.To(
                                    value => { challenge_addedCoins.text = "+" + Mathf.RoundToInt(Mathf.Lerp(addCoins, 0, value)).ToString(); },
                                    0, 1, 2f).SetEase(Ease.Linear);
            }).OnComplete(() =>
            {
            });

            // The coins and level are saved immediately; the tweens above only animate the labels.
            Features.AddCoins(addCoins);
            Features.SetChallengeLevel(GameManager.gamePlay);
        }

        void OnRefreshCoins() {
            // Every challenge coin label gets the same current total.
            foreach (TextMeshProUGUI tmesh in challenge_totalCoins) {
                tmesh.text = Features.GetCoins().ToString();
            }
        }

        public void OnRewardedInterstitialCallBack()
        {
            // Called back by ShowInterstitial; it hands over to the cross promotion and unlocks
            // the menu input locked during game over.
            CrossPromoManager.Instance.ShowCrossPromo();
            menu_Animator.GetComponent<CanvasGroup>().interactable = true;
        }

        private void InitGame()
        {
            // Per-run statics are reset here for both a new start and a retry.
            score = 0;
            ingame_Score.text = score.ToString();
            ingame_Coins.text = Features.GetCoins().ToString();
            timeLevel = 0;
            feverModCount = 0;
            // Undoes any slow motion left from a rewarded offer.
            Time.timeScale = 1;
        }

        private void OnUnlockFeature(int id)
        {
            // id is both the feature index and the grid child index, as built in Start.
            foreach (GameObject item in newItemEvent)
            {
                item.gameObject.SetActive(true);
            }
            GameObject go = Instantiate(newUIPrefab);
            go.transform.SetParent(selectionGrid.transform.GetChild(id).transform);
            go.transform.localScale = Vector3.one;
            go.GetComponent<RectTransform>().anchoredPosition = Vector2.one * 70;
            // White restores full opacity to the icon that Start dimmed to 10% while locked.
            selectionGrid.transform.GetChild(id).GetComponent<Image>().color = Color.white; 

            // A started sequence takes no more parts, so each unlock gets its own, which waits
            // for the banners still queued. Each takes 4 s: slide to -70 over 1 s, hold 2 s,
            // slide back to 70 over 1 s.
            float queued = unlockFeatureSequence.IsActive() ? unlockFeatureSequence.Duration() - unlockFeatureSequence.Elapsed() : 0;
            unlockFeatureSequence = DOTween.Sequence().SetRecyclable(false).AppendInterval(queued);
            unlockFeatureSequence.
                AppendCallback(() =>
                {
                    // The icon is set when this banner starts playing, not when it is queued, so
                    // an earlier banner still on screen keeps its own icon.
                    unlockedFeaturePanel.transform.GetChild(0).GetComponent<Image>().sprite = Features.GetFeature(id).icon;
                }).
                Append(unlockedFeaturePanel.GetComponent<RectTransform>().DOAnchorPosY(-70, 1)).
                AppendInterval(2).
                Append(unlockedFeaturePanel.GetComponent<RectTransform>().DOAnchorPosY(70, 1));
        }

        public void OpenSkinPanel()
        {
            // Opening the skin panel hides the shared "new" markers; badges on individual cells
            // stay until SelectPlane removes them.
            foreach (GameObject item in newItemEvent)
            {
                item.gameObject.SetActive(false);
            }
        }

        public void OpenChallengePanel(bool active)
        {
            menu_Animator.SetBool("ShowChallenges", active);
        }

        public void SelectPlane(int id, bool forceInstantiate = false)
        {
            // Locked planes only open the unlock panel: with progress 30 toward 50 it shows
            // "30/50" and the slider at 0.6, the float cast keeping the division from truncating
            // to 0.
            if (!Features.UnlockedFeature(id))
            {
                Features.Feature f = Features.GetFeature(id);
                unlockedWith_Icon.sprite = f.icon;
                unlockedWith_Condition.text = f.name;
                unlockedWith_NextLevel.text = Features.GetSpecificScore(f.featureType) + "/" + f.scoreToUnlock;
                unlockedWith_NextLevelSlider.value = (float)Features.GetSpecificScore(f.featureType) / f.scoreToUnlock;
                unlockedWith_Panel.SetActive(true);
                return;
            }
            else
                if (id == Features.GetPlayerId() && !forceInstantiate) {
                // Tapping the plane already in use just closes the selection panel.
                planeSelection_Panel.SetActive(false);
                return;
            }
            Features.SelectPlayer(id);
            GameManager.Instance.ChangePlane();
            selectionIcon.transform.SetParent(selectionGrid.transform.GetChild(id).transform);
            // As first sibling the selection icon becomes child 0, so a new badge added earlier
            // now sits at index 1.
            selectionIcon.transform.SetAsFirstSibling();
            selectionIcon.GetComponent<RectTransform>().anchoredPosition = Vector2.up * 90;
            // A second child here means the cell still has its new badge, which is removed on the
            // first selection.
            if (selectionGrid.transform.GetChild(id).transform.childCount > 1)
                Destroy(selectionGrid.transform.GetChild(id).transform.GetChild(1).gameObject);
            // Raised last, after the plane and selection icon are updated.
            EventsManager.OnSelectPlane();
        }
    }
