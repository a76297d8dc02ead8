using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The scene that example/ builds, run in the stand-in's player with PlayerPrefs in a folder of
/// its own, driven by console commands as a user drives it.
/// </summary>
public sealed class Game
{
    private readonly StringWriter _out = new StringWriter();
    public readonly Player Player;

    public Game(string dataPath = null, bool start = true)
    {
        DataPath = dataPath ?? Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Application.persistentDataPath = DataPath;
        Application.temporaryCachePath = Path.Combine(DataPath, "cache");
        App.Vars.LastHomePnlSM = string.Empty;
        Player = new Player(_out, TextWriter.Null);
        if (start) Start();
    }

    public string DataPath { get; }

    public void Start()
    {
        Player.Play(GameScene.Build());
        Do("wait 6");
    }

    /// <summary>Runs the commands and returns what the console printed; any exception fails.</summary>
    public string Do(params string[] commands)
    {
        _out.GetStringBuilder().Clear();
        foreach (var command in commands) Player.Execute(command);
        var printed = _out.ToString();
        Assert.True(Player.ExceptionCount == 0, printed);
        return printed;
    }

    public string Show(string path = "")
    {
        return Do("show " + path);
    }
}
