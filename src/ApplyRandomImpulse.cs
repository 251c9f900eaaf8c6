/*
 * Launches a spawned rigidbody upward with a random impulse and locks its tilt, plus its Z
 * position in sidescroller mode. Its collider stays off for the first 0.3 seconds.
 */
using UnityEngine;
using System.Collections;

public class ApplyRandomImpulse : MonoBehaviour
{
	[SerializeField] private Collider physicsCollider;

	private float randomVerticalForce;
	private float randomScatter;
	private CharacterMotor playerMotor;

	void Awake()
	{
		playerMotor = GameObject.FindGameObjectWithTag("Player").GetComponent<CharacterMotor>();

		if (playerMotor.sidescroller)
		{
			GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;
		}
		else
		{
			GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;
		}

		randomVerticalForce = Random.Range (15f, 20f);
		// The same scatter value drives both X and Z, so the sideways push runs along the X=Z
		// diagonal; for example, 3 gives (3, 17, 3).
		randomScatter = Random.Range (-5f, 5f);
	
		StartCoroutine (ColliderDelay ());
	}

	IEnumerator ColliderDelay ()
	{
		physicsCollider.enabled = false;

		GetComponent<Rigidbody>().AddForce(new Vector3(randomScatter, randomVerticalForce, randomScatter), ForceMode.Impulse);

		yield return new WaitForSeconds(0.3f);

		physicsCollider.enabled = true;
	}
}
