/*
 * Drives a drag-to-shoot handle around the hook point rbHook. A touch press on the handle's
 * collider shows the sprite and switches off camera handling and level actions. While the press is
 * held, Update makes the handle follow the first touch within maxDragDistance of the hook, sets
 * force from the drag length, and aims and flips the player graphics. On release a shot fires if
 * force is non-zero and stamina allows it, or a denied sound plays while recovering; force then
 * resets, actions return, and the Release coroutine slides the handle back to the hook while
 * fading it. Stamina regenerates every frame within [0, 1].
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class PointingController : MonoBehaviour
{
    public Transform levelParent;
    [Header("Components")]
    public Rigidbody2D rbHook;
    public Transform firepoint;
    public GameObject WeaponRotation;

    [Header("Firing")]
    public float force;
    private float originalForce;
    public GameObject ammoPrefab;

    [Header("Dragging")]
    public float maxDragDistance=2;
    public float speed=170;

    /// <summary>
    /// Stamina stays within [0, 1]. wasteSpeed is spent on each shot, and recoverSpeed is regained
    /// per second in Update.
    /// </summary>
    public float staminaAmount =1;
    public float wasteSpeed=1;
    public float recoverSpeed=.3f;
    
    [Header("Audio")]
    public string[] shootAudioNames;
    public string[] shootDeniedAudioNames;

    // screenshake
    public float cameraShakeLenght;
    public float cameraShakeAmount;


    SpriteRenderer sprite;
    bool isPressed;
    /// <summary>
    /// isFade is true once the handle sprite is hidden. It gates the hide step in Update so that
    /// step runs once after each release.
    /// </summary>
    bool isFade = true;
    private LevelController levelController;
    cameraShake cameraShake;
    private CameraHandler handler;

    /// <summary>
    /// Previous and next index into each sound list, used so the same name is not picked twice in a
    /// row.
    /// </summary>
    int previousAudioIndexShootEnabled;
    int currentAudioIndexEnabled;

    int previousAudioIndexShootDisabled;
    int currentAudioIndexDisabled;

    /// <summary>
    /// recovering is set when a shot empties stamina and cleared only when stamina is back to 1.
    /// Shots therefore stay blocked for the whole refill, not just until stamina rises above zero.
    /// </summary>
    private bool recovering;
 
    void Awake()
    {
        sprite = GetComponent<SpriteRenderer>();
        // The handle starts invisible. OnMouseDown shows it and Release fades it out.
        sprite.color =  new Color(sprite.color.r, sprite.color.g, sprite.color.b, 0);
        if(levelParent != null)
        {
            levelController = levelParent.GetComponent<LevelController>();
            handler = levelController.theCamera.GetComponent<CameraHandler>();
        }
        else
        {
            // Without levelParent, the controller comes from the object tagged Level, whose
            // LevelController needs theCamera set, since it is read on the next lines.
            levelController = GameObject.FindWithTag("Level").GetComponent<LevelController>();
            handler = levelController.theCamera.GetComponent<CameraHandler>();
        }
        cameraShake = levelController.theCamera.GetComponent<cameraShake>();
    }

    private void Start()
    {
        // originalForce is the full-drag force. force itself is recalculated from it during each
        // drag and zeroed at release.
        originalForce = force;
    }

    // Update is called once per frame
    void Update()
    {
        staminaAmount += recoverSpeed * Time.deltaTime;
        // Clamping makes stamina settle at exactly 1, which the equality test below relies on. For
        // example, at recoverSpeed 0.3 an empty bar takes about 3.3 seconds to refill.
        staminaAmount = Mathf.Clamp(staminaAmount, 0, 1);

        if(staminaAmount == 1 && recovering==true)
        {
            recovering = false;
        }

        if(isPressed)
        {
            if (Input.touchCount > 0)
            {
                Touch t = Input.GetTouch(0);
                Vector2 touchWorldPos = Camera.main.ScreenToWorldPoint(t.position);

                // Pointing converts screen coordinates itself, so it gets the raw touch position
                // rather than touchWorldPos.
                Pointing(t.position);

                float distance = Vector3.Distance(rbHook.position, touchWorldPos);

                if (distance > maxDragDistance)
                {
                    force = originalForce;
                    // Past the limit, the handle is pinned to the circle of radius maxDragDistance
                    // in the touch's direction, and force is full.
                    Vector2 pos = rbHook.position + ((touchWorldPos - rbHook.position).normalized * maxDragDistance);
                    transform.position = new Vector3(pos.x, pos.y, transform.position.z);
                }
                else
                {
                    // Force scales linearly with drag and is cut to zero below 30% of full. With
                    // maxDragDistance 2 and originalForce 100, a drag of 1 gives 50, a drag of 0.5
                    // gives 25 and so becomes 0, and any drag over 2 gives 100.
                    float total = (distance * 100f) / maxDragDistance;
                    float stateOfForce = total / 100;
                    float totalForce = (originalForce * stateOfForce);
                    force = (totalForce < (originalForce * 30 / 100)) ? 0 : totalForce;
                    transform.position = new Vector3(touchWorldPos.x, touchWorldPos.y, transform.position.z);
                }
            }
        }
        else if(!isPressed && isFade == false && transform.position == rbHook.transform.position)
        {
            sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, 0);
            isFade = true;
        }
    }

    void Pointing(Vector3 mousePosition)
    {
        Vector3 dir = Camera.main.ScreenToWorldPoint(mousePosition) - WeaponRotation.transform.position;
        dir.Normalize();
        float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
        // The extra 180 degrees points the weapon away from the drag. A touch straight left of the
        // pivot gives atan2 of 180, plus 180 makes 360, so the weapon faces right.
        WeaponRotation.transform.rotation = Quaternion.Euler(0f, 0f, angle + 180);
    
        // A handle right of the hook turns the player to face left, and a handle left of the hook
        // turns it to face right; equal x leaves the facing unchanged.
        if(rbHook.position.x < transform.position.x)
        {
            flipPlayer(false);
        }
        else if(rbHook.position.x > transform.position.x)
        {
            flipPlayer(true);
        }
    }

    public void setInverseWeaponRotation(bool right)
    {
        if(right)
        {
            // true sets the weapon's local Z angle to 0, and false sets it to 180.
            WeaponRotation.transform.localRotation = Quaternion.Euler(WeaponRotation.transform.localRotation.x, WeaponRotation.transform.localRotation.y, 0);
        }
        else
        {
            WeaponRotation.transform.localRotation = Quaternion.Euler(WeaponRotation.transform.localRotation.x, WeaponRotation.transform.localRotation.y, 180);
        }
        
    }

    public void flipPlayer(bool right)
    {
        if(right == false)
        {
            // Facing left mirrors the body by turning it 180 degrees about Y. The weapon art is
            // flipped on its local Y so it is not drawn upside down.
            transform.parent.Find("graphics").gameObject.transform.localRotation = Quaternion.Euler(0, 180, 0);
            WeaponRotation.transform.Find("graphics").transform.localScale = new Vector3(1, -1, 1);

            GameObject graphics = transform.parent.Find("graphics").gameObject;
            if (graphics != null)
            {
                // head
                Transform head = graphics.transform.Find("head");
                // A 180-degree Y turn negates local z in world space, so the z signs are swapped
                // to keep the world draw order. Head and body get positive z here and negative z
                // when facing right, and the detail gets the opposite.
                head.localPosition = new Vector3(head.localPosition.x, head.localPosition.y, Mathf.Abs(head.localPosition.z));
                Transform headDetail = head.Find("detail");
                headDetail.localPosition = new Vector3(headDetail.localPosition.x, headDetail.localPosition.y, -Mathf.Abs(headDetail.localPosition.z));
                
                // body
                Transform body = graphics.transform.Find("body");
                body.localPosition = new Vector3(body.localPosition.x, body.localPosition.y, Mathf.Abs(body.localPosition.z));
            }
        }
        else if(right == true)
        {
            transform.parent.Find("graphics").gameObject.transform.localRotation = Quaternion.Euler(0, 0, 0);
            WeaponRotation.transform.Find("graphics").transform.localScale = new Vector3(1, 1, 1);

            GameObject graphics = transform.parent.Find("graphics").gameObject;
            if (graphics != null)
            {
                // head
                Transform head = graphics.transform.Find("head");
                head.localPosition = new Vector3(head.localPosition.x, head.localPosition.y, -Mathf.Abs(head.localPosition.z));
                Transform headDetail = head.Find("detail");
                headDetail.localPosition = new Vector3(headDetail.localPosition.x, headDetail.localPosition.y, Mathf.Abs(headDetail.localPosition.z));

                // body
                Transform body = graphics.transform.Find("body");
                body.localPosition = new Vector3(body.localPosition.x, body.localPosition.y, -Mathf.Abs(body.localPosition.z));
            }
        }
    }

    void Shoot()
    {
        // The ammo is parented under levelParent and placed at the firepoint. It is then pushed
        // along the firepoint's up axis with an impulse equal to the current force.
        GameObject ammo = Instantiate(ammoPrefab, levelParent);
        ammo.transform.position = firepoint.position;
        ammo.GetComponent<Rigidbody2D>().AddForce(firepoint.up * force, ForceMode2D.Impulse);
        
        if(GameManager.instance != null)
        {
            GameManager.instance.currentLevelStats.ShotsAmount += 1;
        }

        if (AudioManager.instance != null && shootAudioNames.Length > 0 && !shootAudioNames[0].Equals(string.Empty))
        {
            // The loop rerolls until the index differs from the previous one; with a single name
            // it is skipped and index 0 is used. Both indices start at 0, so the first shot never
            // uses name 0 when there are several names.
            while(previousAudioIndexShootEnabled==currentAudioIndexEnabled && shootAudioNames.Length > 1)
            {
                currentAudioIndexEnabled = UnityEngine.Random.Range(0, shootAudioNames.Length);
            }

            AudioManager.instance.PlayAudio(levelController.GetComponent<LevelConfiguration>().levelBundleName, shootAudioNames[currentAudioIndexEnabled], false);
            previousAudioIndexShootEnabled = currentAudioIndexEnabled;
        }

        // The shake runs only when at least one of its two settings is non-zero.
        if (cameraShake != null && (cameraShakeAmount != 0 || cameraShakeLenght != 0))
        {
            cameraShake.Shake(cameraShakeAmount, cameraShakeLenght);
        }
    }

    private void OnMouseDown()
    {
        if(GameManager.instance != null && GameManager.instance.FreezeGame)
        {
            return;
        }
        
        if (levelController.lostLevel)
        {
            return;
        }
        
        if (handler != null)
        {
            handler.activated = false;
        }

        // The camera handler is switched off above even without a touch, but dragging starts only
        // when a touch is present.
        if (Input.touchCount > 0)
        {
            if (handler != null)
            {
                handler.activated = false;
            }

            isPressed = true;
            sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, 1);
            isFade = false;
            if (levelController != null)
            {
                // Level actions stay off until OnMouseUp calls enableActionsWhenShoot.
                levelController.disableActionsWhenShoot();
            }
        }
    }

    private void OnMouseUp()
    {

        if (GameManager.instance != null && GameManager.instance.FreezeGame)
        {
            return;
        }

        if (levelController.lostLevel)
        {
            return;
        }

        if (handler != null)
        {
            handler.activated = true;
        }
        isPressed = false;

        // A zero force covers releases under the 30% threshold as well as presses that never
        // dragged.
        if (force == 0)
        {
            Debug.Log("QUE NO COMES?");
        }
        else if (staminaAmount > 0 && recovering == false)
        {
            // Each shot costs wasteSpeed of stamina.
            staminaAmount -= wasteSpeed;
            Shoot();
            // A shot that empties stamina starts recovery. With wasteSpeed 1 a full bar allows one
            // shot; with 0.5 it goes 1, then 0.5, then 0, so two shots fit.
            if(staminaAmount <= 0)
            {
                recovering = true;
            }

            staminaAmount = Mathf.Clamp(staminaAmount, 0, 1);
        }
        else if(recovering == true && AudioManager.instance != null && shootDeniedAudioNames.Length > 0)
        {
            // The denied sound plays only during recovery and uses the same no-repeat pick as
            // Shoot.
            while (previousAudioIndexShootDisabled == currentAudioIndexDisabled && shootDeniedAudioNames.Length > 1)
            {
                currentAudioIndexDisabled = UnityEngine.Random.Range(0, shootDeniedAudioNames.Length);
            }

            AudioManager.instance.PlayAudio(levelController.GetComponent<LevelConfiguration>().levelBundleName, shootDeniedAudioNames[currentAudioIndexDisabled], false);
            previousAudioIndexShootDisabled = currentAudioIndexDisabled;
        }
        // A later release without a drag that sets it again fires nothing.
        force = 0;

        if (levelController != null)
        {
            levelController.enableActionsWhenShoot();
        }

        // The coroutine captures the handle position at release and moves it back from there.
        StartCoroutine(Release());
    }

    public void setNewForce(float newForce)
    {
        // This changes the full-drag force. It takes effect from the next drag, because Update
        // rebuilds force from originalForce.
        originalForce = newForce;
    }

    public float getForce(float newForce)
    {
        return originalForce;
    }

    IEnumerator Release()
    {
        Vector3 initPos = transform.position;
        // The loop never runs when the handle is already on the hook, so the divisor in fadeStep
        // is non-zero whenever it is computed. The target is reread each frame in case the hook
        // moves.
        while(transform.position != rbHook.transform.position)
        {
            Vector3 finalPos = rbHook.transform.position;
            float step = speed * Time.deltaTime;
            transform.position = Vector3.MoveTowards(transform.position, finalPos, step);
            // Alpha is the remaining distance divided by the distance at release, so it shrinks as
            // the handle approaches.
            var fadeStep = (transform.position - finalPos).magnitude / (initPos - finalPos).magnitude;
            sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, fadeStep);
            yield return null;
        }
    }
}
