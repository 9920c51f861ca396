using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of every test: a fresh engine, empty prefs in a file of its own, the game's statics as at
/// start-up, and the example's command runner to act as a user does.
/// </summary>
public abstract class Scene : IDisposable
{
    readonly TextWriter console = Console.Out;
    protected readonly string prefsPath = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".txt");

    protected Scene()
    {
        Engine.Reset();
        PlayerPrefs.path = prefsPath;
        PlayerPrefs.DeleteAll();
        UnityEngine.Random.InitState(7);
        LevelManager.instance.currentLevel = 0;
        MissionManager.currentMission = -1;
        GameSettings.currentPayment = GameSettings.TypePayment.free;
    }

    public void Dispose()
    {
        Engine.Reset();
        Console.SetOut(console);
        File.Delete(prefsPath);
    }

    protected static void Do(params string[] _commands)
    {
        foreach (var _command in _commands) Program.Execute(_command);
    }

    protected static T Get<T>(string _name) where T : Component => Program.Find(_name).GetComponent<T>();
}
