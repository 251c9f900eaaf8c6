/*
 * Makes this object's collider a trigger that damages enemies and breakables through DealDamage on
 * every physics step they stay inside, with a push and a camera shake. Enemies also get pooled hit
 * particles. A 0.5 second coroutine limits how often those particles spawn, and OnEnable and
 * OnDisable reset that limit.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(DealDamage))]
public class InvincibilityBoxTrigger : MonoBehaviour {
    public GameObject attackHitParticles;

    DealDamage attackDamage;
    CameraFollow camFollow;

    public float enemyPushForce = 35f;
    public float enemyPushHeight = 3f;
    public float otherPushForce = 5f;
    public float otherPushHeight = 2f;

    
    /// <summary>
    /// Cleared for 0.5 seconds after each spawn, so enemies that stay in the trigger across many
    /// steps don't spawn particles every step.
    /// </summary>
    bool canSpawnParticles=true;
    /// <summary>
    /// Kept so OnDisable can stop a cooldown that is still running.
    /// </summary>
    IEnumerator particlesTimer;

    void Awake()
    {
        attackDamage = GetComponent<DealDamage>();
        camFollow = Camera.main.GetComponent<CameraFollow>();
        // Forced on so OnTriggerStay is called.
        GetComponent<Collider>().isTrigger = true;
    }
    void OnTriggerStay(Collider other)
    {
        // Only rigidbodies tagged something other than Player, Coin or Untagged go on.
        if (other.GetComponent<Rigidbody>() && !other.CompareTag("Player") && !other.CompareTag("Coin") && !other.CompareTag("Untagged"))
        {

            if (other.CompareTag("Enemy"))
            {
                // Enemies whose Health reports flashing are skipped.
                if (!other.GetComponentInParent<Health>().flashing)
                {
                    camFollow.CameraShake(.35f, .125f);

                    if (canSpawnParticles && attackHitParticles)
                    {
                        SpawnHitParticles();
                    }

                    attackDamage.Attack(other.gameObject, 20, enemyPushHeight, enemyPushForce);
                }
            }
            else if (other.CompareTag("Breakable"))
            {


                if (other.GetComponent<Health>())
                {
                    camFollow.CameraShake(.15f, .125f);
                    attackDamage.Attack(other.gameObject, 20, otherPushHeight, otherPushForce);
                }
            }
        }
    }

    public void SpawnHitParticles()
    {
        Transform hitparticle = PathologicalGames.PoolManager.Pools["PoolManager"].Spawn(attackHitParticles.transform, transform.position + transform.forward, transform.rotation);
        // The particle is returned to the pool after its system's duration.
        PathologicalGames.PoolManager.Pools["PoolManager"].Despawn(hitparticle, hitparticle.GetComponent<ParticleSystem>().duration);

        particlesTimer = ParticlesTimer();
        StartCoroutine(particlesTimer);
    }

    IEnumerator ParticlesTimer()
    {
        canSpawnParticles = false;
        yield return new WaitForSeconds(0.5f);
        canSpawnParticles = true;
    }

    void OnEnable()
    {
        canSpawnParticles = true;
    }

    void OnDisable()
    {
        // Resetting here means a cooldown cut short by disabling can't leave particles blocked.
        canSpawnParticles = true;
        if (particlesTimer != null)
        {
            StopCoroutine(particlesTimer);
        }
    }
}
