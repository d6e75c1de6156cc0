/*
 * Drives an orthographic camera from input: holding the left mouse button drags the view, and a
 * two-finger pinch or the scroll wheel changes the zoom within zoomOutMin and zoomOutMax. Each
 * Update applies the pinch and the drag, then clamps the camera inside the levelBoundaries
 * collider, then applies scroll zoom. Every zoom also sets the camera's y to keepObjectInPosition
 * plus offsetY and its z to -15. Start caches the boundary corners once.
 */
using UnityEngine;
using UnityEngine.UI;

public class PanZoom : MonoBehaviour
{
    public Text texto2;
    public GameObject punto;
    public Camera camera;
    private Vector3 touchStart;
    public float zoomOutMin = 1f;
    public float zoomOutMax = 8f;
    public float touchSensitivity = 10f;
    public float mouseSensitivity = 10f;
    public float offsetY = 14;

    private Vector2 initialZoomCenter;

    public BoxCollider2D levelBoundaries;
    Vector3 minBounds;
    Vector3 maxBounds;
    float halfHeight, halfWidth;

    public GameObject keepObjectInPosition;

    void Start()
    {
        if (camera == null)
        {
            camera = Camera.main;
        }

        if (camera == null)
        {
            enabled = false;
            Debug.LogError("PanZoom Error: No Camera Assigned!");
        }

        minBounds = levelBoundaries.bounds.min;
        maxBounds = levelBoundaries.bounds.max;

    }

    void Update()
    {
        if (Input.touchCount == 2)
        {
            Touch touchZero = Input.GetTouch(0);
            Touch touchOne = Input.GetTouch(1);

            //Find the position in the previous frame of each touch.
            Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
            Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

            //Find the magnitude of the vector (the distance) between the touches in each frame.
            float prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;
            float touchDeltaMag = (touchZero.position - touchOne.position).magnitude;

            //Find the difference in the distances between each frame.
            float deltaMagnitudeDiff = touchDeltaMag - prevTouchDeltaMag;

            // Spreading the fingers gives a positive difference, which zoom subtracts from the
            // size, so the view zooms in. For example, 100 to 110 pixels gives 10, and times 10
            // this takes 100 off the size before clamping.
            zoom(deltaMagnitudeDiff, touchSensitivity);
        }

        if (Input.GetMouseButtonDown(0))
        {
             // Stores the world point under the cursor when the press starts. Each held frame
             // moves the camera by the offset back to that point, so it stays under the cursor.
             touchStart = camera.ScreenToWorldPoint(Input.mousePosition);
        }

        if (Input.GetMouseButton(0))
        {
            Vector3 direction = touchStart - camera.ScreenToWorldPoint(Input.mousePosition);
            camera.transform.position += direction;
        }

        Vector3 clampPos = camera.transform.position;

        setCameraMeasures();

        // Clampea que no se puede alejar mas de los bordes
        clampPos.x = Mathf.Clamp(clampPos.x, minBounds.x + halfWidth, maxBounds.x - halfWidth);
        clampPos.y = Mathf.Clamp(clampPos.y, minBounds.y + halfHeight, maxBounds.y - halfHeight);


        camera.transform.position = clampPos;

        float scrollData;
        scrollData = Input.GetAxis("Mouse ScrollWheel");

        zoom(scrollData, mouseSensitivity);
    }

    void setCameraMeasures()
    {
        halfHeight = camera.orthographicSize;
        // Half the visible width follows the aspect ratio: size 5 on a 1920x1080 screen gives
        // 5*1920/1080 ≈ 8.89.
        halfWidth = halfHeight * Screen.width / Screen.height;
    }

    void zoom(float offset, float speed)
    {
        if (offset == 0)
        {
            return;
        }

        camera.orthographicSize = Mathf.Clamp(camera.orthographicSize - (offset * speed), zoomOutMin, zoomOutMax);

        camera.transform.position = new Vector3(camera.transform.localPosition.x, keepObjectInPosition.transform.position.y + offsetY, -15);

    }
}
