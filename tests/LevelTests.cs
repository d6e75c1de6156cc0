/*
 * Plays a level from launch to its end through the full game. Launch writes a temporary
 * preferences file with country, alias, a best LEVEL_01 score and the tutorial flag, starts the
 * game and dismisses the privacy dialog. Tap then presses Play and returns the level's
 * LevelController. Tests advance the game with Game.Do waits and taps, drop bare bodies into the
 * scene with Foe, and check timeline log lines, views, stored PlayerPrefs, uploaded scoreboard
 * entries, timer callbacks, pointer shooting, camera buttons, tutorial panels and the minimap. One
 * test instead builds a Level05Controller scene by hand.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Firebase.Database;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LevelTests
{
    /// <summary>
    /// Records each onMethodCallback as "message code" in call order, so tests can check both the
    /// sequence and the count; appInfoResponse is ignored.
    /// </summary>
    class Calls : IMethodsCallbacks
    {
        public List<string> list = new List<string>();
        public void onMethodCallback(bool status, string message, string code) => list.Add(message + " " + code);
        public void appInfoResponse(bool status, string code, bool enabled, string message, Dictionary<string, string> update) { }
    }

    /// <summary>
    /// Zero gravity keeps the body where it is placed. The "Ammo" tag is used as a control that
    /// must not count as an enemy.
    /// </summary>
    static GameObject Foe(float x, float y, string tag = "Enemy")
    {
        GameObject foe = new GameObject("Foe") { tag = tag };
        foe.transform.position = new Vector3(x, y, 0);
        foe.AddComponent<Rigidbody2D>().gravityScale = 0;
        foe.AddComponent<BoxCollider2D>();
        return foe;
    }

    static bool Playing(string clip) => Game.Find<AudioSource>(clip).isPlaying;

    /// <summary>
    /// Returns whatever the ValueChanged handler stored, so a non-null result requires the handler
    /// to run during subscription.
    /// </summary>
    static DataSnapshot Scores(string level)
    {
        DataSnapshot snapshot = null;
        FirebaseDatabase.GetInstance("https://test/").RootReference.Child("scoreboard/ES/" + DateTime.Now.ToString("yyyy-MM-dd") + "/" + level)
            .ValueChanged += (s, e) => snapshot = e.Snapshot;
        return snapshot;
    }

    // The country is known, so PreLoad asks no outside service for it; the best score of LEVEL_01 is 70.
    static void Launch(bool tutorial = false)
    {
        string prefs = Path.GetTempFileName();
        // With tutorial set, the GAME_TUTORIAL key is left out entirely, so the tutorial plays.
        File.WriteAllText(prefs, "{\"GAME_PLAYER_COUNTRY\":\"ES\",\"GAME_PLAYER_ALIAS\":\"Ana\",\"LEVEL_01\":70" + (tutorial ? "}" : ",\"GAME_TUTORIAL\":\"false\"}"));
        Game.Start(null, prefs);
        Game.Do("tap ToggleAccept", "tap ButtonContinue", "wait 0.5");
    }

    static LevelController Tap()
    {
        Game.Do("tap ButtonPlay");
        return GameObject.FindWithTag("Level").GetComponent<LevelController>();
    }

    static LevelController Play(bool tutorial = false)
    {
        Launch(tutorial);
        return Tap();
    }

    [Fact]
    public void CutsceneSpawningCountdownFinishWinAndCompletedSavesUploadsAndAdvances()
    {
        LevelController level = Play();
        level.spawnController.enemiesPerWave = 1; // one soldier cannot break a barricade
        Assert.False(level.spawnController.running);
        // The opening cutscene lasts about 3 s, and spawning begins only after it ends.
        Assert.Contains("Timeline finished: Level01_Start", Game.Output(() => Game.Do("wait 3")));
        Assert.True(level.spawnController.running);
        // The level countdown ends about 60 s after spawning starts: there is no finish button at
        // 59.9 s, but at 60.1 s the level is complete and both trees are removed.
        Game.Do("wait 56.9");
        Assert.Null(Game.Find<Button>("ButtonFinishLevel"));
        Assert.NotNull(GameObject.Find("Tree"));
        Game.Do("wait 0.2");
        Assert.True(level.levelCompleted && level.loseManager.trees[0] == null && level.loseManager.trees[1] == null);
        Game.Do("wait 2");
        GameManager.instance.currentLevelStats.Score = 80;
        // The Level Completed log line comes only after the win timeline, between 1.9 and 2.1 s
        // after the tap.
        string output = Game.Output(() => Game.Do("tap ButtonFinishLevel", "wait 1.9"));
        Assert.Contains("Timeline playing: Level01_Win", output);
        Assert.DoesNotContain("Level Completed", output);
        Assert.InRange(GameManager.instance.currentLevelStats.TotalTime, 63, 63.2);
        Assert.Contains("Level Completed", Game.Output(() => Game.Do("wait 0.2")));
        // 80 beats the stored 70, so it is saved, the level index advances to 1, and the score is
        // uploaded. The best-score text still shows the previous best.
        Assert.Equal(80, PlayerPrefs.GetInt("LEVEL_01"));
        Assert.Equal(1, GameManager.instance.currentLevel);
        Assert.Equal(1, PlayerPrefs.GetInt("LEVEL"));
        Assert.Equal("80", Game.TextOf("TextScore"));
        Assert.Equal("70", Game.TextOf("TextBestScore"));
        Assert.NotNull(GameObject.Find("LevelCompleteView"));
        DataSnapshot row = Assert.Single(Scores("LEVEL_01").Children);
        Assert.Equal("Ana", row.Child("name").GetValue(false));
        Assert.Equal(80L, Convert.ToInt64(row.Child("score").GetValue(false)));
    }

    [Fact]
    public void WithoutCutsceneSpawningStartsAtOnceAndALowScoreIsNeitherKeptNorUploaded()
    {
        Launch();
        // Changing the prefab before Tap makes this level instance skip the cutscene.
        GameManager.instance.levelsPrefabs[0].GetComponent<LevelController>().InitialCutscene = false;
        LevelController level = Tap();
        Assert.True(level.spawnController.running);
        // Cutting 59.5 s from the timer ends the countdown within the next second.
        level.timer.addToTimer(-59.5f);
        Game.Do("wait 1");
        GameManager.instance.currentLevelStats.Score = 40;
        Game.Do("tap ButtonFinishLevel", "wait 2.1");
        // A score of 40 is below the stored 70, so the best score is unchanged and nothing is
        // uploaded.
        Assert.Equal(70, PlayerPrefs.GetInt("LEVEL_01"));
        Assert.False(Scores("LEVEL_01").Exists);
        Assert.NotNull(GameObject.Find("LevelCompleteView"));
    }

    [Fact]
    public void AnEnemyTouchingThePlayerLosesAndALaterCountdownCompletesNothing()
    {
        LevelController level = Play();
        Game.Do("wait 4");
        // A Foe at (0, 3) touches the player, which loses the level at once.
        Foe(0, 3);
        string output = Game.Output(() => Game.Do("wait 0.1"));
        Assert.Contains("Timeline playing: Level01_Lose", output);
        Assert.True(level.lostLevel && GameManager.instance.FreezeGame);
        // The Game Over log line is delayed until after the lose timeline.
        Assert.DoesNotContain("Game Over", output);
        Assert.Contains("Game Over", Game.Output(() => Game.Do("wait 2")));
        Assert.NotNull(GameObject.Find("GameOverView"));
        Assert.Null(GameObject.Find("LevelCompleteView"));
        // A countdown callback after a loss must neither complete the level nor remove the trees.
        level.onMethodCallback(true, "COUNTDOWN_DONE", "WAVE_COUNTDOWN");
        Assert.False(level.levelCompleted);
        Assert.NotNull(level.loseManager.trees[0]);
    }

    [Fact]
    public void TimerCountsDownSwitchesStopsAtLimitOrOnDemandAndFreezes()
    {
        Timer timer = Play().timer;
        Calls calls = new Calls();
        // Starts a 1 s countdown that reports through calls with the code LVL.
        timer.setTimer(0, 1, "", false, true, true, "LVL", calls);
        GameManager.instance.FreezeGame = true;
        Game.Do("wait 2");
        // While frozen, the countdown does not advance.
        Assert.Equal(1f, timer.getCoutdownTime());
        GameManager.instance.FreezeGame = false;
        Game.Do("wait 0.95");
        Assert.Empty(calls.list);
        Game.Do("wait 0.1");
        Assert.Equal(new[] { "COUNTDOWN_DONE LVL" }, calls.list);
        // After the countdown, the timer text switches to the chronometer color.
        Assert.Equal(timer.textChronometerColor, timer.textTimer.color);
        Game.Do("wait 2");
        timer.stopTimerChronometer = true;
        Game.Do("wait 0.02");
        // Setting stopTimerChronometer produces a stop callback within the next frames.
        Assert.Equal("CHRONOMETER_STOP_DONE LVL", calls.list[1]);
        Assert.InRange(timer.getTotalTime(), 4, 4.1);
        timer.setTimer(2, 0, "", true, false, false, "LVL", calls);
        // Adding 5 s does not extend this run: the stop callback still arrives at about 2 s.
        timer.addToTimer(5);
        Game.Do("wait 1.9");
        Assert.Equal(2, calls.list.Count);
        Game.Do("wait 0.2");
        Assert.Equal(new[] { "COUNTDOWN_DONE LVL", "CHRONOMETER_STOP_DONE LVL", "CHRONOMETER_STOP_DONE LVL" }, calls.list);
        Assert.InRange(timer.getTotalTime(), 2, 2.05);
        timer.setTimer(0, 10, "", false, true, false, "LVL", calls);
        // A 10 s countdown reduced by 9.5 s finishes within 0.6 s.
        timer.addToTimer(-9.5f);
        Game.Do("wait 0.6");
        Assert.Equal("COUNTDOWN_DONE LVL", calls.list[3]);
    }

    [Fact]
    public void DraggingThePointerAimsAndReleasingShootsWhileStaminaLasts()
    {
        LevelController level = Play();
        Game.Do("wait 3");
        SpriteRenderer handle = Game.Find<SpriteRenderer>("PlayerPointer");
        Transform hook = level.player.transform.Find("Hook"), camera = level.theCamera.transform, look = level.player.transform.Find("graphics");
        Func<Ammo[]> shots = UnityEngine.Object.FindObjectsOfType<Ammo>;
        // A 30-pixel drag is too short to fire and only logs a line.
        Assert.Contains("QUE NO COMES?", Game.Output(() => Game.Do("press PlayerPointer", "drag 30 0", "release")));
        Assert.Empty(shots());
        Game.Do("wait 0.1", "press PlayerPointer", "drag 60 0", "wait 0.02");
        Assert.Equal(1f, handle.color.a);
        // Dragging right turns the player's graphics to a y angle of 180 and flips the arm's y
        // scale to -1.
        Assert.Equal(180, look.localEulerAngles.y, 3);
        Assert.Equal(-1, level.player.transform.Find("PlayerArmRotation/graphics").localScale.y);
        Game.Do("release");
        Rigidbody2D shot = Assert.Single(shots()).GetComponent<Rigidbody2D>();
        // Speed scales with drag length: 60 * 20 / 540 ≈ 2.22, times 30, divided by 4, gives about
        // 16.67.
        Assert.Equal(30 * (60 * 20 / 540f) / 4, shot.velocity.magnitude, 3);
        Assert.True(shot.velocity.x < 0 && shot.transform.parent == level.transform);
        Assert.Equal(level.player.transform.Find("PlayerArmRotation/PlayerWeaponFirePoint").position, shot.transform.position);
        Assert.Equal(1, GameManager.instance.currentLevelStats.ShotsAmount);
        Assert.True(Playing("Shoot_1") || Playing("Shoot_2"));
        Assert.NotEqual(new Vector3(10, 15, 0), camera.localPosition);
        Game.Do("wait 0.3");
        // Firing shakes the camera, which settles back at (10, 15, 0) within 0.3 s.
        Assert.Equal(new Vector3(10, 15, 0), camera.localPosition);
        // One shot leaves the stamina fill between 0.6 and 0.8.
        Assert.InRange(Game.Find<RectTransform>("StaminaFill").localScale.x, 0.6f, 0.8f);
        Game.Do("press PlayerPointer", "drag -200 -100", "wait 0.02", "release");
        Assert.Equal(0, look.localEulerAngles.y, 3);
        // A long drag is capped at a speed of 30.
        Assert.Equal(30, shots()[1].GetComponent<Rigidbody2D>().velocity.magnitude, 3);
        Assert.InRange(handle.color.a, 0.01f, 0.99f);
        Assert.NotEqual(hook.position, handle.transform.position);
        Game.Do("wait 0.1");
        // After release, the handle fades out and returns to the hook within 0.1 s.
        Assert.Equal(hook.position, handle.transform.position);
        Assert.Equal(0f, handle.color.a);
        Vector2 at = Camera.main.WorldToScreenPoint(handle.transform.position);
        // A press and release on the handle with no drag fires nothing.
        EngineHost.Mouse(at, true);
        Game.Do("wait 0.02");
        EngineHost.Mouse(at, false);
        Game.Do("wait 0.02");
        Assert.Equal(2, shots().Length);
        Game.Do("press PlayerPointer", "drag -200 -100", "release", "wait 0.1", "press PlayerPointer", "drag -200 -100", "release");
        Assert.Equal(4, GameManager.instance.currentLevelStats.ShotsAmount);
        handle.GetComponent<PointingController>().levelParent = null;
        // Even after 3 s, a fifth shot is refused with a denied sound and no shot; 0.5 s later, it
        // fires.
        Game.Do("wait 3", "press PlayerPointer", "drag -200 -100", "release");
        Assert.Equal(4, shots().Length);
        Assert.True(Playing("Shoot_Denied_1") || Playing("Shoot_Denied_2"));
        Game.Do("wait 0.5", "press PlayerPointer", "drag -200 -100", "release");
        Assert.Equal(5, shots().Length);
        Assert.True(Playing("Shoot_1") || Playing("Shoot_2"));
    }

    [Fact]
    public void CameraButtonsAndShootingBlockEachOtherAndMovePointsMoveThePlayer()
    {
        LevelController level = Play();
        Game.Do("wait 3");
        CircleCollider2D pointer = Game.Find<CircleCollider2D>("PlayerPointer");
        Game.Do("press ButtonMoveCameraLeft", "wait 0.02");
        // Holding a camera button disables the pointer and hides the opposite camera button.
        Assert.False(pointer.enabled || level.buttonMoveCameraRight.gameObject.activeSelf);
        Game.Do("release", "press ButtonMoveCameraRight", "wait 0.02");
        Assert.False(pointer.enabled || level.buttonMoveCameraLeft.gameObject.activeSelf);
        Assert.True(level.buttonMoveCameraRight.gameObject.activeSelf);
        Game.Do("release", "wait 0.02");
        Assert.True(pointer.enabled && level.buttonMoveCameraLeft.gameObject.activeSelf);
        CircleCollider2D left = level.movePoints._movePoints[0].GetComponent<CircleCollider2D>(), right = level.movePoints._movePoints[1].GetComponent<CircleCollider2D>();
        Game.Do("press PlayerPointer");
        // Pressing the pointer disables the move-point colliders and makes both camera buttons
        // non-interactable.
        Assert.False(left.enabled || right.enabled || level.buttonMoveCameraLeft.interactable || level.buttonMoveCameraRight.interactable);
        right.gameObject.SetActive(false);
        Game.Do("release");
        Assert.True(left.enabled && level.buttonMoveCameraLeft.interactable && level.buttonMoveCameraRight.interactable);
        // On release, an inactive move point's collider stays disabled.
        Assert.False(right.enabled);
        Game.Do("wait 0.1", "press MovePointLeft", "release");
        // Tapping the left move point places the player at x -15.
        Assert.Equal(-15, level.player.transform.position.x);
    }

    [Fact]
    public void TwoEnemyHitsEliminateABarricadeAndLoseManagerCountsTheRest()
    {
        LevelController level = Play();
        GameObject barricade = level.loseManager.objectsToLose[0];
        // The Ammo-tagged body does not count as a hit, and the first real enemy leaves the
        // barricade standing.
        Foe(20, 2, "Ammo");
        Foe(20, 2);
        Game.Do("wait 0.1");
        Assert.True(barricade.activeSelf);
        Assert.Equal(2, level.loseManager.totalBarricades);
        Foe(20, 2);
        Game.Do("wait 0.1");
        Assert.True(barricade.GetComponent<Barricade>().eliminated);
        Assert.False(barricade.activeSelf);
        // The second hit eliminates and deactivates the barricade, and the lose manager's count
        // drops from 2 to 1.
        Assert.Equal(1, level.loseManager.totalBarricades);
    }

    [Fact]
    public void TutorialShowsItsSevenPanelsInOrderStoppingTimeAndIsSavedAsSeen()
    {
        LevelController level = Play(true);
        TutorialScript tutorial = Game.Find<TutorialScript>("Tutorial");
        // Index of the first active panel, or -1 when none is shown.
        Func<int> shown = () => Array.FindIndex(tutorial.panels, p => p.activeSelf);
        // The flag reads "true" while the tutorial is pending and becomes "false" only after the
        // last panel is closed.
        Assert.Equal("true", PlayerPrefs.GetString("GAME_TUTORIAL"));
        Game.Do("wait 2.9");
        Assert.Equal(-1, shown());
        Game.Do("wait 0.2");
        float countdown = level.timer.getCoutdownTime();
        Game.Do("wait 1");
        Assert.Equal(0, shown());
        // The first panel pauses time completely, and the countdown holds its value.
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(countdown, level.timer.getCoutdownTime());
        Game.Do("tap ButtonCloseTutorial1");
        Assert.Equal(1, shown());
        Game.Do("tap ButtonCloseTutorial2", "wait 0.5");
        Assert.Equal(-1, shown());
        Assert.Equal(1f, Time.timeScale);
        // Each later panel pair is triggered by an event: an enemy at (-30, 5), reaching wave 2,
        // and the timer running out.
        Foe(-30, 5);
        Game.Do("wait 0.05");
        Assert.Equal(2, shown());
        Game.Do("tap ButtonCloseTutorial3", "wait 0.5");
        Assert.Equal(-1, shown());
        level.spawnController.currentWave = 2;
        Game.Do("wait 0.05");
        Assert.Equal(3, shown());
        Game.Do("tap ButtonCloseTutorial4");
        Assert.Equal(4, shown());
        Game.Do("tap ButtonCloseTutorial5", "wait 0.5");
        Assert.Equal(-1, shown());
        level.timer.addToTimer(-60);
        Game.Do("wait 0.05");
        Assert.Equal(5, shown());
        Game.Do("tap ButtonCloseTutorial6");
        Assert.Equal(6, shown());
        Assert.Equal("true", PlayerPrefs.GetString("GAME_TUTORIAL"));
        Game.Do("tap ButtonCloseTutorial7", "wait 0.5");
        Assert.Equal(-1, shown());
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal("false", PlayerPrefs.GetString("GAME_TUTORIAL"));
    }

    [Fact]
    public void AnEnemyInTheCheckerShowsTheMinimapWithOneSoundUntilShowTimeAfterTheLast()
    {
        Play();
        // The minimap belongs to the left guardian and starts hidden.
        GameObject map = GameObject.Find("GuardianLeft").transform.Find("MiniMapCamera").gameObject;
        Foe(-30, 5, "Ammo");
        Game.Do("wait 0.1");
        Assert.False(map.activeSelf);
        Foe(-30, 5);
        Game.Do("wait 0.1");
        // The first enemy shows the map and plays the approach sound once; the sound stops within
        // 1.5 s.
        Assert.True(map.activeSelf && Playing("Enemy_Approaching"));
        Game.Do("wait 1.5");
        Assert.False(Playing("Enemy_Approaching"));
        Foe(-30, 5);
        Game.Do("wait 2.5");
        Assert.True(map.activeSelf);
        // An enemy arriving while the map is shown keeps it open without replaying the sound.
        Assert.False(Playing("Enemy_Approaching"));
        Game.Do("wait 0.6");
        // The map hides between 2.5 and 3.1 s after the last enemy entered. A new enemy after that
        // shows it and plays the sound again.
        Assert.False(map.activeSelf);
        Foe(-30, 5);
        Game.Do("wait 0.1");
        Assert.True(map.activeSelf && Playing("Enemy_Approaching"));
    }

    [Fact]
    public void TimedLevelGameOverShowsItsViewAndActionsToggleButtonsAndActivePoints()
    {
        // The engine is reset, and the scene is built by hand instead of through Launch.
        EngineHost.Reset();
        Level05Controller level = null;
        UIController ui = null;
        GameObject main = null, barricade = null;
        EngineHost.Build(() =>
        {
            main = new GameObject("Main Camera") { tag = "MainCamera" };
            main.AddComponent<Camera>();
            ui = new GameObject("UI").AddComponent<UIController>();
            ui.levelCompleteView = new GameObject("Complete");
            ui.gameOverView = new GameObject("Over");
            ui.gameOverView.SetActive(false);
            barricade = new GameObject("Barricade (1)");
            level = new GameObject("Level05").AddComponent<Level05Controller>();
            level.levelTimeInSeconds = 60;
            // The Timer is nested under UI_Level/Panel/TextTimer with a TextMeshProUGUI.
            Scenes.Make("TextTimer", Scenes.Make("Panel", Scenes.Make("UI_Level", level.transform).transform).transform).AddComponent<TextMeshProUGUI>().gameObject.AddComponent<Timer>();
            level.levelCamera = Scenes.Make("LevelCamera", level.transform, 5, 7).AddComponent<Camera>();
            level.buttonMoveCameraLeft = new GameObject("Left").AddComponent<Button>();
            level.buttonMoveCameraRight = new GameObject("Right").AddComponent<Button>();
            level.movePoints = new GameObject("Points").AddComponent<movePoints>();
            level.movePoints._movePoints = new[] { new GameObject("P1"), new GameObject("P2") };
            Array.ForEach(level.movePoints._movePoints, p => p.AddComponent<CircleCollider2D>());
            level.movePoints._movePoints[1].SetActive(false);
        });
        EngineHost.Frame();
        // After one frame, the level camera is the main camera.
        Assert.Same(level.levelCamera, Camera.main);
        CircleCollider2D active = level.movePoints._movePoints[0].GetComponent<CircleCollider2D>(), hidden = level.movePoints._movePoints[1].GetComponent<CircleCollider2D>();
        level.disableActions();
        Assert.False(level.buttonMoveCameraLeft.enabled || level.buttonMoveCameraRight.enabled || active.enabled);
        // disableActions leaves an inactive move point's collider as it was, and enableActions
        // does not turn it on either.
        Assert.True(hidden.enabled);
        hidden.enabled = false;
        level.enableActions();
        Assert.True(level.buttonMoveCameraLeft.enabled && level.buttonMoveCameraRight.enabled && active.enabled);
        Assert.False(hidden.enabled);
        Assert.Contains("Game Over", Game.Output(level.GameOver));
        // GameOver shows its view and keeps the main camera active, while it hides the level
        // camera, the barricade and UI_Level.
        Assert.True(ui.gameOverView.activeSelf && main.activeSelf);
        Assert.False(ui.levelCompleteView.activeSelf || level.levelCamera.gameObject.activeSelf || barricade.activeSelf || level.transform.Find("UI_Level").gameObject.activeSelf);
        // The main camera takes the level camera's position, (5, 7, 0).
        Assert.Equal(new Vector3(5, 7, 0), main.transform.position);
    }

    [Fact]
    public void StartingALevelMakesTheUisDirectChildrenTextsAndImagesTransparent()
    {
        Launch();
        Transform ui = GameObject.Find("UI").transform;
        GameObject first = Scenes.Make("First", ui), second = Scenes.Make("Second", ui);
        Text text = first.AddComponent<Text>();
        text.color = Color.red;
        Image image = first.AddComponent<Image>();
        TextMeshProUGUI pro = second.AddComponent<TextMeshProUGUI>();
        RawImage raw = second.AddComponent<RawImage>();
        Text deep = Scenes.Make("Deep", first.transform).AddComponent<Text>();
        Tap();
        // Starting a level sets alpha to 0 on the Text, Image, TextMeshProUGUI and RawImage
        // components of the UI's direct children, keeping their RGB.
        Assert.Equal(new Color(1, 0, 0, 0), text.color);
        Assert.Equal(new Color(1, 1, 1, 0), image.color);
        Assert.Equal(0, pro.color.a + raw.color.a);
        // A grandchild's text is left opaque.
        Assert.Equal(1, deep.color.a);
    }
}
