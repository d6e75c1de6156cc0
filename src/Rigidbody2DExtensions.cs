using UnityEngine;

/// <summary>
/// Ballistic launch at a fixed speed: the two angles that hit a target are
/// atan((v² ± √(v⁴ - g(g·dx² + 2·dy·v²))) / (g·dx)).
/// </summary>
public static class Rigidbody2DExtensions
{
    public static bool IsWithinRange(this Rigidbody2D rb, Vector3 target, float force, float arch)
    {
        return discriminant(rb, target, force) >= 0;
    }

    public static void SetTrajectory(this Rigidbody2D rb, Vector3 target, float force, float arch)
    {
        float dx = target.x - rb.position.x;
        float gravity = Mathf.Abs(Physics2D.gravity.y * rb.gravityScale);
        float root = Mathf.Sqrt(discriminant(rb, target, force));
        float lowAngle = Mathf.Atan((force * force - root) / (gravity * Mathf.Abs(dx)));
        float highAngle = Mathf.Atan((force * force + root) / (gravity * Mathf.Abs(dx)));
        // Only these two angles reach the target at this speed: arch picks one, below 0.5 the low one.
        float angle = arch < 0.5f ? lowAngle : highAngle;

        rb.velocity = new Vector2(Mathf.Sign(dx) * force * Mathf.Cos(angle), force * Mathf.Sin(angle));
    }

    private static float discriminant(Rigidbody2D rb, Vector3 target, float force)
    {
        float dx = target.x - rb.position.x;
        float dy = target.y - rb.position.y;
        float gravity = Mathf.Abs(Physics2D.gravity.y * rb.gravityScale);
        float speedSquared = force * force;

        return speedSquared * speedSquared - gravity * (gravity * dx * dx + 2 * dy * speedSquared);
    }
}
