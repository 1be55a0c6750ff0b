/*
 * Plays music loops and one-shot effects through static methods. Awake loads every clip in
 * Sounds/FX and creates one looping AudioSource for each music track, all held in static fields
 * that the static methods use. Awake must therefore run before any Play or Stop call. Music starts
 * and stops with DOTween volume fades. The mute flag is saved in PlayerPrefs under "Mute", and the
 * mute button sprite shows its state.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class SoundManager : MonoBehaviour
{

    static AudioClip[] fxSounds;
    static AudioSource menuMusic;
    static AudioSource gameplayMusic;
    static AudioSource feverMusic;
    static AudioSource planeMusic;
    static AudioSource redScan;
    static AudioSource whiteScan;

    static bool mute;
    static bool totalMute;

    public Image muteButton;
    public Sprite muteButtonActive;
    public Sprite muteButtonUnactive;

    public static void DestroySoundManager ()
    {
        // Once set, nothing in this class clears this flag, so every later Play call returns at
        // once.
        totalMute = true;
    }

    public void Mute ()
    {
        // Muting stops all music, the gameplay track with a zero-length fade. Unmuting only flips
        // the flag, so music resumes on the next Play call.
        mute = !mute;
        PlayerPrefs.SetInt("Mute", mute ? 1 : 0);

        muteButton.sprite = mute ? muteButtonUnactive : muteButtonActive;

        if (mute)
        {
            StopMenuMusic();
            StopFeverMusic();
            StopPlaneMusic();
            StopRedScanMusic();
            StopGamePlayMusic(0);
            StopWhiteScanMusic();
        }
    }

    void Awake()
    {
        fxSounds = Resources.LoadAll<AudioClip>("Sounds/FX");

        menuMusic = (new GameObject("menuMusic")).AddComponent<AudioSource>();
        menuMusic.clip = Resources.Load<AudioClip>("Sounds/Musics/ATMOSPHERE MENU LOOP");
        menuMusic.loop = true;

        gameplayMusic = (new GameObject("gameplayMusic")).AddComponent<AudioSource>();
        gameplayMusic.clip = Resources.Load<AudioClip>("Sounds/Musics/MELO");
        gameplayMusic.loop = true;

        feverMusic = (new GameObject("feverMusic")).AddComponent<AudioSource>();
        feverMusic.clip = Resources.Load<AudioClip>("Sounds/Musics/MELO FEVER LOOP");
        feverMusic.loop = true;

        planeMusic = (new GameObject("planeMusic")).AddComponent<AudioSource>();
        planeMusic.clip = Resources.Load<AudioClip>("Sounds/Musics/PLANE LOOP");
        planeMusic.loop = true;

        redScan = (new GameObject("redScan")).AddComponent<AudioSource>();
        redScan.clip = Resources.Load<AudioClip>("Sounds/Musics/SCANNER ROUGE LONG");
        redScan.loop = true;

        whiteScan = (new GameObject("whiteScan")).AddComponent<AudioSource>();
        whiteScan.clip = Resources.Load<AudioClip>("Sounds/Musics/SCANNER BLANC");
        whiteScan.loop = true;

        // Any stored value other than 0 counts as muted.
        mute = PlayerPrefs.GetInt("Mute", 0) == 0 ? false : true;
        muteButton.sprite = mute ? muteButtonUnactive : muteButtonActive;
    }




    public void PlayPublicSound (string _name)
    {
        SoundManager.PlaySoundFX(_name, 1);
    }

    /// <summary>
    /// Finds the first loaded FX clip whose name equals _name and plays it on a temporary
    /// GameObject, which is destroyed after the clip's length. An unknown name plays nothing.
    /// Priority 1 is near Unity's highest (0 is the top).
    /// </summary>
    public static void PlaySoundFX (string _name, float _volume = 1)
    {
        if (totalMute || mute)
            return;

        AudioClip clip = null;
        foreach (AudioClip loadFXSound in fxSounds)
        {
            if (loadFXSound.name == _name)
            {
                clip = loadFXSound;
                break;
            }
        }

        if (clip == null)
            return;

        GameObject go_SoundFX = new GameObject("SoundFX " + clip.name);
        AudioSource audio_SoundFX = go_SoundFX.AddComponent<AudioSource>();

        audio_SoundFX.clip = clip;
        audio_SoundFX.loop = false;
        audio_SoundFX.volume = _volume;
        audio_SoundFX.priority = 1;

        audio_SoundFX.Play();
        Destroy(go_SoundFX, clip.length);
    }

    public static void PlayMenuMusic ()
    {
        if (totalMute || mute)
            return;

        // A track that is already playing with no fade running is left alone. If a fade-out is in
        // progress, the code kills it and restarts the track from silence with a fade-in.
        if (menuMusic.isPlaying && !DOTween.IsTweening(menuMusic))
            return;

        // Killing the running fade first stops a pending fade-out's OnComplete from calling Stop
        // after the new fade-in begins.
        menuMusic.DOKill();
        menuMusic.volume = 0;
        menuMusic.Play();
        // The menu track fades in to full volume over 2 seconds; the gameplay track below only
        // rises to 0.5, over 1 second.
        menuMusic.DOFade(1, 2f);
    }

    public static void StopMenuMusic ()
    {
        menuMusic.DOKill();
        // Stop fades the volume to 0 first and only then calls Stop on the source. Calling a Play
        // method during this fade cancels it through DOKill.
        menuMusic.DOFade(0, 2f).OnComplete(delegate () {            menuMusic.Stop();        });
    }

    public static void PlayGamePlayMusic ()
    {
        if (totalMute || mute)
            return;

        if (gameplayMusic.isPlaying && !DOTween.IsTweening(gameplayMusic))
            return;

        gameplayMusic.DOKill();
        gameplayMusic.volume = 0;
        gameplayMusic.Play();
        gameplayMusic.DOFade(0.5f, 1f);
    }

    public static void StopGamePlayMusic (float _lerp = 1)
    {
        gameplayMusic.DOKill();
        gameplayMusic.DOFade(0, _lerp).OnComplete(delegate () { gameplayMusic.Stop(); });
    }

    public static void PlayFeverMusic ()
    {
        if (totalMute || mute)
            return;

        // Unlike the menu, gameplay and plane tracks, this check returns whenever the source is
        // playing, even in the middle of a fade-out.
        if (feverMusic.isPlaying)
            return;

        feverMusic.DOKill();
        feverMusic.volume = 0;
        feverMusic.Play();
        // A zero-length fade sets full volume at once.
        feverMusic.DOFade(1, 0f);
    }

    public static void StopFeverMusic ()
    {
        feverMusic.DOKill();
        feverMusic.DOFade(0, 0.3f).OnComplete(delegate () { feverMusic.Stop(); });
    }

    public static void PlayPlaneMusic ()
    {
        if (totalMute || mute)
            return;

        if (planeMusic.isPlaying && !DOTween.IsTweening(planeMusic))
            return;

        planeMusic.DOKill();
        planeMusic.volume = 0;
        planeMusic.Play();
        planeMusic.DOFade(1, 0.2f);
    }

    public static void StopPlaneMusic ()
    {
        planeMusic.DOKill();
        planeMusic.DOFade(0, 0.2f).OnComplete(delegate () { planeMusic.Stop(); });
    }

    public static void PlayWhiteScanMusic ()
    {
        if (totalMute || mute)
            return;

        // Like the fever track, this returns whenever the source is playing, whether or not a fade
        // is running. The red scan below does the same.
        if (whiteScan.isPlaying)
            return;

        whiteScan.DOKill();
        whiteScan.volume = 0;
        whiteScan.Play();
        whiteScan.DOFade(1, 0.2f);
    }

    public static void StopWhiteScanMusic ()
    {
        whiteScan.DOKill();
        whiteScan.DOFade(0, 0.2f).OnComplete(delegate () { whiteScan.Stop(); });
    }

    public static void PlayRedScanMusic ()
    {
        if (totalMute || mute)
            return;

        if (redScan.isPlaying)
            return;

        redScan.DOKill();
        redScan.volume = 0;
        redScan.Play();
        redScan.DOFade(1, 0.2f);
    }

    public static void StopRedScanMusic ()
    {
        redScan.DOKill();
        redScan.DOFade(0, 0.2f).OnComplete(delegate () { redScan.Stop(); });
    }




}
