using UnityEngine;

/// <summary>
/// On the level camera; the pointer switches it off while the aiming handle is held.
/// </summary>
public class CameraHandler : MonoBehaviour
{
    public bool activated = true;
}
