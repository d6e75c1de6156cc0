// The host's part of the game: Unity would load the scenes and run the player loop; this program does
// it with the engine stand-in. Input: one command a line on standard input (see Commands).
using System;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        Start();
        string line;
        while ((line = Console.ReadLine()) != null && Commands.Execute(line) && !EngineHost.QuitRequested)
        {
        }
    }

    /// <summary>A fresh engine with the game's scenes registered and the first one loaded.</summary>
    public static void Start()
    {
        EngineHost.Reset();
        // The project's Physics 2D setting: triggers (the enemies' Sight areas) do not stop raycasts.
        Physics2D.queriesHitTriggers = false;
        if (Environment.GetEnvironmentVariable("FIREBASE_DATABASE_JSON") == null)
        {
            Environment.SetEnvironmentVariable("FIREBASE_DATABASE_JSON", System.IO.Path.Combine(AppContext.BaseDirectory, "database.json"));
        }
        EngineHost.PlayerPrefsFile = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE");
        Scenes.Register();
        EngineHost.LoadScene("PreLoad");
    }
}
