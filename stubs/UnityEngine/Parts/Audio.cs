// Stand-in for Unity's audio: AudioSource plays an AudioClip silently in game time (a clip that
// does not loop stops after its length), AudioClip has a name and a length, AudioMixerGroup a name.
using System;
using UnityEngine.Audio;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; private set; }

        private AudioClip() { }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        [NonSerialized] public float time; // playback position in seconds
        [NonSerialized] private bool playing, paused;

        public bool isPlaying { get { return playing; } }

        public void Play()
        {
            time = 0f;
            playing = clip != null;
            paused = false;
        }

        public void Pause()
        {
            paused |= playing;
            playing = false;
        }

        public void UnPause()
        {
            playing = paused;
            paused = false;
        }

        public void Stop()
        {
            playing = paused = false;
            time = 0f;
        }

        private void Update()
        {
            if (!playing)
            {
                return;
            }
            time += Time.deltaTime;
            if (time >= clip.length)
            {
                if (loop)
                {
                    time = clip.length > 0f ? time % clip.length : 0f;
                }
                else
                {
                    Stop();
                }
            }
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object { }
}
