/*
 * Runs a collectible that spins in place, gives the flying powerup to a player who touches it,
 * then hides itself and comes back after a countdown. OnTriggerEnter calls CollectPowerup, which
 * hands the effect to PlayerMove, plays the optional sound and pooled particles, and switches the
 * pickup off through TogglePowerup. While the pickup is off, Update counts respawnTime down and
 * switches it back on.
 */
using PathologicalGames;
using UnityEngine;

public class Powerup_Flying : MonoBehaviour
{
    [SerializeField] Vector3 idleRotation = new Vector3(0,80,0);
    /// <summary>
    /// Serves as the live countdown, while startingPowerupTime keeps the configured value that it
    /// is reset to.
    /// </summary>
    [SerializeField] float respawnTime = 20;
    float startingPowerupTime;
    [SerializeField] GameObject pickupParticleEffect;
    [SerializeField] AudioClip pickupSound;
    [SerializeField] GameObject respawnParticles;
    
    Collider col;
    Renderer rend;
    Light powerupLight;

    bool powerupActive = true;

    void Awake()
    {
        col = GetComponent<Collider>();
        rend = GetComponent<Renderer>();
        powerupLight = GetComponentInChildren<Light>();
        
        // Forced to be a trigger so that touching it raises OnTriggerEnter rather than a physical
        // collision.
        col.isTrigger = true;
        
        startingPowerupTime = respawnTime;
    }
    
    void Update()
    {
        transform.Rotate(idleRotation * Time.deltaTime);

        if (!powerupActive)
        {
            respawnTime -= Time.deltaTime;
            // With respawnTime at 20, the pickup returns on the first frame after about 20 seconds
            // have passed.
            if (respawnTime < 0)
            {
                respawnTime = startingPowerupTime;
                TogglePowerup(true);
                
                if (respawnParticles)
                {
                    Transform go = PoolManager.Pools["PoolManager"].Spawn(respawnParticles.transform, transform.position, transform.rotation);
                    // Returns the spawned instance to the pool once its particle system's duration
                    // has elapsed.
                    PoolManager.Pools["PoolManager"].Despawn(go, go.GetComponent<ParticleSystem>().duration);
                }
            }
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (powerupActive && other.CompareTag("Player"))
        {
            CollectPowerup(other.GetComponent<PlayerMove>());
        }
    }

    void CollectPowerup(PlayerMove player)
    {
        player.ActivateFlyingPowerup();

        if (pickupSound)
        {
            SoundManager.PlaySFX(pickupSound, false, 0, SoundManager.GetVolumeSFX() * 1f, 1, transform.position, null, SoundDuckingSetting.DoNotDuck, 0, 1f);
        }

        if (pickupParticleEffect)
        {
            Transform go = PoolManager.Pools["PoolManager"].Spawn(pickupParticleEffect.transform, transform.position, transform.rotation);
            PoolManager.Pools["PoolManager"].Despawn(go, go.GetComponent<ParticleSystem>().duration);
        }
        
        TogglePowerup(false);
    }

    void TogglePowerup(bool activating)
    {
        // A disabled collider raises no more trigger events while the pickup is hidden, and
        // powerupActive also guards OnTriggerEnter.
        col.enabled = activating;
        rend.enabled = activating;
        powerupLight.enabled = activating;
        powerupActive = activating;
    }
}
