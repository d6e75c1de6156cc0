/*
 * At start, launches the ball toward the target with the set force and arch, but only if the range
 * check passes.
 */
using UnityEngine;

public class ThrowPhysicBased : MonoBehaviour
{
    public Rigidbody2D ball;
    public Transform target;
    public float force = 10f;
    public float arch = 0.5f;

    // Use this for initialization
    void Start()
    {
        if (ball.IsWithinRange(target.position, force, arch))
        {
            Debug.Log("we Can");
            ball.SetTrajectory(target.position, force, arch);
        }
    }
}
