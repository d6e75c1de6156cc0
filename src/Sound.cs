using System;
using UnityEngine;

/// One clip of an AudioBundle. It plays through the AudioSource AudioManager binds when the
/// bundle's group is built; before that it has no source and does nothing.
[Serializable]
public class Sound
{
    public AudioClip clip;
    public float volume = 1;
    public bool loop;

    private AudioSource source;
    private bool paused;

    public void SetSource(AudioSource source)
    {
        this.source = source;
        source.clip = clip;
        source.volume = volume;
        source.loop = loop;
        paused = false;
    }

    public void Play()
    {
        if (source == null) return;
        paused = false;
        source.Play();
    }

    public void Stop()
    {
        if (source == null) return;
        paused = false;
        source.Stop();
    }

    public void Pause()
    {
        if (source == null || !source.isPlaying) return;
        source.Pause();
        paused = true;
    }

    public bool isPlaying()
    {
        return source != null && source.isPlaying;
    }

    public bool canResumeAudio()
    {
        return source != null && paused;
    }

    public void ResumeFromPause()
    {
        if (source == null) return;
        paused = false;
        source.UnPause();
    }
}
