/*
 * Tracks, for one enemy, whether the player can be seen and whether a piece of ammo sits in a box
 * beside it. Trigger callbacks set the in-range flags and remember the last overlapping ammo, and
 * each physics step FixedUpdate reads them. The player counts as seen only when in range, inside
 * the view cone and not blocked by a raycast hit, and being seen tints the sprite red. The same
 * step moves three marker transforms to the box corners and recomputes ammoInArea from the stored
 * ammo position.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnemySenses : MonoBehaviour
{
    public bool playerInRange;
    public bool ammoInRange;
    public bool ammoInArea;
    
    public float offsetX = 18f;
    public float offsetY = 18f;
    /// <summary>
    /// Half-width of the view cone in degrees. Vector2.Angle is unsigned, so the default 60 accepts
    /// a player up to 60 degrees either side of the line to lineOfSightEnd.
    /// </summary>
    public float angleStartingFromLineOfSight = 60F;

    public Transform areaX;
    public Transform areaY;
    public Transform areaXY;

    private Transform ammoTransform;

    [SerializeField] private SpriteRenderer spr;

    [SerializeField] private Transform lineOfSightEnd;
    private Transform player;

    void Start()
    {
        playerInRange = false;
        player = GameObject.Find("Player").transform;
    }

    void FixedUpdate()
    {

        if (CanPlayerBeSeen())
        {
            spr.color = Color.red;
        }
        else
        {
            spr.color = Color.white;
        }

        // The markers trace a box offsetX wide to the left of the enemy and offsetY tall above it.
        areaX.transform.position = new Vector3(transform.position.x - offsetX, transform.position.y, transform.position.z);
        areaY.transform.position = new Vector3(transform.position.x, transform.position.y + offsetY, transform.position.z);
        // areaXY takes its x from areaX and its y from areaY, so it lands on the far corner of
        // that box.
        areaXY.transform.position = new Vector2(areaX.transform.position.x, areaY.transform.position.y);

        if (ammoInRange)
        {
            // The trigger can report ammo that was destroyed without an exit event, so a null
            // transform clears the flags.
            if (ammoTransform != null)
            {
                // Same box as the markers, with strict bounds. With the enemy at (100, 0) and both
                // offsets 18, ammo at (90, 10) is inside, while ammo at (110, 10) or exactly at x
                // 82 is not.
                if (ammoTransform.position.x > transform.position.x - offsetX && ammoTransform.position.x < transform.position.x && ammoTransform.position.y > transform.position.y && ammoTransform.position.y < transform.position.y + offsetY)
                {
                    ammoInArea = true;
                }
                else
                {
                    ammoInArea = false;
                }
            }
            else
            {
                ammoInRange = false;
                ammoInArea = false;
            }
        }
    }

    bool CanPlayerBeSeen()
    {
        if (playerInRange)
        {
            if (PlayerInFieldOfView())
            {
                if (PlayerHiddenByObstacles())
                {
                    return false;
                }

                return true;
            }

            return false;
        }

        return false;
    }

    void OnTriggerStay2D(Collider2D other)
    {
        // This runs on every physics step of overlap, so the flags are set again each step. With
        // several ammo objects overlapping, ammoTransform holds whichever one reported last.
        if (other.transform.tag == "Player")
        {
            playerInRange = true;
        }

        if (other.transform.tag == "Ammo")
        {
            ammoTransform = other.transform;
            ammoInRange = true;
        }
    }

    void OnTriggerExit2D(Collider2D other)
    {
        if (other.transform.tag == "Player")
        {
            playerInRange = false;
        }

        if (other.transform.tag == "Ammo")
        {
            ammoTransform = null;
            ammoInRange = false;
            ammoInArea = false;
        }
    }

    bool PlayerInFieldOfView()
    {
        Vector2 playerPos = (player.position - transform.position);
        Debug.DrawLine(transform.position,player.position,Color.green);

        Vector2 LineOfSightPos = (lineOfSightEnd.position - transform.position);
        Debug.DrawLine(transform.position, lineOfSightEnd.position, Color.blue);

        var angle = Vector2.Angle(playerPos, LineOfSightPos);

        if (angle < angleStartingFromLineOfSight) return true;

        return false;
    }

    bool PlayerHiddenByObstacles()
    {
        float distance = Vector2.Distance(transform.position, player.position);
        
        List<float> distancesToPlayer = new List<float>();
        // The ray length equals the distance to the player, so colliders beyond the player are not
        // hit. Every hit is checked, so any object tagged other than Enemy or Player anywhere on
        // that segment hides the player, whatever the hit order.
        RaycastHit2D[] raycasts = Physics2D.RaycastAll(transform.position, player.position - transform.position, distance);
        Debug.DrawRay(transform.position, player.position - transform.position, Color.red);

        foreach (var ray in raycasts)
        {
            if (ray.transform.tag.Equals("Enemy"))
            {
                continue;
            }

            if (!ray.transform.tag.Equals("Player"))
            {
                return true; //rota visual
            }
        }

        return false;
    }
}
