using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

public class SlipTests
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
            for (int frame = 0; frame < 60 * 50; frame++)
            {
                EngineHost.Frame();
                spawned.UnionWith(spawner.GetComponentsInChildren<enemy>());
                if (!spawner.running && spawner.enemiesAlive > 0)
                {
                    GameManager.instance.KillEveryone = true;
                }
            }
        });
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
        Assert.Equal(50 + 7, boss.health);
        Assert.Equal(5 + 3, boss.fireRate);
    }

    [Fact]
    public void TimerPadsEveryFieldAfterTheFirst()
    {
        EngineHost.Reset();
        Timer timer = null;
        EngineHost.Build(() =>
        {
            GameObject text = new GameObject("TextTimer");
            text.AddComponent<TextMeshProUGUI>();
            timer = text.AddComponent<Timer>();
        });
        timer.setTimer(0, 65.3125f, string.Empty, false, true, false, "T", new Callback());
        EngineHost.Frame(0.25f);
        Assert.Equal("1:05", timer.textTimer.text);
        timer.setTimer(0, 65.3125f, "3", false, true, false, "T", new Callback());
        EngineHost.Frame(0.25f);
        Assert.Equal("1:05:062", timer.textTimer.text);
        Assert.Equal(new[] { "5", "5:062", "1:05:062", "1:01:05:062", "1:01:01:05:062", "1:05" },
            new[] { "1", "2", "3", "4", "5", "" }.Select(f => timer.getFormattedTime(f == "2" ? 5.0625f : f == "4" ? 3665.0625f : f == "5" ? 90065.0625f : 65.0625f, f)));
    }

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
        Game.Do("press PlayerPointer", "drag -100 -60", "release");
        Assert.Equal(1, GameManager.instance.currentLevelStats.ShotsAmount);
        Assert.NotEqual(rest, camera.localPosition);
        Game.Do("wait 0.5");
        Assert.Equal(rest, camera.localPosition);
    }
}
