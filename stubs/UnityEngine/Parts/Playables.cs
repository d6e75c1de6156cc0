// Stand-in for Unity's Timeline playback: a PlayableDirector plays its asset for the asset's
// duration in game time, then stops and raises `stopped`. A TimelineAsset here has no tracks.
using System;

namespace UnityEngine.Playables
{
    public enum PlayState { Paused, Playing }

    public abstract class PlayableAsset : ScriptableObject
    {
        public virtual double duration { get { return double.PositiveInfinity; } }
    }

    public class PlayableDirector : Behaviour
    {
        public PlayableAsset playableAsset;
        [NonSerialized] public double time;
        [NonSerialized] private bool started; // Unity's playable graph exists between Play and Stop

        [field: NonSerialized] public event Action<PlayableDirector> stopped;

        [field: NonSerialized] public PlayState state { get; private set; }

        public double duration { get { return playableAsset != null ? playableAsset.duration : 0d; } }

        public void Play()
        {
            started = true;
            state = PlayState.Playing;
        }

        public void Play(PlayableAsset asset)
        {
            playableAsset = asset;
            Play();
        }

        public void Pause()
        {
            state = PlayState.Paused;
        }

        public void Stop()
        {
            state = PlayState.Paused;
            time = 0d;
            if (started)
            {
                started = false;
                if (stopped != null)
                {
                    stopped(this);
                }
            }
        }

        private void Update()
        {
            if (state != PlayState.Playing)
            {
                return;
            }
            time += Time.deltaTime;
            if (time >= duration)
            {
                Stop();
            }
        }
    }
}

namespace UnityEngine.Timeline
{
    using UnityEngine.Playables;

    public class TimelineAsset : PlayableAsset
    {
        public enum DurationMode { BasedOnClips, FixedLength }

        public DurationMode durationMode = DurationMode.FixedLength;
        public double fixedDuration;

        // Without tracks a duration based on clips is 0.
        public override double duration { get { return durationMode == DurationMode.FixedLength ? fixedDuration : 0d; } }
    }
}
