/*
 * Destroys players and enemies that enter the trigger. Each kill can spawn pooled particles, which
 * are despawned after their duration, and can play a sound. Players die through Health, while
 * enemies are destroyed outright.
 */
using UnityEngine;
using PathologicalGames;

public class Killzone : MonoBehaviour
{

	[SerializeField]
	private GameObject killParticles;
	
	[SerializeField]
	private AudioClip killSound;

	private void OnTriggerEnter( Collider other )
	{
		if(other.CompareTag("Player"))
		{
			if(killParticles)
			{
				Transform clone = PoolManager.Pools["PoolManager"].Spawn(killParticles.transform, other.transform.position,
			Quaternion.identity);
			PoolManager.Pools["PoolManager"].Despawn(clone, clone.GetComponent<ParticleSystem>().duration);
			}
			
			if(killSound)
			SoundManager.PlaySFX(killSound, true, 0, SoundManager.GetVolumeSFX() * 1f, 1, other.transform.position);
			
			other.GetComponent<Health>().PlayerInstantDeath();
		}
		if(other.CompareTag("Enemy"))
		{
			if(killParticles)
			{
				Transform clone = PoolManager.Pools["PoolManager"].Spawn(killParticles.transform, other.transform.position,
			Quaternion.identity);
			PoolManager.Pools["PoolManager"].Despawn(clone, clone.GetComponent<ParticleSystem>().duration);
			}
			
			if(killSound)
			SoundManager.PlaySFX(killSound, true, 0, SoundManager.GetVolumeSFX() * 1f, 1, other.transform.position);
			
			Destroy(other.gameObject);
		}
		// This check is separate from the tag checks, so a destroyed enemy with SnowmanBase still
		// resets here, since Destroy takes effect at frame end.
		if(other.GetComponent<SnowmanBase>())
		{
			other.GetComponent<SnowmanBase>().ResetSnowball();
		}
	}
}
