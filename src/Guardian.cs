/*
 * Shows the minimap camera object for showTime seconds when an object tagged Enemy enters a
 * trigger, then hides it again. Start adds a ColliderBridgeListener to the checker child's
 * collider and initializes it with this Guardian. OnTriggerEnter2D and Update share the stop flag
 * and the current timer.
 */
using System;
using UnityEngine;

public class Guardian : MonoBehaviour
{
    public GameObject checker;

    public GameObject cameraMiniMap;
    public LevelConfiguration levelConfiguration;

    float current;
    public bool active = true;

    [Header("Audios")]
    public string EnemyApproachingSoundName = "Enemy_Approaching";

    public float showTime = 3f;
    /// <summary>
    /// True while the camera is hidden. The approaching sound plays only when an entry happens
    /// while it is true, so entries during a showing only restart the timer.
    /// </summary>
    bool stop = true;

    void Awake()
    {
        if (checker == null)
            checker = transform.Find("checker").gameObject;

        if (!active)
            hide();
    }

    void Start()
    {
        if (levelConfiguration != null)
        {
        }
        else
            levelConfiguration = GameObject.FindWithTag("Level").GetComponent<LevelConfiguration>();

        Collider2D box = checker.GetComponent<Collider2D>();
        if (box != null)
        {
            ColliderBridgeListener listener = box.gameObject.AddComponent<ColliderBridgeListener>();
            listener.InitializeForGuardian(this);
        }

        // Awake already hid the camera when active is false, so it starts hidden in both cases.
        if (active)
            hide();
    }

    public void OnTriggerEnter2D(Collider2D col)
    {
        if (active && col.gameObject.tag.Equals("Enemy"))
        {
            if (stop)
            {
                if (AudioManager.instance != null)
                {
                    AudioManager.instance.PlayAudio(levelConfiguration.levelBundleName, EnemyApproachingSoundName, false);
                }
            }

            show();
            stop = false;
            // Restarts the full showTime window on every qualifying entry.
            current = 0;
        }
    }

    public void OnCollisionEnter2D(Collision2D col)
    { }

    void Update()
    {
        if (!stop)
        {
            current += Time.deltaTime;
            if (current >= showTime)
            {
                current = 0;
                stop = true;

                hide();
            }
        }
    }

    void show()
    {
        cameraMiniMap.SetActive(true);
    }

    void hide()
    {
        cameraMiniMap.SetActive(false);
    }
}
