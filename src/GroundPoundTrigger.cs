/*
 * While the parent player is ground pounding, damages and pushes things touching this trigger. It
 * uses the player's groundPoundDamage, with a larger push for enemies than for breakables.
 */
using UnityEngine;

[RequireComponent(typeof (DealDamage))]
public class GroundPoundTrigger : MonoBehaviour
{
	public float enemyPushForce = 35;
	public float otherPushForce = 5;

	DealDamage attackDamage;
	PlayerMove playerMove;
	CameraFollow camFollow;
	
	void Awake()
	{
		attackDamage = GetComponent<DealDamage>();
		playerMove = GetComponentInParent<PlayerMove>();
		camFollow = Camera.main.GetComponent<CameraFollow>();

		GetComponent<Collider>().isTrigger = true;
	}
	
	void OnTriggerStay(Collider other)
	{
		// Only objects that have a rigidbody and a tag other than Player, Coin or Untagged are
		// considered.
		if (playerMove.groundPounding && other.GetComponent<Rigidbody>() && !other.CompareTag("Player") && !other.CompareTag("Coin") && !other.CompareTag("Untagged"))
		{
			if (other.CompareTag("Enemy"))
			{
				// OnTriggerStay repeats every physics step, so an enemy is hit again on each step
				// unless its Health reports flashing.
				if (!other.GetComponentInParent<Health>().flashing)
				{
					camFollow.CameraShake(0.35f, 0.125f);
					attackDamage.Attack(other.gameObject, playerMove.groundPoundDamage, 0, enemyPushForce);
				}
			}
			else if (other.CompareTag("Breakable"))
			{
				if (other.GetComponent<Health>())
				{
					camFollow.CameraShake(0.15f, 0.125f);
					attackDamage.Attack(other.gameObject, playerMove.groundPoundDamage, 0, otherPushForce);
				}
			}
		}
	}
}
