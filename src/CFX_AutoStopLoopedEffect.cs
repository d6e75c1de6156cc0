/*
 * Counts down effectDuration seconds from each enable, then stops the particle system and its
 * children and disables a CFX_Demo_Translate on the same object if present.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class CFX_AutoStopLoopedEffect : MonoBehaviour
{
    public float effectDuration = 2.5f;
    private float d;
    private void OnEnable()
    {
        d = effectDuration;
    }
    private void Update()
    {
        if (d > 0)
        {
            d -= Time.deltaTime;
            // Runs only on the frame the countdown crosses zero; d then stays non-positive until
            // the next enable.
            if (d <= 0)
            {
                GetComponent<ParticleSystem>().Stop(true);
                CFX_Demo_Translate trns = gameObject.GetComponent<CFX_Demo_Translate>();
                if (trns)
                    trns.enabled = false;
            }
        }
    }
}
