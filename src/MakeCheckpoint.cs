/*
 * Drops an empty Fire-tagged marker at this object's current position every waitTime seconds for
 * as long as the coroutine runs, leaving a trail of checkpoint objects.
 */
using System.Collections;
using UnityEngine;

public class MakeCheckpoint : MonoBehaviour
{
    GameObject objToSpawn;
    public float waitTime = 0.2f;

    private void Start()
    {
        StartCoroutine(DrawPath(waitTime));
    }

    IEnumerator DrawPath(float timeRate)
    {
        while (true)
        {
            objToSpawn = new GameObject("Checkpoint");
            objToSpawn.tag = "Fire";
            objToSpawn.transform.position = this.transform.position;

            yield return new WaitForSeconds(timeRate);
        }
    }
}
