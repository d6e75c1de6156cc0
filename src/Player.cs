/*
 * Each frame, pauses the Animator while the game manager's freeze flag is set, and otherwise sets
 * the pointer's circle collider from stopPlayerControl; touching an object tagged Enemy ends the
 * level.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class Player : MonoBehaviour {
    public LevelController levelController;

    public GameObject PlayerArmRotation;
    public GameObject PlayerPointer;
    public GameObject PlayerWeaponFirePoint;

    Animator animator;

    public bool stopPlayerControl;

    void Start() {
        animator = GetComponent<Animator>();
    }

    void Update() {

        // With no GameManager instance the freeze check is skipped.
        if (GameManager.instance != null) {
            if (GameManager.instance.FreezeGame) {
                animator.enabled = false;
                // Returning early leaves the pointer collider as it last was.
                return;
            }
        }

        animator.enabled = true;
        // The flag is re-applied every frame, so a change takes effect on the next Update.
        if (stopPlayerControl) {
            stopPlayer();
        }
        if (stopPlayerControl == false) {
            enablePlayer();
        }
    }
    public void stopPlayer() {
        if(PlayerPointer != null) {
            PlayerPointer.GetComponent<CircleCollider2D>().enabled = false;
        }
    }
    public void enablePlayer() {
        if (PlayerPointer != null) {
            PlayerPointer.GetComponent<CircleCollider2D>().enabled = true;
        }
    }

    private void OnCollisionEnter2D(Collision2D collision) {
        if (collision.gameObject.tag.Equals("Enemy")) {
            // Enemy contact does nothing when no level controller is assigned.
            if (levelController != null) {
                Debug.LogError("COLISION CON ENEMIGO!");
                levelController.EndLevel();
            }
        }
    }

    void checkRotation() { }
}
