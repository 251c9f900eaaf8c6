/*
 * Drives the second scene's two puzzles. CheckForLightsOutComplete reads every button's lit flag,
 * and LightsOutCompleted plays a sound and reveals the lights-out crystal one second later.
 * ResetButtonState fades the screen and resets all buttons. SnowmanBaseTrigger starts the snowman
 * puzzle through SnowmanSequence, which locks control, points the camera at a fixed transform,
 * reveals its crystal and releases control after four seconds. Start hides both crystals until
 * they are earned.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PathologicalGames;
using Prime31.TransitionKit;

public class SceneManager_Two : MonoBehaviour
{
    public GameObject gameManagerPrefab;

    [Header("Music Assignments")]
    public AudioClip sceneMusic;

    [Header("Lights Out Configuration")]
    [SerializeField]
    GameObject lightsOutCrystal;
    [SerializeField]
    ButtonPress_LightsOut[] lightsOutButtons;
    [SerializeField]
    AudioClip lightsOutResetSound;
    /// <summary>
    /// Set on the first completion, so later calls to LightsOutCompleted do nothing and the crystal
    /// sequence runs once.
    /// </summary>
    bool lightsOutAlreadyCompleted;
    [SerializeField]
    AudioClip lightsOutCompletedSound;

    [Header("Snowman Configuration")]
    [SerializeField]
    GameObject snowmanCrystal;
    [SerializeField]
    Transform snowmanCamTransform;

    [Header("Crystal Spawn Sounds")]
    [SerializeField]
    GameObject crystalSpawnParticles;
    [SerializeField]
    AudioClip crystalSpawnSound;


    void Awake()
	{
		// Creates a GameManager from the prefab if the scene has none, so that Start's call on
		// GameManager.instance has a manager to reach.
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
        if (lightsOutCrystal)
        {
            lightsOutCrystal.SetActive(false);
        }
        if (snowmanCrystal)
        {
            snowmanCrystal.SetActive(false);
        }
        // Set the music for this scene
        GameManager.instance.UpdateMusic(sceneMusic, 0.5f);
    }

    public void LightsOutCompleted ()
    {
        if (!lightsOutAlreadyCompleted)
        {
            // Pausing stays blocked from here until the crystal sequence enables it again one
            // second later.
            GameManager.instance.canPause = false;
            lightsOutAlreadyCompleted = true;

            if (lightsOutCompletedSound)
            {
                SoundManager.PlaySFX(lightsOutCompletedSound, true, 0, 1 * SoundManager.GetVolumeSFX(), 1, transform.position);
            }

            StartCoroutine(LightsOutCrystalSequence());
        }
    }
    IEnumerator LightsOutCrystalSequence ()
    {
        yield return new WaitForSeconds(1);

        if (lightsOutCrystal)
        {
            lightsOutCrystal.SetActive(true);
        }

        // Spawn a particle effect and play a sound
        if (crystalSpawnParticles)
        {
            Transform crystalParticles = PoolManager.Pools["PoolManager"].Spawn(crystalSpawnParticles.transform, lightsOutCrystal.transform.position, Quaternion.identity);
            PoolManager.Pools["PoolManager"].Despawn(crystalParticles, 4);
        }
        if (crystalSpawnSound)
        {
            SoundManager.PlaySFX(crystalSpawnSound, true, 0, 1 * SoundManager.GetVolumeSFX(), 1, lightsOutCrystal.transform.position);
        }

        GameManager.instance.canPause = true;
    }

    /// <summary>
    /// Returns true only when no button is lit. An empty array also returns true, because the loop
    /// has nothing to reject.
    /// </summary>
    public bool CheckForLightsOutComplete ()
    {
        // Check if any stars are lit
        foreach (ButtonPress_LightsOut star in lightsOutButtons)
        {
            if (star.lit)
            {
                return false;
            }
        }

        return true;
    }

    public void ResetButtonState ()
    {
        StartCoroutine(ResetLightsOutState());
    }
    public IEnumerator ResetLightsOutState ()
    {
        GameManager.instance.canPause = false;

        // The buttons are reset 0.25 s after the fade is called, and pausing returns 0.25 s after
        // that, 0.5 s in all.
        Camera.main.GetComponent<UIManager>().CallFade(0.5f, 0, Color.white);
        yield return new WaitForSeconds(0.25f);

        if (lightsOutResetSound)
        {
            SoundManager.PlaySFX(lightsOutResetSound, true, 0, 1 * SoundManager.GetVolumeSFX(), 1, transform.position);
        }

        for (int i = 0; i < lightsOutButtons.Length; i++)
        {
            lightsOutButtons[i].ResetButtonState();
        }

        yield return new WaitForSeconds(0.25f);

        GameManager.instance.canPause = true;
    }
    
    public void SnowmanSequence ()
    {
        StartCoroutine(BuildSnowman());
    }
    IEnumerator BuildSnowman ()
    {
        // Control is locked for 4 s in total: the crystal appears after 2 s, and the camera
        // override and control are released 2 s later. Pausing is left untouched here.
        PlayerMove player = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerMove>();
        player.disableControl = true;
        // The camera stays on this view until camPositionOverride is cleared at the end of the
        // sequence.
        Camera.main.GetComponent<CameraFollow>().SetOverridePosition(snowmanCamTransform, 5);

        yield return new WaitForSeconds(2);

        if (snowmanCrystal)
        {
            snowmanCrystal.SetActive(true);
        }

        // Spawn a particle effect and play a sound
        if (crystalSpawnParticles)
        {
            Transform crystalParticles = PoolManager.Pools["PoolManager"].Spawn(crystalSpawnParticles.transform, snowmanCrystal.transform.position, Quaternion.identity);
            PoolManager.Pools["PoolManager"].Despawn(crystalParticles, 4);
        }
        if (crystalSpawnSound)
        {
            SoundManager.PlaySFX(crystalSpawnSound, true, 0, 1 * SoundManager.GetVolumeSFX(), 1, snowmanCrystal.transform.position);
        }

        yield return new WaitForSeconds(2);

        Camera.main.GetComponent<CameraFollow>().camPositionOverride = false;
        player.disableControl = false;
    }
}
