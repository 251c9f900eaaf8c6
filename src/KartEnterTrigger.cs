/*
 * Controls the broken kart and the ride into the race. The kart's renderers start out with the
 * dirty material. Before the race, the player entering the trigger sees a prompt that depends on
 * two things: whether GameManager reports the kart part, and whether the kart is fixed yet.
 * Pressing Attack inside the trigger runs FixKart the first time, and after that hands off to
 * SceneManager_One to start the race. The fixing and canEnterKart flags keep these steps in order
 * and stop a second repair from starting.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Rewired;
using EZCameraShake;
using PathologicalGames;

public class KartEnterTrigger : MonoBehaviour
{

	[SerializeField]
	private float fadeTime = 0.5f;
	[SerializeField]
	private float waitTime = 1;
	[SerializeField]
	private Color fadeColor = Color.white;
	
	[SerializeField]
	private ParticleSystem fixingParticles;

	[SerializeField]
	private AudioClip fixingSound;
	
	private bool fixing;
	private bool inThisTrigger;
	
	[SerializeField]
	private Material dirtyMaterial;
	
	[SerializeField]
	private Material fixedMaterial;
	
	private bool canEnterKart;
	
	UIManager ui;
	PlayerMove player;
	
	KartController kart;
	
	private void Awake()
	{
		ui = Camera.main.GetComponent<UIManager>();
		kart = GameObject.FindGameObjectWithTag("Kart").GetComponent<KartController>();
		fixingParticles.Stop();
		for(int i = 0; i < kart.kartRenderers.Length; i++)
		{
			kart.kartRenderers[i].sharedMaterial = dirtyMaterial;
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		// player is only set while the player is inside the trigger, so this check guards every
		// access below and skips input otherwise.
		if(player)
		if(player.inDialogArea && inThisTrigger && ReInput.players.GetPlayer(0).GetButtonDown("Attack") && !player.disableControl)
		{
		// Fixing needs the kart part and must not already be running or done; once canEnterKart is
		// true, Attack starts the race instead.
		if(GameManager.instance.hasKartPart && !canEnterKart && !fixing)
		{	
				StartCoroutine(FixKart(player));
				// Set in the same frame as the coroutine starts, so the next Attack press cannot
				// launch a second repair.
				fixing = true;
		}
		else if(canEnterKart)
		{
			ui.HideActivationPrompt();
			GameObject.FindGameObjectWithTag("SceneManager").GetComponent<SceneManager_One>().InitializeKartRace();
			// Cleared so later Attack presses do not call InitializeKartRace again while the
			// player is still standing here.
			inThisTrigger = false;
		}
		}
	}
	
	void OnTriggerEnter(Collider other)
	{
		if(other.CompareTag("Player"))
		{
			// Players entering during the race are not registered, so no prompt appears and Update
			// ignores Attack.
			if(!GameManager.instance.raceStarted)
			{
				player = other.GetComponent<PlayerMove>();
				player.inDialogArea = true;
				inThisTrigger = true;
				
				if(GameManager.instance.hasKartPart && !canEnterKart)
				{
					ui.ShowActivationPrompt("Press 'Attack' to fix the Kart");
				}
				else if(canEnterKart)
				{
					ui.ShowActivationPrompt("Press 'Attack' to drive the Kart");
				}
				else
				{
					ui.ShowActivationPrompt("The Kart appears to be broken");
				}
			}
		}
	}
	
	void OnTriggerExit(Collider other)
	{
		if(other.CompareTag("Player"))
		{
			player = null;
			// Unlike entry, this runs even during the race, so inDialogArea is always cleared on
			// the way out.
			other.GetComponent<PlayerMove>().inDialogArea = false;
			ui.HideActivationPrompt();
			inThisTrigger = false;
		}
	}
	
	IEnumerator FixKart(PlayerMove playerMove)
	{
		// Levelling the target to the player's height makes LookAt turn the player only around the
		// vertical axis.
		Vector3 kartPos = kart.transform.position;
		kartPos.y = player.transform.position.y;
		playerMove.transform.LookAt(kartPos);
		fixingParticles.Play();
		
		if(fixingSound)
		SoundManager.PlaySFX(fixingSound, false, 0, SoundManager.GetVolumeSFX() * 1f, 1, transform.position);
		
		playerMove.disableControl = true;
		GameManager.instance.canPause = false;
		yield return new WaitForSeconds(1f);
		
		StartCoroutine(MaskedUpdates());
		ui.CallFade(fadeTime, waitTime, fadeColor);
		// With the defaults (0.5 fade, 1 wait), this waits 2.0 s after the fade starts before the
		// kart becomes drivable.
		yield return new WaitForSeconds(fadeTime + waitTime + 0.5f);
		fixing = false;
		canEnterKart = true;
		ui.ShowActivationPrompt("Press 'Attack' to drive the Kart");
		playerMove.disableControl = false;
		GameManager.instance.canPause = true;
	}
	
	IEnumerator MaskedUpdates()
	{
		// Runs alongside FixKart's wait: with the default fadeTime of 0.5, the materials swap 0.6
		// s after the fade call, once the fade-in time has passed.
		yield return new WaitForSeconds(fadeTime + 0.1f);
		{
		for(int i = 0; i < kart.kartRenderers.Length; i++)
		{
			kart.kartRenderers[i].sharedMaterial = fixedMaterial;
		}
		fixingParticles.Stop();
		}
	}
}
