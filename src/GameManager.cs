/*
 * Keeps one persistent manager for game-wide state. It provides a lazily found or created
 * singleton, loads the saved crystal count, audio levels and display settings in Start, and
 * handles pausing, sign dismissal and race timing in Update, along with music helpers. Display
 * options use two copies: the options menu edits the temp fields, ApplyCurrentGraphicsSettings
 * copies them into the applied fields, applies them and saves them, and
 * RevertGraphicsQualitySettings copies the applied values back. Other scripts use its public flags
 * through instance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using WelnoVan;
using Rewired;

public class GameManager : MonoBehaviour
{
	#region Public Variable
	
	//Save Configurations
	[Header("Save Configuration")]
	public int saveSlot = 1;
	
	//Volume Levels
	[HideInInspector] public float sfxLevel = 1.0f;
	[HideInInspector] public float musicLevel = 1.0f;

	[Header("Music Assignments")]
	//Failed Jingle Configuration
	public AudioClip failedJingle;

	//Transition Masks
	[Header("Transition Mask")]
	public Texture2D transitionMask;
	public AudioClip transitionOutSound;
	public AudioClip transitionInSound;

	public enum activeScene {MainHub, LevelOne, LevelTwo, LevelThree}
    
	//Misc
	[HideInInspector] public bool showingSign;
	[HideInInspector] public int currentCoins;
	[HideInInspector] public int platinumCoins;

	[HideInInspector] public bool canPause = true;

	[Header("Crystals")]
	[SerializeField] AudioClip crystalJingle;
	[HideInInspector] public int currentCrystals;
	
	[HideInInspector] public int levelExitingFromBackToHub;
	
	/// <summary>
	/// Recorded from the main camera when the manager first wakes.
	/// </summary>
	[HideInInspector] public float startingNearClipPlane;
	
	//Racing
	[HideInInspector] public bool hasKartPart;
	[HideInInspector] public bool raceStarted;
	[HideInInspector] public float raceTime;

	//Dialog
	[HideInInspector] public bool dialogChoseYes;
	[HideInInspector] public bool awaitingDialogChoice;

	[HideInInspector] public bool settingHaveChangedFromOriginal;

	[HideInInspector] public bool runInFullscreen;
	/// <summary>
	/// The temp fields hold options-menu choices that are not yet applied. Start and
	/// RevertGraphicsQualitySettings make them equal to the applied values.
	/// </summary>
	[HideInInspector] public bool tempRunInFullscreen;

	[HideInInspector] public float resolutionScrollbar;
	[HideInInspector] public float tempResolutionScrollbar;

	[HideInInspector] public int resolutionSelected;
	[HideInInspector] public int tempResolutionSelected;

	[HideInInspector] public bool useMouseForCamera;

	[HideInInspector] public bool gamePaused;
	[HideInInspector] public bool optionsMenuOpen;

    #endregion
    
    #region Private Variable

	/// <summary>
	/// Chosen from the build index in Awake; build indexes outside 0 to 3 keep this default.
	/// </summary>
	public activeScene level = activeScene.LevelOne;

	/// <summary>
	/// Backing field for instance and isActive. It stays set across scene loads because the object
	/// is kept with DontDestroyOnLoad.
	/// </summary>
	static GameManager _instance;

    #endregion
    
    #region Initialization Functions
    
    void Awake()
    {
		// A manager that already persists from an earlier scene is kept and this duplicate is
		// destroyed, so only the first one survives scene loads.
        if (isActive && _instance != this)
        {
            Destroy(gameObject);
            return;
        }
        // Awake runs once per object, so level and startingNearClipPlane reflect the scene in
        // which this manager was first created, not later loads.
        _instance = this;

        DontDestroyOnLoad(this.gameObject);
        
		//Main Hub
		if (SceneManager.GetActiveScene().buildIndex == 0)
		{
			level = activeScene.MainHub;
		}

		//Level 1
        if (SceneManager.GetActiveScene().buildIndex == 1)
        {
			level = activeScene.LevelOne;
		}

		//Level 2
		if (SceneManager.GetActiveScene().buildIndex == 2)
        {
			level = activeScene.LevelTwo;
		}

		//Level 3
		if (SceneManager.GetActiveScene().buildIndex == 3)
        {
			level = activeScene.LevelThree;
		}

		startingNearClipPlane = Camera.main.nearClipPlane;
    }

	public static bool isActive
    {
        get
        {
            return (_instance != null);
        }
    }

    public static GameManager instance
    {
        get
        {
            // The lazy lookup lets other scripts reach the manager before its Awake has run. A
            // scene object found here then passes the _instance != this check in Awake and is
            // kept. If none exists, a new object is made, and its Awake runs inside AddComponent.
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(GameManager)) as GameManager;

                if (_instance == null)
                {
                    GameObject go = new GameObject("GameManager");
                    DontDestroyOnLoad(go);

                    _instance = go.AddComponent<GameManager>();
                }
            }

            return _instance;
        }
    }
	
	/// <summary>
	/// Reverses the pause branch of Update: it clears the flag, hides the pause UI and calls the
	/// PauseController's deactivate step.
	/// </summary>
	public void TogglePauseOff()
	{
		gamePaused = false;
		Camera.main.GetComponent<UIManager>().TogglePause(false);
		GetComponent<PauseController>().DeactivatePauseProtocol();
	}
	
    #endregion
    
    #region Regular Functions
    
    void Start()
	{
		// The slot number is prefixed to the save file name, so each slot keeps its own crystal
		// count, while the settings share one file.
		if (ES2.Exists(saveSlot + "Firewing64.sav?tag=CrystalCount"))
		{
			currentCrystals = ES2.Load<int>(saveSlot + "Firewing64.sav?tag=CrystalCount");
		}

		if (ES2.Exists("Firewing64Settings.sav?tag=MusicVolume"))
		{
			musicLevel = ES2.Load<float>("Firewing64Settings.sav?tag=MusicVolume");
		}

		if (ES2.Exists("Firewing64Settings.sav?tag=SFXVolume"))
		{
			sfxLevel = ES2.Load<float>("Firewing64Settings.sav?tag=SFXVolume");
		}

		// Volumes are pushed to the SoundManager even when nothing was saved, so the 1.0 defaults
		// still apply.
		SoundManager.SetVolumeMusic(musicLevel);
        SoundManager.SetVolumeSFX(sfxLevel);

		if (ES2.Exists("Firewing64Settings.sav?tag=ResolutionSelected"))
		{
			// A saved index past this display's list (another monitor) falls back to its last entry.
			resolutionSelected = Mathf.Min(ES2.Load<int>("Firewing64Settings.sav?tag=ResolutionSelected"), Screen.resolutions.Length - 1);
		}
		else
		{
			resolutionSelected = Screen.resolutions.Length - 1;
		}

		if (ES2.Exists("Firewing64Settings.sav?tag=ResolutionScrollbar"))
		{
			resolutionScrollbar = ES2.Load<float>("Firewing64Settings.sav?tag=ResolutionScrollbar");
		}
		else if(Screen.resolutions.Length > 1)
		{
			resolutionScrollbar = resolutionSelected / (Screen.resolutions.Length - 1);
		}

		if (ES2.Exists("Firewing64Settings.sav?tag=RunInFullscreen"))
		{
			runInFullscreen = ES2.Load<bool>("Firewing64Settings.sav?tag=RunInFullscreen");
		}
		else
			runInFullscreen = true;

		if (ES2.Exists("Firewing64Settings.sav?tag=UseMouseForCamera"))
		{
			useMouseForCamera = ES2.Load<bool>("Firewing64Settings.sav?tag=UseMouseForCamera");
		}
		else
		{
			useMouseForCamera = false;
		}

		if (useMouseForCamera)
		{
			Cursor.lockState = CursorLockMode.Locked;
			Cursor.visible = false;
		}
		else
		{
			Cursor.lockState = CursorLockMode.None;
			Cursor.visible = true;
		}
		
		// Applies the loaded choice at startup, then syncs the options UI and the camera so they
		// show the values in use.
		Screen.SetResolution(Screen.resolutions[resolutionSelected].width, Screen.resolutions[resolutionSelected].height, runInFullscreen);

		UIManager uiManager = Camera.main.GetComponent<UIManager>();
		
		uiManager.fullscreenToggle.isOn = runInFullscreen;
		uiManager.resolutionScrollbar.value = resolutionScrollbar;

		Camera.main.GetComponent<CameraFollow>().useMouseCamera = useMouseForCamera;

		// The pending copies start equal to the applied ones, so opening the options shows no
		// unapplied change.
		tempResolutionSelected = resolutionSelected;
		tempResolutionScrollbar = resolutionScrollbar;
		tempRunInFullscreen = runInFullscreen;
	}

	void Update()
	{
		//Can pause as the element has not been disabled
		if (canPause && !optionsMenuOpen && !showingSign)
		{
			// The same button toggles pause on and off, but only while canPause is set and neither
			// the options menu nor a sign is open.
			if (ReInput.players.GetPlayer(0).GetButtonDown("Pause") && !gamePaused)
			{	
				gamePaused = true;
				Camera.main.GetComponent<UIManager>().TogglePause(true);	
				GetComponent<PauseController>().ActivatePauseProtocol();
			}
			//When they hit start and are already paused
			else if (ReInput.players.GetPlayer(0).GetButtonDown("Pause") && gamePaused)
			{
				TogglePauseOff();
			}
		}

		//Show sign, player pressed 'jump'
		if (showingSign && ReInput.players.GetPlayer(0).GetButtonDown("Jump"))
		{
			// A shown sign is dismissed with Jump; while showingSign is set, the pause check above
			// is also skipped.
			Camera.main.GetComponent<UIManager>().HideSign();
		}

		//Update race timer, only it's running and the game isn't paused
		if (raceStarted && !gamePaused)
		{
			raceTime += Time.deltaTime;
		}

		if (gamePaused)
		{
			// Checked each frame while paused, so the button prompts switch as soon as the player
			// uses a different device.
			Controller latestController = ReInput.players.GetPlayer(0).controllers.GetLastActiveController();

			if (latestController.type == ControllerType.Keyboard)
			{
				Camera.main.GetComponent<UIManager>().SetButtonsKeyboard();
			}
			else
			{
				Camera.main.GetComponent<UIManager>().SetButtonsGamepad();
			}
		}
	}

	//Takes float value and turns in into a string with the following format: 00:00:000
	public string ConvertFloatToTime(float timeToUpdate)
	{
		// create a TimeSpan object from totalSeconds
		System.TimeSpan timeSpan = System.TimeSpan.FromSeconds(timeToUpdate);
		
		// convert the TimeSpan to a string formatted as minutes:seconds:milliseconds
		string textTime = string.Format("{1:D2}:{2:D2}:{3:D3}", timeSpan.Hours, (int)timeSpan.TotalMinutes, timeSpan.Seconds, timeSpan.Milliseconds);

		// Index 1 is TotalMinutes and the Hours value at index 0 is not shown, so hours fold into
		// minutes: 3725.5 seconds gives 62:05:500.
		return textTime;
	}

	public void IncrementCrystal()
	{
		PlayJingle(crystalJingle);

		// Only the in-memory count changes; nothing here writes it to the save slot.
		currentCrystals++;
	}

	public void PlayJingle(AudioClip clipToPlay)
	{
		//Lower volume temporarily, for when jingles are playing; the chosen music level is the
		//original, so a jingle starting during another one does not take the lowered volume
		float originalVolume = musicLevel;
		SoundManager.SetVolumeMusic(originalVolume * 0.3f);

		//Play the jingle
		SoundManager.PlaySFX(clipToPlay, true, 0.0f, originalVolume, 1, transform.position, null, SoundDuckingSetting.DoNotDuck, 0.0f, 1.0f);

		//Bring the volume back up after the song is done playing
		float waitTime = clipToPlay.length;
		StartCoroutine(JingleSequence(waitTime, originalVolume));
	}

	IEnumerator JingleSequence(float waitTime, float originalVolume)
	{
		yield return new WaitForSeconds(waitTime);

		SoundManager.SetVolumeMusic(originalVolume);
	}

	public void UpdateMusic(AudioClip newMusic, float crossfadeTime)
	{
		// The crossfade length is set before playing, so the switch from the current music takes
		// crossfadeTime seconds.
		SoundConnection connection = SoundManager.CreateSoundConnection("Music Manager", newMusic);
        SoundManager.SetCrossDuration(crossfadeTime);
        SoundManager.PlayConnection(connection, false, 0);
	}

	public void SaveVolumeLevels()
	{
		// Volumes are only persisted when this is called; changing musicLevel or sfxLevel alone
		// does not save them.
		ES2.Save(musicLevel, "Firewing64Settings.sav?tag=MusicVolume");
		ES2.Save(sfxLevel, "Firewing64Settings.sav?tag=SFXVolume");
	}

	public void ApplyCurrentGraphicsSettings()
	{
		// Marks the pending options as no longer differing from what is applied.
		settingHaveChangedFromOriginal = false;

		resolutionSelected = tempResolutionSelected;
		resolutionScrollbar = tempResolutionScrollbar;
		runInFullscreen = tempRunInFullscreen;

		Screen.SetResolution(Screen.resolutions[resolutionSelected].width, Screen.resolutions[resolutionSelected].height, runInFullscreen);

		UIManager uiManager = Camera.main.GetComponent<UIManager>();
		
		uiManager.fullscreenToggle.isOn = runInFullscreen;
		uiManager.resolutionScrollbar.value = resolutionScrollbar;

		// Saved under the same keys Start reads, so these values come back on the next launch.
		ES2.Save(resolutionSelected, "Firewing64Settings.sav?tag=ResolutionSelected");
		ES2.Save(resolutionScrollbar, "Firewing64Settings.sav?tag=ResolutionScrollbar");
		ES2.Save(runInFullscreen, "Firewing64Settings.sav?tag=RunInFullscreen");
	}

	public void RevertGraphicsQualitySettings()
	{
		// Discards unapplied choices by copying the applied values back into the pending fields.
		tempResolutionSelected = resolutionSelected;
		tempResolutionScrollbar = resolutionScrollbar;
		tempRunInFullscreen = runInFullscreen;

		UIManager uiManager = Camera.main.GetComponent<UIManager>();
		uiManager.fullscreenToggle.isOn = runInFullscreen;
	}

	public void DeleteSaveGame()
	{
		// Deletes the whole save file of each existing slot from 0 to 4; the settings file has a
		// different name and is kept.
		for (int a = 0; a < 5; a++)
		{
			if (ES2.Exists(a + "Firewing64.sav"))
			{
				ES2.Delete(a + "Firewing64.sav");
			}
		}

		Camera.main.GetComponent<UIManager>().TitleDisplayUpdateMessagePrompt("Successfully deleted the save file", 2);
	}
	
    #endregion
}
