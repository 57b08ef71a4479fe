using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The engine stand-in is one loop for the whole process, as Unity is, so the tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A run of the example as a player starts it: its scene loaded in a new portal page, with a
/// settings file of its own, and what it prints captured.
/// </summary>
public sealed class Play : IDisposable
{
    private readonly TextWriter console = Console.Out;
    private readonly StringWriter output = new StringWriter();

    public Play(string settingsFile = null)
    {
        SettingsFile = settingsFile ?? Path.GetTempFileName();
        Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", SettingsFile);
        Time.timeScale = 1;
        // The portal's session lasts as long as the page does; a new run opens a new page.
        foreach (var name in new[] { "_session", "IsInitialized" })
        {
            var field = typeof(KongregateIntegration).GetField(name, BindingFlags.NonPublic | BindingFlags.Static);
            field.SetValue(null, field.FieldType == typeof(bool) ? (object)false : null);
        }

        Console.SetOut(output);
        Commands.Start();
    }

    public string SettingsFile { get; private set; }

    public string Output
    {
        get { return output.ToString(); }
    }

    public static ArcheryGame Game
    {
        get { return ArcheryGame.Instance; }
    }

    public void Run(params string[] commands)
    {
        foreach (var command in commands)
        {
            Commands.Run(command);
        }
    }

    /// <summary>
    /// Starts a round and shoots one full draw at the middle target's rings once the warm-up
    /// targets are up.
    /// </summary>
    public void ShootAtMiddleTarget()
    {
        Run("click Start", "wait 2.5", "mouse 0 -1 0.2", "hold Fire1 2", "wait 0.5");
    }

    public static ArrowProjectile[] ArrowsInFlight()
    {
        return ArcheryRange.Pool.GetComponentsInChildren<ArrowProjectile>();
    }

    /// <summary>
    /// Lines printed since the given length of the output.
    /// </summary>
    public string[] LinesSince(int length)
    {
        return Output.Substring(length).Split(Environment.NewLine).Where(l => l.Length > 0).ToArray();
    }

    public void Dispose()
    {
        Console.SetOut(console);
    }
}
