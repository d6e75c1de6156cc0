using System.Collections;
using UnityEngine;

/// <summary>
/// Shakes its transform around the position it had before the shake.
/// </summary>
public class cameraShake : MonoBehaviour
{
    private IEnumerator shaking;
    private Vector3 restPosition;

    public void Shake(float amount, float length)
    {
        // A shake that starts during another one shakes around the same rest position.
        if (shaking != null)
        {
            StopCoroutine(shaking);
            transform.localPosition = restPosition;
        }

        restPosition = transform.localPosition;
        shaking = Shaking(amount, length);
        StartCoroutine(shaking);
    }

    private IEnumerator Shaking(float amount, float length)
    {
        float elapsed = 0;

        while (elapsed < length)
        {
            Vector2 offset = Random.insideUnitCircle * amount;
            transform.localPosition = restPosition + new Vector3(offset.x, offset.y, 0);
            elapsed += Time.deltaTime;
            yield return null;
        }

        transform.localPosition = restPosition;
        shaking = null;
    }
}
