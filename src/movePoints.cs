/*
 * Checks each left-button press against every point's circle collider and moves objectToMove to
 * the x of a point that contains the press, keeping its y and z.
 */
using UnityEngine;

/// <summary>
/// A press on one of the points moves objectToMove (the player) along x to that point.
/// </summary>
public class movePoints : MonoBehaviour
{
    public GameObject objectToMove;
    public GameObject[] _movePoints;

    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            Vector2 pressPoint = Camera.main.ScreenToWorldPoint(Input.mousePosition);

            foreach (GameObject point in _movePoints)
            {
                CircleCollider2D pointCollider = point.GetComponent<CircleCollider2D>();

                // Inactive points and disabled colliders are skipped; the loop does not stop at a
                // match, so when overlapping points both contain the press, the last one in the
                // array wins.
                if (point.activeSelf && pointCollider.enabled && pointCollider.OverlapPoint(pressPoint))
                {
                    Vector3 position = objectToMove.transform.position;
                    objectToMove.transform.position = new Vector3(point.transform.position.x, position.y, position.z);
                    Debug.Log(objectToMove.name + " moved to " + point.name);
                }
            }
        }
    }
}
