/*
 * Drives an upgrade shop panel and the automatic weapons those upgrades give the player. The
 * subscriptions in Awake show the panel and stop the weapons on game over, and hide the panel and
 * restart the weapons on start or retry. Each of the four upgrade kinds has a level read from
 * Features. GetIncrementalCurve turns that level into a gameplay value, and
 * GetNextIncrementalPrice turns it into a cost. buttonActive selects the kind that the panel text,
 * buy button and BuyIncrementalLevel act on.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

public class IncrementalShop : MonoBehaviour
{
    //INCREMENTAL
    public enum IncrementalElement
    {
        Bullets = 0,
        Missiles = 1,
        Drones = 2,
        OfflineRevenus = 3
    }
    public GameObject incrementalPanel;
    public Text title;
    public Text description;
    public Button[] buttons;
    /// <summary>
    /// Index of the selected upgrade kind. It is cast to IncrementalElement, so values 0 to 3 match
    /// the enum and also index buttons.
    /// </summary>
    int buttonActive = 0;
    public Image buyIncrementalImg;
    public Sprite s_buyIncrementalOk;
    public Sprite s_buyIncrementalNotOk;
    public Text buyIncrementalPrice;
    public Text text_incrementalTotalCoin;

    DG.Tweening.Sequence tw_incremental_bullets;
    DG.Tweening.Sequence tw_incremental_missiles;

    public GameObject bulletPrefab;
    public GameObject missilePrefab;
    public GameObject dronePrefab;

    private void Awake()
    {
        EventsManager.OnShowMainMenu += Refresh;
        EventsManager.OnGameOver +=Refresh;
        //INCREMENTAL
        EventsManager.OnStartGame += HideIncrementalPanel;
        EventsManager.OnRetryGame += HideIncrementalPanel;
        EventsManager.OnGameOver += ShowIncrementalPanel;
        EventsManager.OnStartGame += StartProcessGameplay;
        EventsManager.OnRetryGame += StartProcessGameplay;
        EventsManager.OnGameOver += StopProcessGameplay;
        Refreshbuttons(0);
    }
    private void OnDestroy()
    {
        EventsManager.OnShowMainMenu -= Refresh;
        EventsManager.OnGameOver -= Refresh;
        //INCREMENTAL
        EventsManager.OnStartGame -= HideIncrementalPanel;
        EventsManager.OnRetryGame -= HideIncrementalPanel;
        EventsManager.OnGameOver -= ShowIncrementalPanel;
        EventsManager.OnStartGame -= StartProcessGameplay;
        EventsManager.OnRetryGame -= StartProcessGameplay;
        EventsManager.OnGameOver -= StopProcessGameplay;
    }

    private void Start()
    {
        HideIncrementalPanel();
        Destroy(this);
        Refresh();
    }

    #region PROCESS_GAMEPLAY
    void StartProcessGameplay()
    {
        // Kills any running sequences first, so a retry does not leave a second set of spawn loops
        // running; drones spawned earlier are not removed.
        StopProcessGameplay();

        tw_incremental_bullets = TweenerBullets();
        tw_incremental_missiles = TweenerMissile();
        SpawnDrones();
    }



    DG.Tweening.Sequence TweenerBullets()
    {
        var nbBullets = Mathf.RoundToInt(GetIncrementalCurve(IncrementalElement.Bullets));
        DG.Tweening.Sequence tw = DG.Tweening.DOTween.Sequence();
        for (int i = 0; i < nbBullets; i++)
        {
            // Each spawn is followed by a gap of 1/n seconds, so one pass of the looped sequence
            // lasts one second: level 3 gives 6 bullets per second. At level 0 nothing is appended
            // and no bullets spawn.
            tw.AppendCallback(() => { SpawnBullet(); }).AppendInterval(1f / nbBullets);
        }
        tw.SetLoops(-1);
        return tw;
    }

    DG.Tweening.Sequence TweenerMissile()
    {
        // Here the curve value is the number of seconds between missile launches.
        var delay = GetIncrementalCurve(IncrementalElement.Missiles);

        DG.Tweening.Sequence tw = DG.Tweening.DOTween.Sequence();
        tw.AppendCallback(()=> { SpawnMissile(); }).AppendInterval(delay).SetLoops(-1);
        return tw;
    }

    void StopProcessGameplay()
    {
        if (tw_incremental_bullets != null)
            tw_incremental_bullets.Kill();
        if (tw_incremental_missiles != null)
            tw_incremental_missiles.Kill();
    }
    #endregion

    #region INCREMENTAL

    void ShowIncrementalPanel()
    {
        incrementalPanel.SetActive(true);
    }

    void HideIncrementalPanel()
    {
        incrementalPanel.SetActive(false);
    }

    void Refresh()
    {
        Refreshbuttons(buttonActive);
    }

    public void Refreshbuttons(int active)
    {
        buttonActive = active;

        // Every button except the active one is greyed; the active one is set to white inside
        // RefreshIncrementalMenu.
        for (int i = 0; i < buttons.Length; i++)
        {
            if (i == buttonActive)
            {
                RefreshIncrementalMenu(i);
            }
            else
            {
                buttons[i].GetComponent<Image>().color = new Color(0.7f,0.7f,0.7f,1f);
            }
        }
    }

    void RefreshIncrementalMenu(int id)
    {
        buttonActive = id;

        int level = Features.GetIncrementalLevel(id);
        buttons[id].GetComponent<Image>().color = Color.white;
        title.text = TextManager.GetText("IncrementalTitle" + id) + " lvl "+level;
        // The description places the current curve value between two localized fragments keyed by
        // the kind's index.
        description.text = TextManager.GetText("IncrementalDescriptionFirst" + id) + GetIncrementalCurve((IncrementalElement)buttonActive) + TextManager.GetText("IncrementalDescriptionLast" + id);

        text_incrementalTotalCoin.text = Features.GetCoins().ToString();

        // BUY
        int coin = Features.GetCoins();
        int price = GetNextIncrementalPrice((IncrementalElement)(id));
        // Only the button sprite depends on affordability; the price text is written in both
        // branches.
        if(coin < price)
        {
            buyIncrementalImg.sprite = s_buyIncrementalNotOk;
            buyIncrementalPrice.text = price.ToString();
        }
        else
        {
            buyIncrementalImg.sprite = s_buyIncrementalOk;
            buyIncrementalPrice.text = price.ToString();
        }
    }


    float GetIncrementalCurve(IncrementalElement _incrementalElement)
    {
        int nbLevel = Features.GetIncrementalLevel((int)_incrementalElement);

        switch (_incrementalElement)
        {
            case IncrementalElement.Bullets:
                return nbLevel * 2;
            case IncrementalElement.Missiles:
                // Falls from 20/6+0.8 ≈ 4.13 seconds at level 0 to about 3.39 at level 5, and
                // approaches 0.8 as the level grows.
                return 20f / (5f + Mathf.Exp(nbLevel / 5f)) + .8f;
            case IncrementalElement.Drones:
                return nbLevel;
            case IncrementalElement.OfflineRevenus:
                return nbLevel * 10;

            default:
                return nbLevel;
        }
    }

    int GetNextIncrementalPrice(IncrementalElement _incrementalElement)
    {
        int nbLevel = Features.GetIncrementalLevel((int)_incrementalElement);
        switch (_incrementalElement)
        {
            case IncrementalElement.Bullets:
                // Price grows linearly with level, so level 0 of every kind costs 0 coins; bullets
                // cost 2 per level and offline revenue 10.
                return nbLevel * 2;
            case IncrementalElement.Missiles:
                return nbLevel;
            case IncrementalElement.Drones:
                return nbLevel;
            case IncrementalElement.OfflineRevenus:
                return nbLevel * 10;

            default:
                return nbLevel;
        }
    }

    public void BuyIncrementalLevel()
    {
        int coin = Features.GetCoins();
        int price = GetNextIncrementalPrice((IncrementalElement)(buttonActive));
        // Returns silently when coins fall short, using the same test that picks the greyed buy
        // sprite.
        if (coin < price)
            return;

        print("Buy");

        Features.BuyIncrementalLevel(buttonActive, price);

        // Redraws the panel so the level, description and price show the new values.
        RefreshIncrementalMenu(buttonActive);
    }

    void SpawnBullet()
    {
        var bullet = Instantiate(bulletPrefab, Player.Instance.transform.position, Player.Instance.transform.rotation);
        // Each bullet is removed two seconds after spawning.
        Destroy(bullet, 2f);
    }

    void SpawnMissile()
    {
        float minDist = Mathf.Infinity;
        Transform missile = null;

        // Picks the listed missile nearest to the player; with an empty list no missile is
        // launched.
        foreach (var M in GamePlayManager.Instance.listMissiles)
        {
            float dist = Vector3.Distance(M.transform.position, Player.Instance.transform.position);
            if(minDist > dist)
            {
                minDist = dist;
                missile = M.transform;
            }
        }

        if (missile == null)
            return;

        // The launched missile is turned 180 degrees from the player's rotation and handed the
        // nearest missile as its target, which in Missile stops it from reacting to player and
        // missile hits.
        var M_Bullet = Instantiate(missilePrefab, Player.Instance.transform.position, Player.Instance.transform.rotation * Quaternion.Euler(0, 0, 180));
        M_Bullet.GetComponent<Missile>().SetTarget(missile);
    }

    void SpawnDrones()
    {
        // Drones are spawned once per game start, one per level, and are not tied to the sequences
        // that StopProcessGameplay kills.
        var nbDrones = Mathf.RoundToInt(GetIncrementalCurve(IncrementalElement.Drones));

        for (int i = 0; i < nbDrones; i++)
        {
            Instantiate(dronePrefab, Player.Instance.transform.position, Quaternion.identity);
        }
    }
    #endregion
    //INCREMENTAL END

}
