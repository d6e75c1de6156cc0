/*
 * Counts hits by objects tagged Enemy, whether they collide with it or enter it as a trigger, and
 * deactivates itself when the count reaches hitsToEliminate. It sets eliminated, which LoseManager
 * and Dron read.
 */
using UnityEngine;

/// <summary>
/// Falls after hitsToEliminate arrivals of Enemy-tagged objects and hides itself.
/// </summary>
public class Barricade : MonoBehaviour
{
    public bool eliminated;
    public int hitsToEliminate = 3;

    private int hits;

    private void OnCollisionEnter2D(Collision2D col)
    {
        hit(col.gameObject);
    }

    private void OnTriggerEnter2D(Collider2D col)
    {
        hit(col.gameObject);
    }

    private void hit(GameObject other)
    {
        if (!other.tag.Equals("Enemy"))
        {
            return;
        }

        hits++;
        Debug.Log(gameObject.name + " hit by " + other.name + " (" + hits + "/" + hitsToEliminate + ")");

        // With hitsToEliminate 3, the third enemy hit deactivates it. A value of 0 or less lets
        // the first hit do it.
        if (hits >= hitsToEliminate)
        {
            eliminated = true;
            Debug.Log(gameObject.name + " eliminated");
            gameObject.SetActive(false);
        }
    }
}
