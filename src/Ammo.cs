using UnityEngine;

/// <summary>
/// Damage one shot takes from an enemy's health.
/// </summary>
public class Ammo : MonoBehaviour
{
    public float damage = 10;
}
