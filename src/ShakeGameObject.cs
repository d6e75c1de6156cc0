using UnityEngine;

public class ShakeGameObject : MonoBehaviour
{
    public bool shaking = false;
    public float speed = 1f;
    public float amount = 1f;

    // Update is called once per frame
    void Update()
    {
        if (shaking)
        {
            // World x is set to sin(time*speed)*amount, so the object swings around x = 0, not its
            // starting x.
            transform.position = new Vector3(Mathf.Sin(Time.time * this.speed) * this.amount, transform.position.y, transform.position.z);
        }
    }
}
