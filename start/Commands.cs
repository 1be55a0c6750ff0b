/*
 * Drives the game from typed commands read from standard input. Main boots, then echoes each line
 * with a "> " prefix and hands it to Execute until input ends or "quit" arrives. Execute maps each
 * verb to a run of frames on Host, a touch through Input, a button press or a printed dump of the
 * screen. A press is refused when the button is missing, when OnScreen finds it outside the menu
 * animator's current screen, or when Click itself returns false. OnScreen, Shown and Show all read
 * UIManager.Instance and its animator's lastTrigger and bools, so they need the game scene's UI to
 * be built.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The start: builds the scenes on the engine stand-in, loads scene 0 as the device would, then
/// runs frames and reads typed commands, one a line.
/// </summary>
public static class Commands
{
    public static void Main()
    {
        Boot();
        string line;
        // ReadLine returns null at end of input, so the loop also stops when a piped script runs
        // out, not only on quit.
        while ((line = Console.ReadLine()) != null)
        {
            // The echo puts each command in the transcript ahead of whatever Execute prints for
            // it.
            Console.WriteLine("> " + line);
            if (!Execute(line, Console.Out))
                break;
        }
    }

    /// <summary>Registers the scenes, loads the preload scene and runs the first second.</summary>
    public static void Boot()
    {
        Scenes.Register();
        // Scenes.Register runs first so that indices 0 and 1 have builders by the time a scene is
        // loaded.
        Host.LoadScene(0);
        Host.Run(1);
    }

    /// <summary>Runs one command; false once the player quits.</summary>
    public static bool Execute(string line, TextWriter output)
    {
        // RemoveEmptyEntries drops the empty words that repeated spaces would produce; a blank
        // line leaves no words and is ignored.
        string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
            return true;

        // The words after the verb are rejoined with single spaces to form a button name, e.g.
        // "press   NoThanks" gives "NoThanks".
        string rest = string.Join(" ", words.Skip(1));
        switch (words[0])
        {
            case "quit":
                return false;
            case "wait":
                // Number yields 0 for a missing or unreadable argument, so a bare "wait" runs no
                // time.
                Host.Run(Number(words, 1));
                break;
            case "touch":
                Input.Touch(Number(words, 1), Number(words, 2));
                break;
            case "move":
                Input.Move(Number(words, 1), Number(words, 2));
                break;
            case "release":
                Input.Release();
                break;
            case "press":
                // Each check runs only if the one before it passed, and prints the first reason
                // the press failed.
                Button button = FindButton(rest);
                if (button == null)
                    output.WriteLine("no button named " + rest);
                else if (!OnScreen(button, rest))
                    output.WriteLine(rest + " is not on the screen now");
                else if (!button.Click())
                    output.WriteLine(rest + " cannot be pressed now");
                break;
            case "show":
                Show(output);
                break;
            default:
                output.WriteLine("unknown command: " + words[0] + " (wait S, press NAME, touch X Y, move X Y, release, show, quit)");
                break;
        }
        return true;
    }

    /// <summary>
    /// The invariant culture makes "0.5" parse the same on any system locale; a missing index or
    /// failed parse gives 0.
    /// </summary>
    static float Number(string[] words, int index) =>
        words.Length > index && float.TryParse(words[index], NumberStyles.Float, CultureInfo.InvariantCulture, out float value) ? value : 0;

    // The plane grid's items are named Plane0, Plane1... by their place in the grid.
    static string ButtonName(Button button) =>
        button.transform.parent != null && button.transform.parent.name == "SelectionGrid"
            ? "Plane" + button.transform.GetSiblingIndex() : button.gameObject.name;

    // Which screen of the menu's animator shows a button: Retry and Home on the game over and
    // challenge screens, the offer's buttons on their panel, the rest on the main menu, those of a
    // panel only while it is shown.
    static bool OnScreen(Button button, string name)
    {
        string state = UIManager.Instance.menu_Animator.lastTrigger;
        if (name == "Retry")
            return state == "ShowGameOver";
        if (name == "Home")
            return state == "ShowGameOver" || state == "ShowChallengeSucceded";
        // The pattern match fails when Panel returns null, so buttons sitting directly on the
        // canvas skip this check.
        if (Panel(button.transform) is Transform panel && !Shown(panel.gameObject))
            return false;
        // WatchVideo and NoThanks need only their panel to be shown, whatever the animator state.
        return name == "WatchVideo" || name == "NoThanks" || state == null || state == "ShowMainMenu" || state == "showhideOptionPanel";
    }

    // Whether the animator shows this panel: the game over panels on the game over screen, the
    // challenge cards while ShowChallenges is on, the option buttons while their panel is open.
    static bool Shown(GameObject panel)
    {
        UIManager ui = UIManager.Instance;
        Animator menu = ui.menu_Animator;
        if (panel == ui.panel_gameoverBase || panel == ui.panel_gameoverChallenge)
            return panel.activeInHierarchy && menu.lastTrigger == "ShowGameOver";
        // GetValueOrDefault gives false while ShowChallenges has never been set, so the cards
        // start hidden.
        if (panel.name == "ChallengesPanel")
            return menu.bools.GetValueOrDefault("ShowChallenges");
        // Any other panel counts when active; the option buttons also need showhideOptionPanel to
        // be the last trigger.
        return panel.activeInHierarchy && (panel.transform != ui.optionButtons || menu.lastTrigger == "showhideOptionPanel");
    }

    /// <summary>
    /// Objects are searched in Host.Objects order, so when two buttons share a name the first one
    /// wins.
    /// </summary>
    public static Button FindButton(string name) =>
        Host.Objects.Select(o => o.GetComponent<Button>()).FirstOrDefault(b => b != null && ButtonName(b) == name);

    /// <summary>Prints what the screen shows: menu state, texts, labels, music, plane and missiles.</summary>
    public static void Show(TextWriter output)
    {
        UIManager ui = UIManager.Instance;
        Animator menu = ui.menu_Animator;
        // "-" stands for no trigger yet; every bool the animator holds is appended as name=value.
        output.WriteLine("menu: " + (menu.lastTrigger ?? "-") + string.Concat(menu.bools.Select(b => " " + b.Key + "=" + b.Value)));
        output.WriteLine("panels:" + string.Concat(new[] { ui.panel_gameoverBase, ui.panel_gameoverChallenge, ui.rewardVideo, ui.planeSelection_Panel, ui.unlockedWith_Panel }
            .Where(p => p != null && Shown(p)).Select(p => " " + p.name)));
        if (ui.rewardVideo.activeInHierarchy)
            output.WriteLine("video offer: countdown " + ui.rewardVideo.transform.GetChild(0).GetChild(0).GetComponent<Image>().fillAmount.ToString("0.00")
                + (ui.rewardVideoButton.interactable ? ", WatchVideo enabled" : ", WatchVideo disabled"));
        // Scenes places the banner at y 70, so it is printed only once it has moved below that.
        float bannerY = ((RectTransform)ui.unlockedFeaturePanel.transform).anchoredPosition.y;
        if (bannerY < 70)
            output.WriteLine("unlock banner: " + ui.unlockedFeaturePanel.transform.GetChild(0).GetComponent<Image>().sprite?.name + " at y " + bannerY.ToString("0"));
        // Texts on the canvas itself one a line; those of a panel together on its line.
        var texts = Host.Objects.Where(o => o.activeInHierarchy)
            .Select(o => (o, text: o.GetComponent<Text>()?.text ?? o.GetComponent<TMP_Text>()?.text ?? o.GetComponent<Slider>()?.value.ToString("0.00")))
            .Where(t => !string.IsNullOrEmpty(t.text) && (Panel(t.o.transform) == null || Shown(Panel(t.o.transform).gameObject)));
        // The null group is the canvas's own texts, one per line; each panel's texts share a line,
        // e.g. "GameOverPanel: GameOverScore=12, BestScore=40".
        foreach (var panel in texts.GroupBy(t => Panel(t.o.transform)))
            output.WriteLine("  " + (panel.Key == null ? string.Join("\n  ", panel.Select(t => t.o.name + ": " + t.text))
                : panel.Key.name + ": " + string.Join(", ", panel.Select(t => t.o.name + "=" + t.text))));
        foreach (var label in GUI.labels)
            output.WriteLine("  " + label.Key + " (label): " + label.Value);
        // Only looping sources that are playing are listed, so one-shot effects stay out of the
        // music line.
        output.WriteLine("music:" + string.Concat(Host.Objects.Select(o => o.GetComponent<AudioSource>())
            .Where(a => a != null && a.loop && a.isPlaying).Select(a => " [" + a.clip.name + " " + a.volume.ToString("0.0") + "]")));
        // Each selector object sits under the item chosen in its store, so its parent's name is
        // the selection; the time scale appears only when it differs from 1.
        output.WriteLine("selected: plane " + Features.GetPlayerId() + ", fever " + Selected("FeverSelector") + ", background " + Selected("BackgroundSelector")
            + ", coins " + Features.GetCoins() + (Time.timeScale != 1 ? ", time scale " + Time.timeScale : ""));
        // An item image with alpha below 1 reads as locked; a child named SelectionIcon marks the
        // selected plane, and any other child is printed as "new".
        if (ui.planeSelection_Panel.activeInHierarchy)
            output.WriteLine("plane grid:" + string.Concat(ui.selectionGrid.transform.Cast<Transform>().Select(item => " " + item.GetSiblingIndex()
                + (item.GetComponent<Image>().color.a < 1 ? " locked" : "") + string.Concat(item.Cast<Transform>().Select(c => c.name == "SelectionIcon" ? " selected" : " new")) + ",")).TrimEnd(','));
        if (Shown(ui.optionButtons.gameObject))
            output.WriteLine("options: " + string.Join(", ", new[] { ui.img_vibe, FindObject<SoundManager>().muteButton, ui.img_noAds }.Select(i => i.sprite.name)));
        FeverManager fever = FindObject<FeverManager>();
        // With no player the null-conditional chain leaves trail null and the style prints as "-";
        // otherwise the trail's last child is named with "(Clone)" removed.
        Transform trail = Player.Instance?.fevermodTrail.transform;
        output.WriteLine("fever style: " + (trail?.childCount > 0 ? trail.GetChild(trail.childCount - 1).name.Replace("(Clone)", "") : "-")
            + ", landscape " + fever.backgroundMaterial.GetColor("_BaseColorFever") + " at " + fever.backgroundMaterial.GetFloat("_FeverLerp").ToString("0.00")
            + ", clouds " + fever.cloudMaterial.GetColor("_FeverColor") + " at " + fever.cloudMaterial.GetFloat("_FeverLerp").ToString("0.00"));
        if (Player.Instance != null)
        {
            Transform plane = Player.Instance.transform;
            output.WriteLine("plane: " + ((Vector2)plane.position) + " heading " + plane.eulerAngles.z.ToString("0") + "°, fever gauge "
                + fever.feverBarre.material.GetFloat("_amound").ToString("0.00") + (EventsManager.feverEnabled ? " (FEVER x" + EventsManager.comboCount + ")" : "")
                + (Player.Instance.defenseActive ? ", shield up" : ""));
        }
        // Missiles that are destroyed (null) or flagged dead are left out of both the count and
        // the list.
        var live = GamePlayManager.Instance.listMissiles.Where(m => m != null && !m.GetComponent<Missile>().dead).ToList();
        output.WriteLine("zeppelins:" + string.Concat(Host.Objects.Where(o => o.GetComponent<Ennemy>() != null)
            .Select(z => " " + ((Vector2)z.transform.position) + " with " + z.transform.Cast<Transform>().Count(c => c.GetComponent<Cannon>() != null) + " cannons")));
        output.WriteLine("items:" + string.Concat(Host.Objects.Where(o => (o.tag == "Coin" || o.tag == "Defend") && o.activeInHierarchy)
            .Select(o => " " + o.name.Replace("(Clone)", "") + ((Vector2)o.transform.position))));
        output.WriteLine("missiles: " + live.Count + string.Concat(live.Select(m => " " + m.GetComponent<Missile>().missileType + ((Vector2)m.transform.position))));
    }

    // The canvas's child that holds this object, or null for the canvas's own texts and world texts.
    static Transform Panel(Transform t)
    {
        // Climbs to the ancestor that is a direct child of the root. For CountdownFill it stops at
        // RewardVideo, whose parent is Menu.
        while (t.parent != null && t.parent.parent != null)
            t = t.parent;
        // A direct canvas child with no children, such as Score, yields null and so prints on its
        // own line.
        return t.parent != null && t.parent.name == "Menu" && t.childCount > 0 ? t : null;
    }

    /// <summary>
    /// First throws when no object has the selector's name.
    /// </summary>
    static string Selected(string selector) => Host.Objects.First(o => o.name == selector).transform.parent.name;

    static T FindObject<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();
}
