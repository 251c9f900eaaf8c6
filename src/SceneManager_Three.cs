/*
 * Runs the third scene's sphinx reward. SphinxPaw objects count themselves into pawsDestroyed and
 * call AllSphinxPawsDestroyed when the count reaches pawsToDestroy. That call locks player control
 * and pausing. A coroutine then moves the camera to a fixed view, reveals the crystal with pooled
 * particles and a sound, and hands control back a few seconds later. Start must run first, since
 * it caches the player and hides the crystal.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PathologicalGames;
using Prime31.TransitionKit;

public class SceneManager_Three : MonoBehaviour
{
    public GameObject gameManagerPrefab;

    [Header("Music Assignments")]
    public AudioClip sceneMusic;

    [Header("Sphinx Crystal")]
    public GameObject sphinxCrystal;
    [SerializeField]
    Transform sphinxCam;

    /// <summary>
    /// Target count. The paw check uses equality, so the sequence fires only on the paw that makes
    /// the count exactly equal to this.
    /// </summary>
    [HideInInspector]
    public int pawsToDestroy = 4;
    [HideInInspector]
    public int pawsDestroyed;
    
    [Header("Crystal Spawn Sounds")]
    [SerializeField]
    GameObject crystalSpawnParticles;
    [SerializeField]
    AudioClip crystalSpawnSound;

    PlayerMove player;


    void Awake ()
    {
        // Creates a GameManager from the prefab when none is loaded, so that Start, which reads
        // GameManager.instance, has one to use.
        if (FindObjectOfType(typeof(GameManager)) == null)
        {
            GameObject gameManager = Instantiate(gameManagerPrefab, Vector3.zero, Quaternion.identity);
            gameManager.name = "GameManager";
            Debug.Log("No GameManager found in the scene so we have created one.");
        }
    }

    // Use this for initialization
    void Start ()
    {
        player = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerMove>();

        // Set the music for this scene
        GameManager.instance.UpdateMusic(sceneMusic, 0.5f);

        if (sphinxCrystal)
        {
            sphinxCrystal.SetActive(false);
        }
    }

    public void AllSphinxPawsDestroyed ()
    {
        player.disableControl = true;
        GameManager.instance.canPause = false;

        StartCoroutine(SphinxCrystalSequence());
    }

    IEnumerator SphinxCrystalSequence ()
    {
        CameraFollow cam = Camera.main.GetComponent<CameraFollow>();

        // Wait a sec before displaying reward
        yield return new WaitForSeconds(0.5f);

        // Display the reward
        cam.SetOverridePosition(sphinxCam, 5);
        if(sphinxCrystal)
        {
            sphinxCrystal.SetActive(true);
        }

        // Spawn a particle effect and play a sound
        if (crystalSpawnParticles)
        {
            Transform crystalParticles = PoolManager.Pools["PoolManager"].Spawn(crystalSpawnParticles.transform, sphinxCrystal.transform.position, Quaternion.identity);
            PoolManager.Pools["PoolManager"].Despawn(crystalParticles, 4);
        }
        if (crystalSpawnSound)
        {
            SoundManager.PlaySFX(crystalSpawnSound, true, 0, 1 * SoundManager.GetVolumeSFX(), 1, sphinxCrystal.transform.position);
        }

        // Control and pausing stay locked for 3.5 s in total: 0.5 s before the reveal plus this
        // wait.
        yield return new WaitForSeconds(3f);

        // Reset camera position and controls
        cam.camPositionOverride = false;
        player.disableControl = false;
        GameManager.instance.canPause = true;
    }
}
