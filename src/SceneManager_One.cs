using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PathologicalGames;

/// <summary>
/// Scene controller for the race and windmill tasks; each reward crystal starts hidden and is shown
/// once its task is met.
/// </summary>
public class SceneManager_One : MonoBehaviour
{
    public GameObject gameManagerPrefab;

    [Header("Music Assignments")]
    public AudioClip sceneMusic;
    public AudioClip raceMusic;

    [HideInInspector]
    public bool hasWindmillBlade1, hasWindmillBlade2;
    [HideInInspector]
    public int nextCheckpoint;
    public GameObject[] raceCheckpoints;
    [Header("Race Gates")]
    public GameObject raceGateLeft;
    public GameObject raceGateRight;

    [Header("Race Configuration")]
    public float raceTimeToBeat = 60;
    /// <summary>
    /// Cleared after the first winning race so the reward is shown only once; later fast races then
    /// show the lose screen.
    /// </summary>
    bool canSpawnRaceCrystal = true;
    public int totalLaps = 4;
    [HideInInspector]
    public int currentLap = 1;

    [SerializeField]
    GameObject raceCrystal;
    [SerializeField]
    GameObject windmillCrystal;
    [HideInInspector]
    public bool canSpawnWindmillCrystal = true;

    [Header("Crystal Spawn Effects")]
    [SerializeField]
    GameObject crystalSpawnParticles;
    [SerializeField]
    AudioClip crystalSpawnSound;


    void Awake ()
    {
        // Creates a GameManager only when none exists, so later code reading GameManager.instance
        // has one to use.
        if (FindObjectOfType(typeof(GameManager)) == null)
        {
            GameObject gameManager = Instantiate(gameManagerPrefab, Vector3.zero, Quaternion.identity);
            gameManager.name = "GameManager";
            Debug.Log("No GameManager found in the scene so we have created one.");
        }
    }

    void Start()
    {
        if (raceCrystal)
        {
            raceCrystal.SetActive(false);
        }

        if (windmillCrystal)
        {
            windmillCrystal.SetActive(false);
        }

        // Move camera behind player
        Camera.main.GetComponent<CameraFollow>().followTarget.RotateAround(Camera.main.GetComponent<CameraFollow>().target.position, Vector3.up, 180);

        // Set the music for this scene
        GameManager.instance.UpdateMusic(sceneMusic, 0.5f); 
    }

    /// <summary>
    /// Sets all required things for the race to work (called by trigger in scene)
    /// </summary>
    public void InitializeKartRace ()
    {
        KartController kart = GameObject.FindGameObjectWithTag("Kart").GetComponent<KartController>();
        PlayerMove player = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerMove>();
        CameraFollow camFollow = Camera.main.GetComponent<CameraFollow>();

        // Close the gates behind the kart
        raceGateLeft.GetComponent<Animator>().SetBool("Open", false);
        raceGateRight.GetComponent<Animator>().SetBool("Open", false);

        // To race we hide the player and give control to the kart (disabling player control)
        player.disableControl = true;
        // Pausing stays off between race setup and StartRace so the race cannot be paused before
        // the kart may drive.
        GameManager.instance.canPause = false;
        player.GetComponent<Health>().ToggleRenderer(false);
        kart.playerModel.SetActive(true);
        kart.kartSource.enabled = true;
        kart.kartSource.Play();

        // Update the camera to focus on the kart while racing
        camFollow.target = kart.transform;
        camFollow.kartMode = true;

        // Update music
        GameManager.instance.UpdateMusic(raceMusic, 2);

        // Set timer to it's initial value
        GameManager.instance.raceTime = 0;

        // Reset race conditions
        currentLap = 1;
        nextCheckpoint = 0;

        // Display score information
        camFollow.GetComponent<UIManager>().CallRaceStart();
    }

    /// <summary>
    /// Starts the race and lets the kart drive (called by trigger in scene)
    /// </summary>
    public void StartRace ()
    {
        GameManager.instance.raceStarted = true;
        GameObject.FindGameObjectWithTag("Kart").GetComponent<KartController>().canDrive = true;
        GameManager.instance.canPause = true;
    }

    /// <summary>
    /// Called at the finish line after the kart has completed enough laps
    /// </summary>
    public void FinishRace()
    {
        // Stopping raceStarted first freezes raceTime, so the check in CompleteRace compares the
        // finishing time.
        GameManager.instance.raceStarted = false;
        GameManager.instance.canPause = false;
        StartCoroutine(CompleteRace());
    }

    /// <summary>
    /// Sequencing the race conclusion after checking if the player beat the required time
    /// </summary>
    /// <returns></returns>
    IEnumerator CompleteRace()
    {
        KartController kart = GameObject.FindGameObjectWithTag("Kart").GetComponent<KartController>();
        PlayerMove player = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerMove>();
        CameraFollow camFollow = Camera.main.GetComponent<CameraFollow>();

        // Open the gates again
        raceGateLeft.GetComponent<Animator>().SetBool("Open", true);
        raceGateRight.GetComponent<Animator>().SetBool("Open", true);

        kart.canDrive = false;

        // Call display score animation
        camFollow.GetComponent<UIManager>().CallRaceFinish(GameManager.instance.raceTime <= raceTimeToBeat && canSpawnRaceCrystal); // Sends bool do display win or lose screen

        yield return new WaitForSeconds(0.5f);

        // If player was successful spawn the reward
        if (GameManager.instance.raceTime <= raceTimeToBeat && canSpawnRaceCrystal)
        {
            // Move camera focus to the crystal
            if (raceCrystal)
            {
                raceCrystal.SetActive(true);
            }
            camFollow.kartMode = false;
            // Reads raceCrystal.transform even when the null check above skipped activation, so
            // the field must be assigned.
            camFollow.target = raceCrystal.transform;

            // Spawn a particle effect and play a sound
            if (crystalSpawnParticles)
            {
                Transform crystalParticles = PoolManager.Pools["PoolManager"].Spawn(crystalSpawnParticles.transform, raceCrystal.transform.position, Quaternion.identity);
                // Particles go back to the pool after 4 seconds.
                PoolManager.Pools["PoolManager"].Despawn(crystalParticles, 4);
            }
            if (crystalSpawnSound)
            {
                SoundManager.PlaySFX(crystalSpawnSound, true, 0, 1 * SoundManager.GetVolumeSFX(), 1, raceCrystal.transform.position);
            }

            canSpawnRaceCrystal = false;
        }

        yield return new WaitForSeconds(4);

        // Bring the player back to the start
        camFollow.kartMode = false;
        camFollow.target = player.transform;
        kart.kartSource.Stop();
        kart.kartSource.enabled = false;
        player.disableControl = false;
        // The player reappears at the kart's exit point, not where the race began.
        player.transform.position = kart.exitTransform.position;
        player.transform.rotation = kart.exitTransform.rotation;
        player.GetComponent<Health>().ToggleRenderer(true);
        kart.playerModel.SetActive(false);

        // Return to adventure music
        GameManager.instance.UpdateMusic(sceneMusic, 2);

        yield return new WaitForSeconds(0.5f);

        // Get the kart ready for the next race
        if (kart.respawnParticles)
        {
            Transform kartParticles = PoolManager.Pools["PoolManager"].Spawn(kart.respawnParticles.transform, kart.transform.position, Quaternion.identity);
            // Despawn waits for the particle system's own duration so the effect plays out before
            // returning to the pool.
            PoolManager.Pools["PoolManager"].Despawn(kartParticles, kartParticles.GetComponent<ParticleSystem>().duration);
        }

        yield return new WaitForSeconds(0.15f);

        // Velocities are cleared before the kart is moved so it does not carry speed into the next
        // race.
        kart.GetComponent<Rigidbody>().velocity = Vector3.zero;
        kart.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
        kart.transform.position = kart.startingPosition;
        kart.transform.rotation = kart.startingRotation;

        // Pausing is turned back on only after the whole sequence, so the kart reset cannot be
        // interrupted.
        GameManager.instance.canPause = true;
    }

    /// <summary>
    /// Spawns the crystal reward for finding and attaching all windmill blades
    /// </summary>
    public void SpawnWindmillCrystal ()
    {
        if (windmillCrystal)
        {
            windmillCrystal.SetActive(true);
        }

        // Spawn a particle effect and play a sound
        if (crystalSpawnParticles)
        {
            Transform crystalParticles = PoolManager.Pools["PoolManager"].Spawn(crystalSpawnParticles.transform, windmillCrystal.transform.position, Quaternion.identity);
            PoolManager.Pools["PoolManager"].Despawn(crystalParticles, 4);
        }
        if (crystalSpawnSound)
        {
            SoundManager.PlaySFX(crystalSpawnSound, true, 0, 1 * SoundManager.GetVolumeSFX(), 1, windmillCrystal.transform.position);
        }

        // Only this method clears the flag; callers read it to avoid showing the crystal twice.
        canSpawnWindmillCrystal = false;
    }

    /// <summary>
    /// Keeps track of the laps completed in the race
    /// </summary>
    public void IncrementLap ()
    {
        // Lap count goes up until it equals totalLaps; the next call finishes the race.
        if (currentLap < totalLaps)
        {
            // Update the lap number
            currentLap++;
        }
        else
        {
            // Finish race
            FinishRace();
        }
    }
}
