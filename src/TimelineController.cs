using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

/// <summary>
/// Plays the level's cutscenes on one director and reports each one's end to the callback with the
/// name and code it was started with.
/// </summary>
public class TimelineController : MonoBehaviour
{
    public PlayableDirector director;
    public TimelineAsset[] timelines;

    private IMethodsCallbacks callback;
    private string pendingName;
    private string pendingCode;
    private bool subscribed;

    public void setTimelineControllerCallback(IMethodsCallbacks cb)
    {
        callback = cb;
    }

    public string getTimelineAssetNameByIndex(int index)
    {
        return timelines[index].name;
    }

    public void Play(int index, string name, string code)
    {
        pendingName = name;
        pendingCode = code;

        if (!subscribed)
        {
            director.stopped += onDirectorStopped;
            subscribed = true;
        }

        Debug.Log("Timeline playing: " + name);
        director.Play(timelines[index]);
    }

    private void onDirectorStopped(PlayableDirector stoppedDirector)
    {
        Debug.Log("Timeline finished: " + pendingName);
        callback.onMethodCallback(true, pendingName, pendingCode);
    }
}
