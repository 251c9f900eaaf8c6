/*
 * Runs a repeat-the-sequence game at a pedestal that first needs crystals placed. While slots are
 * empty, pressing Attack in the area fills one slot per crystal the GameManager reports; once all
 * are full, Attack starts the game. ShowSequence appends a random button and lights the whole
 * list. FireSaysButton presses then arrive through ButtonPressed, which advances
 * currentPlaybackNumber or fails the round, and Update watches for a finished list or an expired
 * timer. Success grows the list until totalSequences rounds are beaten; failure empties it and
 * damages the player.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Rewired;
using PathologicalGames;

public class FireSaysController : MonoBehaviour
{
	bool gameActive;

	[SerializeField] private FireSaysButton[] buttons;

	int lastSelectedButton;

	[SerializeField] Transform gameCamLocation;

	/// <summary>
	/// Read by every FireSaysButton so that presses are ignored while the sequence is being shown.
	/// </summary>
	[HideInInspector] public bool showingSequence;

	//When beating the current sequence
	[SerializeField] private int totalSequences = 10;
	/// <summary>
	/// Cleared when a game starts and set again only at the end of FailedSequence. Attack and the
	/// entry prompt therefore cannot restart a game that is running or has just been won.
	/// </summary>
	bool canStart = true;
	
	[SerializeField] private AudioClip failedSound;
	[SerializeField] private AudioClip completedSound;
	
	List<int> currentSequence = new List<int>();
	/// <summary>
	/// Matches currentSequence.Count while input is awaited. A failure clears the list and sets
	/// this to 1, and each round adds one button to the list and one to this count.
	/// </summary>
	int currentSequenceLength = 1;

	[SerializeField] GameObject[] emptyCrystals;
	[SerializeField] Material filledCrystalMat;
	int filledCrystals;
	bool allCrystalsFilled;
	bool showingFilledSequence;
	
	[SerializeField] GameObject filledCrystalParticles;
	[SerializeField] AudioClip filledCrystalSound;
	
	[SerializeField] GameObject allFilledCrystalParticles;
	[SerializeField] AudioClip allFilledCrystalSound;

	// When inputting button presses
	int currentPlaybackNumber;
	bool awaitingInput;
    float inputWaitTimer = 1.0f;

	// References
	PlayerMove player;
	CameraFollow camFollow;
	UIManager ui;
	
	void Awake()
	{
		player = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerMove>();
		camFollow = Camera.main.GetComponent<CameraFollow>();
		ui = camFollow.GetComponent<UIManager>();

		for (int a = 0; a < emptyCrystals.Length; a++)
		{
			emptyCrystals[a].GetComponentInChildren<ParticleSystem>().Stop();
		}
	}

	void Update()
	{
		if (allCrystalsFilled)
		{
			// canStart is cleared in this same frame, so holding Attack cannot start a second
			// StartGameSequence while the first is still waiting on the camera.
			if (player.inDialogArea && !gameActive && canStart && ReInput.players.GetPlayer(0).GetButtonDown("Attack") && !player.disableControl)
			{
				StartCoroutine(StartGameSequence());
				canStart = false;
			}

			//Check if player has completed the sequence or ran out of time
			if (gameActive && awaitingInput)
			{
				//Count down timer
				inputWaitTimer -= Time.deltaTime;

				//Check if completed sequence
				if (currentPlaybackNumber == currentSequence.Count)
				{
					awaitingInput = false;

					StartCoroutine(SucceededSequence());
				}

				//Check for failure
				if (inputWaitTimer <= 0)
				{
					awaitingInput = false;

					gameActive = false;

					StartCoroutine(FailedSequence());
				}
			}
		}
		//Check for if crystals are placed
		else if (!showingFilledSequence)
		{
			// One press fills every slot from filledCrystals up to the GameManager's crystal
			// count. For example, with 2 slots filled and 5 crystals held, slots 2, 3 and 4 are
			// filled and filledCrystals becomes 5.
			if (player.inDialogArea && ReInput.players.GetPlayer(0).GetButtonDown("Attack") && !player.disableControl && filledCrystals < GameManager.instance.currentCrystals)
			{
				if (filledCrystalSound)
				{
					SoundManager.PlaySFX(filledCrystalSound, false, 0.0f, SoundManager.GetVolumeSFX() * 1, 1, transform.position, null, SoundDuckingSetting.DoNotDuck, 0.0f, 1.0f);
				}
				
				for (int a = filledCrystals; a < GameManager.instance.currentCrystals; a++)
				{
					if (filledCrystalParticles)
					{
						Transform instance = PoolManager.Pools["PoolManager"].Spawn(filledCrystalParticles.transform, emptyCrystals[a].transform.position, Quaternion.identity);
						PoolManager.Pools["PoolManager"].Despawn(instance, 3);
					}

					emptyCrystals[a].GetComponent<Renderer>().material = filledCrystalMat;
					emptyCrystals[a].GetComponentInChildren<ParticleSystem>().Play();
					filledCrystals++;
				}
			}

			// showingFilledSequence is set before the coroutine starts, which keeps this check
			// from starting it again on later frames while it waits.
			if (filledCrystals == emptyCrystals.Length)
			{
				showingFilledSequence = true;
				
				StartCoroutine(CrystalsFilledSequence());
			}
		}
	}

	IEnumerator CrystalsFilledSequence()
	{
		player.disableControl = true;
		ui.HideActivationPrompt();

		if (allFilledCrystalParticles)
		{
			Transform instance = PoolManager.Pools["PoolManager"].Spawn(allFilledCrystalParticles.transform, new Vector3(transform.position.x, transform.position.y + 2.5f, transform.position.z), Quaternion.identity);
			PoolManager.Pools["PoolManager"].Despawn(instance, instance.GetComponent<ParticleSystem>().duration);
		}

		if (allFilledCrystalSound)
		{
			SoundManager.PlaySFX(allFilledCrystalSound, false, 0.0f, SoundManager.GetVolumeSFX() * 1, 1, transform.position, null, SoundDuckingSetting.DoNotDuck, 0.0f, 1.0f);
		}
		
		yield return new WaitForSeconds(1);

		showingFilledSequence = false;
		allCrystalsFilled = true;
		
		player.disableControl = false;
		ui.ShowActivationPrompt("Press 'Attack' to begin");
	}

	IEnumerator StartGameSequence()
	{
		ui.HideActivationPrompt();
		
		camFollow.SetOverridePosition(gameCamLocation, 5.0f);

		yield return new WaitForSeconds(1);

		gameActive = true;
		
		StartShowSequence();
	}

    void OnTriggerEnter(Collider other)
    {	
		if (other.CompareTag("Player") && !gameActive && canStart)
		{
			player.inDialogArea = true;

			if (allCrystalsFilled)
			{
				ui.ShowActivationPrompt("Press 'Attack' to begin");
			}
			else
			{
				ui.ShowActivationPrompt("Press 'Attack' to place the Crystals");
			}
		}
	}

	void OnTriggerExit(Collider other)
    {	
		if (other.CompareTag("Player") && !gameActive)
		{
			player.inDialogArea = false;
			ui.HideActivationPrompt();
		}
	}

	public void StartShowSequence()
	{
		// StartCoroutine runs ShowSequence up to its first yield before returning. Setting the
		// flag afterwards is still in time, because the flag only goes false after the lighting
		// loop has yielded.
		StartCoroutine(ShowSequence());

		showingSequence = true;
	}

	IEnumerator ShowSequence()
	{
		float waitTime = 0.7f;
		// Range with int arguments excludes the upper bound, so buttons 0 to 3 are chosen and the
		// buttons array needs at least four entries.
		int nextButton = UnityEngine.Random.Range(0, 4);

        while (true)
        {
            //If the chosen button is the same as last time, pick a new button until it's different
            if (nextButton != lastSelectedButton)
                break;

            nextButton = UnityEngine.Random.Range(0, 4);
            // Each reroll waits a frame. lastSelectedButton keeps its value across rounds and
            // games and starts at 0, so the first button of the first game is never button 0.
            yield return null;
        }

		lastSelectedButton = nextButton;

		currentSequence.Add(nextButton);

		for (int a = 0; a < currentSequence.Count; a++)
		{
			// Each button is lit for 0.5 s of its 0.7 s step, which leaves a dark gap before the
			// next flash.
			buttons[currentSequence[a]].CallLight(waitTime - 0.2f, true);
			
			yield return new WaitForSeconds(waitTime);
		}
		
		showingSequence = false;

		//Once the entire sequence is shown set-up the next
		currentPlaybackNumber = 0;

		//Set how long the player has to input the sequence
		inputWaitTimer = currentSequenceLength * 3.0f;

		// With four buttons to repeat, the player gets 4 × 3 = 12 seconds in total, counted down
		// in Update.
		awaitingInput = true;
	}

	public void ButtonPressed(int button)
	{
		if (gameActive && awaitingInput)
		{
			//Check if the correct button was pressed
			if (button == currentSequence[currentPlaybackNumber])
			{
				currentPlaybackNumber++;
			}
			//Incorrect button was pressed
			else
			{
				awaitingInput = false;

				gameActive = false;

				StartCoroutine(FailedSequence());
			}
		}
	}

	IEnumerator SucceededSequence()
	{
		//Player has beaten game
		if (currentSequenceLength == totalSequences)
		{
			GameManager.instance.canPause = false;
			
			player.disableControl = true;

			awaitingInput = false;
			gameActive = false;

			if (completedSound)
			{
				SoundManager.PlaySFX(completedSound, false, 0.0f, SoundManager.GetVolumeSFX() * 1, 1, transform.position, null, SoundDuckingSetting.DoNotDuck, 0.0f, 1.0f);
			}

			yield return new WaitForSeconds(2.0f);
			
			GameObject.FindGameObjectWithTag("SceneManager").GetComponent<SceneManager_Hub>().CallGameComplete();
		}
		//Have not yet completed game
		else
		{
			yield return new WaitForSeconds(2.0f);

			currentSequenceLength++;

			StartShowSequence();
		}
	}

	IEnumerator FailedSequence()
	{
		//Reset game
		currentSequence.Clear();
		currentSequenceLength = 1;

		if (failedSound)
		{
			SoundManager.PlaySFX(failedSound, false, 0.0f, SoundManager.GetVolumeSFX() * 1, 1, transform.position, null, SoundDuckingSetting.DoNotDuck, 0.0f, 1.0f);
		}

		// Uses the same argument order as Hazard's call: 1 damage, 15 push height and no push
		// force.
		GetComponent<DealDamage>().Attack(player.gameObject, 1, 15, 0);

		yield return new WaitForSeconds(0.5f);

		camFollow.camPositionOverride = false;
		
		yield return new WaitForSeconds(1);

		canStart = true;

		if (player.inDialogArea && !gameActive)
		{
			ui.ShowActivationPrompt("Press 'Attack' to begin");
		}
	}
}
