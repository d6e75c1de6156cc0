/*
 * Runs a countdown that can hand over to a chronometer, shows the running time in a TextMeshPro
 * label and reports each finished phase to a callback. setTimer must be called first: it picks the
 * mode, resets the counters and stores the format code, the identifying code and the callback that
 * Update needs before it ticks. Update lowers the countdown or raises the chronometer by frame
 * time, pauses while the GameManager freezes the game, and adds each finished phase to a running
 * total. getFormattedTime produces the same text formats for any value in seconds.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Timer : MonoBehaviour
{
    public float countdownTimeLimit = 20f;
    public float chronometerTimeLimit = 120f;
    public TextMeshProUGUI textTimer;

    /// <summary>
    /// When true, a finished countdown starts the chronometer instead of disabling the timer.
    /// </summary>
    public bool switchToChromother;
    public bool isChronometer;
    public bool isCountdown = true;

    /// <summary>
    /// timerTotal collects the length of each finished phase; it is not updated while a phase is
    /// still running.
    /// </summary>
    private float timerCountdown, timerChronometer, timerTotal;
    /// <summary>
    /// Public so that other code can end the chronometer; Update checks it every frame.
    /// </summary>
    public bool stopTimerChronometer;
    private string timeFormat;
    /// <summary>
    /// Identifier passed back with every callback so that the receiver can tell timers apart.
    /// </summary>
    private string code;
    private IMethodsCallbacks callback;

    private bool isEnabled;

    public Color textCountdownColor;
    public Color textChronometerColor;

    private TimeSpan timeSpan;

    void Awake()
    {
        // Falls back to a TextMeshProUGUI on the same object; if there is none, an error is logged
        // and textTimer stays null.
        if (textTimer == null)
        {
            if (GetComponent<TextMeshProUGUI>() != null)
            {
                textTimer = GetComponent<TextMeshProUGUI>();
            }
            else
            {
                Debug.LogError("Timer Fail: TextTimer Not Founded");
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        // While the GameManager freezes the game, nothing ticks and the label is not refreshed.
        if (GameManager.instance != null && GameManager.instance.FreezeGame)
        {
            return;
        }
        
        // isEnabled is tested first, so code is not read before setTimer has set it.
        if (isEnabled && !code.Equals(string.Empty) && callback != null)
        {
            //Timer
            if (isCountdown)
            {
                if (timerCountdown <= 0)
                {
                    // The overshoot below zero is added back: with a limit of 20 and the counter
                    // at -0.03, 20.03 is added. Time added through addToTimer is not counted,
                    // because only the limit is used.
                    timerTotal += countdownTimeLimit + Mathf.Abs(timerCountdown);
                    if (switchToChromother)
                    {
                        // The chronometer starts at the overshoot plus one second, 1.03 in that
                        // example, and it already ticks in this frame because the chronometer
                        // block runs next.
                        timerChronometer += Mathf.Abs(timerCountdown) + 1;
                        isChronometer = true;
                    }
                    else
                    {
                        isEnabled = false;
                    }
                    timerCountdown = 0;
                    isCountdown = false;
                    callback.onMethodCallback(true, "COUNTDOWN_DONE", code);
                }
                else
                {
                    timerCountdown -= Time.deltaTime;
                }
            }

            if (isChronometer)
            {
                // A limit of 0 means there is no limit, so only stopTimerChronometer can end the
                // chronometer.
                if (stopTimerChronometer || (chronometerTimeLimit != 0 && timerChronometer >= chronometerTimeLimit))
                {
                    timerTotal += timerChronometer;
                    isChronometer = false;
                    isEnabled = false;
                    callback.onMethodCallback(true, "CHRONOMETER_STOP_DONE", code);
                }
                else
                {
                    timerChronometer += Time.deltaTime;
                }
            }

            UpdateUiText();
        }
    }

    public float getCoutdownTime()
    {
        return timerCountdown;
    }

    public float getPositivieTime()
    {
        return timerChronometer;
    }

    /// <summary>
    /// Stays 0 after setTimer until the first phase finishes.
    /// </summary>
    public float getTotalTime()
    {
        return timerTotal;
    }

    private void UpdateUiText()
    {
        // When neither mode is active, timeSpan keeps the last value computed, so the label stays
        // at its last reading.
        if (isCountdown)
        {
            timeSpan = TimeSpan.FromSeconds(timerCountdown);
            textTimer.color = textCountdownColor;
        }
        else if (isChronometer)
        {
            timeSpan = TimeSpan.FromSeconds(timerChronometer);
            textTimer.color = textChronometerColor;
        }

        // Each code shows TimeSpan components, not totals: at 75.5 seconds, code 1 shows 15, code
        // 3 shows 1:15:500 and the default shows 1:15.
        if (timeFormat.Equals("1"))
        {
            textTimer.text = string.Format("{0:D0}", timeSpan.Seconds);
        }
        else if (timeFormat.Equals("2"))
        {
            textTimer.text = string.Format("{0:D0}:{1:D3}", timeSpan.Seconds, timeSpan.Milliseconds);
        }
        else if (timeFormat.Equals("3"))
        {
            textTimer.text = string.Format("{0:D0}:{1:D2}:{2:D3}", timeSpan.Minutes, timeSpan.Seconds, timeSpan.Milliseconds);
        }
        else if (timeFormat.Equals("4"))
        {
            textTimer.text = string.Format("{0:D0}:{1:D2}:{2:D2}:{3:D3}", timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds, timeSpan.Milliseconds);
        }
        else if (timeFormat.Equals("5"))
        {
            textTimer.text = string.Format("{0:D0}:{1:D2}:{2:D2}:{3:D2}:{4:D3}", timeSpan.Days, timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds, timeSpan.Milliseconds);
        }
        else
        {
            textTimer.text = string.Format("{0:D0}:{1:D2}", timeSpan.Minutes, timeSpan.Seconds);
        }
    }

    /// <summary>
    /// Uses the same format codes as UpdateUiText, but for any time value and without touching the
    /// label, for instance to show getTotalTime.
    /// </summary>
    public string getFormattedTime(float time, string formatCode) {
        string returnValue = string.Empty;
        TimeSpan timeSpan = TimeSpan.FromSeconds(time);
        if (formatCode.Equals("1"))
        {
            returnValue = string.Format("{0:D0}", timeSpan.Seconds);
        }
        else if (formatCode.Equals("2"))
        {
            returnValue = string.Format("{0:D0}:{1:D3}", timeSpan.Seconds, timeSpan.Milliseconds);
        }
        else if (formatCode.Equals("3"))
        {
            returnValue = string.Format("{0:D0}:{1:D2}:{2:D3}", timeSpan.Minutes, timeSpan.Seconds, timeSpan.Milliseconds);
        }
        else if (formatCode.Equals("4"))
        {
            returnValue = string.Format("{0:D0}:{1:D2}:{2:D2}:{3:D3}", timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds, timeSpan.Milliseconds);
        }
        else if (formatCode.Equals("5"))
        {
            returnValue = string.Format("{0:D0}:{1:D2}:{2:D2}:{3:D2}:{4:D3}", timeSpan.Days, timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds, timeSpan.Milliseconds);
        }
        else
        {
            returnValue = string.Format("{0:D0}:{1:D2}", timeSpan.Minutes, timeSpan.Seconds);
        }
        return returnValue;
    }

    /// <summary>
    /// Only one mode is set up, and countdown wins if both flags are true. A chronometer clears
    /// the countdown flag; the chronometer flag keeps its value when a countdown is chosen.
    /// </summary>
    public void setTimer(float chronometerTimeLimit, float countDownTimeLimit, string timeFormatCode, bool isChronometer, bool isCountdown,
        bool switchToChronometer, string code, IMethodsCallbacks callback) {
        if (isCountdown)
        {
            this.isCountdown = isCountdown;
            this.countdownTimeLimit = countDownTimeLimit;
            this.timerCountdown = this.countdownTimeLimit;
            this.switchToChromother = switchToChronometer;
        }
        else if (isChronometer)
        {
            this.isChronometer = isChronometer;
            this.isCountdown = false;
            this.chronometerTimeLimit = chronometerTimeLimit;
            this.stopTimerChronometer = false;
        }
        // If both flags are false, neither branch runs, so the mode fields and the countdown value
        // stay as they were while the timer is still enabled.
        this.timeFormat = timeFormatCode;
        this.timerChronometer = 0;
        this.timerTotal = 0;
        this.code = code;
        this.callback = callback;
        isEnabled = true;
    }

    public void addToTimer(float addedTime) {
        // Affects only a running countdown, and a negative value shortens it; calls made in
        // chronometer mode are ignored.
        if (isCountdown) {
            timerCountdown = timerCountdown + addedTime;
        }
    }

}
