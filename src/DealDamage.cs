using UnityEngine;

// Damages a victim's Health and knocks its Rigidbody away from this object.
public class DealDamage : MonoBehaviour
{
    // The push is a velocity change: pushForce horizontally away from this object, pushHeight
    // upward (a downward fall is cancelled first so the hop is always the same).
    public void Attack(GameObject victim, int damage, float pushHeight, float pushForce = 0)
    {
        Health health = victim.GetComponentInParent<Health>();
        if (health)
        {
            health.TakeDamage(damage);
        }

        Rigidbody rb = victim.GetComponentInParent<Rigidbody>();
        if (rb && !rb.isKinematic)
        {
            Vector3 away = rb.transform.position - transform.position;
            away.y = 0;

            if (pushHeight > 0 && rb.velocity.y < 0)
            {
                rb.velocity = new Vector3(rb.velocity.x, 0, rb.velocity.z);
            }

            rb.AddForce(away.normalized * pushForce + Vector3.up * pushHeight, ForceMode.VelocityChange);
        }
    }
}
