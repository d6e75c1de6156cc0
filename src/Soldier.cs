/*
 * Drives one walking enemy. At spawn it copies its stats from the enemy component on the same
 * object, rolls once whether it is afraid, and picks the nearest barricade that is still standing.
 * Each frame it walks along x toward that barricade, or toward the player once none is left. It
 * jumps when its Sight child reports ammo in the area. When the enemy component's health reaches
 * zero, it swaps its single rigidbody for a ragdoll of hinged child bodies, fades the listed
 * sprites out and destroys itself. A global freeze only turns its animator off.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Soldier : MonoBehaviour
{
    /// <summary>
    /// Barricade being approached. When setTarget finds none, Move puts the player here instead.
    /// </summary>
    public GameObject currentTarget;
    /// <summary>
    /// Candidate barricades. setTarget reads a Barricade component from every non-null entry, so
    /// each entry needs one. Start replaces this list with the lose manager's list when a lose
    /// manager is set.
    /// </summary>
    public GameObject[] targets;
    public GameObject player;
    private Rigidbody2D rb;
    /// <summary>
    /// Sprites faded out after death, together with any direct children that have a SpriteRenderer.
    /// initialize sets them back to full opacity at spawn.
    /// </summary>
    public GameObject[] bodyParts;

    /// <summary>
    /// Copied from the enemy component at start. jump is the upward velocity that Jump applies.
    /// </summary>
    private float health, maxHitsResistance, minHitsResistance, jump;
    /// <summary>
    /// Set when a jump starts and cleared only by landing on top of a Ground collider, so a new
    /// jump waits for that landing.
    /// </summary>
    private bool isFalling;
    public bool isAlsoAChicken = true;

    EnemySenses sense;

    /// <summary>
    /// SET CONFIIGURATION IN ENEMY.CS
    /// </summary>
    [MinMaxRange(0, 9999)]
    MinMaxRange speedRange;
    public float topSpeed;
    /// <summary>
    /// Walking speed in units per second: a random roll from speedRange, capped at topSpeed.
    /// </summary>
    float speed;

    /// <summary>
    /// SET CONFIIGURATION IN ENEMY.CS
    /// </summary>
    float fearProbability;
    public float maxLongestsDistanceStop;
    public float minClosestsDistanceStop;

    float fireRate;
    int scorePerDead;
    bool isDead;
    bool isMoving;

    Animator animator;
    public LoseManager loseManager;

    /// <summary>
    /// Half-width of the x band around a barricade inside which the soldier counts as arrived. For
    /// the player, Move uses a fixed 3 instead.
    /// </summary>
    float targetDistanceOffset = 2;

    /// <summary>
    /// Scratch values for the nearest-barricade search in setTarget. prevDistance holds the best
    /// distance found so far.
    /// </summary>
    float currentDistance = 0, prevDistance = 0;

    public float jumpMaxFrequency = 15, jumpMinFrequency = 15;
    public float deadFadeDelay = 7;

    /// <summary>
    /// Walking direction on x: -1 is left, 1 is right and 0 means arrived.
    /// </summary>
    private int dir = -1;
    // Start is called before the first frame update
    void Start()
    {
        // Must run first, because the fear roll uses fearProbability and setTarget uses the
        // animator.
        getComponents();

        if (player == null) player = GameObject.FindWithTag("Player");
        if (loseManager != null)
        {
            targets = loseManager.objectsToLose;
        }
        // Rolled once at spawn; a scared soldier never jumps.
        isAlsoAChicken = getAmIScare();
        setTarget();
        initialize(maxHitsResistance, health, speedRange, jump, isDead);
    }

    private void getComponents()
    {
        // Runs from Start, which Unity calls after Instantiate returns. So the health, speed and
        // fear values that SpawnController writes to enemy just after instantiating are the ones
        // copied here.
        rb = GetComponent<Rigidbody2D>();
        animator = GetComponent<Animator>();
        maxHitsResistance = GetComponent<enemy>().maxResistance;
        minHitsResistance = GetComponent<enemy>().minResistance;
        health = GetComponent<enemy>().health;
        speedRange = GetComponent<enemy>().speedRange;
        topSpeed = GetComponent<enemy>().topSpeed;
        fearProbability = GetComponent<enemy>().fearProbability;
        jump = GetComponent<enemy>().jump;
        sense = transform.Find("Sight").GetComponent<EnemySenses>();
        fireRate = GetComponent<enemy>().fireRate;
        scorePerDead = GetComponent<enemy>().scorePerDead;
        isDead = GetComponent<enemy>().isDead;

        // Example: a roll of 5.1 from a 2–6 range with topSpeed 4 becomes 4.
        speed = speedRange.GetRandomValue();

        if (speed >= topSpeed)
        {
            speed = topSpeed;
        }
    }

    private bool getAmIScare()
    {
        // The integer roll is 1 to 100, so fearProbability acts as a percent. At 30, rolls 1–30
        // make the soldier scared. At 0 it is never scared, and at 100 or more it always is.
        if (UnityEngine.Random.Range(1, 101) <= fearProbability)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    private void setTarget()
    {
        if (targets != null)
        {
            currentDistance = 0;
            // This sentinel marks that no barricade has been measured yet, so the first standing
            // one is always taken before later ones are compared.
            prevDistance = -10000000000;
            currentTarget = null;

            foreach (GameObject t in targets)
            {
                if (t == null) continue;

                // Barricades marked eliminated are skipped. If all are skipped, currentTarget
                // stays null.
                if (!t.GetComponent<Barricade>().eliminated)
                {
                    currentDistance = Vector3.Distance(transform.position, t.transform.position);

                    if (prevDistance == -10000000000)
                    {
                        prevDistance = currentDistance;
                        currentTarget = t;
                    }
                    else if (currentDistance < prevDistance)
                    {
                        currentTarget = t;
                        prevDistance = currentDistance;
                    }
                }
            }

            // With neither a barricade nor a player, isMoving becomes true, and Update then
            // returns before moving. Otherwise the walk animation is switched on.
            if (currentTarget == null && player == null)
            {
                //No obstacles either player to attack
                animator.SetBool("walk", false);
                isMoving = true;
            }
            else
            {
                animator.SetBool("walk", true);
                isMoving = false;
            }
        }
    }
    // Update is called once per frame
    void Update()
    {
        // A freeze disables the animator through Move(true) and skips death, movement and jumping
        // for that frame.
        if (GameManager.instance != null && GameManager.instance.FreezeGame)
        {
            Move(true);
        }
        else
        {
            if (isDead) return;

            if (isMoving) return;

            // Reads health from the enemy component rather than the local copy. Dead then sets
            // isDead, so the check above stops it from running twice.
            if (GetComponent<enemy>().health <= 0)
            {
                Dead();
            }

            if (currentTarget == null && player == null)
            {
                //No obstacles either player to attack
                destinationReached();
            }
            else
            {
                Move(false);
            }

            Jump();
        }
    }

    private void Move(bool stop)
    {
        if (stop || isDead)
        {
            animator.enabled = false;
            return;
        }

        animator.enabled = true;

        if (currentTarget != null)
        {
            // Example: a barricade at x=10 with offset 2 gives the band (8,12). A soldier at 11
            // stops, one at 13 walks left and one at 7 walks right.
            if (transform.position.x < currentTarget.transform.position.x + targetDistanceOffset && transform.position.x > currentTarget.transform.position.x - targetDistanceOffset)
            {
                dir = 0;
            }
            else if (transform.position.x >= currentTarget.transform.position.x + targetDistanceOffset)
            {
                dir = -1;
            }
            else if (transform.position.x < currentTarget.transform.position.x - targetDistanceOffset)
            {
                dir = 1;
            }
        }
        else if (player != null)
        {
            currentTarget = player;

            // The player band is a fixed ±3 around the player's x, independent of
            // targetDistanceOffset.
            if (transform.position.x > player.transform.position.x - 3 && transform.position.x < player.transform.position.x + 3)
            {
                dir = 0;
            }
            else if (transform.position.x >= player.transform.position.x)
            {
                dir = -1;
            }
            else if (transform.position.x < player.transform.position.x)
            {
                dir = 1;
            }
        }

        if (rb != null)
        {
            if (dir == 0)
            {
                // Arrival reruns setTarget, so the soldier moves on to the next nearest standing
                // barricade, or falls back to the player.
                destinationReached();
            }
            else
            {
                if (dir == 1)
                {
                    // The sign of the x scale mirrors the sprite: positive faces right and
                    // negative faces left.
                    transform.localScale = new Vector3(Mathf.Abs(transform.localScale.x), transform.localScale.y, transform.localScale.z);
                }
                else if (dir == -1)
                {
                    transform.localScale = new Vector3(-Mathf.Abs(transform.localScale.x), transform.localScale.y, transform.localScale.z);
                }

                // Moves the rigidbody position directly instead of using velocity. Example: speed
                // 3 at a 0.02 s frame moves 0.06 units.
                rb.position = new Vector2(rb.position.x + speed * Time.deltaTime * dir, rb.position.y);

                if (dir != 0)
                {
                    animator.SetBool("walk", true);
                }

            }
        }
    }
    void destinationReached()
    {
        setTarget();
    }

    private void OnCollisionEnter2D(Collision2D col)
    {
        if (col.gameObject.tag.Equals("Ground"))
        {
            // A landing counts only when the first contact point lies above the Ground collider's
            // bounds center, so side hits keep isFalling set.
            Vector3 contactPoint = col.contacts[0].point;
            Vector3 center = col.collider.bounds.center;

            bool right = contactPoint.x > center.x;
            bool top = contactPoint.y > center.y;

            if (top)
            {
                isFalling = false;
            }
        }
    }

    private void Jump()
    {
        // ammoInArea comes from the child named Sight; the fear rolled at spawn cancels every jump.
        if (sense.ammoInArea && !isFalling && !isAlsoAChicken)
        {
            // Keeps the current horizontal velocity and replaces the vertical one with jump.
            GetComponent<Rigidbody2D>().velocity = new Vector2(GetComponent<Rigidbody2D>().velocity.x, jump);
            isFalling = true;
        }
    }

    void Dead()
    {
        isDead = true;
        health = 0;

        if (animator != null)
        {
            animator.enabled = false;
        }

        // The root collider and rigidbody go away so that the child bodies set up below carry the
        // physics.
        GetComponent<BoxCollider2D>().enabled = false;
        GetComponent<Animator>().enabled = false;

        Destroy(rb);

        // Every child except Sight needs a Rigidbody2D and a collider: a CircleCollider2D for the
        // child named head, a BoxCollider2D otherwise. Every child but body also needs a
        // HingeJoint2D.
        foreach (Transform child in transform)
        {
            if (child.gameObject.name.Equals("Sight"))
            {
                child.gameObject.SetActive(false);
                continue;
            }
            else
            {
                if (child.name.Equals("head"))
                {
                    child.GetComponent<CircleCollider2D>().enabled = true;
                }
                else
                {
                    child.GetComponent<BoxCollider2D>().enabled = true;
                }
            }

            child.GetComponent<Rigidbody2D>().isKinematic = false;

            if (!child.name.Equals("body"))
                child.GetComponent<HingeJoint2D>().enabled = true;

        }

        // The fade runs after the ragdoll is set up, and its coroutine ends by destroying the
        // whole object.
        StartCoroutine(fadeSoldier());
    }

    IEnumerator fadeSoldier()
    {
        // With no bodyParts array, the object is destroyed at once without waiting.
        if (bodyParts != null)
        {
            yield return new WaitForSeconds(deadFadeDelay);

            float alpha = 1.0f;

            while (alpha > 0)
            {
                // The yield sits inside the per-part loop, so alpha drops by one frame's time only
                // once every n frames. With 4 parts, the fade takes about four seconds.
                alpha -= Time.deltaTime;

                foreach (GameObject item in bodyParts)
                {
                    item.GetComponent<SpriteRenderer>().color = new Color(item.GetComponent<SpriteRenderer>().color.r, item.GetComponent<SpriteRenderer>().color.g, item.GetComponent<SpriteRenderer>().color.b, alpha);

                    if (item.transform.childCount > 0)
                    {
                        foreach (Transform child in item.transform)
                        {
                            SpriteRenderer spr = child.gameObject.GetComponent<SpriteRenderer>();

                            if (spr != null)
                            {
                                spr.color = new Color(spr.GetComponent<SpriteRenderer>().color.r, spr.GetComponent<SpriteRenderer>().color.g, spr.GetComponent<SpriteRenderer>().color.b, alpha);
                            }
                        }
                    }

                    yield return 0;
                }
            }
        }

        Destroy(gameObject);
    }

    /// <summary>
    /// Puts the soldier into its alive state, the reverse of Dead: root collider and animator on, a
    /// Rigidbody2D added if missing, every child body but Sight kinematic with its joint and
    /// collider off, and every body part opaque.
    /// </summary>
    void initialize(float maxHitsResistance, float health, MinMaxRange speed, float jump, bool isDead)
    {
        GetComponent<BoxCollider2D>().enabled = true;
        GetComponent<Animator>().enabled = true;

        if (rb == null)
        {
            rb = gameObject.AddComponent<Rigidbody2D>();
        }

        foreach (Transform child in transform)
        {
            if (child.gameObject.name == "Sight") continue;

            child.GetComponent<Rigidbody2D>().isKinematic = true;

            if (!child.name.Equals("body"))
                child.GetComponent<HingeJoint2D>().enabled = false;

            if (child.name.Equals("head"))
            {
                child.GetComponent<CircleCollider2D>().enabled = false;
            }
            else
            {
                child.GetComponent<BoxCollider2D>().enabled = false;
            }
        }

        if (bodyParts != null)
        {
            foreach (GameObject item in bodyParts)
            {
                item.GetComponent<SpriteRenderer>().color = new Color(item.GetComponent<SpriteRenderer>().color.r, item.GetComponent<SpriteRenderer>().color.g, item.GetComponent<SpriteRenderer>().color.b, 1);
            }
        }
    }
}
