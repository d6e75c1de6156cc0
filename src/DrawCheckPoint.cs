/*
 * Each physics step collects every object tagged Fire and draws green debug lines joining them in
 * array order, tracing a path in the Scene view.
 */
using UnityEngine;

public class DrawCheckPoint : MonoBehaviour
{

    public GameObject[] checkpoint;

    // Update is called once per frame
    void FixedUpdate()
    {
        checkpoint = GameObject.FindGameObjectsWithTag("Fire");
        if (checkpoint.Length > 1)
        {
            for (int i = 0; i < checkpoint.Length - 1; i++)
            {
                Debug.DrawLine(checkpoint[i].transform.position, checkpoint[i + 1].transform.position, Color.green);
            }
        }
    }
}
