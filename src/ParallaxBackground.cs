using System;
using UnityEngine;

/// <summary>
/// One layer for Parallax: which way it moves against the camera and how fast it eases there.
/// </summary>
[Serializable]
public class ParallaxBackground
{
    public Transform background;
    public bool directionRight;
    public float smooth = 1;
}
