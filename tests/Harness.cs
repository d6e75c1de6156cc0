// Runs the game through the example's host, as a player would, for the tests.
using System;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine is one process-wide world: tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Game
{
    /// <summary>Launches the example with the given server data (JSON text; null = the example's own file).</summary>
    public static void Start(string databaseJson = null, string prefsFile = null)
    {
        string data = Path.Combine(AppContext.BaseDirectory, "database.json");
        if (databaseJson != null)
        {
            data = Path.GetTempFileName();
            File.WriteAllText(data, databaseJson);
        }
        Environment.SetEnvironmentVariable("FIREBASE_DATABASE_JSON", data);
        Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", prefsFile);
        Program.Start();
    }

    /// <summary>Consents and goes on to the Main scene.</summary>
    public static void ToMain(string databaseJson = null)
    {
        Start(databaseJson);
        Do("tap ToggleAccept", "tap ButtonContinue", "wait 0.5");
    }

    /// <summary>From Main, plays level 0 with the tutorial already seen; returns the level.</summary>
    public static LevelController ToLevel(string databaseJson = null)
    {
        ToMain(databaseJson);
        PlayerPrefs.SetString("GAME_TUTORIAL", "false");
        Do("tap ButtonPlay");
        return GameObject.FindWithTag("Level").GetComponent<LevelController>();
    }

    public static void Do(params string[] commands)
    {
        foreach (string command in commands)
        {
            Commands.Execute(command);
        }
    }

    public static T Find<T>(string name) where T : Component
    {
        GameObject target = GameObject.Find(name);
        return target == null ? null : target.GetComponent<T>();
    }

    /// <summary>The text shown by the active Text or TextMeshProUGUI named name.</summary>
    public static string TextOf(string name)
    {
        Text text = Find<Text>(name);
        return text != null ? text.text : Find<TextMeshProUGUI>(name).text;
    }

    /// <summary>What the game prints while action runs.</summary>
    public static string Output(Action action)
    {
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(console);
        }
        return output.ToString();
    }
}
