/*
 * Drives the hub scene's title, story and ending sequences and places a returning player at the
 * right exit. Awake makes sure a GameManager exists. Start reads a saved new-game flag to choose
 * between the title sequence and normal music, then positions the player from
 * levelExitingFromBackToHub. The title flow runs TitleSequence, then StartStorySequence from
 * outside, then StartGame on a Submit press once canPassStory is set; CallGameComplete plays the
 * ending, and canRestartGame lets Submit reload the scene.
 */
using System.Collections;
using System.Collections.Generic;
using Rewired;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneManager_Hub : MonoBehaviour
{
    public GameObject gameManagerPrefab;
    
    [Header("Music Assignments")] 
    public AudioClip titleMusic;
    public AudioClip sceneMusic;

    [HideInInspector] public bool showingTitle;
    [SerializeField] [Header("Title Segment")] bool showTitleSequence = true;
    [SerializeField] CameraPathAnimator titlePath;
    [SerializeField] GameObject titleCrystal;
    [SerializeField] GameObject brokenCrystal;
    [SerializeField] AudioClip preShatterSound;
    [SerializeField] AudioClip crystalShatterSound;
    [TextArea(4, 10)]
    public string storyText;
    [HideInInspector] public bool canPassStory;
    
    [SerializeField] [Header("Game Complete Segment")]
    GameObject finalBrokenCrystal;
    [SerializeField] GameObject finalCrystal;
    [SerializeField] AudioClip crystalRestoredSound;
    [SerializeField] CameraPathAnimator finalSequencePath;
    [TextArea(4, 10)]
    public string gameCompleteText;
    [HideInInspector] public bool canRestartGame;

    [Header("Scene Exit Locations")] 
    [SerializeField] Transform sceneOneTransform;
    [SerializeField] Transform sceneTwoTransform;
    [SerializeField] Transform sceneThreeTransform;

    /// <summary>
    /// Stays true when no save entry exists, so a fresh save slot shows the title sequence.
    /// </summary>
    bool isNewGame = true; 

    void Awake()
    {
        // A GameManager must exist before Start reads GameManager.instance.
        if (FindObjectOfType (typeof(GameManager)) == null)
        {
            GameObject go = Instantiate(gameManagerPrefab, Vector3.zero, Quaternion.identity);
            go.name = "GameManager";
            Debug.Log("No GameManager found in the scene so we have created one.");
        }
    }
    
    void Start()
    {
        // The key is prefixed with the save slot, so each slot keeps its own flag.
        if (ES2.Exists(GameManager.instance.saveSlot + "Firewing64.sav?tag=IsNewGame"))
        {
            isNewGame = ES2.Load<bool>(GameManager.instance.saveSlot + "Firewing64.sav?tag=IsNewGame");
        }

        // Both replacement crystals start hidden; ShowStory and GameComplete switch them on.
        brokenCrystal.SetActive(false);
        finalCrystal.SetActive(false);

        if (showTitleSequence && isNewGame)
        {
            // Pausing stays off until StartGame finishes.
            GameManager.instance.canPause = false;
            
            showingTitle = true;
            StartCoroutine(TitleSequence());
        }
        else
        {
            GameManager.instance.UpdateMusic(sceneMusic, 0.5f);
        }
        
        //position player at the scene exit in this hub
        if (GameManager.instance.levelExitingFromBackToHub != 0)
        {
            Transform playerTransform = GameObject.FindGameObjectWithTag("Player").transform;
            if (GameManager.instance.levelExitingFromBackToHub == 1)
            {
                playerTransform.transform.position = sceneOneTransform.position;
                playerTransform.transform.rotation = sceneOneTransform.rotation;
            }

            if (GameManager.instance.levelExitingFromBackToHub == 2)
            {
                playerTransform.transform.position = sceneTwoTransform.position;
                playerTransform.transform.rotation = sceneTwoTransform.rotation;
            }

            if (GameManager.instance.levelExitingFromBackToHub == 3)
            {
                playerTransform.transform.position = sceneThreeTransform.position;
                playerTransform.transform.rotation = sceneThreeTransform.rotation;
            }
        }
    }

    void Update()
    {
        if (canPassStory && ReInput.players.GetPlayer(0).GetButtonDown("Submit"))
        {
            // Cleared before StartGame begins so that later presses cannot start the sequence
            // again.
            canPassStory = false;
            StartCoroutine(StartGame());
        }
        
        if (canRestartGame && ReInput.players.GetPlayer(0).GetButtonDown("Submit"))
        {
            //reload scene
            GameManager.instance.canPause = true;
            LeanTween.reset();
            SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
        }
    }
    
    IEnumerator TitleSequence()
    {
        GameManager.instance.UpdateMusic(titleMusic, 0.3f);
        
        UIManager ui = Camera.main.GetComponent<UIManager>();
        Camera.main.GetComponent<CameraFollow>().camOnPath = true;

        GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerMove>().disableControl = true;

        ui.ShowTitleCanvas();
        
        // Running the path for a single frame and then pausing it places the camera on the path
        // and holds it there until ShowStory resumes it.
        titlePath.Play();
        
        yield return new WaitForEndOfFrame();
        
        titlePath.Pause();

        yield return new WaitForSeconds(1.5f);
        
        ui.CallLogoSequence();
    }

    /// <summary>
    /// Starts ShowStory as a coroutine for callers outside this class.
    /// </summary>
    public void StartStorySequence()
    {
        StartCoroutine(ShowStory());
    }
    
    /// <summary>
    /// Timeline from the call: the pre-shatter sound and particles at 1.5 s, the white fade at 4.5
    /// s, then the shatter sound, the jingle and the crystal swap at 4.7 s.
    /// </summary>
    IEnumerator ShowStory()
    {
        SoundManager.StopMusic();
        
        UIManager ui = Camera.main.GetComponent<UIManager>();
        
        showingTitle = false;
        titlePath.Play();
        
        ui.TransitionToGame();

        yield return new WaitForSeconds(1.5f);

        if (preShatterSound)
        {
            SoundManager.PlaySFX(preShatterSound, true, 0, SoundManager.GetVolumeSFX() * 1f, 1, transform.position, null, SoundDuckingSetting.DoNotDuck, 0, 1f);
        }
        
        titleCrystal.GetComponentInChildren<ParticleSystem>().Play();
        
        //wait until shudder ends
        yield return new WaitForSeconds(3);
        
        ui.CallFade(0.2f, 0, Color.white);

        yield return new WaitForSeconds(0.2f);

        if (crystalShatterSound)
        {
            SoundManager.PlaySFX(crystalShatterSound, true, 0, SoundManager.GetVolumeSFX() * 1f, 1, transform.position, null, SoundDuckingSetting.DoNotDuck, 0, 1f);
        }

        if (GameManager.instance.failedJingle)
        {
            // The jingle uses the music volume, while the other effects here use the SFX volume.
            SoundManager.PlaySFX(GameManager.instance.failedJingle, true, 0, SoundManager.GetVolumeMusic() * 1f, 1, transform.position, null, SoundDuckingSetting.DoNotDuck, 0, 1f);
        }

        titleCrystal.SetActive(false);
        brokenCrystal.SetActive(true);
        brokenCrystal.GetComponentInChildren<ParticleSystem>().Play();
    }

    IEnumerator StartGame()
    {
        isNewGame = false;
        // Saving false means later loads of this hub with the same save slot skip the title
        // sequence.
        ES2.Save<bool>(isNewGame, GameManager.instance.saveSlot + "Firewing64.sav?tag=IsNewGame");
        
        UIManager ui = Camera.main.GetComponent<UIManager>();
        CameraFollow cam = ui.GetComponent<CameraFollow>();

        // After this 1 second wait the path stops, the camera leaves the path, and its follow
        // target turns 180 degrees about world up around the target.
        ui.CallFade(1f, 1f, Color.black);
        
        yield return new WaitForSeconds(1f);
        
        titlePath.Stop();

        cam.camOnPath = false;
        cam.followTarget.RotateAround(cam.target.position, Vector3.up, 180f);
        
        ui.ToggleToMainCanvas();
        GameManager.instance.UpdateMusic(sceneMusic, 2.0f);
        
        yield return new WaitForSeconds(1f);
        
        // Control and pausing come back 2 seconds after the Submit press.
        GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerMove>().disableControl = false;
        GameManager.instance.canPause = true;
    }

    public void CallGameComplete()
    {
        StartCoroutine(GameComplete());
    }

    /// <summary>
    /// Timeline from the call: pre-shatter at 1.25 s, white fade at 4.25 s, the restored sound and
    /// crystal swap at 4.45 s, and ui.GameComplete at 5.45 s.
    /// </summary>
    IEnumerator GameComplete()
    {
        UIManager ui = Camera.main.GetComponent<UIManager>();
        CameraFollow cam = ui.GetComponent<CameraFollow>();
        
        ui.mainCanvas.SetActive(false);
        cam.camPositionOverride = false;
        cam.camOnPath = true;
        
        finalSequencePath.Play();
        
        yield return new WaitForSeconds(1.25f);

        if (preShatterSound)
        {
            SoundManager.PlaySFX(preShatterSound, true, 0, SoundManager.GetVolumeSFX() * 1f, 1, transform.position, null, SoundDuckingSetting.DoNotDuck, 0, 1f);
        }
        
        finalBrokenCrystal.GetComponentInChildren<ParticleSystem>().Play();
        
        yield return new WaitForSeconds(3f);
        
        ui.CallFade(0.2f, 0, Color.white);
        
        yield return new WaitForSeconds(0.2f);

        if (crystalRestoredSound)
        {
            SoundManager.PlaySFX(crystalRestoredSound, true, 0, SoundManager.GetVolumeSFX() * 1f, 1, transform.position, null, SoundDuckingSetting.DoNotDuck, 0, 1f);
        }
        
        
        finalBrokenCrystal.SetActive(false);
        finalCrystal.SetActive(true);
        
        yield return new WaitForSeconds(1f);
        
        ui.GameComplete();
    }
}
