using UnityEngine;

public class Projectile : MonoBehaviour
{
    public Transform target, throwPoint;
    public GameObject ball;
    public float timeTillHit = 1f;


    // Use this for initialization
    void Start()
    {
        Throw();
    }

    private void Throw()
    {
        //distances
        float dist_x = target.position.x - throwPoint.position.x;
        float dist_y = target.position.y - throwPoint.position.y;
        //setting angle

        float angle = Mathf.Atan((dist_y + 4.905f * (timeTillHit * timeTillHit)) / dist_x);

        //calculate initial speed
        float velocity = dist_x / (Mathf.Cos(angle) * timeTillHit);

        //getting the velocity of x and y components
        float velocity_x = velocity * Mathf.Cos(angle);
        float velocity_y = velocity * Mathf.Sin(angle);

        //activate the ball
        GameObject ObjectBall = Instantiate(ball, throwPoint.position, Quaternion.identity);
        Rigidbody2D obj_body = ObjectBall.GetComponent<Rigidbody2D>();
        obj_body.velocity = new Vector2(velocity_x, velocity_y);
    }
}
