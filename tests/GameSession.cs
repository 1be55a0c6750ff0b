using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One launch of the game as the start runs it, with its own saved-progress file. The scripts keep
/// their state in statics, so each session first puts every static field back as it was at launch.
/// </summary>
public sealed class GameSession : IDisposable
{
    static readonly List<(FieldInfo field, object value)> launchStatics = Snapshot();
    readonly string prefsFile = Path.GetTempFileName();
    readonly StringWriter log = new StringWriter();
    readonly TextWriter console = Console.Out;

    /// <param name="saved">Progress saved by earlier plays, as key and value pairs.</param>
    public GameSession(string lang = "en_US", string cohort = null, params object[] saved) : this(false, lang, cohort, saved) { }

    /// <summary>Launches into the game scene, as the editor plays it, without the preload scene.</summary>
    public static GameSession InGameScene() => new GameSession(true, "en_US", null, new object[0]);

    GameSession(bool gameSceneFirst, string lang, string cohort, object[] saved)
    {
        var prefs = new Dictionary<string, object>();
        for (int i = 0; i < saved.Length; i += 2) prefs[(string)saved[i]] = saved[i + 1];
        File.WriteAllText(prefsFile, JsonSerializer.Serialize(prefs));
        Environment.SetEnvironmentVariable("PLAYER_PREFS_FILE", prefsFile);
        Environment.SetEnvironmentVariable("LANG", lang);
        Environment.SetEnvironmentVariable("PLAYER_COHORT", cohort);
        foreach (var (field, value) in launchStatics) field.SetValue(null, value);
        Console.SetOut(log);
        Host.Reset(1);
        if (!gameSceneFirst) Commands.Boot();
        else
        {
            Scenes.Register();
            Host.LoadScene(1);
            Host.Run(1);
        }
    }

    static List<(FieldInfo, object)> Snapshot()
    {
        var fields = new List<(FieldInfo, object)>();
        foreach (Type type in typeof(GameManager).Assembly.GetTypes().Concat(new[] { typeof(VoodooSauce), typeof(PaperPlaneTools.RateBox) }))
        {
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(type.TypeHandle);
            foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                if (!f.IsLiteral && !f.IsInitOnly) fields.Add((f, f.GetValue(null)));
        }
        return fields;
    }

    /// <summary>Runs the player's commands; returns what they printed, game logs included.</summary>
    public string Do(params string[] commands)
    {
        int start = log.GetStringBuilder().Length;
        foreach (string command in commands) Commands.Execute(command, log);
        return log.ToString().Substring(start);
    }

    public string Screen() => Do("show");

    public string Log => log.ToString();

    public static Transform Plane => Player.Instance.transform;

    public static GameObject Find(string name) => Host.Objects.FirstOrDefault(o => o.name == name);

    public static T Text<T>(string name) where T : Component => Find(name).GetComponent<T>();

    /// <summary>The value kept in the saved-progress file.</summary>
    public JsonElement Saved(string key) => JsonDocument.Parse(File.ReadAllText(prefsFile)).RootElement.GetProperty(key);

    /// <summary>A missile fired into the game as a zeppelin's cannon fires it.</summary>
    public static GameObject Missile(int type, Vector3 at)
    {
        GamePlayManager.Instance.SpawnMissile(type, at, Quaternion.identity);
        return GamePlayManager.Instance.listMissiles.Last();
    }

    /// <summary>A missile reaches the plane.</summary>
    public void Crash()
    {
        Missile(0, Plane.position);
        Do("wait 0.1");
    }

    /// <summary>Flies tight circles, finger going round, for some seconds or until done.</summary>
    public void Circle(float seconds, Func<bool> done)
    {
        Do("touch 540 960", "wait 0.05");
        for (int frame = 0; frame < seconds * 60 && !done(); frame++)
        {
            double angle = (90 - 3 * frame) * Math.PI / 180;
            Input.Move(540 + 70 * (float)Math.Cos(angle), 890 + 70 * (float)Math.Sin(angle));
            Host.Frame();
        }
        Do("release");
    }

    /// <summary>Circles so that chasing missiles stay inside the fever zone until fever starts.</summary>
    public void StartFever() => Circle(20, () => EventsManager.feverEnabled);

    /// <summary>Crashes and declines the video, back on the game over screen.</summary>
    public void EndRun()
    {
        Crash();
        Do("press NoThanks", "wait 0.5");
    }

    public void Dispose()
    {
        Console.SetOut(console);
        File.Delete(prefsFile);
    }
}
