/*
 * Zooms the camera with a two-finger pinch. It changes orthographicSize when the camera is
 * orthographic and fieldOfView otherwise.
 */
using UnityEngine;

public class PinchZoom : MonoBehaviour
{
    public Camera currentCamera;

    [Header("Orthographic Config")]
    public float projectionMaxSize = 150f;
    public float projectionMinSize = 100f;
    public float orthoZoomSpeed = 0.5f;

    [Header("Perpective Config")]
    public float perspectiveZoomSpeed = 0.5f;

    void Update()
    {
        if (Input.touchCount == 2)
        {
            Touch touchZero = Input.GetTouch(0);
            Touch touchOne = Input.GetTouch(1);

            Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
            Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

            float prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;
            float touchDeltaMag = (touchZero.position - touchOne.position).magnitude;

            // Previous minus current distance is positive when the fingers move together, which
            // grows the size or field of view and zooms out. For example, going from 200 to 180
            // pixels gives 20, and times 0.5 this adds 10.
            float deltaMagnitudeDiff = prevTouchDeltaMag - touchDeltaMag;

            if (currentCamera.orthographic)
            {
                currentCamera.orthographicSize += deltaMagnitudeDiff * orthoZoomSpeed;
                // The min and max checks below override this 0.1 floor, so the size ends between
                // projectionMinSize and projectionMaxSize, 100 to 150 by default.
                currentCamera.orthographicSize = Mathf.Max(currentCamera.orthographicSize, 0.1f);

                if (currentCamera.orthographicSize <= projectionMinSize)
                {
                    currentCamera.orthographicSize = projectionMinSize;
                }

                if (currentCamera.orthographicSize >= projectionMaxSize)
                {
                    currentCamera.orthographicSize = projectionMaxSize;
                }
            }
            else
            {
                currentCamera.fieldOfView += deltaMagnitudeDiff * perspectiveZoomSpeed;
                // Keeps the field of view strictly between 0 and 180 degrees.
                currentCamera.fieldOfView = Mathf.Clamp(currentCamera.fieldOfView, 0.1f, 179.9f);
            }
        }
    }
}
