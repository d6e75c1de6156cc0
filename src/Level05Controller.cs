/*
 * Runs one timed level. The level camera replaces the scene's main camera, and a timer counts down
 * levelTimeInSeconds and reports back through onMethodCallback, whose matching completion message
 * ends the level as won. Completed and GameOver both pass through StopLevel, which hands the view
 * back to the object found as "Main Camera" and hides the level UI before the result screen is
 * shown. disableActions and enableActions switch the camera buttons and the colliders of active
 * move points off and on. The wave label is rebuilt every frame from its starting text and
 * GameManager's wave count.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Level05Controller : MonoBehaviour, IMethodsCallbacks
{
    [Header("Level Config")]
    public float levelTimeInSeconds;

    [Header("Level UI")]
    public Text textWaves;
    private string originalTextWaves;
    public Button buttonMoveCameraLeft;
    public Button buttonMoveCameraRight;

    [Header("Components")]
    public Camera levelCamera;
    public Timer timer;
    public movePoints movePoints;

    private UIController ui;
    private GameObject main;

    private const string CODE_WAVE_COUNTDOWN = "WAVE_COUNTDOWN";

    void Awake()
    {
        ui = GameObject.Find("UI").GetComponent<UIController>();
        main = GameObject.Find("Main Camera");
        // The child path UI_Level/Panel/TextTimer must exist under this object. The field is
        // overwritten here even when it is assigned in the Inspector.
        timer = transform.Find("UI_Level").transform.Find("Panel").transform.Find("TextTimer").GetComponent<Timer>();
    }

    // Use this for initialization
    void Start()
    {
        if (GameManager.instance != null)
        {
            // Per-level counters are zeroed at start. GameManager is optional, so each use of it
            // in this class is null-checked.
            GameManager.instance.currentLevelStats.ShotsAmount = 0;
            GameManager.instance.currentLevelStats.TotalEnemyKilled = 0;
        }

        if(Camera.main != null)
        {
            Camera.main.gameObject.SetActive(false);
            // The level camera takes the MainCamera tag, so later Camera.main lookups, such as
            // those in PointingController, resolve to it.
            levelCamera.tag = "MainCamera";
        }

        // This object is passed as the callback target, and CODE_WAVE_COUNTDOWN is the code that
        // onMethodCallback checks for.
        timer.setTimer(0, levelTimeInSeconds, string.Empty, false, true, true, CODE_WAVE_COUNTDOWN, this);

        if(textWaves != null)
        {
            // Saved once, so Update appends the wave count to the original label rather than to
            // the text it wrote the frame before.
            originalTextWaves = textWaves.text;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if(GameManager.instance != null && textWaves != null)
        {
            textWaves.text = originalTextWaves + " " + GameManager.instance.currentLevelStats.MaxWaves;
        }
    }
    
    public void onMethodCallback(bool status, string message, string code)
    {
        // Completion needs a successful status, this level's code and the "COUNTDOWN_DONE" message together.
        if(status && code.Equals(CODE_WAVE_COUNTDOWN) && message.Equals("COUNTDOWN_DONE"))
        {
            Debug.Log("NIVEL COMPLETADO!");
            Completed();
        }
    }

    public void disableActions()
    {
        buttonMoveCameraLeft.enabled = false;
        buttonMoveCameraRight.enabled = false;
        if (movePoints._movePoints != null)
        {
            foreach (GameObject _point in movePoints._movePoints)
            {
                // Only active points are touched; an inactive point keeps whatever collider state
                // it already had.
                if (_point.activeSelf)
                {
                    _point.GetComponent<CircleCollider2D>().enabled = false;
                }
            }
        }
    }

    public void enableActions()
    {
        buttonMoveCameraLeft.enabled = true;
        buttonMoveCameraRight.enabled = true;
        if (movePoints._movePoints != null)
        {
            foreach (GameObject _point in movePoints._movePoints)
            {
                if (_point.activeSelf)
                {
                    _point.GetComponent<CircleCollider2D>().enabled = true;
                }
            }
        }
    }

    public void Completed()
    {
        Debug.Log("Level Completed");
        // StopLevel runs first, so the camera swap and UI hiding happen before the result view and
        // the manager call.
        StopLevel();
        ui.setLevelCompleteView();

        if (GameManager.instance != null)
        {
            Debug.Log("current level to manager: " + GameManager.instance.currentLevel);
            GameManager.instance.levelCompletedManager(GameManager.instance.currentLevel);
        }
    }

    public void GameOver()
    {
        Debug.Log("Game Over");

        if (GameManager.instance != null)
        {
            // Freezing comes before StopLevel. PointingController ignores presses and releases
            // while FreezeGame is set.
            GameManager.instance.FreezeGame = true;
        }
        StopLevel();
        ui.setGameOverView();
    }

    private void StopLevel()
    {
        levelCamera.gameObject.SetActive(false);
        main.gameObject.SetActive(true);
        transform.Find("UI_Level").gameObject.SetActive(false);
        // Copying the position makes the restored camera start where the level camera was looking.
        main.transform.position = levelCamera.transform.position;
        GameObject.Find("Barricade (1)").SetActive(false);
        Debug.Log("Stop Level");
    }

    public void appInfoResponse(bool status, string code, bool enabled, string message, Dictionary<string, string> update)
    {
    }
}
