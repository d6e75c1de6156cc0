/*
 * Tests that reach the Main scene through the Game helpers, then call GameManager, AudioManager,
 * UIController and LevelController directly and check audio state, saved settings, end-of-level
 * views and the ad banner. Each test relaunches the game first, so none depends on what an earlier
 * one left behind. Source finds a clip's AudioSource by walking from the AudioManager's transform
 * to the child named for the bundle group, then to that group's child named for the clip.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

public class MainSceneTests
{
    static AudioSource Source(string bundle, string clip)
    {
        return AudioManager.instance.transform.Find(bundle).Find(clip).GetComponent<AudioSource>();
    }

    [Fact]
    public void MusicButtonChoiceIsSavedWithLanguageAndLevelAndALaterLevelStartsNoMusic()
    {
        // A new temp path for each run, so the three launches below share saved prefs with one
        // another but not with other tests.
        string prefs = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
        Game.Start(null, prefs);
        Game.Do("tap ToggleAccept", "tap ButtonContinue", "wait 0.5");
        PlayerPrefs.SetString("GAME_TUTORIAL", "false");
        Game.Do("tap ButtonPlay", "wait 4");
        // On the first launch music is on by default, so four seconds into level 0 the level music
        // is playing.
        Assert.True(Source("LEVEL_01", "Level_01_Music").isPlaying);

        // The second launch uses the same prefs file, so consent is already saved and half a
        // second is enough to reach Main.
        Game.Start(null, prefs);
        Game.Do("wait 0.5");
        GameManager.instance.setGameSettings(new GameSettings("Deutsch", true, 0));
        GameManager.instance.currentLevel = 2;
        // The test expects this press to turn music off and save language, music flag and level
        // together: Deutsch, false, 2.
        Game.Do("tap ButtonMusic");

        // The third launch reads that save back into both GameSettings and GameManager's current
        // language and level.
        Game.Start(null, prefs);
        Game.Do("wait 0.5");
        GameSettings settings = GameManager.instance.getGameSettings();
        Assert.Equal(("Deutsch", false, 2), (settings.language, settings.musicEnabled, settings.level));
        Assert.Equal(("Deutsch", 2), (GameManager.instance.currentLanguage, GameManager.instance.currentLevel));
        Assert.False(AudioManager.instance.musicEnabled);
        Game.Do("tap ButtonPlay", "wait 0.5");
        // With music saved as off, starting a level leaves its music silent.
        Assert.False(Source("LEVEL_01", "Level_01_Music").isPlaying);
        File.Delete(prefs);
    }

    [Fact]
    public void AudioGroupsPlayStopPauseResumeAndRemove()
    {
        Game.ToMain();
        AudioManager audio = AudioManager.instance;
        Transform root = audio.transform;
        // An unknown bundle adds no group: after ToMain only MAIN_MENU exists.
        audio.createBundleGroup("NO_SUCH_BUNDLE", true);
        Assert.Equal(new[] { "MAIN_MENU" }, root.Cast<Transform>().Select(t => t.name));
        audio.createBundleGroup("LEVEL_01", true);
        audio.createBundleGroup("LEVEL_01_ENEMIES", true);
        // The LEVEL_01 group holds one child per clip, in this order; creating LEVEL_01_ENEMIES
        // adds nothing to it.
        Assert.Equal(new[] { "Shoot_1", "Shoot_2", "Shoot_Denied_1", "Shoot_Denied_2", "Ship_Bell", "Enemy_Approaching", "Level_Completed", "Game_Over", "Finish_Level", "Level_01_Music" },
            root.Find("LEVEL_01").Cast<Transform>().Select(t => t.name));

        AudioSource shot = Source("LEVEL_01", "Shoot_1"), level = Source("LEVEL_01", "Level_01_Music"), menu = Source("MAIN_MENU", "Menu_Music");
        // With music off, the clip passed with false still plays and the one passed with true does
        // not.
        audio.musicEnabled = false;
        audio.PlayAudio("LEVEL_01", "Shoot_1", false);
        audio.PlayAudio("LEVEL_01", "Level_01_Music", true);
        Assert.True(shot.isPlaying);
        Assert.False(level.isPlaying);
        audio.StopAudio("LEVEL_01", "Shoot_1");
        Assert.False(shot.isPlaying);

        audio.musicEnabled = true;
        audio.PlayAudio("LEVEL_01", "Level_01_Music", true);
        audio.PlayAudio("MAIN_MENU", "Menu_Music", true);
        EngineHost.Run(0.25f);
        // A second PlayAudio on clip that is already playing does not restart it: after 0.25 s its
        // time is still past 0.2.
        audio.PlayAudio("LEVEL_01", "Level_01_Music", true);
        Assert.True(level.isPlaying && level.time > 0.2f);

        // Turning music off stops every music source, menu music included. Turning it back on
        // resumes only the named clip from where it was, with its time still past 0.2.
        audio.setMusicEnabled(false, "Level_01_Music");
        Assert.False(level.isPlaying || menu.isPlaying);
        audio.setMusicEnabled(true, "Level_01_Music");
        Assert.True(level.isPlaying && level.time > 0.2f);
        Assert.False(menu.isPlaying);
        audio.StopAudio("LEVEL_01", "Level_01_Music");
        // Even after StopAudio, turning music back on starts the named clip again.
        audio.setMusicEnabled(false, "Level_01_Music");
        audio.setMusicEnabled(true, "Level_01_Music");
        Assert.True(level.isPlaying);
        Assert.False(menu.isPlaying);

        audio.removeBundleGroup("LEVEL_01_ENEMIES");
        // One frame runs before the children are listed. The expected result is MAIN_MENU and
        // LEVEL_01_ENEMIES, so this call takes away the LEVEL_01 group.
        EngineHost.Frame();
        Assert.Equal(new[] { "MAIN_MENU", "LEVEL_01_ENEMIES" }, root.Cast<Transform>().Select(t => t.name));
    }

    [Fact]
    public void CompletingALevelMakesTheNextOneCurrentAndSavesIt()
    {
        Game.ToMain();
        // Music is turned off first so the save made on completion can be checked to carry
        // musicEnabled false.
        AudioManager.instance.setMusicEnabled(false, "Menu_Music");
        // Completing level 0 makes level 1 current and saves it in the settings.
        GameManager.instance.levelCompletedManager(0);
        GameSettings settings = GameManager.instance.getGameSettings();
        Assert.Equal(1, GameManager.instance.currentLevel);
        Assert.Equal(1, settings.level);
        Assert.False(settings.musicEnabled);
    }

    [Fact]
    public void EndViewsShowTheLevelStats()
    {
        Game.ToMain();
        UIController ui = Game.Find<UIController>("UI");
        LevelStats stats = GameManager.instance.currentLevelStats;
        (stats.Score, stats.BestScore, stats.TotalEnemyKilled, stats.ShotsAmount, stats.TotalTime, stats.MaxWaves) = (120, 200, 7, 15, 65.4f, 3);
        // The total time is shown as minutes and whole seconds: 65.4 s gives 1 minute and 5
        // seconds, "1:05", with the fraction dropped.
        string[] expected = { "120", "200", "7", "15", "1:05", "3" };
        string[] names = { "TextScore", "TextBestScore", "TextEnemiesKilled", "TextShots", "TextTotalTime", "TextWaves" };

        ui.setLevelCompleteView();
        Assert.True(ui.levelCompleteView.activeSelf);
        Assert.False(ui.gameOverView.activeSelf);
        Assert.Equal(expected, names.Select(Game.TextOf));

        stats.Score = 40;
        expected[0] = "40";
        // GameObject.Find returns only active objects. Once the complete view is hidden, the same
        // names find the game-over view's texts, which must show the changed score, 40.
        ui.setGameOverView();
        Assert.False(ui.levelCompleteView.activeSelf);
        Assert.True(ui.gameOverView.activeSelf);
        Assert.Equal(expected, names.Select(Game.TextOf));
    }

    [Fact]
    public void BannerShowsAtLevelStartAndHidesAtStopOnlyWithAds()
    {
        // With ads on by default, starting a level shows the banner, and EndLevel hides it.
        LevelController level = Game.ToLevel();
        Assert.True(Advertisement.Banner.isShown);
        level.EndLevel();
        Assert.False(Advertisement.Banner.isShown);

        Game.ToMain();
        GameManager.instance.useAds = false;
        // Set as ToLevel does, so Play goes straight to the level instead of the tutorial.
        PlayerPrefs.SetString("GAME_TUTORIAL", "false");
        Game.Do("tap ButtonPlay");
        Assert.False(Advertisement.Banner.isShown);
    }
}
