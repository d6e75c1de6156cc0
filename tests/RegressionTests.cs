/*
 * Regression tests that drive the game through EngineHost, which builds scenes, steps frames and
 * runs for a set time, and through Game, which jumps to a level or the main screen and replays
 * scripted input. Each test starts from a reset or freshly entered scene and checks state that
 * earlier faults broke: level completion on a countdown, wave counts and ordering, boss stat
 * increments, timer text formatting, camera shake, enemy ammo sensing, ticker messages and the
 * tutorial panel. GameManager.instance is read after setup, so each test relies on its scene
 * creating that singleton first.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class RegressionTests
{
    [Fact]
    public void TimedLevelCompletesWhenItsCountdownEnds()
    {
        EngineHost.Reset();
        UIController ui = null;
        GameObject barricade = null, main = null;
        EngineHost.Build(() =>
        {
            new GameObject("GameManager").AddComponent<GameManager>();
            main = new GameObject("Main Camera");
            main.AddComponent<Camera>().tag = "MainCamera";
            ui = new GameObject("UI").AddComponent<UIController>();
            ui.levelCompleteView = Scenes.Make("LevelCompleteView", ui.transform);
            ui.gameOverView = Scenes.Make("GameOverView", ui.transform);
            ui.levelCompleteView.SetActive(false);
            GameObject level = new GameObject("Level05");
            Level05Controller controller = level.AddComponent<Level05Controller>();
            controller.levelTimeInSeconds = 2;
            controller.levelCamera = Scenes.Make("LevelCamera", level.transform).AddComponent<Camera>();
            GameObject timer = Scenes.Make("TextTimer", Scenes.Make("Panel", Scenes.Make("UI_Level", level.transform).transform).transform);
            timer.AddComponent<TextMeshProUGUI>();
            timer.AddComponent<Timer>();
            barricade = Scenes.Make("Barricade (1)", level.transform);
        });
        // The level time is 2 seconds, so 1.5 seconds must leave the complete view hidden, and one
        // more second (2.5 in total) must pass the deadline and show it.
        EngineHost.Run(1.5f);
        Assert.False(ui.levelCompleteView.activeSelf);
        EngineHost.Run(1);
        Assert.True(ui.levelCompleteView.activeSelf);
        Assert.Equal(1, GameManager.instance.currentLevel);
        Assert.True(main.activeSelf);
        Assert.False(barricade.activeSelf);
    }

    [Fact]
    public void FiniteWavesSpawnExactlyTotalWavesThenStop()
    {
        SpawnController spawner = Game.ToLevel().spawnController;
        HashSet<enemy> spawned = new HashSet<enemy>();
        string output = Game.Output(() =>
        {
            // Caps the run at 3000 frames so the test ends even if the spawner never stops.
            for (int frame = 0; frame < 60 * 50; frame++)
            {
                EngineHost.Frame();
                spawned.UnionWith(spawner.GetComponentsInChildren<enemy>());
                // Kills are requested only while no spawn pass is running and enemies remain, so
                // each wave is cleared between passes rather than during one.
                if (!spawner.running && spawner.enemiesAlive > 0)
                {
                    GameManager.instance.KillEveryone = true;
                }
            }
        });
        // Three waves of 2, 3 and 4 enemies give 9 distinct enemies; the HashSet keeps an enemy
        // seen on many frames from being counted twice.
        Assert.Equal(2 + 3 + 4, spawned.Count);
        Assert.Equal(3, GameManager.instance.currentLevelStats.MaxWaves);
        Assert.Contains("ALL WAVES COMPLETED Total: 3", output);
    }

    [Fact]
    public void BossWavesRaiseHealthAndFireRateByTheBossIncrements()
    {
        SpawnController spawner = Game.ToLevel().spawnController;
        spawner.noBosses = false;
        spawner.bossPrefabs = spawner.enemyPrefabs;
        (spawner.wavesBeforeBosses, spawner.enemiesPerWave, spawner.bossesPerWave) = (0, 0, 1);
        (spawner.bossHealthIncrement, spawner.bossFireRateIncrement, spawner.enemyHealthIncrement, spawner.enemyFireRateIncrement) = (7, 3, 100, 100);
        Game.Do("wait 9");
        enemy boss = spawner.GetComponentInChildren<enemy>();
        // The expected values are a base plus the boss increments alone: 7 for health and 3 for
        // fire rate.
        Assert.Equal(50 + 7, boss.health);
        Assert.Equal(5 + 3, boss.fireRate);
    }

    static Timer FreshTimer()
    {
        EngineHost.Reset();
        Timer timer = null;
        EngineHost.Build(() =>
        {
            GameObject text = new GameObject("TextTimer");
            text.AddComponent<TextMeshProUGUI>();
            timer = text.AddComponent<Timer>();
        });
        return timer;
    }

    [Fact]
    public void TimerPadsEveryFieldAfterTheFirst()
    {
        Timer timer = FreshTimer();
        // Counting down from 65.3125 for 0.25 seconds leaves 65.0625; the empty format gives
        // minutes and padded seconds, "1:05".
        timer.setTimer(0, 65.3125f, string.Empty, false, true, false, "T", new Callback());
        EngineHost.Frame(0.25f);
        Assert.Equal("1:05", timer.textTimer.text);
        timer.setTimer(0, 65.3125f, "3", false, true, false, "T", new Callback());
        EngineHost.Frame(0.25f);
        // With format "3" the same 65.0625 shows 62.5 milliseconds truncated and padded to three
        // digits, giving "1:05:062".
        Assert.Equal("1:05:062", timer.textTimer.text);
        // Each format keeps its first field unpadded and pads every later one: 3665.0625 is 1
        // hour, 1 minute and 5 seconds, giving "1:01:05:062", and 90065.0625 adds 1 day in front.
        Assert.Equal(new[] { "5", "5:062", "1:05:062", "1:01:05:062", "1:01:01:05:062", "1:05" },
            new[] { "1", "2", "3", "4", "5", "" }.Select(f => timer.getFormattedTime(f == "2" ? 5.0625f : f == "4" ? 3665.0625f : f == "5" ? 90065.0625f : 65.0625f, f)));
    }

    [Fact]
    public void AChronometerSetOnAFreshTimerCountsUp()
    {
        Timer timer = FreshTimer();
        // The fourth argument is true here, unlike the countdown calls above, and after one second
        // the positive time must be near 1 rather than the starting value.
        timer.setTimer(5, 0, string.Empty, true, false, false, "T", new Callback());
        EngineHost.Run(1);
        Assert.InRange(timer.getPositivieTime(), 0.9f, 1.1f);
    }

    /// <summary>
    /// No-op callback target, passed because setTimer requires an IMethodsCallbacks.
    /// </summary>
    class Callback : IMethodsCallbacks
    {
        public void onMethodCallback(bool status, string message, string code) { }
        public void appInfoResponse(bool status, string code, bool enabled, string message, Dictionary<string, string> update) { }
    }

    [Fact]
    public void AShotShakesTheLevelCamera()
    {
        LevelController level = Game.ToLevel();
        Transform camera = level.theCamera.transform;
        Vector3 rest = camera.localPosition;
        // One drag and release counts as one shot and must move the camera away from its rest
        // position at once.
        Game.Do("press PlayerPointer", "drag -100 -60", "release");
        Assert.Equal(1, GameManager.instance.currentLevelStats.ShotsAmount);
        Assert.NotEqual(rest, camera.localPosition);
        Game.Do("wait 0.5");
        // After half a second the shake must have ended and left the camera exactly at rest.
        Assert.Equal(rest, camera.localPosition);
    }

    [Fact]
    public void AKillDuringASpawnPassStartsNoWaveSoWavesComeInTurn()
    {
        SpawnController spawner = Game.ToLevel().spawnController;
        // Steps up to 600 frames until a spawn pass is running with two enemies alive, so the kill
        // lands during a pass.
        for (int frame = 0; frame < 60 * 10 && !(spawner.running && spawner.enemiesAlive == 2); frame++)
        {
            EngineHost.Frame();
        }
        GameManager.instance.KillEveryone = true;
        List<int> waves = new List<int> { spawner.currentWave };
        // Records each change of currentWave over 360 frames; the only valid sequence is 1 then 2,
        // with no wave skipped or started twice.
        for (int frame = 0; frame < 60 * 6; frame++)
        {
            EngineHost.Frame();
            if (waves[waves.Count - 1] != spawner.currentWave)
            {
                waves.Add(spawner.currentWave);
            }
        }
        Assert.Equal(new[] { 1, 2 }, waves);
        Assert.Equal("Wave 2", Game.TextOf("TextWavesBanner"));
    }

    [Fact]
    public void AmmoThatLeavesTheSightOrIsGoneIsNoLongerInTheArea()
    {
        SpawnController spawner = Game.ToLevel().spawnController;
        Game.Do("wait 5.5");
        // Freezing the game keeps the soldier in place, so the offsets below stay relative to a
        // fixed position.
        GameManager.instance.FreezeGame = true;
        Transform soldier = spawner.GetComponentInChildren<enemy>().transform;
        EnemySenses senses = soldier.GetComponentInChildren<EnemySenses>();
        // The same soldier is checked twice: once with the ammo moved out of range and once with
        // it destroyed, and each case must clear ammoInArea.
        foreach (bool destroy in new[] { false, true })
        {
            GameObject ammo = EnemyTests.Body(soldier.position + new Vector3(-5, 5), "Ammo");
            Game.Do("wait 0.1");
            Assert.True(senses.ammoInArea);
            if (destroy)
            {
                Object.Destroy(ammo);
            }
            else
            {
                ammo.transform.position = soldier.position + new Vector3(-30, 5);
            }
            Game.Do("wait 0.1");
            Assert.False(senses.ammoInArea);
        }
    }

    [Fact]
    public void EveryTickerMessageIsShownWhateverItsLength()
    {
        // The config holds one short ticker message; it must be fully opaque after 0.1 seconds and
        // still shown at full alpha 2.5 seconds later.
        Game.ToMain("""{"app":{"enabled":true,"message":"","updates":{"actualVersion":"1.0","forceUpdate":false,"message":""}},"messages":{"m1":{"English":"Hold on"}}}""");
        TextMeshProUGUI ticker = Game.Find<TextMeshProUGUI>("TextTicker");
        Game.Do("wait 0.1");
        Assert.Equal(("Hold on", 1f), (ticker.text, ticker.color.a));
        Game.Do("wait 2.5");
        Assert.Equal(("Hold on", 1f), (ticker.text, ticker.color.a));
    }

    [Fact]
    public void AFinishedTutorialShowsNoPanelInALevelThatSpawnsAtOnce()
    {
        Game.ToMain();
        // Turning off the first level's opening cutscene makes the level start spawning at once
        // after Play is tapped.
        GameManager.instance.levelsPrefabs[0].GetComponent<LevelController>().InitialCutscene = false;
        PlayerPrefs.SetString("GAME_TUTORIAL", "false");
        Game.Do("tap ButtonPlay", "wait 0.1");
        Assert.Null(GameObject.Find("PanelTutorial1"));
        // With the tutorial marked finished, no tutorial panel may appear and time must not be
        // paused.
        Assert.Equal(1f, Time.timeScale);
    }
}
