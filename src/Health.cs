/*
 * TakeDamage lowers currentHealth and starts a flash that drops further hits. Reaching zero goes
 * through Kill, which lets each death happen once, stops the flash and shows the renderers. A
 * player (an object with PlayerMove) is then frozen kinematic, sunk if it died in quicksand, and
 * hidden, and after respawnDelay it is restored at respawnPos with full health. Other objects
 * spawn the pooled object and are destroyed at once, or are destroyed after sinking. The dead flag
 * gates every later death call, and both flags gate hits.
 */
using System.Collections;
using UnityEngine;

// Hit points for the player, enemies and breakables. The player respawns at respawnPos after
// dying; anything else spawns spawnOnDeath (if set) from the pool and is destroyed.
public class Health : MonoBehaviour
{
    public int originalHealth = 3;
    [HideInInspector]
    public int currentHealth;
    [HideInInspector]
    public bool dead;
    [HideInInspector]
    public bool flashing;
    [HideInInspector]
    public Vector3 respawnPos;

    [SerializeField]
    private float flashTime = 1f;
    [SerializeField]
    private float flashInterval = 0.1f;
    [SerializeField]
    private float respawnDelay = 2f;
    [SerializeField]
    private float sinkTime = 2f;
    [SerializeField]
    private float sinkSpeed = 0.75f;
    [SerializeField]
    private GameObject spawnOnDeath;

    private PlayerMove playerMove;
    private Rigidbody rb;

    void Awake()
    {
        currentHealth = originalHealth;
        playerMove = GetComponent<PlayerMove>();
        rb = GetComponent<Rigidbody>();
    }

    void Start()
    {
        // Taken in Start so the place the object is put at before it runs counts as its start.
        respawnPos = transform.position;
    }

    // Called by DealDamage. Hits are ignored while flashing, dead or invincible.
    public void TakeDamage(int damage)
    {
        if (flashing || dead || (playerMove && playerMove.invincibilityActive))
        {
            return;
        }

        // Example: 3 health and 2 damage leave 1 and start a flash; for about flashTime after
        // that, hits are dropped.
        currentHealth -= damage;

        if (currentHealth <= 0)
        {
            Death();
        }
        else
        {
            StartCoroutine(Flash());
        }
    }

    public void Death()
    {
        if (!Kill())
        {
            return;
        }

        // The player is never destroyed; its coroutine respawns it instead.
        if (playerMove)
        {
            StartCoroutine(PlayerDeath(false));
            return;
        }

        if (spawnOnDeath)
        {
            // Needs a pool named PoolManager in the PathologicalGames PoolManager.
            PathologicalGames.PoolManager.Pools["PoolManager"].Spawn(spawnOnDeath.transform, transform.position, transform.rotation);
        }

        Destroy(gameObject);
    }

    public void PlayerInstantDeath()
    {
        if (Kill())
        {
            StartCoroutine(PlayerDeath(false));
        }
    }

    public void CallPlayerQuickSandDeath()
    {
        if (Kill())
        {
            StartCoroutine(PlayerDeath(true));
        }
    }

    public void EnemyQuickSandDeath()
    {
        if (Kill())
        {
            StartCoroutine(EnemySink());
        }
    }

    public void ToggleRenderer(bool show)
    {
        foreach (Renderer r in GetComponentsInChildren<Renderer>(true))
        {
            r.enabled = show;
        }
    }

    // Marks the object dead once and ends any flash; false when it was already dead.
    bool Kill()
    {
        if (dead)
        {
            return false;
        }

        dead = true;
        currentHealth = 0;
        // Stops a running Flash, which would otherwise clear flashing and toggle the renderers
        // during the death.
        StopAllCoroutines();
        flashing = false;
        ToggleRenderer(true);
        return true;
    }

    IEnumerator Flash()
    {
        flashing = true;
        bool shown = true;

        // With flashTime 1 and interval 0.1, this toggles about ten times, hiding first because
        // shown starts true.
        for (float t = 0; t < flashTime; t += flashInterval)
        {
            shown = !shown;
            ToggleRenderer(shown);
            yield return new WaitForSeconds(flashInterval);
        }

        ToggleRenderer(true);
        flashing = false;
    }

    IEnumerator PlayerDeath(bool sink)
    {
        playerMove.disableControl = true;
        playerMove.inQuickSand = sink;
        // Velocity is cleared while the body is still dynamic; isKinematic then holds the player
        // still for the sink and the wait.
        rb.velocity = Vector3.zero;
        rb.isKinematic = true;

        if (sink)
        {
            yield return StartCoroutine(Sink());
        }

        ToggleRenderer(false);

        yield return new WaitForSeconds(respawnDelay);

        transform.position = respawnPos;
        rb.isKinematic = false;
        rb.velocity = Vector3.zero;
        rb.angularVelocity = Vector3.zero;
        currentHealth = originalHealth;
        ToggleRenderer(true);
        playerMove.inQuickSand = false;
        playerMove.disableControl = false;
        // dead is cleared last, so hits and deaths during the respawn wait are still ignored.
        dead = false;
    }

    IEnumerator EnemySink()
    {
        if (rb)
        {
            rb.velocity = Vector3.zero;
            rb.isKinematic = true;
        }

        yield return StartCoroutine(Sink());

        Destroy(gameObject);
    }

    IEnumerator Sink()
    {
        // Moves sinkSpeed per second for sinkTime: 0.75 × 2 sinks about 1.5 units, whatever the
        // frame rate.
        for (float t = 0; t < sinkTime; t += Time.deltaTime)
        {
            transform.position += Vector3.down * sinkSpeed * Time.deltaTime;
            yield return null;
        }
    }
}
