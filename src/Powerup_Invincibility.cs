/*
 * Runs a spinning pickup that grants invincibility on contact with the player, then vanishes and
 * reappears later. CollectPowerup passes the effect to PlayerMove, plays the optional sound and
 * pooled particles, and hides the pickup through TogglePowerup. Update turns the rotation each
 * frame and, while the pickup is inactive, counts respawnTime down to bring it back.
 */
using PathologicalGames;
using UnityEngine;

public class Powerup_Invincibility : MonoBehaviour
{
    [SerializeField] Vector3 idleRotation = new Vector3(0,80,0);
    /// <summary>
    /// Counts down while hidden; startingPowerupTime holds the configured value for each reset.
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
        
        // Set as a trigger so the player passes through it and OnTriggerEnter fires.
        col.isTrigger = true;
        
        startingPowerupTime = respawnTime;
    }
    
    void Update()
    {
        transform.Rotate(idleRotation * Time.deltaTime);

        if (!powerupActive)
        {
            respawnTime -= Time.deltaTime;
            // For example, with respawnTime at 20 the pickup is re-enabled about 20 seconds after
            // collection, and the countdown is reset for the next pickup.
            if (respawnTime < 0)
            {
                respawnTime = startingPowerupTime;
                TogglePowerup(true);
                
                if (respawnParticles)
                {
                    Transform go = PoolManager.Pools["PoolManager"].Spawn(respawnParticles.transform, transform.position, transform.rotation);
                    // The pooled particle object is despawned after its system's duration.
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
        player.ActivateInvincibilityPowerup();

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
        // Turning off the collider, renderer and light hides the pickup completely and stops
        // trigger events until it respawns.
        col.enabled = activating;
        rend.enabled = activating;
        powerupLight.enabled = activating;
        powerupActive = activating;
    }
}
