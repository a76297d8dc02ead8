using System;
using System.IO;
using System.Linq;
using System.Reflection;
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
        DropDeadListeners();
        if (start) Start();
    }

    public string DataPath { get; }

    /// <summary>
    /// Unity starts each play session with fresh statics; here the game's static events drop the
    /// listeners of the scenes that earlier tests destroyed.
    /// </summary>
    private static void DropDeadListeners()
    {
        foreach (var type in typeof(App.EventManager).GetNestedTypes().Append(typeof(App.EventManager)))
        foreach (var field in type.GetFields(BindingFlags.Public | BindingFlags.Static))
        {
            var value = (Delegate)field.GetValue(null);
            field.SetValue(null, Delegate.Combine(value.GetInvocationList().Where(d => !(d.Target is UnityEngine.Object o) || o != null).ToArray()));
        }
    }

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

    /// <summary>The row whose label shows text in the list at path: its own line and its children's.</summary>
    public string Row(string path, string text)
    {
        var lines = Show(path).Split('\n');
        var at = Array.FindIndex(lines, l => l.EndsWith("\"" + text + "\""));
        Assert.True(at >= 0, text + " is not in " + path);
        var indent = Indent(lines[at]);
        while (Indent(lines[at]) >= indent) at--;
        indent = Indent(lines[at]);
        var end = at + 1;
        while (end < lines.Length && Indent(lines[end]) > indent) end++;
        return string.Join("\n", lines, at, end - at);
    }

    private static int Indent(string line)
    {
        return line.Length - line.TrimStart().Length;
    }

    /// <summary>Next into the match, Next to play it; returns the popups it leaves, then closes them.</summary>
    public string PlayMatch()
    {
        Do("click NextBtn", "wait 0.2", "click NextBtn", "wait 5");
        var popups = Show("PopupHolder");
        ClosePopups();
        return popups;
    }

    public void ClosePopups()
    {
        while (Show("PopupHolder").Contains("CloseButton  [button]")) Do("click PopupHolder/CloseButton", "wait 0.5");
    }

    /// <summary>The coins the canvas shows once its count has settled.</summary>
    public string Coins()
    {
        Do("wait 1.2");
        return Show("Canvas/CoinLabel").Trim();
    }
}
