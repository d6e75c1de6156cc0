/*
 * Runs one level from setup to its end screen. Awake links the player, pointer, UI canvas and the
 * level's own camera, and Start loads stats, starts the wave countdown timer and music, and plays
 * the opening cutscene. The timer and timeline report back through onMethodCallback, which moves
 * the level along its stages: spawning after the intro, enabling the finish button when the
 * countdown ends, and the win or lose cutscene before Completed or GameOver. Update keeps the
 * stamina bar, wave label and animated score in step with the shared GameManager stats.
 */
#region Usings

using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

#endregion Usings

/// <summary>
/// Acts as the callback target for both the Timer and the TimelineController, which tell the stages
/// apart by the code and message they send back.
/// </summary>
[RequireComponent(typeof(LevelConfiguration))]
public class LevelController : MonoBehaviour, IMethodsCallbacks {
    // Level configurations
    private string levelName;

    #region SerializeField Methods

    [Header("Level Player")]
    public GameObject player;

    [Header("Level Config")]
    public float levelTimeMinutes; // Minutes needed to finish the level

    public float levelTimeSeconds; // Seconds needed to finish the level

    /// <summary>
    /// Total countdown length built in Start from the minutes and seconds fields.
    /// </summary>
    private float levelTimeInSeconds;

    [Header("User Interface")]
    public Text textLevelInitialMessage; // User interface textLevel countDown

    public TextMeshProUGUI textScore; // User interface level score
    public TextMeshProUGUI textWaves; // User interface level waves

    [SerializeField]
    private RectTransform staminaFuelFill; // User interface stamina value

    public Button buttonFinishLevel;
    public Button buttonMoveCameraLeft;
    public Button buttonMoveCameraRight;
    public TimelineController timeline;

    [Header("Level Components")]
    public GameObject theCamera;

    private Camera _camera; // Camera

    public Timer timer; // Waves, Countdown and total chronometer
    public movePoints movePoints;

    [Header("AdBanner Config")]
    public bool bannerShowAtStartHideAtGameOver = false; // Manual type for showing ad banner at the beginning of level / GameOver state

    [Header("Assign from this level")]
    public SpawnController spawnController;
    public LoseManager loseManager;

    [Header("AutoAssigned when level is instantiated:")]
    public UIController ui;
    public GameObject mainCamera;

    #endregion SerializeField Methods

    #region Other Methods

    private Player _player;
    private PointingController _pointingController;

    /// <summary>
    /// Code passed to the timer, so onMethodCallback can tell timer events apart from cutscene
    /// events.
    /// </summary>
    private const string CODE_WAVE_COUNTDOWN = "WAVE_COUNTDOWN";
    private const string CODE_TIMELINE = "ITS_A_TIMELINE";

    private OnEnableInvisible enableInvisibleScript;

    /// <summary>
    /// True while AnimateText is counting, so Update never starts a second copy of the coroutine.
    /// </summary>
    private bool running = false;
    /// <summary>
    /// Score currently shown on screen, which trails the real score during the count-up animation.
    /// </summary>
    private int prevScore = 0;
    /// <summary>
    /// Set when the countdown finishes; EndLevel reads it to choose between stopping the
    /// chronometer (win path) and Lose.
    /// </summary>
    public bool levelCompleted = false;
    /// <summary>
    /// Once set, the countdown handlers in onMethodCallback ignore later timer events, so a lost
    /// level cannot also be won.
    /// </summary>
    public bool lostLevel = false;

    #endregion Other Methods

    #region Audio Clips

    [Header("Audio")]
    public string levelCompletedSoundName = string.Empty;

    public string gameOverSoundName = string.Empty;
    public string buttonFinishLevelSoundName = string.Empty;

    #endregion Audio Clips

    #region OnIsPlaying Logic

    /// <summary>
    /// Label text as first read from textWaves, cached so the wave count is appended to a fixed
    /// prefix each frame instead of piling up.
    /// </summary>
    private string originalTextWaves = string.Empty;

    [Header("Cutscenes")]
    public bool InitialCutscene = true;

    private UtilsCustom utils = new UtilsCustom();
    /// <summary>
    /// Timeline asset names for the start, win and lose cutscenes; onMethodCallback matches the
    /// finished cutscene's message against them.
    /// </summary>
    private string startNameAsCode = string.Empty;
    private string winNameAsCode = string.Empty;
    private string loseNameAsCode = string.Empty;

    #endregion OnIsPlaying Logic

    #region Unity Methods

    private void Awake() {
        // Falls back to the object tagged "Player" when none is assigned in the Inspector.
        if (player == null)
            player = GameObject.FindWithTag("Player");
        _player = player.GetComponent<Player>();

        // Gives the Player and its pointer a reference back to this level, so they can reach it.
        _player.levelController = this;
        _pointingController = _player.PlayerPointer.GetComponent<PointingController>();
        _pointingController.levelParent = this.transform;

        if (ui == null)
            ui = GameObject.Find("UI").GetComponent<UIController>();

        if (Camera.main != null) {
            mainCamera = Camera.main.gameObject;
            // The scene's main camera is hidden while the level runs and is shown again in
            // StopLevel.
            mainCamera.gameObject.SetActive(false); // disable MainCamera temporaly for CameraHazyland
        } else {
            mainCamera = GameObject.Find("Main Camera");
        }
        _camera = theCamera.transform.Find("Camera").GetComponent<Camera>();
        // Retagging the level camera makes it the one Unity returns from Camera.main while the
        // level is active.
        _camera.tag = "MainCamera";
        ui.GetComponent<Canvas>().worldCamera = _camera;

        enableInvisibleScript = ui.GetComponent<OnEnableInvisible>();
        movePoints.objectToMove = player;
    }

    private void Start() {
        if (buttonFinishLevel != null)
            buttonFinishLevel.gameObject.SetActive(false);

        // Fills the intro text with the localized string named in this level's LevelConfiguration.
        utils.setLanguageToTextsByGivenName(new Text[] { textLevelInitialMessage }, new string[] { GetComponent<LevelConfiguration>().initialMessageTextName });

        // Show AdBanner
        if (GameManager.instance != null && AdvertisementsManager.instance != null && GameManager.instance.useAds && bannerShowAtStartHideAtGameOver == true) {
            AdvertisementsManager.instance.showBanner();
        }

        /** FIRST TIME LEVEL LOAD **/

        if (GameManager.instance != null) {
            GameManager.instance.FreezeGame = false;
            GameManager.instance.clearLevelStats();
            levelName = GetComponent<LevelConfiguration>().levelBundleName;

            int bestScore = 0;
            // Loads the stored best score for this level, keyed by its bundle name, or 0 if none
            // is saved. Completed compares against this value.
            if (PlayerPrefs.HasKey(levelName)) {
                bestScore = PlayerPrefs.GetInt(levelName, 0);
            }

            GameManager.instance.currentLevelStats.level = levelName;
            GameManager.instance.currentLevelStats.BestScore = bestScore;
            GameManager.instance.currentLevelStats.ShotsAmount = 0;
            GameManager.instance.currentLevelStats.TotalEnemyKilled = 0;
        }

        if (enableInvisibleScript != null) {
            enableInvisibleScript.SetGameObjectsInvisibles();
        }

        if (timer == null)
            timer = transform.Find("UI_Level").transform.Find("Panel").Find("Timer").GetComponent<Timer>();

        // Adds to the field's starting value of 0, so for example 2 minutes and 30 seconds gives
        // 120 + 30 = 150 seconds.
        levelTimeInSeconds += levelTimeMinutes * 60;
        levelTimeInSeconds += levelTimeSeconds;

        // Registers this controller as the timer's callback under CODE_WAVE_COUNTDOWN. The timer's
        // COUNTDOWN_DONE and CHRONOMETER_STOP_DONE messages come back through onMethodCallback.
        timer.setTimer(0, levelTimeInSeconds, string.Empty, false, true, true, CODE_WAVE_COUNTDOWN, this);

        PlayLevelMusic();
        if (AudioManager.instance != null)
            AudioManager.instance.createBundleGroup(GetComponent<LevelConfiguration>().levelEnemiesBundleName, true);

        if (timeline != null)
            timeline.setTimelineControllerCallback(this);

        // Cutscene 0 is the intro. Its finish arrives in onMethodCallback with startNameAsCode as
        // the message, and that starts spawning.
        if (InitialCutscene) {
            int cutsceneIndex = 0;
            startNameAsCode = timeline.getTimelineAssetNameByIndex(cutsceneIndex);
            timeline.Play(cutsceneIndex, startNameAsCode, CODE_TIMELINE);
        } else {
            Debug.LogError("WITHOUT A CUTSCENE");
            // With no cutscene, startNameAsCode still holds its initial value, so the message
            // matches the start branch. That branch is checked before the win and lose branches,
            // so spawning starts immediately.
            onMethodCallback(true, startNameAsCode, CODE_TIMELINE);
        }
    }

    private void Update() {
        // Runs every frame, so it needs _pointingController, which is set in Awake.
        setStaminaAmount(_pointingController.staminaAmount);

        getTextWaves();
        if (GameManager.instance != null) {
            if (textWaves != null) {
                textWaves.text = originalTextWaves + " " + GameManager.instance.currentLevelStats.MaxWaves;
            }
            if (textScore != null) {
                // A score change starts the count-up animation unless one is already running. The
                // running animation catches up to further increases on its own.
                if ((prevScore != GameManager.instance.currentLevelStats.Score) && (!running)) {
                    running = true;
                    StartCoroutine(AnimateText());
                }
            }
        }
    }

    #endregion Unity Methods

    #region OnPlaying Logic

    private void setStaminaAmount(float _amount) {
        // Only the x scale changes, so an amount of 0.5 shows the fill bar at half its full width.
        staminaFuelFill.localScale = new Vector3(_amount, 1, 1);
    }

    /// <summary>
    /// Counts the displayed score up by 1 every 0.05 seconds. A jump from 10 to 30 takes 20 steps,
    /// about one second.
    /// </summary>
    private IEnumerator AnimateText() {
        while (prevScore < GameManager.instance.currentLevelStats.Score) {
            prevScore++;
            textScore.text = prevScore.ToString();
            yield return new WaitForSeconds(0.05f);
        }
        running = false;
    }

    private void getTextWaves() {
        if (textWaves != null && originalTextWaves.Equals(string.Empty))
            originalTextWaves = textWaves.text;
    }

    #endregion OnPlaying Logic

    #region Level Methods

    /// <summary>
    /// Called from the finish button. It hides the button and plays its sound once, then either
    /// stops the chronometer or loses the level.
    /// </summary>
    public void EndLevel() {
        if (buttonFinishLevel != null && buttonFinishLevel.gameObject.activeSelf) {
            buttonFinishLevel.gameObject.SetActive(false);
            if (!buttonFinishLevelSoundName.Equals(string.Empty)) {
                PlayLevelSound(buttonFinishLevelSoundName);
            }
        }
        if (levelCompleted) {
            // Stopping the chronometer leads the timer to send CHRONOMETER_STOP_DONE, which
            // onMethodCallback turns into Win.
            timer.stopTimerChronometer = true;
        } else if (levelCompleted == false) {
            Lose();
        }
    }

    /// <summary>
    /// Shared teardown for Win, Lose, Completed and GameOver. It swaps back to the scene's main
    /// camera with a fixed position, scale and orthographic size, copies the level camera's
    /// rotation, hides the level UI and stops the music.
    /// </summary>
    public void StopLevel() {
        _camera.gameObject.SetActive(false); // Designed one
        theCamera.SetActive(false);
        mainCamera.transform.position = new Vector3(0, 0, -35.8f);
        mainCamera.transform.rotation = _camera.transform.rotation;
        mainCamera.transform.localScale = new Vector3(1, 1, 1);
        mainCamera.gameObject.GetComponent<Camera>().orthographicSize = 100f;

        transform.Find("UI_Level").gameObject.SetActive(false);

        mainCamera.gameObject.SetActive(true); // ON MainCamera

        // The UI canvas must render through the camera that is active again, or it would keep
        // pointing at the disabled level camera.
        ui.GetComponent<Canvas>().worldCamera = mainCamera.GetComponent<Camera>(); //change camera at start_game

        // Stop Music
        StopMusic(GetComponent<LevelConfiguration>().levelMusicName);

        // Hide AdBanner
        if (GameManager.instance != null && AdvertisementsManager.instance != null && GameManager.instance.useAds && bannerShowAtStartHideAtGameOver == true) {
            AdvertisementsManager.instance.hideBanner();
        }

        Debug.Log("Stop Level");
    }

    private void uploadScore() {
        string gamePlayerAlias = PlayerPrefs.GetString("GAME_PLAYER_ALIAS", string.Empty);
        int levelScore = GameManager.instance.currentLevelStats.Score;

        // Uploads only if the player has stored an alias and scored at least 50. A score of 49, or
        // a blank alias, sends nothing.
        if (!gamePlayerAlias.Equals(string.Empty) && levelScore >= 50f) {
            HighScoresModel uploadHighScore = new HighScoresModel(gamePlayerAlias, levelScore);

            FirebaseService fbService = new FirebaseService();
            fbService.setScore(uploadHighScore, GetComponent<LevelConfiguration>().levelBundleName);
        }
    }

    /// <summary>
    /// Stops spawning and records the total time, then plays cutscene 1. Completed runs only once
    /// that cutscene reports back.
    /// </summary>
    public void Win() {
        levelCompleted = true;
        StopLevel();
        spawnController.stopSpawning();
        if (GameManager.instance != null) {
            // Left on during the win cutscene and switched off again in Completed.
            GameManager.instance.KillEveryone = true;
            GameManager.instance.currentLevelStats.TotalTime = timer.getTotalTime();
        }

        int cutsceneIndex = 1;
        winNameAsCode = timeline.getTimelineAssetNameByIndex(cutsceneIndex);
        timeline.Play(cutsceneIndex, winNameAsCode, CODE_TIMELINE);
    }

    public void Completed() {
        Debug.Log("Level Completed");

        if (GameManager.instance != null) {
            GameManager.instance.FreezeGame = true;
            GameManager.instance.KillEveryone = false;
        }

        // Saves the new best only when it beats the best loaded in Start, under the same levelName
        // key.
        if (GameManager.instance != null && GameManager.instance.currentLevelStats.Score > GameManager.instance.currentLevelStats.BestScore) {
            PlayerPrefs.SetInt(levelName, GameManager.instance.currentLevelStats.Score);
        }

        if (GameManager.instance != null) {
            uploadScore(); // upload database
            Debug.Log("current level to manager: " + GameManager.instance.currentLevel);
            GameManager.instance.levelCompletedManager(GameManager.instance.currentLevel);
        }

        StopLevel();

        PlayLevelSound(levelCompletedSoundName);
        if (AudioManager.instance != null)
            AudioManager.instance.removeBundleGroup(GetComponent<LevelConfiguration>().levelBundleName.ToUpper());
        ui.setLevelCompleteView();
    }

    /// <summary>
    /// Mirrors Win but plays cutscene 2, whose end leads to GameOver. It also freezes the game
    /// right away.
    /// </summary>
    public void Lose() {
        lostLevel = true;
        StopLevel();
        spawnController.stopSpawning();
        if (GameManager.instance != null) {
            GameManager.instance.FreezeGame = true;
            GameManager.instance.currentLevelStats.TotalTime = timer.getTotalTime();
        }

        int cutsceneIndex = 2;
        loseNameAsCode = timeline.getTimelineAssetNameByIndex(cutsceneIndex);
        timeline.Play(cutsceneIndex, loseNameAsCode, CODE_TIMELINE);
    }

    public void GameOver() {
        Debug.Log("Game Over");

        if (GameManager.instance != null) {
            GameManager.instance.FreezeGame = true;
        }

        StopLevel();

        PlayLevelSound(gameOverSoundName);

        if (AudioManager.instance != null)
            AudioManager.instance.removeBundleGroup(GetComponent<LevelConfiguration>().levelBundleName.ToUpper());

        ui.setGameOverView();
    }

    #endregion Level Methods

    #region Audio Methods

    private void PlayLevelMusic() {
        if (GameManager.instance != null && AudioManager.instance != null) {
            GameSettings gameSettings = GameManager.instance.getGameSettings();
            // Whether music plays follows the player's stored settings. The level's music name is
            // passed either way.
            AudioManager.instance.setMusicEnabled(gameSettings.musicEnabled, GetComponent<LevelConfiguration>().levelMusicName);
        } else {
            Debug.Log("Level Controller GAME MANAGER INSTANCE and AUDIO MANAGER INSTANCE ARE NULL");
        }
    }

    private void PlayLevelSound(string soundName) {
        if (AudioManager.instance == null) {
            Debug.LogError("LevelController PlayLevelSound() Error: audioManager NULL");
            return;
        }

        // Level sounds are looked up inside this level's bundle by name.
        AudioManager.instance.PlayAudio(GetComponent<LevelConfiguration>().levelBundleName, soundName, false);
    }

    private void StopMusic(string musicName) {
        if (AudioManager.instance == null) {
            Debug.LogError("UIController StopMusic() Error: audioManager NULL");
            return;
        }

        AudioManager.instance.StopAudio(GetComponent<LevelConfiguration>().levelBundleName, musicName);
    }

    #endregion Audio Methods

    #region Callback subscription methods

    /// <summary>
    /// Asures that the action will only receive one type of response depending who triggers it first
    /// </summary>
    /// <param name="status"></param>
    /// <param name="message"></param>
    /// <param name="code"></param>
	public void onMethodCallback(bool status, string message, string code) {
        // Callbacks with a false status are ignored.
        if (status == true) {

            // When the countdown ends, the level counts as completed, but the player must still
            // press the finish button, which goes through EndLevel.
            if (code.Equals(CODE_WAVE_COUNTDOWN) && message.Equals("COUNTDOWN_DONE") && !lostLevel) {
                loseManager.DestroyTrees();
                levelCompleted = true;
                if (buttonFinishLevel != null) {
                    buttonFinishLevel.gameObject.SetActive(true);
                }
            }
            // This check starts a separate else-if chain, so a countdown message is also tested
            // against the cutscene branches below.
            if (code.Equals(CODE_WAVE_COUNTDOWN) && message.Equals("CHRONOMETER_STOP_DONE") && !lostLevel) {
                Win();
            }
            else if (code.Equals(CODE_TIMELINE) && message.Equals(startNameAsCode)) {
                // Spawning starts only if the spawner object is active.
                if (spawnController.gameObject.activeSelf)
                    spawnController.startSpawning();
            }
            else if (code.Equals(CODE_TIMELINE) && message.Equals(winNameAsCode)) {
                Completed();
            }
            else if (code.Equals(CODE_TIMELINE) && message.Equals(loseNameAsCode)) {
                GameOver();
            }
        }
    }

    /// <summary>
    /// Part of IMethodsCallbacks. This controller does nothing with app info responses.
    /// </summary>
    public void appInfoResponse(bool status, string code, bool enabled, string message, Dictionary<string, string> update) {
    }

    #endregion Callback subscription methods

    #region Point Methods

    /// <summary>
    /// While a camera-move button is held, player control is paused and the opposite button is
    /// hidden. The matching enable method restores both on release.
    /// </summary>
    public void disableActionsWhenButtonLeft() {
        _player.stopPlayerControl = true;
        buttonMoveCameraRight.gameObject.SetActive(false);
    }

    public void disableActionsWhenButtonRight() {
        _player.stopPlayerControl = true;
        buttonMoveCameraLeft.gameObject.SetActive(false);
    }

    public void disableButtonMoveCameraLeft() {
        buttonMoveCameraLeft.gameObject.SetActive(false);
    }

    public void disableButtonMoveCameraRight() {
        buttonMoveCameraRight.gameObject.SetActive(false);
    }

    public void enableActionsWhenButtonsReleasedRight() {
        _player.stopPlayerControl = false;
        buttonMoveCameraLeft.gameObject.SetActive(true);
    }

    public void enableActionsWhenButtonsReleasedLeft() {
        _player.stopPlayerControl = false;
        buttonMoveCameraRight.gameObject.SetActive(true);
    }

    /// <summary>
    /// While a shot is in progress, the camera buttons stop responding and the colliders of active
    /// move points are turned off, so those points get no 2D physics hits.
    /// </summary>
    public void disableActionsWhenShoot() {
        buttonMoveCameraLeft.interactable = false;
        buttonMoveCameraRight.interactable = false;

        // Inactive points are skipped, both here and when the colliders are turned back on in
        // enableActionsWhenShoot.
        if (movePoints._movePoints != null) {
            foreach (GameObject point in movePoints._movePoints) {
                if (point.activeSelf) {
                    point.GetComponent<CircleCollider2D>().enabled = false;

                }
            }

        }

    }

    public void enableActionsWhenShoot() {
        buttonMoveCameraLeft.interactable = true;
        buttonMoveCameraRight.interactable = true;

        if (movePoints._movePoints != null) {
            foreach (GameObject point in movePoints._movePoints) {
                if (point.activeSelf) {
                    point.GetComponent<CircleCollider2D>().enabled = true;
                }
            }
        }
    }

    #endregion Point Methods
}
