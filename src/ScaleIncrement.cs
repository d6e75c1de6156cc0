/*
 * Pulses the object's uniform scale between StartScale minus scaleIncrement and StartScale plus
 * scaleIncrement, where StartScale is its starting x scale.
 */
using UnityEngine;

public class ScaleIncrement : MonoBehaviour
{

    public float scaleIncrement, velocityIncrement;
    private float StartScale;
    private bool increment = true;

    // Use this for initialization
    void Start()
    {
        StartScale = this.transform.localScale.x;
    }

    // Update is called once per frame
    void Update()
    {
        this.ScaleChange();
    }

    void ScaleChange()
    {
        if (increment)
        {
            float scale = this.transform.localScale.x;
            // velocityIncrement is seconds per unit of scale: at 2 the scale moves 0.5 per second,
            // so a 0.2 swing up from 1 reaches 1.2 in 0.4 s.
            scale += Time.deltaTime / velocityIncrement;
            this.transform.localScale = new Vector3(scale, scale, scale);
            if (scale >= StartScale + scaleIncrement)
            {
                increment = false;
            }
        }
        if (!increment)
        {
            float scale = this.transform.localScale.x;
            scale -= Time.deltaTime / velocityIncrement;
            this.transform.localScale = new Vector3(scale, scale, scale);
            if (scale <= StartScale - scaleIncrement)
            {
                increment = true;
            }
        }
    }
}
