using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One launch of the game as the start runs it, with its own saved-progress file. The scripts keep
/// their state in statics, so each session first puts every static field back as it was at launch.
/// </summary>
public sealed class GameSession : IDisposable
{
    static readonly List<(FieldInfo field, object value)> launchStatics = Snapshot();
    public readonly string prefsFile = Path.GetTempFileName();
    readonly StringWriter log = new StringWriter();
    readonly TextWriter console = Console.Out;

    public GameSession(string lang = "en_US", string cohort = null, bool keepPrefs = false, string prefsFile = null)
    {
        if (prefsFile != null) this.prefsFile = prefsFile;
        else File.Delete(this.prefsFile);
        Environment.SetEnvironmentVariable("PLAYER_PREFS_FILE", this.prefsFile);
        Environment.SetEnvironmentVariable("LANG", lang);
        Environment.SetEnvironmentVariable("PLAYER_COHORT", cohort);
        foreach (var (field, value) in launchStatics) field.SetValue(null, value);
        Console.SetOut(log);
        Host.Reset(1);
        Commands.Boot();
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

    public void Dispose()
    {
        Console.SetOut(console);
        File.Delete(prefsFile);
    }
}
