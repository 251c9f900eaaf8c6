/*
 * Lets the player in the trigger press Attack to reset the lights through SceneManager_Two.
 * Controls stay locked for 0.5 s, then the prompt returns.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Rewired;

public class LightsOutReset : MonoBehaviour
{

	private bool resetting;
	
	CameraFollow camFollow;
	UIManager ui;
	PlayerMove player;
	SceneManager_Two scene;
	
	private void Awake()
	{
		camFollow = Camera.main.GetComponent<CameraFollow>();
		ui = camFollow.GetComponent<UIManager>();
		scene = GameObject.FindGameObjectWithTag("SceneManager").GetComponent<SceneManager_Two>();
	}
	
	private void Update()
	{
	if(player)
	if(player.inDialogArea)
	if(!resetting && ReInput.players.GetPlayer(0).GetButtonDown("Attack") && !player.disableControl)
	{
		player.disableControl = true;
		resetting = true;
		scene.ResetButtonState();
		ui.HideActivationPrompt();
		StartCoroutine(ResetDelay());
	}
	}
	
	void OnTriggerEnter(Collider other)
	{
	if(other.CompareTag("Player"))
	{
		player = other.GetComponent<PlayerMove>();
		player.inDialogArea = true;
		ui.ShowActivationPrompt("Press 'Attack' to reset the lights");
	}
	}

	void OnTriggerExit(Collider other)
	{
	if(other.CompareTag("Player"))
	{
		// Clearing player makes Update skip all input once the player leaves the trigger.
		player = null;
		other.GetComponent<PlayerMove>().inDialogArea = false;
		ui.HideActivationPrompt();
	}
	}
	
	IEnumerator ResetDelay()
	{
		// After this short pause, the prompt is shown again and another reset is allowed.
		yield return new WaitForSeconds(0.5f);
		ui.ShowActivationPrompt("Press 'Attack' to reset the lights");
		resetting = false;
        player.disableControl = false;
	}
}
