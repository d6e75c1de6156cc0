/*
 * Drives the highscore panel through the full game UI. Launch starts the game with a given
 * scoreboard JSON and preferences with the privacy policy accepted and the country set to MX, then
 * returns the panel's highscoresManager. Level builds extra level prefabs with English and German
 * names and a bundle name. Buttons, Looks and Rows read back the generated level buttons and score
 * rows. Tests check the date line, the empty and loading states, button labels and highlight
 * colors, and which scores written through FirebaseService appear, including live updates.
 */
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class HighscoreTests
{
    static highscoresManager Launch(string databaseJson, string prefs = "")
    {
        // The extra preferences are appended after the base fields, so any non-empty prefs must
        // begin with a comma.
        Game.Start(databaseJson, Web.Prefs("\"SHOW_PRIVACY_POLICY\":\"Accepted\",\"GAME_PLAYER_COUNTRY\":\"MX\"" + prefs));
        Game.Do("wait 0.5");
        return GameObject.Find("UI").transform.Find("PanelHighscores").GetComponent<highscoresManager>();
    }

    static GameObject Level(string english, string deutsch, string bundle) => EngineHost.Prefab(() =>
    {
        GameObject level = Scenes.Make(bundle, null);
        LevelConfiguration config = level.AddComponent<LevelConfiguration>();
        config.levelName = new LevelName { English = english, Deutsch = deutsch };
        config.levelBundleName = bundle;
        return level;
    });

    static Button[] Buttons(highscoresManager board) => board.scrolllistContentLevels.GetComponentsInChildren<Button>();

    /// <summary>
    /// Label text, button normal color and label color; the selected level shows yellow with black
    /// text, and the others show white on white.
    /// </summary>
    static (string, Color, Color)[] Looks(highscoresManager board) => Buttons(board).Select(b =>
        (b.GetComponentInChildren<Text>().text, b.colors.normalColor, b.GetComponentInChildren<Text>().color)).ToArray();

    /// <summary>
    /// Each row is shown as its object name followed by all its TextMeshPro texts joined by spaces.
    /// </summary>
    static string[] Rows(highscoresManager board) => board.scrolllistContentHighscore.transform.Cast<Transform>().Select(row =>
        row.name + " " + string.Join(" ", row.GetComponentsInChildren<TextMeshProUGUI>().Select(t => t.text))).ToArray();

    [Fact]
    public void OpeningShowsTodayTheEmptyStateAndANamedButtonPerLevelNotExcluded()
    {
        highscoresManager board = Launch(null, ",\"LANGUAGE\":\"Deutsch\"");
        GameObject[] levels = { GameManager.instance.levelsPrefabs[0], Level("Two", "Zwei", "LEVEL_02"), Level("Three", "Drei", "LEVEL_03") };
        GameManager.instance.levelsPrefabs = levels;
        // Level 2 is excluded, so only the first and third levels get buttons.
        board.levelsExcluded = new[] { levels[1] };
        Game.Do("tap ButtonHighscores");
        Assert.Equal(DateTime.Now.ToString("dddd, d MMMM yyyy", new System.Globalization.CultureInfo("de-DE")), Game.TextOf("TextHighscoreCurrentDate"));
        Assert.True(board.EmptyContainer.activeSelf);
        Assert.False(board.LoadingContainer.activeSelf);
        Assert.Equal(new[] { "Die Grenze", "Drei" }, Looks(board).Select(l => l.Item1));
        GameManager.instance.currentLanguage = "Français";
        Game.Do("tap ButtonCloseHighscores", "tap ButtonHighscores");
        // Labels are rebuilt on each opening. A language with no field here falls back to the
        // English names.
        Assert.Equal(new[] { "The Border", "Three" }, Looks(board).Select(l => l.Item1));
    }

    [Fact]
    public void ALevelListsTodaysTopScoresOfTheCountryHighestFirstAndIgnoresOtherLevels()
    {
        // The entries stored under ES for today and under MX for an old date must both stay
        // hidden, because the board shows only today's entries for the player's country. Replace
        // swaps in today's date.
        highscoresManager board = Launch("""{"app":{"enabled":true,"updates":{"forceUpdate":false}},"scoreboard":{"ES":{"DAY":{"LEVEL_01":{"x":{"name":"Spain","score":990}}}},"MX":{"2000-01-01":{"LEVEL_01":{"y":{"name":"Old","score":980}}}}}}""".Replace("DAY", DateTime.Now.ToString("yyyy-MM-dd")));
        // For i from 1 to 12, i * 5 % 12 + 1 yields 6, 11, 4, 9, 2, 7, 12, 5, 10, 3, 8, 1. This
        // covers 1 to 12 in scrambled order, so the sorting is really tested.
        foreach (int i in Enumerable.Range(1, 12).Select(i => i * 5 % 12 + 1))
        {
            new FirebaseService().setScore(new HighScoresModel("P" + i, i * 10), "LEVEL_01");
        }
        GameManager.instance.levelsPrefabs = new[] { GameManager.instance.levelsPrefabs[0], Level("Two", "Zwei", "LEVEL_02") };
        Game.Do("tap ButtonHighscores", "tap ButtonLevel(Clone)");
        string[] place = { "First", "Second", "Third" };
        // Only ten rows are shown, highest first: rank 1 is P12 with 120 and rank 10 is P3 with
        // 30, while P1 and P2 drop out. Ranks 1 to 3 use their own row prefabs; the rest use the X
        // prefab.
        Assert.Equal(Enumerable.Range(1, 10).Select(i => $"Button{(i < 4 ? place[i - 1] : "X")}Place(Clone) {i} P{13 - i} {(13 - i) * 10}"), Rows(board));
        Assert.False(board.EmptyContainer.activeSelf || board.LoadingContainer.activeSelf);
        Assert.Equal(new[] { ("The Border", Color.yellow, Color.black), ("Two", Color.white, Color.white) }, Looks(board));

        // Selecting level 2 empties the list, and later LEVEL_01 writes no longer show.
        Buttons(board)[1].onClick.Invoke();
        Game.Do("wait 0.1");
        Assert.Empty(Rows(board));
        Assert.True(board.EmptyContainer.activeSelf);
        Assert.Equal(new[] { ("The Border", Color.white, Color.white), ("Two", Color.yellow, Color.black) }, Looks(board));
        new FirebaseService().setScore(new HighScoresModel("Late", 500), "LEVEL_01");
        Game.Do("wait 0.1");
        Assert.Empty(Rows(board));
        new FirebaseService().setScore(new HighScoresModel("Two", 70), "LEVEL_02");
        Game.Do("wait 0.1");
        // A score written for the selected level appears without reopening the panel.
        Assert.Equal(new[] { "ButtonFirstPlace(Clone) 1 Two 70" }, Rows(board));
        Game.Do("tap ButtonCloseHighscores");
        new FirebaseService().setScore(new HighScoresModel("Closed", 80), "LEVEL_02");
        Game.Do("wait 0.1");
        // Once the panel is closed, new scores are not added to the rows.
        Assert.Single(Rows(board));
    }

    [Fact]
    public void AScoreUploadedByACompletedLevelAppearsOnTheBoard()
    {
        highscoresManager board = Launch(null, ",\"GAME_PLAYER_ALIAS\":\"Ana\",\"GAME_TUTORIAL\":\"false\"");
        Game.Do("tap ButtonPlay", "wait 0.1");
        GameManager.instance.currentLevelStats.Score = 50;
        // Completing the level with a score of 50 uploads it under the saved alias. The menu is
        // then reactivated so the highscore button can be tapped.
        GameObject.FindWithTag("Level").GetComponent<LevelController>().Completed();
        GameObject.Find("UI").transform.Find("Menu").gameObject.SetActive(true);
        Game.Do("tap ButtonHighscores", "tap ButtonLevel(Clone)");
        Assert.Equal(new[] { "ButtonFirstPlace(Clone) 1 Ana 50" }, Rows(board));
    }
}
