/*
 * Collectible items spin in place and turn their collider into a trigger. Contact with the player,
 * or with anything whose root is tagged Kart, calls CollectObject. Subclasses override
 * CollectObject to add their own effect, then call back here to play the sound, spawn pooled
 * particles and hide the item.
 */
using PathologicalGames;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Pickup_Base : MonoBehaviour {
    public GameObject pickupParticleEffect;
    public AudioClip collectSound;
    private Renderer[] renderers;
    [HideInInspector]
    public UIManager ui;
    [SerializeField]
    private Vector3 idleRotation = new Vector3(0, 80, 0);

    void Awake()
    {
        ui = Camera.main.GetComponent<UIManager>();
        GetComponent<Collider>().isTrigger = true;
        // Renderers are cached once, children included, so CollectObject can hide the whole model.
        renderers = GetComponentsInChildren<Renderer>();
    }

    private void Update()
    {
        transform.Rotate(idleRotation * Time.deltaTime, Space.World);
    }

    private void OnTriggerEnter(Collider other)
    {
        // If player touches, collect it
        if (other.CompareTag("Player") || other.transform.root.CompareTag("Kart"))
        {
            CollectObject();
        }
    }

    public virtual void CollectObject()
    {
        if (collectSound)
        {
            SoundManager.PlaySFX(collectSound, false, 0.0f, SoundManager.GetVolumeSFX() * 1.0f, 1.0f, transform.position);
        }
        // Determine if pooled particle FX needs spawned
        if (pickupParticleEffect != null)
        {
            Transform particleEffectInstance = PoolManager.Pools["PoolManager"].Spawn(pickupParticleEffect.transform, transform.position, Quaternion.identity);
            // The pooled effect goes back to the pool after its particle system's duration.
            PoolManager.Pools["PoolManager"].Despawn(particleEffectInstance, particleEffectInstance.GetComponent<ParticleSystem>().duration);
        }
        // Hide object and disable collider
        GetComponent<Collider>().enabled = false;
        // The item is hidden, not destroyed; with its collider off it cannot trigger another
        // collection.
        for (int i = 0; i < renderers.Length; i++)
        {
            renderers[i].enabled = false;
        }
        // Stop any particles that are on going
        if (GetComponentInChildren<ParticleSystem>())
        {
            GetComponentInChildren<ParticleSystem>().Stop();
        }
    }
}
