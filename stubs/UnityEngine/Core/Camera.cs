// Stand-in for Unity's UnityEngine.Camera: holds its projection settings and maps screen points to the world.
using System;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 5, fieldOfView = 60;

        // The first enabled camera on an active scene object tagged MainCamera.
        public static Camera main => Engine.SceneObjects().Where(g => g.tag == "MainCamera" && g.activeInHierarchy)
            .SelectMany(g => g.components).OfType<Camera>().FirstOrDefault(c => c.enabled);

        // screen.z is the distance in front of the camera; the camera looks along +z, unrotated.
        public Vector3 ScreenToWorldPoint(Vector3 screen)
        {
            Vector3 p = transform.position;
            float half = orthographic ? orthographicSize : screen.z * (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);
            float perPixel = half / (Screen.height / 2f);
            return new Vector3(p.x + (screen.x - Screen.width / 2f) * perPixel, p.y + (screen.y - Screen.height / 2f) * perPixel, p.z + screen.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 world)
        {
            Vector3 p = transform.position;
            float z = world.z - p.z, half = orthographic ? orthographicSize : z * (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);
            float perPixel = half / (Screen.height / 2f);
            return new Vector3(Screen.width / 2f + (world.x - p.x) / perPixel, Screen.height / 2f + (world.y - p.y) / perPixel, z);
        }
    }
}
