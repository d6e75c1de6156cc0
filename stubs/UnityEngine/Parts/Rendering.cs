// Stand-in for Unity's rendering parts (Canvas, SpriteRenderer, Sprite, Texture2D, Animator,
// ParticleSystem): they only hold state; nothing is drawn or animated.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        public Camera worldCamera;
    }

    public class SpriteRenderer : Component
    {
        public Color color = Color.white;
        public Sprite sprite;
        public bool flipX;
    }

    public class Sprite : Object
    {
        public Bounds bounds { get; private set; }

        private Sprite() { }

        // pivot is normalized within rect, so the bounds are centred on the pivot's opposite offset.
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            Vector3 size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f);
            Vector3 center = new Vector3((0.5f - pivot.x) * size.x, (0.5f - pivot.y) * size.y, 0f);
            return new Sprite { bounds = new Bounds(center, size) };
        }
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        // Stand-in only: the encoded image as it was downloaded (null for a texture made in code).
        public byte[] bytes { get; internal set; }

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class Animator : Behaviour
    {
        [NonSerialized] private List<string> trueBools = new List<string>(); // parameters set true

        public void SetBool(string name, bool value)
        {
            trueBools.Remove(name);
            if (value)
            {
                trueBools.Add(name);
            }
        }

        public bool GetBool(string name)
        {
            return trueBools.Contains(name);
        }
    }

    public class ParticleSystem : Component
    {
        [NonSerialized] private bool playing = true; // playOnAwake, Unity's default

        public bool isPlaying { get { return playing; } }

        public void Play(bool withChildren = true)
        {
            Set(transform, true, withChildren);
        }

        public void Stop(bool withChildren = true)
        {
            Set(transform, false, withChildren);
        }

        private static void Set(Transform t, bool play, bool withChildren)
        {
            ParticleSystem system = t.GetComponent<ParticleSystem>();
            if (system != null)
            {
                system.playing = play;
            }
            if (withChildren)
            {
                foreach (Transform child in t)
                {
                    Set(child, play, true);
                }
            }
        }
    }
}
