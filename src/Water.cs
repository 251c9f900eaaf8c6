/*
 * Makes a trigger volume act as water. Start derives the surface height and forces the collider to
 * be a trigger. OnTriggerStay pushes rigidbodies upward and flags when the player nears the
 * surface. OnTriggerEnter kills enemies, hands the player to PlayerEnteredWater and swaps each
 * rigidbody's drag for the water values, storing the originals per GameObject so OnTriggerExit can
 * restore them. Splash sounds and effects are suppressed for the first second.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

[RequireComponent(typeof(BoxCollider))]
public class Water : MonoBehaviour
{
	[HideInInspector] public float waterSurface; 

	[SerializeField] [Header("Object Assignments")] private GameObject splashEnterEffect;
	[SerializeField] private GameObject splashExitEffect;
	[SerializeField] private AudioClip splashEnterSound;
	[SerializeField] private AudioClip splashExitSound;

	private bool canPlayEffect = false;
	private PlayerMove player;

	[Header("General Water Variables")] public float waterPushForce = 22; 
	[SerializeField] private float resistance = 0.4f;
	[SerializeField] private float angularResistance = 0.2f;

	Dictionary<GameObject, float> dragStore = new Dictionary<GameObject, float>();
	Dictionary<GameObject, float> angularStore = new Dictionary<GameObject, float>();

	private void Start()
	{
		player = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerMove>();
		GetComponent<Collider>().isTrigger = true;
		// Transform Y plus half the bounds height gives the top face when the collider is centered
		// on the transform; for example, y 5 and height 4 give 7.
		waterSurface = transform.position.y + GetComponent<Collider>().bounds.extents.y;
		StartCoroutine (DelayEffects ());
	}

	IEnumerator DelayEffects ()
	{
		// Triggers that fire during the first second after Start, such as objects overlapping the
		// water at load, play no splash.
		yield return new WaitForSeconds (1f);
		canPlayEffect = true;
	}

	private void OnTriggerStay(Collider other)
	{
		if (other.CompareTag ("Player"))
		{
			// Near the surface means no more than 0.85 below it: with the surface at 10, y 9.2
			// counts and 9.1 does not.
			if (other.transform.position.y >= waterSurface - 0.85f)
			{
				player.nearWaterSurface = true;
			}
			else
			{
				player.nearWaterSurface = false;
			}
		}

		Rigidbody rb = other.GetComponent<Rigidbody>();
	
		if(rb && !other.CompareTag("MainCamera"))
		{
			// Positive when the object's origin is below the surface.
			float waterDepth = waterSurface - other.transform.position.y;
			
			if(waterDepth > 0.4f)
			{
				rb.AddForce(Vector3.up * waterPushForce, ForceMode.Force );
			}
			else
			{
				// Shallow objects get a scaled push: depth 0.2 gives 22 × 0.4 = 8.8, while depths
				// over 0.4 get the full 22. An origin above the surface gives a downward force.
				rb.AddForce(Vector3.up * waterPushForce * (waterDepth * 2), ForceMode.Force );
			}
		}
	}

	private void OnTriggerEnter(Collider other)
	{
		if (other.CompareTag ("Player"))
		{
			PlaySplashEffects (other.transform.position, other.transform.rotation, true);
			
			player.PlayerEnteredWater(waterSurface);
		}

		if (other.CompareTag ("Enemy"))
		{
			PlaySplashEffects (other.transform.position, other.transform.rotation, true);
			
			other.GetComponent<Health>().Death();
		}

		Rigidbody rb = other.GetComponent<Rigidbody>();

		if(rb && !other.CompareTag("MainCamera"))
		{
			// The player and enemies have already splashed above.
			if (!other.CompareTag ("Player") && !other.CompareTag ("Enemy"))
			{
				PlaySplashEffects (other.transform.position, other.transform.rotation, true);
			}

			// Originals are stored only on the first entry, so a repeat entry before exit cannot
			// overwrite them with the water values.
			if(!dragStore.ContainsKey(rb.gameObject) && !angularStore.ContainsKey(rb.gameObject))
			{
				dragStore.Add(rb.gameObject, rb.drag);
				angularStore.Add(rb.gameObject, rb.angularDrag);
			}

			rb.drag = resistance;
			rb.angularDrag = angularResistance;
		}
	}

	private void OnTriggerExit(Collider other)
	{
		if (other.CompareTag ("Player"))
		{
			PlaySplashEffects (other.transform.position, other.transform.rotation, false);

			player.PlayerLeftWater();
		}

		Rigidbody rb = other.GetComponent<Rigidbody>();

		if(rb && !other.CompareTag("MainCamera"))
		{
			// The player has already splashed above.
			if (!other.CompareTag ("Player"))
			{
				PlaySplashEffects (other.transform.position, other.transform.rotation, false);
			}

			if(dragStore.ContainsKey(rb.gameObject) && angularStore.ContainsKey(rb.gameObject))
			{
				rb.drag = dragStore[rb.gameObject];
				rb.angularDrag = angularStore[rb.gameObject];
				dragStore.Remove(rb.gameObject);
				angularStore.Remove(rb.gameObject);
			}
			else
			{
				// When nothing was stored, drag falls back to Unity's defaults of 0 and angular
				// drag 0.05.
				rb.drag = 0;
				rb.angularDrag = 0.05f;
			}
		}
	}

	private void PlaySplashEffects (Vector3 pos, Quaternion rot, bool entering)
	{
		if (canPlayEffect) 
		{
			if (entering)
			{
				if(splashEnterSound)
				{
					SoundManager.PlaySFX(splashEnterSound, false, 0f, SoundManager.GetVolumeSFX() * 1.0f, Random.Range(0.7f, 1.2f), pos, null, SoundDuckingSetting.DoNotDuck, 0, 1f);
				}
				if(splashEnterEffect)
				{
					Vector3 newPos = pos;
					newPos.y = waterSurface; 
					// A pitch of 270 turns the effect's forward axis straight up, keeping only the
					// object's yaw.
					Quaternion rotation = Quaternion.Euler (270, rot.eulerAngles.y, 0);
					Transform newSplash = PathologicalGames.PoolManager.Pools["PoolManager"].Spawn (splashEnterEffect.transform, newPos, rotation);
					// The splash returns to the pool once the particle system's duration has
					// passed.
					PathologicalGames.PoolManager.Pools["PoolManager"].Despawn (newSplash, newSplash.GetComponent<ParticleSystem>().duration);
				}
			} 
			else 
			{
				if(splashExitSound)
				{
					SoundManager.PlaySFX(splashExitSound, false, 0f, SoundManager.GetVolumeSFX() * 1.0f, Random.Range(0.7f, 1.2f), pos, null, SoundDuckingSetting.DoNotDuck, 0, 1f);
				}
				if(splashExitEffect)
				{
					Vector3 newPos = pos;
					newPos.y = waterSurface;
					Quaternion rotation = Quaternion.Euler (270, rot.eulerAngles.y, 0);
					Transform newSplash = PathologicalGames.PoolManager.Pools["PoolManager"].Spawn (splashExitEffect.transform, newPos, rotation);
					PathologicalGames.PoolManager.Pools["PoolManager"].Despawn (newSplash, newSplash.GetComponent<ParticleSystem>().duration);
				}
			}
		}
	}
}
