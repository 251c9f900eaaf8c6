/*
 * Damages and pushes whatever it overlaps on every physics step of the overlap, through DealDamage
 * with PlayerMove's attackDamage. Enemies get a stronger shake and push, and breakables with
 * Health get a lighter one; colliders tagged Player, Coin or Untagged, or without their own
 * Rigidbody, are skipped.
 */
using UnityEngine;

// On the player's attack box, which PlayerMove turns on during an attack or dash attack.
[RequireComponent(typeof(DealDamage))]
public class AttackBoxTrigger : MonoBehaviour
{
    public float enemyPushForce = 10f;
    public float enemyPushHeight = 4f;
    public float otherPushForce = 5f;
    public float otherPushHeight = 2f;

    DealDamage attackDamage;
    PlayerMove playerMove;
    CameraFollow camFollow;

    void Awake()
    {
        attackDamage = GetComponent<DealDamage>();
        playerMove = GetComponentInParent<PlayerMove>();
        // Camera.main needs a CameraFollow when this wakes; each hit shakes it.
        camFollow = Camera.main.GetComponent<CameraFollow>();

        GetComponent<Collider>().isTrigger = true;
    }

    void OnTriggerStay(Collider other)
    {
        if (other.GetComponent<Rigidbody>() && !other.CompareTag("Player") && !other.CompareTag("Coin") && !other.CompareTag("Untagged"))
        {
            if (other.CompareTag("Enemy"))
            {
                // Flashing enemies are skipped, so one swing lands once however many steps it
                // overlaps.
                if (!other.GetComponentInParent<Health>().flashing)
                {
                    camFollow.CameraShake(0.35f, 0.125f);
                    attackDamage.Attack(other.gameObject, playerMove.attackDamage, enemyPushHeight, enemyPushForce);
                }
            }
            else if (other.CompareTag("Breakable"))
            {
                // Here Health must sit on the collider itself, whereas an enemy's Health is found
                // through its parents.
                if (other.GetComponent<Health>())
                {
                    camFollow.CameraShake(0.15f, 0.125f);
                    attackDamage.Attack(other.gameObject, playerMove.attackDamage, otherPushHeight, otherPushForce);
                }
            }
        }
    }
}
