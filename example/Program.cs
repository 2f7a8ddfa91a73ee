using System;
using UnityEngine;

/// <summary>
/// The console player: `dotnet run --project example -- --prefs FILE`, then one command a line.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        string prefs = "prefs.json";
        for (int i = 0; i < args.Length - 1; i++)
            if (args[i] == "--prefs")
                prefs = args[i + 1];
        Host.Verbose = Array.IndexOf(args, "--verbose") >= 0;

        ConsolePlayer player = new ConsolePlayer(Console.Out);
        player.Start(prefs);
        string line;
        while (!player.Ended && (line = Console.ReadLine()) != null)
            player.Execute(line);
        if (!player.Ended)
            player.Execute("quit");
        return 0;
    }
}
