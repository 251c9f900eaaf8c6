/*
 * Lets the snowball be put back. Start records its spawn pose, and ResetSnowball plays pooled
 * particles, clears its velocities so it stops rolling, and teleports it to that pose.
 */
using UnityEngine;
using PathologicalGames;

public class SnowmanBase : MonoBehaviour
{
	[SerializeField]
	GameObject resetParticles;

	Vector3 startingPos;
	Quaternion startingRot;

    void Start()
    {
        startingPos = transform.position;
        startingRot = transform.rotation;
    }

	public void ResetSnowball ()
	{
		if (resetParticles)
		{
			Transform particleEffect = PoolManager.Pools["PoolManager"].Spawn(resetParticles.transform, transform.position, Quaternion.identity);
			// The particles return to the pool after their system's duration.
			PoolManager.Pools["PoolManager"].Despawn(particleEffect, particleEffect.GetComponent<ParticleSystem>().duration);
		}

        GetComponent<Rigidbody>().velocity = Vector3.zero;
        GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
        transform.position = startingPos;
        transform.rotation = startingRot;
	}
}
