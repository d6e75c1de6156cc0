/*
 * Shifts each background layer horizontally against the camera's movement since the previous
 * frame, scaled by the layer's depth, to give a parallax effect.
 */
using UnityEngine;

public class Parallax : MonoBehaviour
{
    public float smooth = 1f;
    public bool uniqueSmoot;

    public Transform cam;
    private Vector3 previousCamPos;

    public ParallaxBackground[] parallaxObject;
    private float[] parallaxScales;

    private void Awake()
    {

    }

    private void Start()
    {
        previousCamPos = cam.position;
        parallaxScales = new float[parallaxObject.Length];

        for (int i = 0; i < parallaxObject.Length; i++)
        {
            if (parallaxObject[i].directionRight)
            {
                // A layer's scale is the absolute value of its z, negated when directionRight is
                // false, so deeper layers move more.
                parallaxScales[i] = Mathf.Abs(parallaxObject[i].background.position.z);
            }
            else
            {
                parallaxScales[i] = Mathf.Abs(parallaxObject[i].background.position.z) * (-1);
            }
        }
    }

    private void Update()
    {
        for (int i = 0; i < parallaxObject.Length; i++)
        {
            // If the camera moves 1 unit right with scale 2, parallax is -2. Lerp with smoothLevel
            // * deltaTime, such as 1 * 0.016, moves the layer only 1.6% of the way this frame.
            float parallax = (previousCamPos.x - cam.position.x) * parallaxScales[i];
            float backgroundTargetPosX = parallaxObject[i].background.position.x + parallax;
            Vector3 backgroundTargetPos = new Vector3(backgroundTargetPosX, parallaxObject[i].background.position.y, parallaxObject[i].background.position.z);
            float smoothLevel;
            if (uniqueSmoot)
            {
                smoothLevel = smooth;
            }
            else
            {
                smoothLevel = parallaxObject[i].smooth;
            }
            parallaxObject[i].background.position = Vector3.Lerp(parallaxObject[i].background.position, backgroundTargetPos, smoothLevel * Time.deltaTime);
        }

        previousCamPos = cam.position;
    }



}
