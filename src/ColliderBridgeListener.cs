using UnityEngine;

/// <summary>
/// Added by Guardian to its checker: hands the checker's physics messages on to the Guardian.
/// </summary>
public class ColliderBridgeListener : MonoBehaviour
{
    private Guardian guardian;

    public void InitializeForGuardian(Guardian g)
    {
        guardian = g;
    }

    private void OnTriggerEnter2D(Collider2D col)
    {
        guardian.OnTriggerEnter2D(col);
    }

    private void OnCollisionEnter2D(Collision2D col)
    {
        guardian.OnCollisionEnter2D(col);
    }
}
