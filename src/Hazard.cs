using UnityEngine;

[RequireComponent(typeof (DealDamage))]
public class Hazard : MonoBehaviour
{
	public bool triggerEnter;
	public AudioClip hitSound;
	
	DealDamage dealDamage;

	public float pushForce = 25.0f;
	public float pushHeight = 6.0f;
	public int damage = 1;

	public bool collisionEnter = true;

	void Awake () 
	{
		dealDamage = GetComponent<DealDamage>();
	}

	//	Deals damage to anything with the tag "Player" || "Enemy"
	void OnCollisionEnter(Collision col)
	{
		//Can the hazard give collision damage
		if (collisionEnter)
		{
			// Collision damage hits only Player or Enemy tags; triggerEnter and collisionEnter
			// choose which contact type deals damage.
			if (col.transform.CompareTag("Player") || col.transform.CompareTag("Enemy"))
			{
				dealDamage.Attack(col.gameObject, damage, pushHeight, pushForce);

				if (hitSound)
				{
					SoundManager.PlaySFX(hitSound, false, 0.0f, SoundManager.GetVolumeSFX() * 1, 1, transform.position, null, SoundDuckingSetting.DoNotDuck, 0.0f, 1.0f);	
				}

				//If it the player, stop their glide
				if (col.transform.CompareTag("Player"))
				{
					// Cancels a glide so the knockback isn't carried on by gliding.
					col.transform.GetComponent<PlayerMove>().AbortGlide();
				}
			}
		}
	}
	
	void OnTriggerEnter(Collider other)
	{
		//Can the hazard give trigger damage
		if (triggerEnter)
		{
			if (other.CompareTag("Player") || other.CompareTag("Enemy"))
			{
				dealDamage.Attack(other.gameObject, damage, pushHeight, pushForce);
			}
		}
	}
}
