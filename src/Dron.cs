/*
 * Each frame, unless the game is frozen or its enemy component is dead or out of health, it moves
 * its object along x only. It heads for the nearest barricade in loseManager.objectsToLose that is
 * not eliminated, or for player when none is left, at the enemy's topSpeed per second.
 */
using UnityEngine;

/// <summary>
/// Air enemy: flies along x to the nearest barricade still standing, else to the player, at its
/// enemy's topSpeed.
/// </summary>
public class Dron : MonoBehaviour
{
    public GameObject player;
    public LoseManager loseManager;

    private enemy self;

    void Awake()
    {
        self = GetComponent<enemy>();
    }

    void Update()
    {
        if ((GameManager.instance != null && GameManager.instance.FreezeGame) || self.isDead || self.health <= 0)
        {
            return;
        }

        GameObject target = player;
        float nearest = float.MaxValue;

        foreach (GameObject barricade in loseManager.objectsToLose)
        {
            float distance = Mathf.Abs(barricade.transform.position.x - transform.position.x);

            if (!barricade.GetComponent<Barricade>().eliminated && distance < nearest)
            {
                nearest = distance;
                target = barricade;
            }
        }

        Vector3 position = transform.position;
        // MoveTowards never overshoots: at topSpeed 2 and a 0.5 s frame it moves at most 1 unit
        // and stops on the target's x.
        position.x = Mathf.MoveTowards(position.x, target.transform.position.x, self.topSpeed * Time.deltaTime);
        transform.position = position;
    }
}
