/*
 * Shows one challenge's current level and coin reward on a menu, refreshes both whenever the main
 * menu is shown, and starts that challenge through the game manager when StartChallenge is called.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UIChallengeMenu : MonoBehaviour
{
	public GameManager.GamePlay challenge;
    private int challengeLevel;

    public TextMeshProUGUI levelChallenge;
    public TextMeshProUGUI addCoins;

    private void Start()
    {
        RefreshUI();
        // Later main-menu displays call RefreshUI again, so a level reached during play appears on
        // return.
        EventsManager.OnShowMainMenu +=  RefreshUI;
    }

    void RefreshUI()
    {
        // The level is read again on each refresh rather than cached, so the reward text always
        // matches it.
        challengeLevel = Features.GetChallengeLevel(challenge);

        levelChallenge.text = challengeLevel.ToString();
        // The coin reward is derived from the level and shown with a leading plus sign.
        addCoins.text = "+" + Features.GetCoinsChallenge(challengeLevel);

        switch(challenge)
        {
            case GameManager.GamePlay.DestroyZeppelins:
                break;
            case GameManager.GamePlay.FeverCount:
                break;
            case GameManager.GamePlay.Missile:
                break;
            case GameManager.GamePlay.MissilesWaves:
                break;
            case GameManager.GamePlay.PlaneIO:
                break;
            case GameManager.GamePlay.Runner:
                break;
            case GameManager.GamePlay.TimeTrial:
                break;
        }
    }

    public void StartChallenge()
    {
        // Starts the challenge mode set on this menu.
        GameManager.Instance.StartGame(challenge);
    }
}
