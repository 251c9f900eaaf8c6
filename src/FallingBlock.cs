/*
 * Drops a platform shortly after the player touches its trigger, then puts it back later. Start
 * records the resting pose. OnTriggerEnter starts one CallFall coroutine, which releases the
 * rigidbody, waits resetDelay, and then restores the pose, the kinematic state and the respawn
 * effects. The falling flag blocks further touches until that whole cycle ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PathologicalGames;
using Rewired;

public class FallingBlock : MonoBehaviour
{
	[SerializeField] 
	float fallDelay = 0.25f;
	
	[SerializeField] 
	float resetDelay = 8.0f;
	
	bool falling;
	Vector3 startingPosition;
	Quaternion startingRotation;
	Rigidbody rb;

	[SerializeField] AudioClip fallSound;
	[SerializeField] GameObject respawnParticles;
	[SerializeField] AudioClip respawnSound;

	void Awake()
    {
		//Get components
		rb = GetComponent<Rigidbody>();
		rb.isKinematic = true;
	}
	
	void Start()
	{
		startingPosition = transform.position;
        startingRotation = transform.rotation;
	}
	
	void OnTriggerEnter(Collider other)
	{	
		if (other.CompareTag("Player") && !falling)
		{
			falling = true;
			StartCoroutine(CallFall(other.transform.position));
		}
	}

	IEnumerator CallFall(Vector3 playerPos)
	{
		yield return new WaitForSeconds(fallDelay);

		rb.isKinematic = false;
		// The impulse is applied at the player's position rather than the centre, so an off-centre
		// landing also tips the block.
		rb.AddForceAtPosition((Vector3.down * 2.0f), playerPos, ForceMode.Impulse);

		if (fallSound)
        {
            SoundManager.PlaySFX(fallSound, false, 0.0f, SoundManager.GetVolumeSFX() * 1, 1, transform.position, null, SoundDuckingSetting.DoNotDuck, 0.0f, 1.0f);
        }
		
		yield return new WaitForSeconds(resetDelay);

		// The block is made kinematic before it is moved back, so physics stops driving it once it
		// is repositioned.
		rb.isKinematic = true;
		
		transform.position = startingPosition;
        transform.rotation = startingRotation;

		if (respawnParticles)
        {
            Transform particlesInstance = PoolManager.Pools["PoolManager"].Spawn(respawnParticles.transform, transform.position, Quaternion.identity);
            PoolManager.Pools["PoolManager"].Despawn(particlesInstance, particlesInstance.GetComponent<ParticleSystem>().duration);
        }

		if (respawnSound)
        {
            SoundManager.PlaySFX(respawnSound, false, 0.0f, SoundManager.GetVolumeSFX() * 1, 1, transform.position, null, SoundDuckingSetting.DoNotDuck, 0.0f, 1.0f);
        }

		falling = false;
	}
}
