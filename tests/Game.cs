using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One run of the console player on its own prefs file, with the commands a player types; output
/// (the player's screen and the stand-ins' prints) is captured.
/// </summary>
public sealed class Game : IDisposable
{
    readonly string prefs = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".json");
    readonly StringWriter output = new StringWriter();
    readonly TextWriter console = Console.Out;
    readonly ConsolePlayer player;

    public Game()
    {
        Console.SetOut(output);
        player = new ConsolePlayer(output);
        player.Start(prefs);
    }

    /// <summary>A game past the tutorial, as a player who finished it quits and comes back.</summary>
    public static Game Played(Action<SaveGame> change = null)
    {
        Game game = new Game();
        game.Restart(save =>
        {
            save.tutorialStep = (int)Tutorial.TutorialSteps.END;
            change?.Invoke(save);
        });
        return game;
    }

    /// <summary>Runs the commands and returns what they printed.</summary>
    public string Do(params string[] commands)
    {
        int start = output.GetStringBuilder().Length;
        foreach (string command in commands)
            player.Execute(command);
        return output.ToString().Substring(start);
    }

    public string Screen() { return Do("screen"); }

    /// <summary>Everything printed since the game was made.</summary>
    public string Output { get { return output.ToString(); } }

    /// <summary>Quits, lets the change edit the saved game, and launches again.</summary>
    public void Restart(Action<SaveGame> change = null)
    {
        Do("quit");
        if (change != null)
        {
            JsonObject file = JsonNode.Parse(File.ReadAllText(prefs)).AsObject();
            SaveGame save = JsonUtility.FromJson<SaveGame>((string)file["MySettings"]);
            change(save);
            file["MySettings"] = JsonUtility.ToJson(save);
            File.WriteAllText(prefs, file.ToJsonString());
        }
        player.Start(prefs);
    }

    public string SavedJson() { return File.ReadAllText(prefs); }

    public static GameController GC { get { return GameController.inst; } }

    public void Dispose()
    {
        Host.End();
        Console.SetOut(console);
        File.Delete(prefs);
    }
}

public static class ScreenText
{
    /// <summary>The values shown after "NAME: " on the screen's lines for NAME, in order.</summary>
    public static string[] Values(this string screen, string name)
    {
        return screen.Split('\n').Select(l => l.Trim()).Where(l => l.StartsWith(name + ": ")).Select(l => l.Substring(name.Length + 2)).ToArray();
    }

    /// <summary>The value shown on the screen's first line for NAME, or null.</summary>
    public static string Value(this string screen, string name) { return screen.Values(name).FirstOrDefault(); }

    /// <summary>How often the text was printed.</summary>
    public static int Count(this string output, string text) { return Regex.Matches(output, Regex.Escape(text)).Count; }
}
