/*
 * After 1.5 seconds, moves the projectile from this object toward the target along an arc set by
 * firingAngle and gravity. It steps the projectile each frame until the computed flight time has
 * passed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ThrowSimulation : MonoBehaviour {

   public Transform Target;
   public Transform Projectile;
   private Transform myTransform;

   public float firingAngle = 45.0f;
   public float speed = 10.0f;
   public float gravity = 9.8f;

   void Awake()
    {
        myTransform = transform;
    }
   void Start() {
       StartCoroutine(SimulateProjectile());
   }

  IEnumerator SimulateProjectile() {

     yield return new WaitForSeconds(1.5f);

     Projectile.position = myTransform.position;

     float target_Distance = Vector3.Distance(Projectile.position, Target.position);

     // Range R = v²·sin(2θ)/g solved for v². Example: distance 9.8, 45°, g 9.8 give v²≈96,
     // Vx=Vy≈6.93 and a flight of about 1.41 s.
     float projectile_VelocitySquared = target_Distance / (Mathf.Sin(2 * firingAngle * Mathf.Deg2Rad) / gravity);

     float Vx = Mathf.Sqrt(projectile_VelocitySquared) * Mathf.Cos(firingAngle * Mathf.Deg2Rad);
     float Vy = Mathf.Sqrt(projectile_VelocitySquared) * Mathf.Sin(firingAngle * Mathf.Deg2Rad);

     float flightDuration = target_Distance / Vx;
     Projectile.rotation = Quaternion.LookRotation(Target.position - Projectile.position);
     float elapse_time = 0;
     while (elapse_time < flightDuration)
     {
        // Translate works in local space, and after LookRotation local z points at the target, so
        // Vx drives forward motion and y follows the falling vertical velocity.
        Projectile.Translate(0, (Vy - (gravity * elapse_time)) * Time.deltaTime * speed, Vx *Time.deltaTime);
        elapse_time += Time.deltaTime;
        yield return null;
     }

  }
}
