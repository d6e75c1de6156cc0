// The player's input for the example host: wait S, tap NAME, press NAME, drag DX DY, release, look, quit.
using System;
using System.Globalization;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Commands
{
    /// <summary>
    /// Screen point of simulated finger 0, kept between commands: press sets it to an object's
    /// screen position and each drag adds to it, so a drag with no press before it starts from the
    /// zero vector.
    /// </summary>
    static Vector2 touch;
    /// <summary>
    /// The EventTrigger that the last press went to. While it is set, release sends PointerUp to it
    /// and clears it instead of lifting finger 0.
    /// </summary>
    static EventTrigger held;

    /// <summary>Runs one command; false once the player quits.</summary>
    public static bool Execute(string line)
    {
        // Runs of spaces give no empty words, so a blank or all-space line gives zero words and
        // returns true without doing anything.
        string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return true;
        }
        // The rest of the trimmed line after the command word, with its spaces kept, so "tap Play
        // Button" names the object "Play Button".
        string argument = line.Trim().Substring(words[0].Length).Trim();
        switch (words[0])
        {
            case "wait":
                // "wait" with no number reads past the words array and throws, and a word that
                // float.Parse rejects throws as well.
                EngineHost.Run(Number(words[1]));
                break;
            case "tap":
                Tap(argument);
                break;
            case "press":
                // GameObject.Find only returns active objects, so an inactive target gets the "No
                // active object" message.
                GameObject target = GameObject.Find(argument);
                if (target == null)
                {
                    Console.WriteLine("No active object named " + argument);
                    break;
                }
                EventTrigger trigger = target.GetComponent<EventTrigger>();
                if (trigger != null)
                {
                    held = trigger;
                    Raise(held, EventTriggerType.PointerDown);
                }
                else
                {
                    // Objects without an EventTrigger get a real touch at their position projected
                    // through Camera.main, and that point becomes the start for later drags.
                    touch = Camera.main.WorldToScreenPoint(target.transform.position);
                    EngineHost.Touch(0, touch);
                }
                EngineHost.Frame();
                break;
            case "drag":
                // The drag is relative: from (100, 200), "drag 10 -5" moves the touch to (110,
                // 195).
                touch += new Vector2(Number(words[1]), Number(words[2]));
                EngineHost.Touch(0, touch);
                EngineHost.Frame();
                break;
            case "release":
                if (held != null)
                {
                    Raise(held, EventTriggerType.PointerUp);
                    held = null;
                }
                else
                {
                    EngineHost.Lift(0);
                }
                EngineHost.Frame();
                break;
            case "look":
                // FindObjectsOfType only lists active objects, so hidden labels are not printed.
                foreach (Text text in UnityEngine.Object.FindObjectsOfType<Text>())
                {
                    Console.WriteLine(text.gameObject.name + ": " + text.text);
                }
                foreach (TextMeshProUGUI text in UnityEngine.Object.FindObjectsOfType<TextMeshProUGUI>())
                {
                    Console.WriteLine(text.gameObject.name + ": " + text.text);
                }
                break;
            case "quit":
                // A false result ends Program's read loop.
                return false;
            default:
                Console.WriteLine("Unknown command: " + words[0]);
                break;
        }
        return true;
    }

    static void Tap(string name)
    {
        GameObject target = GameObject.Find(name);
        Button button = target != null ? target.GetComponent<Button>() : null;
        Toggle toggle = target != null ? target.GetComponent<Toggle>() : null;
        // A button that is not interactable or is disabled is passed over, and a toggle on the
        // same object is tried next.
        if (button != null && button.interactable && button.enabled)
        {
            button.onClick.Invoke();
        }
        else if (toggle != null)
        {
            // Setting isOn makes the toggle raise its onValueChanged, as a click would.
            toggle.isOn = !toggle.isOn;
        }
        else
        {
            Console.WriteLine("No active button or toggle named " + name);
        }
        // The frame still runs when no target was found.
        EngineHost.Frame();
    }

    /// <summary>A press or release on a button that has an EventTrigger, as the UI's event system sends it.</summary>
    static void Raise(EventTrigger trigger, EventTriggerType id)
    {
        foreach (EventTrigger.Entry entry in trigger.triggers)
        {
            if (entry.eventID == id)
            {
                // Every entry with the matching event id is invoked, and each one gets null as its
                // event data.
                entry.callback.Invoke(null);
            }
        }
    }

    static float Number(string word)
    {
        // The invariant culture means "0.5" parses the same on any machine and a decimal comma is
        // rejected.
        return float.Parse(word, CultureInfo.InvariantCulture);
    }
}
