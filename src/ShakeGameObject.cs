using UnityEngine;

public class ShakeGameObject : MonoBehaviour
{
    public bool shaking = false;
    public float speed = 1f;
    public float amount = 1f;
    private float startX;

    void Start()
    {
        startX = transform.position.x;
    }

    // Update is called once per frame
    void Update()
    {
        if (shaking)
        {
            // World x is set to startX + sin(time*speed)*amount, so the object swings around its
            // starting x.
            transform.position = new Vector3(startX + Mathf.Sin(Time.time * this.speed) * this.amount, transform.position.y, transform.position.z);
        }
    }
}
